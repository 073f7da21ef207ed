/*
 * Opens the in-game menu when this button is clicked. It turns off joystick input and shooting,
 * hides the button itself, and freezes time only in single-player mode.
 */
using UnityEngine;

public class ButtonMenuScript : MonoBehaviour
{
    public GameObject joystick;
    public GameObject menu;
    public GameObject gunsListener;

    private JoystickScript joystickScript;

    // Use this for initialization
    void Start()
    {
        joystickScript = joystick.GetComponent<JoystickScript>();
    }

    public void OnClick()
    {
        SoundsScript.instance.PlaySound(SoundType.Click);

        joystickScript.canBeUsed = false;
        GunsScript.ins.canShot = false;

        menu.SetActive(true);
        this.gameObject.SetActive(false);

        if (ManagerScript.ins.isSinglePlayerMode)
        {
            Time.timeScale = 0f;
        }
    }
}
