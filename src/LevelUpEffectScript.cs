/*
 * Only holds inspector references to a level-up effect's texts, line objects and coin; it has no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpEffectScript : MonoBehaviour
{
    public Text text1;
    public Text text2;
    public Text levelText;
    public Text text3;

    public Text coinsText;

    public GameObject lineGameobj1;
    public GameObject lineGameobj2;
    public GameObject coin;
}
