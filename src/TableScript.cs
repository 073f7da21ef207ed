/*
 * Keeps a stat table for one tank. UpdateTableValuesForTank loads that tank's current and maximum
 * life, speed, power and armor levels from UserData, works out the unspent level points and paints
 * four rows of circle sprites. UpdateStats then moves single points between that pool and one
 * stat. Each move is saved at once to PlayerPrefs, and only the one circle that changed is
 * repainted. UpdateTableValuesForTank must run for a tank before UpdateStats, because UpdateStats
 * works from the cached level fields. The weapons screen reads currentTank and coinsText through
 * the static ins.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableScript : MonoBehaviour
{
    //current selected tank..
   public byte currentTank = 244;
    /// <summary>
    /// Set in Start, so it stays null until this component has started; callers reach the selected
    /// tank and the coin label through it.
    /// </summary>
    [HideInInspector]
    public static TableScript ins;
    public Button button;
    public GameObject statsGroup;

    //texts..

    public RectTransform thisTransform;

    public Text levelPointsText;
    public Text tankNameText;
    public Text coinsText;
    /// <summary>
    /// Shown by ShowComingSoonText in place of the button, the stat group, the tank name and the
    /// coin label.
    /// </summary>
    public GameObject comingSoonText;
    [Header("Sprites")]
    //sprites..
    public Sprite blockedSprite;

    public Sprite lifeSprite;
    public Sprite lifeSpriteBought;

    public Sprite speedSprite;
    public Sprite speedSpriteBought;

    public Sprite powerSprite;
    public Sprite powerSpriteBought;

    public Sprite armorSprite;
    public Sprite armorSpriteBought;
    /// <summary>
    /// Each circle array needs at least ten renderers, since UpdateTableValuesForTank paints
    /// indices 0 to 9. Circle i is filled when i is at most the level, so circle 0 is always filled
    /// and level n lights n + 1 circles.
    /// </summary>
    [Header("Circles")]
    //Circles..
    public SpriteRenderer[] lifeCircles;

    public SpriteRenderer[] speedCircles;

    public SpriteRenderer[] powerCircles;
    
    public SpriteRenderer[] armorCircles;
    /// <summary>
    /// Shown only while the selected tank is bought; see UpdateTableValuesForTank.
    /// </summary>
    [Header("Buttons")]
    public GameObject[] buttons;

    //Stats local Values..
    byte leftLevelPoints;

    /// <summary>
    /// Cached per-tank levels, refreshed by UpdateTableValuesForTank. UpdateStats changes a current
    /// level and the free points together with the saved value, so the four current levels plus the
    /// free points always add up to the same total as at load.
    /// </summary>
    byte maxLifeLevel;
    byte maxSpeedLevel;
    byte maxPowerLevel;
    byte maxArmorLevel;

    byte lifeLevel;
    byte speedLevel;
    byte powerLevel;
    byte armorLevel;

    private GameObject weaponsCanvas;
	// Use this for initialization
	void Start ()
    {
        ins = this;
    }
	
	/// <summary>
	/// Applies one command from x, such as "LifePlus" or "ArmorMinus". A plus step needs the stat
	/// below its max and a free point. It saves level + 1 under "&lt;Stat&gt;LevelForTank" plus the
	/// tank number, fills the circle at index level + 1, then raises the level and spends the
	/// point. A minus step needs a level above 0 and does the reverse, clearing the circle at the
	/// current index before lowering the level. Example: life 2, max 5 and one free point: LifePlus
	/// saves 3, fills circle 3 and leaves life 3 with no points, so a second LifePlus changes
	/// nothing.
	/// </summary>
	public void UpdateStats(string x)
    {
        // At any smaller scale the call is ignored entirely, including the points text.
        if (thisTransform.localScale.x >= 100)//if you are on scaled stats
        {
            // Stats of a tank not yet bought can't be changed.
            if (!UserData.ins.IsTankBought(currentTank))
                return;

            switch(x)
            {
               case "LifePlus":
                    if (lifeLevel < maxLifeLevel && leftLevelPoints > 0)
                    {
                        //save data..
                        PlayerPrefs.SetInt("LifeLevelForTank" + currentTank, lifeLevel + 1);

                        //update circle swprites..
                        lifeCircles[lifeLevel + 1].sprite = lifeSpriteBought;

                        //update local level points..
                        ++lifeLevel;

                        //update level points..
                        --leftLevelPoints;                       
                    }
                    break;
                case "LifeMinus":
                    // Level 0 is the floor, so circle 0 is never cleared here.
                    if(lifeLevel>0)
                    {
                        //save data..
                        PlayerPrefs.SetInt("LifeLevelForTank" + currentTank, lifeLevel - 1);

                        //update circle sprites..
                        lifeCircles[lifeLevel].sprite = lifeSprite;

                        //update local level values..
                        --lifeLevel;

                        //udpate level points..
                        ++leftLevelPoints;
                    }
                    break;
                case "SpeedPlus":
                    if (speedLevel < maxSpeedLevel && leftLevelPoints > 0)
                    {
                        PlayerPrefs.SetInt("SpeedLevelForTank" + currentTank, speedLevel + 1);
                        speedCircles[speedLevel + 1].sprite = speedSpriteBought;
                        ++speedLevel;
                        --leftLevelPoints;
                    }
                    break;
                case "SpeedMinus":
                    if (speedLevel > 0)
                    {
                        PlayerPrefs.SetInt("SpeedLevelForTank" + currentTank, speedLevel - 1);
                        speedCircles[speedLevel].sprite = speedSprite;
                        --speedLevel;
                        ++leftLevelPoints;
                    }
                    break;
                case "PowerPlus":
                    if (powerLevel < maxPowerLevel && leftLevelPoints > 0)
                    {
                        PlayerPrefs.SetInt("PowerLevelForTank" + currentTank, powerLevel + 1);
                        powerCircles[powerLevel + 1].sprite = powerSpriteBought;
                        ++powerLevel;
                        --leftLevelPoints;
                    }
                    break;
                case "PowerMinus":
                    if (powerLevel > 0)
                    {
                        PlayerPrefs.SetInt("PowerLevelForTank" + currentTank, powerLevel - 1);
                        powerCircles[powerLevel].sprite = powerSprite;
                        --powerLevel;
                        ++leftLevelPoints;
                    }
                    break;
                case "ArmorPlus":
                    if (armorLevel < maxArmorLevel && leftLevelPoints > 0)
                    {
                        PlayerPrefs.SetInt("ArmorLevelForTank" + currentTank, armorLevel + 1);
                        armorCircles[armorLevel + 1].sprite = armorSpriteBought;
                        ++armorLevel;
                        --leftLevelPoints;
                    }
                    break;
                case "ArmorMinus":
                    if (armorLevel > 0)
                    {
                        PlayerPrefs.SetInt("ArmorLevelForTank" + currentTank, armorLevel - 1);
                        armorCircles[armorLevel].sprite = armorSprite;
                        --armorLevel;
                        ++leftLevelPoints;
                    }
                    break;   
                // Unknown commands return before the text refresh, so the points label is left as
                // it was.
                default:
                    return;
            }

            //update level points text..
            levelPointsText.text = "LEVEL POINTS : " + leftLevelPoints;
        }
    }

    /// <summary>
    /// Swaps the stat view for the coming-soon notice when show is true, and back when it is false.
    /// The activeSelf checks make a repeat call with the same value do nothing.
    /// </summary>
    public void ShowComingSoonText(bool show)
    {
        if (show)
        {
            if (!comingSoonText.activeSelf)
            {
                comingSoonText.SetActive(true);
                button.gameObject.SetActive(false);
                statsGroup.SetActive(false);
                tankNameText.enabled = false;
                coinsText.gameObject.SetActive(false);
            }
        }
        else
        {
            if (comingSoonText.activeSelf)
            {
                comingSoonText.SetActive(false);
                button.gameObject.SetActive(true);
                statsGroup.SetActive(true);
                tankNameText.enabled = true;
                coinsText.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Loads the selected tank into the table. The free points are the player level from UserData
    /// minus the four current levels; for example, level 7 with life 2, speed 1, power 0 and armor
    /// 1 leaves 3. The tank name is the TankModel enum name cut at the first underscore and
    /// upper-cased. Each circle at or below the current level gets the filled sprite, those above
    /// it up to the max get the plain sprite, and the rest get blockedSprite. For example, level 2
    /// with max 5 gives circles 0-2 filled, 3-5 plain and 6-9 blocked.
    /// </summary>
    public void UpdateTableValuesForTank(byte selectedTank)
    {
        currentTank = selectedTank;
        // Plus and minus buttons appear only for a bought tank; UpdateStats also refuses unbought
        // tanks.
        if (UserData.ins.IsTankBought(selectedTank))
            foreach(GameObject g in buttons)
                g.SetActive(true);
        else
            foreach (GameObject g in buttons)
                g.SetActive(false);

        //max Level
        maxLifeLevel = UserData.ins.MaxLevelForGun(selectedTank, UpGun.Life);
        maxSpeedLevel = UserData.ins.MaxLevelForGun(selectedTank, UpGun.Speed);
        maxPowerLevel = UserData.ins.MaxLevelForGun(selectedTank, UpGun.Power);
        maxArmorLevel = UserData.ins.MaxLevelForGun(selectedTank, UpGun.Armor);

        //current Level
        lifeLevel = UserData.ins.GetLevelForTankInfo(selectedTank, UpGun.Life);
        speedLevel = UserData.ins.GetLevelForTankInfo(selectedTank, UpGun.Speed);
        powerLevel = UserData.ins.GetLevelForTankInfo(selectedTank, UpGun.Power);
        armorLevel = UserData.ins.GetLevelForTankInfo(selectedTank, UpGun.Armor);

        //update leftLevelPoints
        leftLevelPoints = (byte)(UserData.ins.GetLevel() - (lifeLevel + speedLevel + powerLevel + armorLevel));
        //update levelPoints Text..
        levelPointsText.text = "LEVEL POINTS : " + leftLevelPoints;

        //update tank Name Text..
        tankNameText.text = ((TankModel)selectedTank).ToString().Split('_')[0].ToUpper();//tank name..

        //update coinsText..
        coinsText.text = UserData.ins.GetCoins().ToString();

        //sprites..
        for(int i=0;i<10;++i)
        {
            //life sprites
            if (i <= lifeLevel)
                //blue..
                lifeCircles[i].sprite = lifeSpriteBought;
            else if (i <= maxLifeLevel)
                //orange..
                lifeCircles[i].sprite = lifeSprite;
            else
                //red..
                lifeCircles[i].sprite = blockedSprite;

            //speed sprites
            if (i <= speedLevel)
                //blue..
                speedCircles[i].sprite = speedSpriteBought;
            else if (i <= maxSpeedLevel)
                //orange..
                speedCircles[i].sprite = speedSprite;
            else
                //red..
                speedCircles[i].sprite = blockedSprite;

            //power sprites
            if (i <= powerLevel)
                //blue..
                powerCircles[i].sprite = powerSpriteBought;
            else if (i <= maxPowerLevel)
                //orange..
                powerCircles[i].sprite = powerSprite;
            else
                //red..
                powerCircles[i].sprite = blockedSprite;

            //armor sprites
            if (i <= armorLevel)
                //blue..
                armorCircles[i].sprite = armorSpriteBought;
            else if (i <= maxArmorLevel)
                //orange..
                armorCircles[i].sprite = armorSprite;
            else
                //red..
                armorCircles[i].sprite = blockedSprite;
        }

    }
}
