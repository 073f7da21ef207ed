/*
 * One friend's row, showing online or offline with a sprite and an invite toggle that is hidden
 * while offline. Toggle changes are reported to InitializationFriendsScript under the upper-cased
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendLineScript : MonoBehaviour {

	public Text friendName;
	public Sprite red;
	public Sprite green;
	public Image friendStatus;
	public Toggle toggle;
	public bool isOnline;
	public bool iAmInvited;
	void Start()
	{
		if (!isOnline) {
			ChangeStatusTo (false);
		}
	}
	public void ToogleSwitchTo(bool x)
	{
		iAmInvited = x;
		if (x) {
			InitializationFriendsScript.instance.AddToInvitedFriends (friendName.text.ToUpper ());
		} 
		else 
		{
			InitializationFriendsScript.instance.RemoveInvitedFriend (friendName.text.ToUpper ());
		}
	}
	public void ChangeStatusTo(bool status)
	{
		isOnline = status;
		toggle.interactable = status;
		toggle.gameObject.SetActive (status);
		if (status) {
			friendStatus.sprite = green;
			return;
		}
		// Going offline forces the toggle off before the row is marked red.
		toggle.isOn = false;
		friendStatus.sprite = red;
	}
}
