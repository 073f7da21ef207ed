/*
 * The garage screen, on the object with the garage camera. The arrows browse the tanks on the stat
 * table, one step past the last model shows the coming-soon notice; the select-or-buy button
 * selects a bought tank or buys the shown one, saving the purchase through the server as the weapon
 * upgrades are saved; short of coins it opens the NotEnoughCoins popup. The weapons button opens
 * the weapons screen, the reverse of WeaponsScript.CloseButton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds one browsing index, shownTank, which the arrow buttons move and ShowTank redraws from,
/// while SelectOrBuyPressed writes the choice back to UserData, so every change to shownTank is
/// followed by ShowTank.
/// </summary>
public class GarajeInterfaceManagerScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently woken garage screen is the one this field points to.
    /// </summary>
    public static GarajeInterfaceManagerScript instance;

    public Button selectOrBuyButton;
    public Button weaponsButton;
    public Button leftArrow;
    public Button rightArrow;
    public Text selectOrBuyText;
    public GameObject weaponsCanvas;

    /// <summary>
    /// Ranges from 0 to lastTank + 1; the extra value 6 is the coming-soon page and has no row in
    /// the per-tank tables.
    /// </summary>
    private byte shownTank;

    /// <summary>
    /// Rocketeer_5, so lastTank is 5.
    /// </summary>
    private const byte lastTank = (byte)TankModel.Rocketeer_5;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        shownTank = UserData.SELECTED_TANK;
        ShowTank();
    }

    void ShowTank()
    {
        // Only shownTank 6 is past the last model; the buttons are hidden and the return skips the
        // table update and every UserData lookup for that index.
        bool comingSoon = shownTank > lastTank;
        TableScript.ins.ShowComingSoonText(comingSoon);
        selectOrBuyButton.gameObject.SetActive(!comingSoon);
        weaponsButton.gameObject.SetActive(!comingSoon);
        if (comingSoon)
        {
            return;
        }

        TableScript.ins.UpdateTableValuesForTank(shownTank);
        if (!UserData.ins.IsTankBought(shownTank))
        {
            selectOrBuyText.text = "BUY : " + UserData.ins.GetCostForTank(shownTank);
        }
        else if (UserData.SELECTED_TANK == shownTank)
        {
            selectOrBuyText.text = "SELECTED";
        }
        else
        {
            selectOrBuyText.text = "SELECT";
        }
    }

    public void LeftArrowPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // The guard keeps the byte from wrapping below zero to 255.
        if (shownTank > 0)
        {
            shownTank--;
            ShowTank();
        }
    }

    public void RightArrowPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // Allows one step past lastTank: from 5 it moves to 6 (coming soon), and at 6 the check
        // fails, so the index never goes higher.
        if (shownTank <= lastTank)
        {
            shownTank++;
            ShowTank();
        }
    }

    public void SelectOrBuyPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // A tank already owned is only selected, with no server call and no coin change.
        if (UserData.ins.IsTankBought(shownTank))
        {
            UserData.SELECTED_TANK = shownTank;
            ShowTank();
            return;
        }

        int cost = UserData.ins.GetCostForTank(shownTank);
        // Coins equal to the price are enough.
        if (cost <= UserData.ins.GetCoins())
        {
            // tanksBought holds one character per tank index, and setting the shown tank's
            // character to '1' marks it as owned.
            char[] tanks = UserData.ins.tanksBought.ToCharArray();
            tanks[shownTank] = '1';
            string str = new string(tanks);
            // The server gets the new flags and the coins left after paying; any answer but
            // DBCon.succes sets I_USE_MONEY, and the local purchase below goes ahead either way.
            if (DatabaseConnectionScript.ins.UpdateTanksAndCoins(str, UserData.ins.GetCoins() - cost) != DBCon.succes)
            {
                UserData.I_USE_MONEY = true;
            }
            UserData.ins.tanksBought = str;
            UserData.ins.AdditiveCoins(-cost);
            UserData.SELECTED_TANK = shownTank;
            ShowTank();
        }
        else
        {
            if (NotEnoughCoinsScript.instance == null)
            {
                GameObject g = Instantiate(Resources.Load<GameObject>("NotEnoughCoins"));
                g.GetComponent<Canvas>().worldCamera = GetComponent<Camera>();
            }
            NotEnoughCoinsScript.instance.gameObject.SetActive(true);
            // Shortfall is the price minus the coins held, so 5000 against 3200 coins shows 1800.
            NotEnoughCoinsScript.instance.ShowTextWith(cost, cost - UserData.ins.GetCoins());
            // False, so closing the popup does not reopen the weapons screen.
            NotEnoughCoinsScript.instance.weaponsCanvasWasActive = false;
        }
    }

    public void WeaponsButtonPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        // Hides the parent object that holds the stat table, not just the table itself.
        TableScript.ins.transform.parent.gameObject.SetActive(false);
        weaponsCanvas.SetActive(true);
        selectOrBuyButton.gameObject.SetActive(false);
        weaponsButton.gameObject.SetActive(false);
        leftArrow.gameObject.SetActive(false);
        rightArrow.gameObject.SetActive(false);
    }

    public void BackToMenu()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        SceneManager.LoadScene("MenuScene");
    }
}
