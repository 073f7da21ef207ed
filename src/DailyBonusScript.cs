/*
 * Runs a timed reward box that can be opened once per cooldown, and earlier by watching a rewarded
 * video. A coroutine started in Start reads the last open time from PlayerPrefs and updates the
 * label until the box is ready, then sets isDone and adds a glow. Redeem either plays a video,
 * whose callback grants the reward, or grants it at once when the box is ready. Granting saves the
 * current time and restarts the countdown, so the shared isDone flag and coroutine handle are
 * always reset together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class DailyBonusScript : MonoBehaviour {

	[Header("Set negative numbers for days or positive numbers for hours")]
	public int countTime;
	public int boxNumber;
	public Text text;
	public GameObject videoIcon;
	bool isDone;
	GameObject lightEffect;
	System.DateTime _lastOpenDate;
	Coroutine _countDown;

	/// <summary>
	/// Stored per boxNumber as six pipe-separated fields; with no saved value a fixed past default
	/// is used, so a new box starts out ready.
	/// </summary>
	System.DateTime LastOpenDate
	{
		get{
			string[] dateStr = PlayerPrefs.GetString("LastOpenTime" + boxNumber, "2017|01|06|18|09|00").Split('|');
			return new System.DateTime(int.Parse(dateStr[0]), int.Parse(dateStr[1]), int.Parse(dateStr[2]), int.Parse(dateStr[3]), int.Parse(dateStr[4]), int.Parse(dateStr[5]));
		}
		set{
			string str = value.Year + "|" + value.Month + "|" + value.Day + "|" + value.Hour + "|" + value.Minute + "|" + value.Second;
			PlayerPrefs.SetString("LastOpenTime" + boxNumber, str);
		}
	}

	void Start () {
		_countDown = StartCoroutine(CountDown());

	}

	/// <summary>
	/// Before the cooldown ends, this only plays a video, with one ad network as a fallback for the
	/// other; the reward comes later from HandleShowResult.
	/// </summary>
	public void Redeem(){
		if (!isDone) {
			bool state;

			if(UserData.ins.ShouldEntryUnityReward)
			{
				state = UnityAds.ins.PlayVideo(HandleShowResult, true);
				
				if(!state)
				{
					state = AdMobAds.ins.ShowRewardBasedVideo(HandleShowResult);
				}
				
			}
			else
			{
				state = AdMobAds.ins.ShowRewardBasedVideo(HandleShowResult);
				
				if(!state)
				{
					state = UnityAds.ins.PlayVideo(HandleShowResult, true);
				}
			}
			
		}
		else{
			ShowReward ();
		}
	}

	void ShowReward(){
		
		LastOpenDate = System.DateTime.Now;

		Destroy (lightEffect);

		GetComponent<Animator> ().SetBool ("scaleEffect", false);

		GameObject box = Instantiate (Resources.Load<GameObject> ("BoxReward"));
		box.transform.SetParent (InitializationMenuScript.ins.canvas.transform);
		box.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, 0, 150);
		box.GetComponent<RectTransform>().offsetMax = new Vector2(10, 10);
		box.GetComponent<RectTransform>().offsetMin = new Vector2(-10, -10);
		box.transform.localScale = Vector3.one;
		
		int coins;
		
		// Hour boxes scale with the wait; int Random.Range excludes the max, so countTime 4 gives
		// 30 to 479 coins, and day boxes give 300 to 1199.
		if(countTime > 0)
			coins = Random.Range (30 * 1, 40 * 3 * countTime);
		else
			coins = Random.Range (300, 1200);
		
		// The database value is computed from the balance before AdditiveCoins adds the same
		// amount locally.
		DatabaseConnectionScript.ins.UpdateCoins (UserData.ins.GetCoins () + coins);
		UserData.ins.AdditiveCoins (coins);
		box.transform.GetChild (2).GetComponent<Text> ().text = "CONGRATULATIONS!\n\nYOU WON "+coins;
		box.transform.GetChild (3).GetComponent<Button>().onClick.AddListener( () => {
			Destroy(box);
		});

		InitializationMenuScript.ins.coinsText.text = string.Empty + UserData.ins.GetCoins ();

		// Restarting makes CountDown reread LastOpenDate, now the current time, and clears isDone.
		StopCoroutine (_countDown);
		_countDown = StartCoroutine (CountDown());
	}

	/// <summary>
	/// Callback for both ad networks; only a finished video grants coins, and every result
	/// reconnects services.
	/// </summary>
	void HandleShowResult (ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			MyDebug.Log("Video completed.");
			ShowReward();
			AdMobAds.ins.RequestRewardBasedVideo();
			break;
		case ShowResult.Skipped:
			MyDebug.LogWarning("Video was skipped.");
			break;
		case ShowResult.Failed:
			MyDebug.LogError("Video failed to show.");
			break;
		}
		
		StartCoroutine(ConnectionScript.ins.ReconnectToAllServices());
	}

	IEnumerator CountDown(){

		isDone = false;
		GetComponent<Button> ().interactable = false;

		if (videoIcon != null) {
			videoIcon.SetActive(false);
		}
		
		// Cached once per run, so a new open time needs a restarted coroutine.
		_lastOpenDate = LastOpenDate;

		System.TimeSpan totalWaitTime;

		if (countTime > 0)
			totalWaitTime = new System.TimeSpan (countTime, 0, 0);
		else
			totalWaitTime = new System.TimeSpan (countTime * 24, 0, 0);

		// Only the sign of countTime picks a loop; at zero neither runs and the button stays
		// disabled.
		while (countTime > 0) {

			System.TimeSpan difference = System.DateTime.Now.Subtract (_lastOpenDate);
			System.TimeSpan remainingTime = totalWaitTime.Subtract (difference);

			if (remainingTime.TotalDays >= 0 &&
			   remainingTime.TotalHours >= 0 &&
			   remainingTime.TotalMinutes >= 0 &&
			   remainingTime.TotalSeconds >= 0) {

				int min = remainingTime.Minutes;
				int sec = remainingTime.Seconds;

				string _min = min > 9 ? min.ToString () : "0" + min.ToString ();
				string _sec = sec > 9 ? sec.ToString () : "0" + sec.ToString ();

				// Example: 2h 5m 7s left shows "2:05:07".
				text.text = string.Empty + remainingTime.Hours + ":" + _min + ":" + _sec;

				bool videoAvailable;

				if(UserData.ins.ShouldEntryUnityReward)
				{
					videoAvailable = UnityAds.ins.RewardVideoAvailable();
					
					if(!videoAvailable)
					{
						videoAvailable = AdMobAds.ins.RewardVideoAvailable;
					}
					
				}
				else
				{
					videoAvailable = AdMobAds.ins.RewardVideoAvailable;
					
					if(!videoAvailable)
					{
						videoAvailable = UnityAds.ins.RewardVideoAvailable();
					}
				}
				
				// While waiting, the button is enabled only when a video can be shown, which lets
				// Redeem skip the wait.
				if (videoAvailable) {
					text.text += "\n\nOR\n\n\n";

					if(videoIcon!=null){
						videoIcon.SetActive(true);
					}
					
					GetComponent<Button> ().interactable = true;
					GetComponent<Image> ().color = new Color (0.78431374f, 0.78431374f, 0.78431374f, 0.50196075f);
				} else {
					if(videoIcon!=null){
						videoIcon.SetActive(false);
					}
				}
				
			} else {
				isDone = true;
				GetComponent<Button> ().interactable = true;
                text.text = string.Empty;
                if (videoIcon != null)
                {
                    videoIcon.SetActive(false);
                }
                AddLightEffect ();
				yield break;
				
			}
			yield return new WaitForSeconds (1);
		}

		while (countTime < 0) {
			// Day boxes compare calendar dates, so they reopen after local midnight however many
			// days were set, polling every 10 seconds.
			if(System.DateTime.Now.Date > _lastOpenDate.Date)
			{
				isDone = true;
				GetComponent<Button> ().interactable = true;
				text.text = string.Empty;
				AddLightEffect ();
				yield break;
				
			}
			else text.text = "BACK TOMMOROW";

			yield return new WaitForSeconds (10);
		}

	}

	/// <summary>
	/// This restores the pulse animation when a ready box is shown again, or restarts the countdown
	/// that hiding the box stopped.
	/// </summary>
	void OnEnable(){
		// OnEnable runs before Start, so on the first enable _countDown is still null and Start
		// launches the coroutine instead.
		if (isDone)
			GetComponent<Animator> ().SetBool ("scaleEffect", true);
		else if (_countDown != null)
			_countDown = StartCoroutine(CountDown());
	}

	void AddLightEffect(){
		var obj = Resources.Load<GameObject> ("BoxLightEffect");
		lightEffect = Instantiate (obj);
		lightEffect.transform.SetParent(transform.parent);
		// Placed first under the shared parent so it draws behind the box; ShowReward destroys it
		// through the stored reference.
		lightEffect.transform.SetAsFirstSibling();
		lightEffect.transform.localPosition = new Vector3 (0, 0, 1280);
		lightEffect.transform.localScale = new Vector3 (12, 12, 100);
		GetComponent<Animator> ().SetBool ("scaleEffect", true);
	}
}
