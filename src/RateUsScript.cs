/*
 * Runs a rate-us dialog. Buttons 1–5 fill that many stars, 6 dismisses the dialog and counts the
 * dismissal, and 0 submits the chosen rating, opening a store link for four or five stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsScript : MonoBehaviour
{
    public Text text;
    public Sprite starUnfilled;
    public Sprite starFilled;
    public Image[] stars;
    private int starsGiven;
    /// <summary>
    /// Static guard: while one dialog exists, any newer copy destroys itself in Awake.
    /// </summary>
    private static RateUsScript ins;

    void Awake()
    {
        if (ins == null)
        {
            ins = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void ButtonPressed(int b)
    {
        if (b > 0)
        {
            // The dismissal count persists in PlayerPrefs; from the third dismissal on,
            // SHOW_RATE_US is set to false.
            if (b == 6)
            {
                int count = PlayerPrefs.GetInt("RateUsCount", 0);
                count++;

                if (count >= 3)
                {
                    UserData.SHOW_RATE_US = false;
                }
                PlayerPrefs.SetInt("RateUsCount", count);

                Destroy(this.gameObject);

                return;
            }
            starsGiven = b;

            int i;
            for (i = 0; i < b; i++)
            {
                stars[i].sprite = starFilled;
            }

            // Assumes five stars. For example, b=3 fills stars 0–2 and clears stars 3–4.
            for (int j = i; j < 5; j++)
            {
                stars[j].sprite = starUnfilled;
            }
        }

        // Submitting with no stars chosen does nothing.
        if (b == 0 && starsGiven > 0)
        {
            if (starsGiven > 3)
            {
                string url = "https://play.google.com/store/apps/details?id=com.taldetix.mytanks";
                Application.OpenURL(url);
            }
            text.text = "THANK YOU FOR YOUR SUPPORT !";
            text.fontSize = 40;
            UserData.SHOW_RATE_US = false;
        }
    }
}
