/*
 * Shows one tank's score, health bar and dead marker for the colour set in the inspector. Each
 * frame until the tank appears, it looks the tank up by its clone name. After that it watches
 * lifePercent and animates the fill from the old value to the new one over 0.65 s. When life
 * reaches zero or the tank object vanishes, it reports the colour dead to ManagerScript and shows
 * the marker. In multiplayer, a colour already disconnected at start is marked dead immediately
 * and the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class TankDataScript : MonoBehaviour
{

    public TankColors color;
    public Text score;
    public Image fillable;
    public GameObject tankDataDead;

    private bool _isLerping;
    private bool playerIsFound;
    private bool playerIsDisconnected;
    private bool alreadySetPlayerDeadInGameManager;
    private float currentTankDataLife = 100;
    private float tankLife;
    private float _lerpStartValue;
    private float _lerpEndValue;
    private float _lerpValue = 100;
    /// <summary>
    /// Used as the animation duration in seconds; life values run from 0 to 100.
    /// </summary>
    private float _lerpSpeed = 0.65f;
    private float _timeStartedLerping;
    private string tankColor;
    private GameObject tank;
    private TankPlayerScript tankScript;

    void Start()
    {
        switch (color)
        {
            case TankColors.Green:
                {
                    tankColor = "Green";
                    break;
                }
            case TankColors.Red:
                {
                    tankColor = "Red";
                    break;
                }
            // Any colour other than Green or Red is searched for as Blue.
            default:
                {
                    tankColor = "Blue";
                    break;
                }
        }

        if (!ManagerScript.ins.isSinglePlayerMode)
        {
            playerIsDisconnected = GameManagerScript.instance.IsTankColorDisconnected(color);
        }

        score.text = string.Empty + ManagerScript.ins.GetTankColorScore(color);

        if (playerIsDisconnected)
        {
            tankDataDead.SetActive(true);
            ManagerScript.ins.SetPlayerDead(color);
            alreadySetPlayerDeadInGameManager = true;
            enabled = false;
        }
    }

    void Update()
    {
        if (_isLerping)
        {
            float timeSinceStarted = Time.time - _timeStartedLerping;
            // Mathf.Lerp clamps t, so the value stops at the end. For example, 0.325 s into a drop
            // from 100 to 60, t is 0.5, giving 80 and a fill of 0.8.
            float percentageComplete = timeSinceStarted / _lerpSpeed;

            _lerpValue = Mathf.Lerp(_lerpStartValue, _lerpEndValue, percentageComplete);
            if (_lerpValue > 0.0f)
            {
                fillable.fillAmount = _lerpValue / 100;
            }
            else
            {
                fillable.fillAmount = 0.0f;
                tankDataDead.SetActive(true);
            }

            if (percentageComplete >= 1.0f)
            {
                _isLerping = false;
            }
        }

        if (tank != null)
        {
            tankLife = tankScript.lifePercent;
            if (currentTankDataLife != tankLife)
            {
                _timeStartedLerping = Time.time;
                _lerpStartValue = currentTankDataLife;
                _lerpEndValue = tankLife;
                _isLerping = true;

                if (tankLife <= 0.0f)
                {
                    ManagerScript.ins.SetPlayerDead(color);
                    alreadySetPlayerDeadInGameManager = true;
                }
                currentTankDataLife = tankLife;
            }
        }
        else
        {
            // A tank that disappears after being found counts as dead. It is reported once, and
            // the bar animates down to zero.
            if (playerIsFound && !alreadySetPlayerDeadInGameManager)
            {
                ManagerScript.ins.SetPlayerDead(color);
                tankDataDead.SetActive(true);
                alreadySetPlayerDeadInGameManager = true;
                _timeStartedLerping = Time.time;
                _lerpStartValue = _lerpValue;
                _lerpEndValue = 0;
                _isLerping = true;
            }
            else
            {
                // The name searched for is built from the colour, for example
                // "TankPlayerGreen(Clone)".
                tank = GameObject.Find("TankPlayer" + tankColor + "(Clone)");
                if (tank != null)
                {
                    playerIsFound = true;
                    tankScript = tank.GetComponent<TankPlayerScript>();
                    MyDebug.Log("Player found " + tankColor);
                }
            }
        }
    }
}
