/*
 * Keeps one persistent sound player across scenes that plays effects and switches between two
 * music tracks. Switching tracks starts the requested one and fades the other out. StopSound
 * either stops a track at once or records a start time and flag, and Update then lowers that
 * track's volume each frame until it stops. The on/off setting is saved under the "Audio"
 * preference.
 */
using UnityEngine;

public class SoundsScript : MonoBehaviour {


	
	[HideInInspector]
	public static SoundsScript instance;
	public AudioSource clickSound,laserSound,bombSound,tankHitSound, background_1, gameScene;
	private bool _audioOn = true; //says if the audio is on

	private bool _stopBackgroundMusicLerp = false; //says if the lerping between background music is enabled
	private bool _stopGameSceneMusicLerp = false; //says if the lerping between game scene music is enabled
	private float _backgroundMusicStartTime =0; //the background music  start time (used for lerping values)
	private float _gameSceneMusicStartTime = 0; //the game scene music start time (used for lerping values)


	/// <summary>
	/// Setting this also saves 1 or 0 under "Audio", so the choice survives restarts.
	/// </summary>
	public bool audioOn
	{

	
		get{
			return _audioOn;
		}
		set{
			if(value==true)
				PlayerPrefs.SetInt("Audio",1);
			else
				PlayerPrefs.SetInt("Audio",0);
			_audioOn=value;
		}

	}

	void Awake(){
		
		// The first instance survives scene loads; a later copy destroys its own object.
		if(instance==null)
		{
			DontDestroyOnLoad(gameObject);
			instance=this;
		}
		else if(instance!=null)
			Destroy(gameObject);
		
		// A missing preference defaults to 1, so audio starts on.
		if(PlayerPrefs.GetInt("Audio",1)==1)
			audioOn=true;
		else
			audioOn=false;

	}

	//public methods

	//PURPOSE: to play the specified sound
	//PARAMETERS: soundType - the sound to be played
	public void PlaySound(SoundType soundType){
		// When audio is off nothing plays, but StopSound below is not gated by this flag.
		if(!audioOn)
			return;

		switch (soundType) {
		case SoundType.Click:
			clickSound.Play (); 
			break;
		case SoundType.Laser:
			laserSound.Play ();
			break;
		case SoundType.Bomb:
			bombSound.Play();
			break;
		case SoundType.TankHit:
			tankHitSound.Play();
			break;
		case SoundType.Background_1: //start playing background music and fade gameScene if it is playing
			// Fades the game scene track instead of cutting it, so the two tracks overlap briefly.
			StopSound(SoundType.GameScene, false);
			
			// A fade still under way from an earlier switch is called off at full volume.
			_stopBackgroundMusicLerp=false;
			background_1.volume=0.38f;
			// Playing again while already playing would restart the track from the beginning.
			if(!background_1.isPlaying)
				background_1.Play();
			break;
		case SoundType.GameScene: // start playing game scene and fade background_1 if  it is playing
			StopSound(SoundType.Background_1,false);
			_stopGameSceneMusicLerp=false;
			gameScene.volume=0.15f;
			if(!gameScene.isPlaying)
				gameScene.Play();
			break;
		default:
			break;
		}

	}

	//PURPOSE: to stop the specified sound
	//PARAMETERS: soudType- the sound to be stopped
	//rightNow - if the music should stop instantly or the function should FADE IT OUT gradually ( available only for background_1 and game scene)
	public void StopSound(SoundType soundType, bool rightNow = false){

		switch (soundType) {
		case SoundType.Click:
			clickSound.Stop (); 
			break;
		case SoundType.Laser:
			laserSound.Stop ();
			break;
		case SoundType.Bomb:
			bombSound.Stop();
			break;
		case SoundType.TankHit:
			tankHitSound.Stop();
			break;
		case SoundType.Background_1:
			if(rightNow)
			{
				background_1.Stop();
				// Restores the full level so the next Play is not silent after a partial fade.
				background_1.volume=0.38f;

			}
			else
			{
				_backgroundMusicStartTime=Time.time;
				_stopBackgroundMusicLerp=true;
				
			}
			break;
		case SoundType.GameScene:
			if(rightNow)
			{
				gameScene.Stop();
				gameScene.volume=0.15f;
			}
			else
			{
				_gameSceneMusicStartTime=Time.time;
				_stopGameSceneMusicLerp=true;
				
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Each active fade computes progress from elapsed time, not frame count, so its length is
	/// independent of frame rate.
	/// </summary>
	void Update(){
		////////////background////////////////////
		if(_stopBackgroundMusicLerp)
		{
			float duration=Time.time-_backgroundMusicStartTime;
			// Background fades over 2 seconds: after 1 second the value is 0.5 and the volume
			// 0.19.
			float percentageComplete=duration/2f;
			background_1.volume=Mathf.Lerp(0.38f,0f,percentageComplete);
			// Mathf.Lerp clamps the fraction, so volume stays at 0 until this stop runs.
			if(percentageComplete>=1){
				background_1.Stop();
				_stopBackgroundMusicLerp=false;
				background_1.volume=0.38f;
			}
			
		}

		//////////////gameScene/////////////////

		if(_stopGameSceneMusicLerp)
		{
			float duration=Time.time-_gameSceneMusicStartTime;
			// Game scene fades over 1 second from 0.15 to 0.
			float percentageComplete=duration/1f;
			gameScene.volume=Mathf.Lerp(0.15f,0f,percentageComplete);
			if(percentageComplete>=1){
				gameScene.Stop();
				_stopGameSceneMusicLerp=false;
				gameScene.volume=0.15f;
			}
			
		}
	}
}
