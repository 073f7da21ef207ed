/*
 * Controls a single popup that slides in and out through an Animator bool and shows one panel at a
 * time: a plain message, an error with retry, login, choose-username or logout confirmation. Each
 * Show method first calls HideAll, then enables its own panel. ClosePopup hides the backdrop,
 * restores the login and register prompts and empties both inputs for the next opening.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupScript : MonoBehaviour
{
    public GameObject semitransparentBackground;
    public Text message;
    public Text errorMessageWithRetryText;
    public GameObject errorMessageWithRetry;

    [Header("Login Fields")]
    public Text userNameChoosen;
    public Text loginErrorText;
    public Text registerErrorText;
    public GameObject login;
    public GameObject loginGroup;
    public GameObject registerGroup;
    public GameObject chooseUserNameField;
    public GameObject loginFacebookButton;
    public GameObject doneButton;
    public GameObject logoutConfirm;

    public InputField loginUsername;
    public InputField registerUsername;

    Animator thisAnimator;

    void Start()
    {
        // Cached in Start, so OpenPopup and ClosePopup need Start to have run.
        thisAnimator = GetComponent<Animator>();
    }

    public void OpenPopup()
    {
        semitransparentBackground.SetActive(true);
        thisAnimator.SetBool("down", true);
    }

    public void ClosePopup()
    {
        semitransparentBackground.SetActive(false);
        thisAnimator.SetBool("down", false);
        loginErrorText.text = "WELCOME!\nPLEASE LOGIN TO KEEP YOUR GAME SAVE UP TO DATE!";
        registerErrorText.text = "PLEASE COMPLETE ALL FIELDS\nAND USE AN VALID EMAIL ADDRESS\n(NECESSARY FOR ACTIVATION)";
        loginUsername.text = registerUsername.text = string.Empty;
    }

    /// <summary>
    /// Hides every panel that a Show method enables; the inner login, username and button objects
    /// are set by ShowLogin and ShowChooseUsername instead.
    /// </summary>
    public void HideAll()
    {
        message.gameObject.SetActive(false);
        errorMessageWithRetry.SetActive(false);
        loginGroup.SetActive(false);
        registerGroup.SetActive(false);
        logoutConfirm.SetActive(false);
    }

    public void ShowMessage(string _message)
    {
        HideAll();
        message.text = _message.ToUpper();
        message.gameObject.SetActive(true);
    }

    public void ShowError(ErrorType error)
    {
        // None changes nothing. Login failures only rewrite the prompt text and leave the current
        // panel open. Connection and server errors replace every panel with the retry message.
        switch (error)
        {
            case ErrorType.None:
                break;
            case ErrorType.NoUser:
            // Both cases share one message, so the text does not tell which field was wrong.
            case ErrorType.IncorrectPassword:
                loginErrorText.text = "INVALID USERNAME OR PASSWORD";
                break;
            case ErrorType.NoDatabaseConnection:
                HideAll();
                errorMessageWithRetryText.text = "DATABASE CONNECTION FAILED!\n\nPLEASE TRY AGAIN!";
                errorMessageWithRetry.SetActive(true);
                break;
            case ErrorType.NoPhoton:
                HideAll();
                errorMessageWithRetryText.text = "SERVER CONNECTION FAILED!\n\nPLEASE TRY AGAIN!";
                errorMessageWithRetry.SetActive(true);
                break;
            case ErrorType.PhotonFull:
                HideAll();
                errorMessageWithRetryText.text = "WE'RE SORRY , BUT OUR SERVERS\n\nARE FULL!\n\n\n\nPLEASE TRY AGAIN!";
                errorMessageWithRetry.SetActive(true);
                break;
            case ErrorType.NoInternet:
                HideAll();
                errorMessageWithRetryText.text = "NO INTERNET CONNECTION\n\nOR IS WEAK!\n\n\n\nPLEASE TRY AGAIN!";
                errorMessageWithRetry.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Shows the login form inside loginGroup and hides the username chooser and done button; the
    /// prompt text is left as last set.
    /// </summary>
    public void ShowLogin()
    {
        HideAll();
        loginGroup.SetActive(true);
        login.SetActive(true);
        loginErrorText.enabled = true;
        chooseUserNameField.SetActive(false);
        loginFacebookButton.SetActive(true);
        doneButton.SetActive(false);
    }

    /// <summary>
    /// Reuses loginGroup but swaps the form for the username field and done button, and replaces
    /// the prompt.
    /// </summary>
    public void ShowChooseUsername()
    {
        HideAll();
        loginGroup.SetActive(true);
        login.SetActive(false);
        loginErrorText.text = "PLEASE CHOOSE A USERNAME";
        chooseUserNameField.SetActive(true);
        doneButton.SetActive(true);
    }

    public void ShowConfirmLogout()
    {
        HideAll();
        logoutConfirm.SetActive(true);
    }

    /// <summary>
    /// Upper-cases the input field named by the key; keys other than the three listed are ignored.
    /// </summary>
    public void UpperCaseInputField(string s)
    {
        switch (s)
        {
            case "USERNAME":
                chooseUserNameField.GetComponent<InputField>().text = chooseUserNameField.GetComponent<InputField>().text.ToUpper();
                break;
            case "LOGIN_USERNAME":
                loginUsername.text = loginUsername.text.ToUpper();
                break;
            case "REGISTER_USERNAME":
                registerUsername.text = registerUsername.text.ToUpper();
                break;
        }
    }
}
