/*
 * The popup shown when an upgrade or a tank costs more coins than the player has: it shows the price
 * and the shortfall. Closing it brings the weapons screen back when the popup came from there.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCoinsScript : MonoBehaviour
{
    public static NotEnoughCoinsScript instance;

    public Text text;

    [HideInInspector]
    public bool weaponsCanvasWasActive;

    void Awake()
    {
        instance = this;
    }

    public void ShowTextWith(int cost, int missing)
    {
        text.text = "THIS COSTS " + cost + " COINS\n\nYOU NEED " + missing + " MORE COINS";
    }

    public void CloseButton()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        gameObject.SetActive(false);
        if (weaponsCanvasWasActive)
        {
            weaponsCanvasWasActive = false;
            WeaponsScript.instance.gameObject.SetActive(true);
        }
    }
}
