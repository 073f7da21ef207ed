/*
 * Lets the player choose a Photon Cloud region from a set of toggles and restarts the game in that
 * region. Start marks the toggle for the region in effect, and SelectRegion keeps one toggle on as
 * the player clicks. On close, a changed choice opens a confirm or back panel. Confirm disconnects
 * Photon and chat, then OnDisconnectedFromPhoton turns the chosen toggle into a region code,
 * stores it in UserData.CURRENT_REGION and reloads FirstScene. The `callbacksToSkip` counter lets
 * CloseAndApplyButtonPressed reset the toggles without SelectRegion acting on those changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChooseRegionScript : MonoBehaviour {
    /// <summary>
    /// Each region object here must carry a Toggle, because the code reads and sets `isOn` through
    /// GetComponent on whichever one is selected. `reg_auto` stands for no fixed region.
    /// </summary>
    public GameObject reg_auto;
    public GameObject reg_asia;
    public GameObject reg_australia;
    public GameObject reg_europa;
    public GameObject reg_japonia;
    public GameObject reg_us;
    public GameObject reg_canada;
    public GameObject reg_india;
    public GameObject reg_korea;
    public GameObject reg_southAmerica;
    public GameObject reg_usw;

    public GameObject regionListHolder;
    public GameObject buttonsHolder;
    public GameObject closeButton;
    /// <summary>
    /// CloseAndApplyButtonPressed sets this to 2. While it is above zero, each SelectRegion call
    /// only lowers it by one and does nothing else.
    /// </summary>
    int callbacksToSkip;//pentru evitarea updatarii la incercarea de activare a regiunii curente
    /// <summary>
    /// `currentRegion` is the region in effect when Start ran. `currentSelection` is the pending
    /// choice, and it is what confirm applies.
    /// </summary>
    GameObject currentRegion;
    [HideInInspector]
    public GameObject currentSelection;

    void Start()
    {
        if (PhotonNetwork.PhotonServerSettings.HostType == ServerSettings.HostingOption.PhotonCloud)
        {
            currentRegion = reg_auto;
            // A preferred region with no case below leaves `reg_auto` in place.
            switch (PhotonNetwork.PhotonServerSettings.PreferredRegion)
            {
                case CloudRegionCode.asia:
                    currentRegion = reg_asia;
                    break;
                case CloudRegionCode.au:
                    currentRegion = reg_australia;
                    break;
                case CloudRegionCode.eu:
                    currentRegion = reg_europa;
                    break;
                case CloudRegionCode.jp:
                    currentRegion = reg_japonia;
                    break;
                case CloudRegionCode.us:
                    currentRegion = reg_us;
                    break;
                case CloudRegionCode.cae:
                    currentRegion = reg_canada;
                    break;
                case CloudRegionCode.@in:
                    currentRegion = reg_india;
                    break;
                case CloudRegionCode.kr:
                    currentRegion = reg_korea;
                    break;
                case CloudRegionCode.sa:
                    currentRegion = reg_southAmerica;
                    break;
                case CloudRegionCode.usw:
                    currentRegion = reg_usw;
                    break;
            }
        }
        else
        {
            currentRegion = reg_auto;
        }
        // The starting selection matches the active region, so closing at once with no change just
        // hides the panel.
        currentSelection = currentRegion;
        currentRegion.GetComponent<Toggle>().isOn = true;
    }
    void OnEnable()
    {
        // Reopening the panel drops any selection left from an earlier visit that was never
        // confirmed.
        currentSelection = currentRegion;
    }
    public void SelectRegion(GameObject reg)
    {
        if (callbacksToSkip > 0)
        {
            callbacksToSkip--;
            return;
        }

        // Clicking another toggle, for example Europe while Auto is on, turns Auto off and makes
        // Europe the selection. Clicks on the toggle already selected, or clicks that turn a
        // toggle off, change nothing.
        if (reg != currentSelection && reg.GetComponent<Toggle>().isOn)
        {
            currentSelection.GetComponent<Toggle>().isOn = false;
            reg.GetComponent<Toggle>().isOn = true;
            currentSelection = reg;
        }
    }
    public void CloseAndApplyButtonPressed()
    {
        // The toggles go back to the active region, but `currentSelection` keeps the new choice.
        // The confirm or back panel acts on that choice.
        if (currentSelection != null && currentSelection != currentRegion)
        {
            closeButton.SetActive(false);
            regionListHolder.SetActive(false);
            buttonsHolder.SetActive(true);
            // Two matches the two toggle assignments just below, so SelectRegion ignores the
            // changes they cause.
            callbacksToSkip = 2;
            currentSelection.GetComponent<Toggle>().isOn = false;
            currentRegion.GetComponent<Toggle>().isOn = true;
        }
        else
        {
            gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// An `x` of 0 means back and 1 means confirm; SelectRegion does nothing for any other value.
    /// </summary>
    public void ConfirmOrBackButtonPressed(int x)
    {
        if (x == 0)//back
        {
            currentSelection = currentRegion;
            buttonsHolder.SetActive(false);
            regionListHolder.SetActive(true);
            closeButton.SetActive(true);
        }
        else if (x == 1)//confirm
        {
            // When the peer is already disconnected, no disconnect callback will come, so the
            // region change is applied directly.
            if (PhotonNetwork.networkingPeer.PeerState != ExitGames.Client.Photon.PeerStateValue.Disconnected)
            {
                PhotonNetwork.Disconnect();
            }
            else
            {
                OnDisconnectedFromPhoton();
            }

            if (FriendInvitationScript.instance.chatClient != null)
            {
                FriendInvitationScript.instance.chatClient.Disconnect();
            }

        }



    }
    void OnDisconnectedFromPhoton()
    {
        // `reg_auto`, or an unmatched selection, keeps `none`, which is stored as "NONE".
        // `reg_europa`, for example, gives `eu` and then "EU".
        CloudRegionCode actualRegionCode = CloudRegionCode.none;
        if (currentSelection == reg_asia)
        {
            actualRegionCode = CloudRegionCode.asia;
        }
        else if (currentSelection == reg_australia)
        {
            actualRegionCode = CloudRegionCode.au;
        }
        else if (currentSelection == reg_europa)
        {
            actualRegionCode = CloudRegionCode.eu;
        }
        else if (currentSelection == reg_japonia)
        {
            actualRegionCode = CloudRegionCode.jp;
        }
        else if (currentSelection == reg_us)
        {
            actualRegionCode = CloudRegionCode.us;
        }
        else if (currentSelection == reg_canada)
        {
            actualRegionCode = CloudRegionCode.cae;
        }
        else if (currentSelection == reg_india)
        {
            actualRegionCode = CloudRegionCode.@in;
        }
        else if (currentSelection == reg_korea)
        {
            actualRegionCode = CloudRegionCode.kr;
        }
        else if (currentSelection == reg_southAmerica)
        {
            actualRegionCode = CloudRegionCode.sa;
        }
        else if (currentSelection == reg_usw)
        {
            actualRegionCode = CloudRegionCode.usw;
        }

        // The saved best-region and ping entries are removed so that the next connection does not
        // reuse a region picked before.
        PlayerPrefs.DeleteKey("PUNCloudBestRegion");
        PlayerPrefs.DeleteKey("BestPingIp");
        UserData.CURRENT_REGION = actualRegionCode.ToString().ToUpper();
        SceneManager.LoadScene("FirstScene");
    }
}
