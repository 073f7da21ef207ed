/*
 * Runs the weapon upgrade screen for whichever tank TableScript.ins.currentTank names. Each time
 * the screen is enabled, it rereads that tank, scrolls back to the start and fills eight rows of
 * level and cost labels from UserData, showing only maximum levels when the tank isn't bought.
 * UpgradeWeaponsWithName buys one level of one weapon stat. It checks ownership, level and coins,
 * edits the per-tank character string for that stat, sends it with the reduced coin total through
 * DatabaseConnectionScript, then updates UserData and that one row locally. When coins fall short,
 * it opens the NotEnoughCoins popup and hides this screen; CloseButton goes back to the stat
 * table.
 */
using UnityEngine;
using UnityEngine.UI;
public class WeaponsScript : MonoBehaviour
{

    //singleton..
    public static WeaponsScript instance;

    /// <summary>
    /// Overwritten from TableScript in Start and OnEnable, so the 0 here only holds until then.
    /// </summary>
    public byte currentTank = 0;

    public Text coinsText;
    /// <summary>
    /// Reset to its left edge each time the screen opens.
    /// </summary>
    public ScrollRect scroll;
    //current level..
    public Text laserLengthLevel;
    /// <summary>
    /// Level labels read "LEVEL : current / max" for a bought tank and "MAX LEVEL : n" otherwise,
    /// both counted from 1.
    /// </summary>
    public Text laserDamageLevel;
    public Text bombRadiusLevel;
    public Text bombDamageLevel;
    public Text rocketSpeedLevel;
    public Text rocketDamageLevel;
    public Text shieldDurationLevel;
    public Text shieldLifeLevel;
    //cost level..
    public Text laserLengthCost;
    /// <summary>
    /// The parent of each cost Text is the whole price row, which UpdateInformations shows or hides
    /// according to whether the tank is bought.
    /// </summary>
    public Text laserDamageCost;
    public Text bombRadiusCost;
    public Text bombDamageCost;
    public Text rocketSpeedCost;
    public Text rocketDamageCost;
    public Text shieldDurationCost;
    public Text shieldLifeCost;

    //cash icons..
    public GameObject icon_laserLength;
    /// <summary>
    /// Coin icons beside the prices; hidden when a row reaches its max and shown again on every
    /// refresh.
    /// </summary>
    public GameObject icon_laserDamage;
    public GameObject icon_bombRadius;
    public GameObject icon_bombDamage;
    public GameObject icon_rocketSpeed;
    public GameObject icon_rocketDamage;
    public GameObject icon_shieldDuration;
    public GameObject icon_shieldLife;


    void Awake()
    {
        // Set in Awake so it exists before other objects' Start methods run.
        instance = this;
    }
	// Use this for initialization
	void Start ()
    {
        currentTank = TableScript.ins.currentTank;
	}
    void OnEnable()
    {
        // Reread on every enable, since the player can pick another tank on the table between
        // visits.
        currentTank = TableScript.ins.currentTank;
        scroll.horizontalNormalizedPosition = 0;
        UpdateInformations();
    }
    /// <summary>
    /// Rebuilds every row from UserData for currentTank. Each row is handled on its own, with no
    /// state kept between calls, so it can run on every enable. For a bought tank, the level label
    /// shows the current and maximum level and the price label shows the cost of the next step. For
    /// an unbought tank, the price rows are hidden and only maxima are shown.
    /// </summary>
    void UpdateInformations()
    {
        //coins
        coinsText.text = "" + UserData.ins.GetCoins();

        //tank isBought;
        bool isTankBought = UserData.ins.IsTankBought(currentTank);//true if is bought;

        // Icons are first made visible so that a row which was at max for a previously viewed tank
        // gets its icon back; the max branches below hide them again where needed.
        laserLengthCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_laserLength.SetActive(true);
        laserDamageCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_laserDamage.SetActive(true);
        bombRadiusCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_bombRadius.SetActive(true);
        bombDamageCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_bombDamage.SetActive(true);
        rocketSpeedCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_rocketSpeed.SetActive(true);
        rocketDamageCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_rocketDamage.SetActive(true);
        shieldDurationCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_shieldDuration.SetActive(true);
        shieldLifeCost.transform.parent.gameObject.SetActive(isTankBought);
        icon_shieldLife.SetActive(true);

        // Current levels and maxima are fetched here for bought tanks only; the unbought branch
        // asks for maxima alone.
        if(isTankBought)
        {
            //weapon levels for tank
            byte currentLaserLength = UserData.ins.CurrentLevelForGun(currentTank, UpGun.LaserLength);
            byte currentLaserDamage = UserData.ins.CurrentLevelForGun(currentTank, UpGun.LaserDamage);
            byte currentBombRadius = UserData.ins.CurrentLevelForGun(currentTank, UpGun.BombRadius);
            byte currentBombDamage = UserData.ins.CurrentLevelForGun(currentTank, UpGun.BombDamage);
            byte currentRocketSpeed = UserData.ins.CurrentLevelForGun(currentTank, UpGun.RocketSpeed);
            byte currentRocketDamage = UserData.ins.CurrentLevelForGun(currentTank, UpGun.RocketDamage);
            byte currentShieldDuration = UserData.ins.CurrentLevelForGun(currentTank, UpGun.ShieldDuration);
            byte currentShieldLife = UserData.ins.CurrentLevelForGun(currentTank, UpGun.ShieldLife);

            //max weapon levels for tank
            byte maxLaserLength = UserData.ins.MaxLevelForGun(currentTank, UpGun.LaserLength);
            byte maxLaserDamage = UserData.ins.MaxLevelForGun(currentTank, UpGun.LaserDamage);
            byte maxBombRadius = UserData.ins.MaxLevelForGun(currentTank, UpGun.BombRadius);
            byte maxBombDamage = UserData.ins.MaxLevelForGun(currentTank, UpGun.BombDamage);
            byte maxRocketSpeed = UserData.ins.MaxLevelForGun(currentTank, UpGun.RocketSpeed);
            byte maxRocketDamage = UserData.ins.MaxLevelForGun(currentTank, UpGun.RocketDamage);
            byte maxShieldDuration = UserData.ins.MaxLevelForGun(currentTank, UpGun.ShieldDuration);
            byte maxShieldLife = UserData.ins.MaxLevelForGun(currentTank, UpGun.ShieldLife);

            //update level show..
            laserLengthLevel.text = "LEVEL : " + (currentLaserLength + 1) + " / " + (maxLaserLength + 1);
            // Levels are stored from 0 and shown from 1, so current 2 with max 4 reads "LEVEL : 3
            // / 5".
            laserDamageLevel.text = "LEVEL : " + (currentLaserDamage + 1) + " / " + (maxLaserDamage + 1);
            bombRadiusLevel.text = "LEVEL : " + (currentBombRadius + 1) + " / " + (maxBombRadius + 1);
            bombDamageLevel.text = "LEVEL : " + (currentBombDamage + 1) + " / " + (maxBombDamage + 1);
            rocketSpeedLevel.text = "LEVEL : " + (currentRocketSpeed + 1) + " / " + (maxRocketSpeed + 1);
            rocketDamageLevel.text = "LEVEL : " + (currentRocketDamage + 1) + " / " + (maxRocketDamage + 1);
            shieldDurationLevel.text = "LEVEL : " + (currentShieldDuration + 1) + " / " + (maxShieldDuration + 1);
            shieldLifeLevel.text = "LEVEL : " + (currentShieldLife + 1) + " / " + (maxShieldLife + 1);

            //update cost show
            if (currentLaserLength < maxLaserLength)
                laserLengthCost.text = "" + UserData.ins.CostForGunAtLevel(currentLaserLength, UpGun.LaserLength);
            else
            {
                // Below max, the price shown is CostForGunAtLevel at the current level, which is
                // the cost of the next step. At max, the price becomes this text and the coin icon
                // is hidden. The same rule repeats for the other seven rows.
                laserLengthCost.text = "MAX LEVEL";
                icon_laserLength.SetActive(false);
            }

            if (currentLaserDamage < maxLaserDamage)
                laserDamageCost.text = "" + UserData.ins.CostForGunAtLevel(currentLaserDamage, UpGun.LaserDamage);
            else
            {
                laserDamageCost.text = "MAX LEVEL";
                icon_laserDamage.SetActive(false);
            }
            
            if (currentBombRadius < maxBombRadius)
                bombRadiusCost.text = "" + UserData.ins.CostForGunAtLevel(currentBombRadius, UpGun.BombRadius);
            else
            {
                bombRadiusCost.text = "MAX LEVEL";
                icon_bombRadius.SetActive(false);
            }

            if (currentBombDamage < maxBombDamage)
                bombDamageCost.text = "" + UserData.ins.CostForGunAtLevel(currentBombDamage, UpGun.BombDamage);
            else
            {
                bombDamageCost.text = "MAX LEVEL";
                icon_bombDamage.SetActive(false);
            }

            if (currentRocketSpeed < maxRocketSpeed)
                rocketSpeedCost.text = "" + UserData.ins.CostForGunAtLevel(currentRocketSpeed, UpGun.RocketSpeed);
            else
            {
                rocketSpeedCost.text = "MAX LEVEL";
                icon_rocketSpeed.SetActive(false);
            }

            if (currentRocketDamage < maxRocketDamage)
                rocketDamageCost.text = "" + UserData.ins.CostForGunAtLevel(currentRocketDamage, UpGun.RocketDamage);
            else
            {
                rocketDamageCost.text = "MAX LEVEL";
                icon_rocketDamage.SetActive(false);
            }

            if (currentShieldDuration < maxShieldDuration)
                shieldDurationCost.text = "" + UserData.ins.CostForGunAtLevel(currentShieldDuration, UpGun.ShieldDuration);
            else
            {
                shieldDurationCost.text = "MAX LEVEL";
                icon_shieldDuration.SetActive(false);
            }

            if (currentShieldLife < maxShieldLife)
                shieldLifeCost.text = "" + UserData.ins.CostForGunAtLevel(currentShieldLife, UpGun.ShieldLife);
            else
            {
                shieldLifeCost.text = "MAX LEVEL";
                icon_shieldLife.SetActive(false);
            }
        }
        else//if tank is not bought show only the max levels..
        {
            // Adds 1 for display as above, so a stored max of 4 reads "MAX LEVEL : 5".
            laserLengthLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.LaserLength) + 1);
            laserDamageLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.LaserDamage) + 1);
            bombRadiusLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.BombRadius) + 1);
            bombDamageLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.BombDamage) + 1);
            rocketSpeedLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.RocketSpeed) + 1);
            rocketDamageLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.RocketDamage) + 1);
            shieldDurationLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.ShieldDuration) + 1);
            shieldLifeLevel.text = "MAX LEVEL : " + (UserData.ins.MaxLevelForGun(currentTank, UpGun.ShieldLife) + 1);
        }
    }

    /// <summary>
    /// Returns to the stat table. It shows the table's parent, refreshes the table's coin label
    /// because purchases here change the total, hides this screen and brings back the garage's
    /// select, weapons and arrow controls.
    /// </summary>
    public void CloseButton()
    {
        TableScript.ins.transform.parent.gameObject.SetActive(true);
        TableScript.ins.coinsText.text = UserData.ins.GetCoins().ToString();
        gameObject.SetActive(false);
        GarajeInterfaceManagerScript.instance.selectOrBuyButton.gameObject.SetActive(true);
        GarajeInterfaceManagerScript.instance.weaponsButton.gameObject.SetActive(true);
        GarajeInterfaceManagerScript.instance.leftArrow.gameObject.SetActive(true);
        GarajeInterfaceManagerScript.instance.rightArrow.gameObject.SetActive(true);
    }
    /// <summary>
    /// Buys one level of the weapon stat given by i, cast to UpGun. Nothing happens for an unbought
    /// tank. With enough coins, the purchase goes through the database and is applied locally;
    /// without them, the not-enough-coins popup replaces this screen. Only the touched row is
    /// redrawn here, not the whole screen.
    /// </summary>
    public void UpgradeWeaponsWithName(int i)
    {
        //check if tank is bought..
        if (!UserData.ins.IsTankBought(currentTank))
            return;

        UpGun type = (UpGun)i;
        byte currentLevel = UserData.ins.CurrentLevelForGun(currentTank, type);
        // A level above 8 ends the call, so the new level written below is at most 9 and fits in
        // the single character that char.Parse needs.
        if (currentLevel > 8)
            return;
        byte maxLevel = UserData.ins.MaxLevelForGun(currentTank, type);
        // The cost at the current level is the price of moving to the next one, which matches the
        // price label.
        int levelCost = UserData.ins.CostForGunAtLevel(currentLevel, type);

        // When the stat is already at its max, neither branch runs and the call ends silently.
        if (currentLevel < maxLevel && levelCost <= UserData.ins.GetCoins())
        {
            //get current levels..
            char[] newLevels;
            // Each stat keeps one string for all tanks, with one digit character per tank indexed
            // by tank number; this picks the string for the chosen stat. The default only covers
            // values outside the eight weapon stats.
            switch (type)
            {
                case UpGun.LaserLength:
                    newLevels = UserData.ins.laserLengthLevels.ToCharArray();
                    break;
                case UpGun.LaserDamage:
                    newLevels = UserData.ins.laserDamageLevels.ToCharArray();
                    break;
                case UpGun.BombRadius:
                    newLevels = UserData.ins.bombRadiusLevels.ToCharArray();
                    break;
                case UpGun.BombDamage:
                    newLevels = UserData.ins.bombDamageLevels.ToCharArray();
                    break;
                case UpGun.RocketSpeed:
                    newLevels = UserData.ins.missileSpeedLevels.ToCharArray();
                    break;
                case UpGun.RocketDamage:
                    newLevels = UserData.ins.missileDamageLevels.ToCharArray();
                    break;
                case UpGun.ShieldLife:
                    newLevels = UserData.ins.shieldLifeLevels.ToCharArray();
                    break;
                case UpGun.ShieldDuration:
                    newLevels = UserData.ins.shieldDurationLevels.ToCharArray();
                    break;
                default:
                    newLevels = "00".ToCharArray();
                    break;
            }

            //alegem unde sa facem upgrade..
            newLevels[currentTank] = char.Parse("" + (currentLevel + 1));
            //update db..
            string levelsString = "";
            // The array, with this tank's character already raised to the new level, is joined
            // back into a string. For example, "0310" with tank 2 at level 1 becomes "0320".
            foreach (char c in newLevels)
                levelsString += c;




            // The new string and the coin total after the price are sent first. Any reply other
            // than "SUCCES" sets UserData.I_USE_MONEY, and the local update below runs either way.
            if (DatabaseConnectionScript.ins.UpdateGunsAndCoins(levelsString, UserData.ins.GetCoins() - levelCost, type) != DBCon.succes)
            {
                UserData.I_USE_MONEY = true;
            }
            //local update.. 
            UserData.ins.AdditiveCoins(-levelCost);
            // AdditiveCoins was given the negative price just above, so this label shows the total
            // after the purchase.
            coinsText.text = "" + UserData.ins.GetCoins();
            // Stores the new string back into the matching UserData field and redraws only that
            // row. The label shows currentLevel + 2, which is the new level counted from 1.
            // The next price is read at currentLevel + 1 while that is still below max.
            // Example: current 3 with max 4 becomes "LEVEL : 5 / 5" and "MAX LEVEL".
            switch (type)
            {
                case UpGun.LaserLength:
                    UserData.ins.laserLengthLevels = levelsString;
                    laserLengthLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        laserLengthCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        laserLengthCost.text = "MAX LEVEL";
                        icon_laserLength.SetActive(false);
                    }
                    break;
                case UpGun.LaserDamage:
                    UserData.ins.laserDamageLevels = levelsString;
                    laserDamageLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        laserDamageCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        laserDamageCost.text = "MAX LEVEL";
                        icon_laserDamage.SetActive(false);
                    }
                    break;
                case UpGun.BombRadius:
                    UserData.ins.bombRadiusLevels = levelsString;
                    bombRadiusLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        bombRadiusCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        bombRadiusCost.text = "MAX LEVEL";
                        icon_bombRadius.SetActive(false);
                    }
                    break;
                case UpGun.BombDamage:
                    UserData.ins.bombDamageLevels = levelsString;
                    bombDamageLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        bombDamageCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        bombDamageCost.text = "MAX LEVEL";
                        icon_bombDamage.SetActive(false);
                    }
                    break;
                case UpGun.RocketSpeed:
                    UserData.ins.missileSpeedLevels = levelsString;
                    rocketSpeedLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        rocketSpeedCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        rocketSpeedCost.text = "MAX LEVEL";
                        icon_rocketSpeed.SetActive(false);
                    }
                    break;
                case UpGun.RocketDamage:
                    UserData.ins.missileDamageLevels = levelsString;
                    rocketDamageLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        rocketDamageCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        rocketDamageCost.text = "MAX LEVEL";
                        icon_rocketDamage.SetActive(false);
                    }
                    break;
                case UpGun.ShieldLife:
                    UserData.ins.shieldLifeLevels = levelsString;
                    shieldLifeLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        shieldLifeCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        shieldLifeCost.text = "MAX LEVEL";
                        icon_shieldLife.SetActive(false);
                    }
                    break;
                case UpGun.ShieldDuration:
                    UserData.ins.shieldDurationLevels = levelsString;
                    shieldDurationLevel.text = "LEVEL : " + (currentLevel + 2) + " / " + (maxLevel + 1);
                    if (currentLevel + 1 < maxLevel)
                        shieldDurationCost.text = "" + UserData.ins.CostForGunAtLevel((byte)(currentLevel + 1), type);
                    else
                    {
                        shieldDurationCost.text = "MAX LEVEL";
                        icon_shieldDuration.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }
        else if (currentLevel < maxLevel && levelCost > UserData.ins.GetCoins())
        {
            //show NotEnoughCoins..
            if (NotEnoughCoinsScript.instance == null)
            {
                // The popup is loaded from Resources only when no instance exists yet, and its
                // canvas is pointed at the camera on the garage manager's object.
                GameObject g = Instantiate(Resources.Load<GameObject>("NotEnoughCoins"));
                g.GetComponent<Canvas>().worldCamera = GarajeInterfaceManagerScript.instance.gameObject.GetComponent<Camera>();
            }
            // Shows the price and the shortfall; for example, a price of 500 with 320 coins shows
            // 500 and 180.
            NotEnoughCoinsScript.instance.gameObject.SetActive(true);
            NotEnoughCoinsScript.instance.ShowTextWith(levelCost, levelCost - UserData.ins.GetCoins());

            // The flag is set on the popup before this screen disables itself.
            NotEnoughCoinsScript.instance.weaponsCanvasWasActive = true;
            gameObject.SetActive(false);
        }
    }
}
