/*
 * Fetches the leaderboard for the current user from a web endpoint and shows a loading or retry
 * message while it waits. It then fills a scrolling panel with one instantiated line per player,
 * plus a separate line for the user. Start launches the RefreshPanel coroutine, which parses a
 * comma-separated reply. RefreshPanel uses RankImage to map each score to a rank sprite by where
 * it falls between the reply's minimum and maximum scores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardScript : MonoBehaviour
{
    /// <summary>
    /// Width, per-line height and gap, in pixels, used to size the panel to the number of lines.
    /// </summary>
    public int panelRectWidth;
    public int lineRectHeight;
    public int spacing;
    public GameObject leaderboardUserLinePrefab;
    public GameObject messageText;
    public GameObject myLine;
    public RectTransform panel;
    /// <summary>
    /// Rank sprites indexed by RankImage; it reads indices 0 to 16, so 17 entries are needed.
    /// </summary>
    public Sprite[] ranksImages;

    Coroutine _coroutine;

    // Use this for initialization
    void Start()
    {
        _coroutine = StartCoroutine(RefreshPanel());
    }

    IEnumerator RefreshPanel()
    {
        messageText.SetActive(true);
        messageText.GetComponent<Text>().text = "LOADING...";
        messageText.GetComponent<Button>().enabled = false;
        float startTime = Time.time;
        WWW _www = new WWW(DBCon.leaderboard + "username=" + System.Uri.EscapeDataString(UserData.USERNAME));
        yield return _www;
        // A transport error or a literal body of Error both lead to the retry state. The button
        // listeners are cleared before the retry one is added, so repeated failures do not stack
        // restarts.
        if (_www.error != null || _www.text == "Error")
        {
            MyDebug.LogError(_www.error);
            messageText.GetComponent<Text>().text = "SORRY, WE COULD NOT GET THIS INFORMATION RIGHT NOW.\n\nPLEASE CHECK YOUR INTERNET CONNECTION AND PRESS TO TRY AGAIN.";
            messageText.GetComponent<Button>().enabled = true;
            messageText.GetComponent<Button>().onClick.RemoveAllListeners();
            messageText.GetComponent<Button>().onClick.AddListener(delegate () { StartCoroutine(RefreshPanel()); });
            yield break;
        }
        // Keeps the loading text up for about 0.6 seconds in total, counting the time already
        // spent on the request.
        yield return new WaitForSeconds(0.6f - (Time.time - startTime));
        MyDebug.Log(_www.text);
        messageText.SetActive(false);
        int linesCount = 0;
        int iteration = 0;
        // Reply layout: entry 0 is the minimum score, entry 1 the maximum, entry 2 is rank|score
        // for this user, and each later entry is name|score.
        string[] _users = _www.text.Split(',');
        float _minEloScore = float.Parse(_users[0]);
        float _maxEloScore = float.Parse(_users[1]);
        string[] _me = _users[2].Split('|');
        int count = _users.Length;
        // The user's rank comes from the server, while other lines are numbered by their order in
        // the reply.
        myLine.transform.GetChild(0).GetComponent<Text>().text = _me[0]+".";
        myLine.transform.GetChild(1).GetComponent<Text>().text = "YOU";
        myLine.transform.GetChild(2).GetComponent<Text>().text = _me[1];
        Sprite _rankImg = RankImage(int.Parse(_me[1]), _minEloScore, _maxEloScore);
        if (_rankImg == null)
        {
            myLine.transform.GetChild(3).GetComponent<Image>().enabled = false;
        }
        else
        {
            myLine.transform.GetChild(3).GetComponent<Image>().sprite = _rankImg;
        }
        myLine.SetActive(true);
        for (int i = 3; i < count; i++)
        {
            string user = _users[i];
            // Empty entries, such as one after a trailing comma, are skipped and do not advance
            // the numbering.
            if (string.IsNullOrEmpty(user)) continue;
            iteration++;
            linesCount++;

            string[] _info = user.Split('|');
            GameObject newUserLine = Instantiate(leaderboardUserLinePrefab);

            newUserLine.transform.SetParent(panel);
            newUserLine.transform.localScale = Vector3.one;

            newUserLine.transform.GetChild(0).GetComponent<Text>().text = linesCount + ".";
            newUserLine.transform.GetChild(1).GetComponent<Text>().text = _info[0].ToUpper();
            newUserLine.transform.GetChild(2).GetComponent<Text>().text = _info[1];
            _rankImg = RankImage(int.Parse(_info[1]), _minEloScore, _maxEloScore);
            if (_rankImg == null)
            {
                newUserLine.transform.GetChild(3).GetComponent<Image>().enabled = false;
            }
            else
            {
                newUserLine.transform.GetChild(3).GetComponent<Image>().sprite = _rankImg;
            }
            // After every 101 lines the panel is resized and scrolled to the top, and the
            // coroutine waits a frame, so large lists are built over several frames.
            if (iteration > 100)
            {
                iteration = 0;
                // (lineRectHeight + spacing) * n - spacing equals the formula used after the loop:
                // with height 50, spacing 10 and 3 lines, both give 170.
                panel.sizeDelta = new Vector2(panelRectWidth, (lineRectHeight + spacing) * linesCount - spacing);
                panel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
                yield return new WaitForEndOfFrame();
            }
        }

        // The final size leaves spacing only between lines, and a normalized position of 1 puts
        // the view at the top.
        panel.sizeDelta = new Vector2(panelRectWidth, lineRectHeight * linesCount + spacing * (linesCount - 1));
        panel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void ButtonPressed()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        SceneManager.LoadScene("MenuScene");
    }

    void OnDestroy()
    {
        StopCoroutine(_coroutine);
    }

    /// <summary>
    /// Places the score as a percentage between min and max and picks a sprite from banded
    /// thresholds; for example, min 1000, max 2000 and score 1250 give 25 and index 3. Scores below
    /// min or above max return null. So does min equal to max, since the division then yields NaN
    /// or infinity and every comparison fails.
    /// </summary>
    Sprite RankImage(int eloScore, float minEloScore, float maxEloScore)
    {
        if (eloScore < minEloScore) return null;
        float percentage = (eloScore - minEloScore) / (maxEloScore - minEloScore);
        percentage *= 100;
        if (percentage < 5)
        {
            return ranksImages[0];
        }
        else if (percentage <= 12)
        {
            return ranksImages[1];
        }
        else if (percentage <= 18)
        {
            return ranksImages[2];
        }
        else if (percentage <= 25)
        {
            return ranksImages[3];
        }
        else if (percentage <= 31)
        {
            return ranksImages[4];
        }
        else if (percentage <= 38)
        {
            return ranksImages[5];
        }
        else if (percentage <= 44)
        {
            return ranksImages[6];
        }
        else if (percentage <= 51)
        {
            return ranksImages[7];
        }
        else if (percentage <= 57)
        {
            return ranksImages[8];
        }
        else if (percentage <= 64)
        {
            return ranksImages[9];
        }
        else if (percentage <= 70)
        {
            return ranksImages[10];
        }
        else if (percentage <= 77)
        {
            return ranksImages[11];
        }
        else if (percentage <= 83)
        {
            return ranksImages[12];
        }
        else if (percentage <= 90)
        {
            return ranksImages[13];
        }
        else if (percentage <= 96)
        {
            return ranksImages[14];
        }
        else if (percentage <= 98)
        {
            return ranksImages[15];
        }
        else if (percentage <= 100)
        {
            return ranksImages[16];
        }
        return null;
    }
}
