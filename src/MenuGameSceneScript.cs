/*
 * Drives the pause menu. Resume hides the menu, turns the joystick and shooting back on, shows the
 * pause button and sets the time scale back to 1. The audio toggle flips
 * SoundsScript.instance.audioOn and its label together. Quit flags the quit in ManagerScript and
 * hands control to the multiplayer manager if one exists, otherwise to the single-player one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameSceneScript : MonoBehaviour
{
    public Text audioText;

    public GameObject joystick;
    public GameObject gunsListener;
    public Button pauseButton;

    void Start()
    {
        if (SoundsScript.instance.audioOn == true)
            audioText.text = "AUDIO : ON";
        else
            audioText.text = "AUDIO : OFF";
    }

    public void resumeGame()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);
        gameObject.SetActive(false);

        joystick.GetComponent<JoystickScript>().canBeUsed = true;
        GunsScript.ins.canShot = true;
        pauseButton.gameObject.SetActive(true);
        // Time scale 1 lets deltaTime-based movement and WaitForSeconds run again.
        Time.timeScale = 1f;
    }

    public void audioOnOff()
    {
        if (SoundsScript.instance.audioOn == true)
        {
            audioText.text = "AUDIO : OFF";
            SoundsScript.instance.audioOn = false;
            SoundsScript.instance.StopSound(SoundType.GameScene, true);
        }
        else
        {
            audioText.text = "AUDIO : ON";
            SoundsScript.instance.audioOn = true;
            SoundsScript.instance.PlaySound(SoundType.GameScene);
            SoundsScript.instance.PlaySound(SoundType.Click);
        }
    }

    public void quit()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);

        ManagerScript.ins.iQuitFromGame = true;

        // When GameManagerScript.instance is null, the single-player instance is used; the time
        // scale is reset first so the next scene starts with time running.
        if (GameManagerScript.instance != null)
        {
            GameManagerScript.instance.QuitGame();
        }
        else
        {
            Time.timeScale = 1f;
            SinglePlayerScript.instance.QuitGame();
        }
    }
}
