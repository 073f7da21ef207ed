/*
 * Starts Unity Ads for the current platform's game ID and shows video ads. The static ins is set
 * in Awake. Start runs the setup, and PlayVideo calls Start again whenever an ad can't be shown
 * yet.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour
{
	public static UnityAds ins;

	[SerializeField]
	private string iosGameId;

	[SerializeField]
	private string androidGameId;

	[SerializeField]
	private bool enableTestMode;

	private void Awake()
	{
		ins = this;
	}

	private void Start()
	{
        // Every platform other than iPhone uses the Android ID. Each guard below exits without
        // initializing, so a later PlayVideo call retries.
        string gameId = Application.platform == RuntimePlatform.IPhonePlayer ? iosGameId : androidGameId;
        
        if (string.IsNullOrEmpty(gameId))
		{
			MyDebug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
			return;
		}
		if (!Advertisement.isSupported)
		{
			MyDebug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
			return;
		}
		if (Advertisement.isInitialized)
		{
			MyDebug.Log("Unity Ads is already initialized.");
			return;
		}
		MyDebug.Log(string.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.", gameId, enableTestMode ? "enabled" : "disabled"));
		Advertisement.Initialize(gameId, enableTestMode);
	}

	public bool RewardVideoAvailable()
	{
		return Advertisement.isInitialized && Advertisement.isReady("rewardedVideo");
	}

	/// <summary>
	/// Returns true only when Show was called, and only then will callback receive the result. A
	/// false return means setup was retried instead.
	/// </summary>
	public bool PlayVideo(Action<ShowResult> callback, bool rewardVideo = false)
	{
		string placementId = (rewardVideo ? "rewardedVideo" : null);
		if (!Advertisement.isInitialized || !Advertisement.IsReady(placementId))
		{
			Start();
			return false;
		}
		ShowOptions showOptions = new ShowOptions();
		showOptions.resultCallback = callback;
		Advertisement.Show(placementId, showOptions);
		return true;
	}
}
