/*
 * Blinks a sprite between its colour and a 15% alpha copy 24 times, 0.1 s apart (about 2.4 s),
 * then destroys its object; Start must run before the coroutine so that the colours are filled in.
 */
using UnityEngine;
using System.Collections;

public class MyTankShowScript : MonoBehaviour
{
    public SpriteRenderer _spRen;
    private Color nextColor, originalColor, invisibleColor;

    void Start()
    {
        originalColor = _spRen.color;
        invisibleColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0.15f);
        nextColor = invisibleColor;
    }

    public IEnumerator EffectCoroutine()
    {
        for (int i = 0; i < 24; i++)
        {
            yield return new WaitForSeconds(0.1f);

            if (_spRen == null) yield break;

            _spRen.color = nextColor;

            // Swapping the two colours makes each step apply the other one; after an even count of
            // 24 steps the original colour is showing.
            Color swap = nextColor;
            nextColor = originalColor;
            originalColor = swap;
        }

        Destroy(gameObject);
    }
}
