/*
 * Fills an achievements screen from the progress held in AchievementsScript.ins and UserData.ins,
 * and pays out coins when the player redeems one. Start picks a background for the screen size,
 * then refreshes all nineteen rows through UpdateAchievement, which also counts finished ones.
 * RedeemAchievement, keyed by a lower-case name, advances the stored level and builds a state
 * string. It sends that string and the new coin total to DatabaseConnectionScript.ins, updates the
 * local coins and redraws the row. Eleven achievements are one-shot, with single-digit flags in
 * achsCurrentLevels; the other eight step through lists of tiers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitializationAchievementsScript : MonoBehaviour {

	/// <summary>
	/// Label for the completed count. UpdateAchievement rewrites it on every call, so a redeem
	/// updates it without Start running again.
	/// </summary>
	public Text completedText;
	/// <summary>
	/// Must carry a SpriteRenderer, whose sprite and scale Start sets once.
	/// </summary>
	public GameObject background;

	// first
	public Achievement _achThePreparator;

	// second
	public Achievement _achTheRookie;
	
	// third
	public Achievement _achVictory;

	// fourth
	public Achievement _achTheImmortal;

	// fifth
	public Achievement _achSwitcherinho;

	// sixth
	public Achievement _achTwoInOne;

	// seventh
	public Achievement _achKamikaze;

	// eighth
	public Achievement _achWhosYourDaddy;

	// ninth
	public Achievement _achSharing;

	// tenth
	public Achievement _achJustABadDay;

	// eleventh
	public Achievement _achOnTheEdge;

	// multi levels
	public Achievement _levelAch;
	/// <summary>
	/// Like _levelAch above, these rows show whichever tier of a list the stored level points at,
	/// rather than one fixed achievement.
	/// </summary>
	public Achievement _theRespected;
	public Achievement _achUndefeatable;

	/// <summary>
	/// Rows for the tiered win, kill, rocket, laser and bomb achievements. With the eleven one-shot
	/// rows and the three above, they make up the nineteen in the completed count.
	/// </summary>
	public Achievement _winAch;
	public Achievement _killAch;
	public Achievement _rocketAch;
	public Achievement _laserAch;
	public Achievement _bombAch;

	/// <summary>
	/// Number of UpdateAchievement calls that found their achievement finished; it is only ever
	/// incremented and is never reset while this component lives.
	/// </summary>
	private int finished = 0;

	void Start () {
		// Screens whose shorter side is over 750 pixels use the plain sprite name; all others get
		// the 750 suffix. For example, 1080x1920 gives an empty suffix, while 720x1280, or exactly
		// 750, gives "750".
		string resolutionValue = Mathf.Min(Screen.width, Screen.height) > 750 ? string.Empty : "750";
		if(string.IsNullOrEmpty(resolutionValue))
		{
			// The full-size sprite is drawn at its natural scale.
			background.transform.localScale = Vector3.one;
		}
		else
		{
			// The smaller sprite is scaled up evenly in x and y, with z left at 1.
			background.transform.localScale = new Vector3(1.534f, 1.534f, 1.0f); 
		}

		// Loads Backgrounds/BackgroundMainMenu or Backgrounds/BackgroundMainMenu750 from a
		// Resources folder. Resources.Load returns null when the asset is absent, which leaves the
		// renderer with no sprite.
		background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Backgrounds/BackgroundMainMenu" + resolutionValue);

		// first
		UpdateAchievement(AchEnum.ThePreparator);
		
		// second
		UpdateAchievement(AchEnum.TheRookie);
		
		// third
		UpdateAchievement(AchEnum.Victory);
		
		// fourth
		UpdateAchievement(AchEnum.TheImmortal);
		
		// fifth
		UpdateAchievement(AchEnum.Switcherinho);
		
		// sixth
		UpdateAchievement(AchEnum.TwoInOne);
		
		// seventh
		UpdateAchievement(AchEnum.Kamikaze);
		
		// eighth
		UpdateAchievement(AchEnum.WhosYourDaddy);
		
		// ninth
		UpdateAchievement(AchEnum.Sharing);
		
		// tenth
		UpdateAchievement(AchEnum.JustABadDay);
		
		// eleventh
		UpdateAchievement(AchEnum.OnTheEdge);

		// levels
		UpdateAchievement(AchEnum.Level);
		UpdateAchievement(AchEnum.TheRespected);
		UpdateAchievement(AchEnum.Undefeatable);

		UpdateAchievement(AchEnum.Win);
		UpdateAchievement(AchEnum.Kill);
		UpdateAchievement(AchEnum.Rocket);
		UpdateAchievement(AchEnum.Laser);
		UpdateAchievement(AchEnum.Bomb);

		// Each UpdateAchievement call has already written this label, so this repeats the final
		// count once all nineteen rows are drawn.
		completedText.text = "COMPLETED : " + finished + "/19";
	}

	/// <summary>
	/// Plays the click sound, then loads MenuScene by name, so that scene must be listed in the
	/// build settings.
	/// </summary>
	public void BackToMenu()
	{
		SoundsScript.instance.PlaySound(SoundType.Click);
		SceneManager.LoadScene("MenuScene");
	}

	/// <summary>
	/// Called with the key of a row whose redeem button is shown; a key not listed below matches no
	/// case and does nothing. Every case takes the current coins plus the completed tier's reward,
	/// sends that total with the state string, then stores it locally and redraws the row.
	/// </summary>
	public void RedeemAchievement(string ach)
	{
		switch(ach)
		{
		// first
		case "preparator":
		{
			// Setting the flag to '2' is what marks a one-shot achievement done, because
			// UpdateAchievement treats any stored level above 1 as finished. It must be written
			// before the string below is built, since that string is read from this array.
			AchievementsScript.ins.achsCurrentLevels[0] = '2';
			
			string result = string.Empty;
			
			// The saved state is every level digit, a bar, then every progress digit. For example,
			// flags 211111111111 and values 100000000000 give "211111111111|100000000000".
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			// The total is computed before SetCoins, from the coins held before this redeem, so
			// the database and the local value receive the same number.
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achThePreparator.rewardValue;
			// The AchEnum names the achievement being redeemed, while the result string carries
			// the flags of all of them.
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.ThePreparator, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			// Redraws the row, which now counts as finished and raises the completed label by one.
			UpdateAchievement(AchEnum.ThePreparator);
		}
			break;
			
		// second
		case "rookie":
		{
			// Each one-shot case writes its own fixed index, from 0 for preparator to 10 for
			// ontheedge, and reads the reward from the matching AchievementsScript.ins field.
			AchievementsScript.ins.achsCurrentLevels[1] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achTheRookie.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.TheRookie, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.TheRookie);
		}
			break;
			
		// third
		case "victory":
		{
			AchievementsScript.ins.achsCurrentLevels[2] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achVictory.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Victory, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Victory);
		}
			break;
			
		// fourth
		case "immortal":
		{
			AchievementsScript.ins.achsCurrentLevels[3] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achTheImmortal.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.TheImmortal, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.TheImmortal);
		}
			break;
			
		// fifth
		case "switcherinho":
		{
			AchievementsScript.ins.achsCurrentLevels[4] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achSwitcherinho.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Switcherinho, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Switcherinho);
		}
			break;
			
		// sixth
		case "twoinone":
		{
			AchievementsScript.ins.achsCurrentLevels[5] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achTwoInOne.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.TwoInOne, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.TwoInOne);
		}
			break;
			
		// seventh
		case "kamikaze":
		{
			AchievementsScript.ins.achsCurrentLevels[6] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achKamikaze.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Kamikaze, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Kamikaze);
		}
			break;
			
		// eighth
		case "whosyourdaddy":
		{
			AchievementsScript.ins.achsCurrentLevels[7] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achWhosYourDaddy.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.WhosYourDaddy, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.WhosYourDaddy);
		}
			break;
			
		// ninth
		case "sharing":
		{
			AchievementsScript.ins.achsCurrentLevels[8] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achSharing.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Sharing, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Sharing);
		}
			break;
			
		// tenth
		case "justabadday":
		{
			AchievementsScript.ins.achsCurrentLevels[9] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achJustABadDay.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.JustABadDay, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.JustABadDay);
		}
			break;
			
		// eleventh
		case "ontheedge":
		{
			// Index 10 is the last one-shot flag. Index 11 holds the level achievement's tier, so
			// achsCurrentLevels needs at least twelve entries.
			AchievementsScript.ins.achsCurrentLevels[10] = '2';
			
			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins._achOnTheEdge.rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.OnTheEdge, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.OnTheEdge);
		}
			break;
			
		// levels
		case "level":
		{
		 	// The level tier is a single digit at index 11, parsed from its char; for example, '3'
		 	// gives 3.
		 	int levelInt = int.Parse(AchievementsScript.ins.achsCurrentLevels[11].ToString());
			int countAchs = AchievementsScript.ins.levelAvailableAch.Count;
			// Moves to the next tier but never past countAchs + 1, the value UpdateAchievement
			// reads as all tiers done. With 5 tiers, a stored 3 becomes 4, and a stored 6 stays 6.
			levelInt = Mathf.Clamp(levelInt + 1, 1, countAchs + 1);
			
			// char.Parse accepts only a one-character string, so this works only while the new
			// level stays a single digit, that is, while levelAvailableAch has at most eight
			// entries.
			AchievementsScript.ins.achsCurrentLevels[11] = char.Parse(levelInt.ToString());

			string result = string.Empty;
			
			foreach(char c in AchievementsScript.ins.achsCurrentLevels)
				result += c;
			
			result += "|";
			
			foreach(char c in AchievementsScript.ins.achsValues)
				result += c;
			
			// levelInt - 2 is the index of the tier just completed: a stored 1 becomes 2 and pays
			// levelAvailableAch[0].
			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.levelAvailableAch[levelInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Level, result, newCoins);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Level);
		}
			break;
			
		case "respected":
		{
		 	// Tiered achievements keep their level and progress as separate fields, read through
		 	// UserData.ConvertStringToInt rather than as digits in achsCurrentLevels.
		 	int respectedInt = UserData.ConvertStringToInt(AchievementsScript.ins.respectedCurrentLevel);
			int countAchs = AchievementsScript.ins.respectedAvailableAch.Count;
			respectedInt = Mathf.Clamp(respectedInt + 1, 1, countAchs + 1);

			// The saved state is the new level, a bar, then the progress number; for example,
			// level 3 with progress 40 gives "3|40".
			string result = respectedInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.respected);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.respectedAvailableAch[respectedInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.TheRespected, result, newCoins);

			// Unlike the one-shot cases, the local level is written only after the database call,
			// from the respectedInt already computed, so the redraw below picks the next tier.
			AchievementsScript.ins.respectedCurrentLevel = UserData.ConvertIntToString((uint)respectedInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.TheRespected);
		}
			break;
			
		case "undefeatable":
		{
		 	int undefeatableInt = UserData.ConvertStringToInt(AchievementsScript.ins.undefeatableCurrentLevel);
			int countAchs = AchievementsScript.ins.undefeatableAvailableAch.Count;
			undefeatableInt = Mathf.Clamp(undefeatableInt + 1, 1, countAchs + 1);
			
			string result = undefeatableInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.undefeatable);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.undefeatableAvailableAch[undefeatableInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Undefeatable, result, newCoins);

			AchievementsScript.ins.undefeatableCurrentLevel = UserData.ConvertIntToString((uint)undefeatableInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Undefeatable);
		}
			break;

		case "win":
		{
		 	// Uses the same clamp as the level case. With 4 win tiers, a stored 4 advances to 5
		 	// and pays winAvailableAch[3], after which the row shows as done.
		 	int winInt = UserData.ConvertStringToInt(AchievementsScript.ins.winsCurrentLevel);
			int countAchs = AchievementsScript.ins.winAvailableAch.Count;
			winInt = Mathf.Clamp(winInt + 1, 1, countAchs + 1);
			
			string result = winInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.wins);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.winAvailableAch[winInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Win, result, newCoins);

			AchievementsScript.ins.winsCurrentLevel = UserData.ConvertIntToString((uint)winInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Win);
		}
			break;
			
		case "kill":
		{
		 	int killInt = UserData.ConvertStringToInt(AchievementsScript.ins.killsCurrentLevel);
			int countAchs = AchievementsScript.ins.killAvailableAch.Count;
			killInt = Mathf.Clamp(killInt + 1, 1, countAchs + 1);
			
			string result = killInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.kills);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.killAvailableAch[killInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Kill, result, newCoins);

			AchievementsScript.ins.killsCurrentLevel = UserData.ConvertIntToString((uint)killInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Kill);
		}
			break;
			
		case "rocket":
		{
		 	int rocketInt = UserData.ConvertStringToInt(AchievementsScript.ins.rocketsCurrentLevel);
			int countAchs = AchievementsScript.ins.rocketAvailableAch.Count;
			rocketInt = Mathf.Clamp(rocketInt + 1, 1, countAchs + 1);
			
			string result = rocketInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.rockets);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.rocketAvailableAch[rocketInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Rocket, result, newCoins);

			AchievementsScript.ins.rocketsCurrentLevel = UserData.ConvertIntToString((uint)rocketInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Rocket);
		}
			break;

		case "laser":
		{
		 	int laserInt = UserData.ConvertStringToInt(AchievementsScript.ins.lasersCurrentLevel);
			int countAchs = AchievementsScript.ins.laserAvailableAch.Count;
			laserInt = Mathf.Clamp(laserInt + 1, 1, countAchs + 1);
			
			string result = laserInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.lasers);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.laserAvailableAch[laserInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Laser, result, newCoins);

			AchievementsScript.ins.lasersCurrentLevel = UserData.ConvertIntToString((uint)laserInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Laser);
		}
			break;
			
		case "bomb":
		{
		 	int bombInt = UserData.ConvertStringToInt(AchievementsScript.ins.bombsCurrentLevel);
			int countAchs = AchievementsScript.ins.bombAvailableAch.Count;
			bombInt = Mathf.Clamp(bombInt + 1, 1, countAchs + 1);
			
			string result = bombInt + "|" + UserData.ConvertStringToInt(AchievementsScript.ins.bombs);

			int newCoins = UserData.ins.GetCoins() + AchievementsScript.ins.bombAvailableAch[bombInt - 2].rewardValue;
			DatabaseConnectionScript.ins.UpdateAchievementAndCoins(AchEnum.Bomb, result, newCoins);

			// The (uint) cast in each tiered case gets a value clamped to at least 1, so it never
			// sees a negative number.
			AchievementsScript.ins.bombsCurrentLevel = UserData.ConvertIntToString((uint)bombInt);
			UserData.ins.SetCoins(newCoins);

			UpdateAchievement(AchEnum.Bomb);
		}
			break;
		}
	}

	/// <summary>
	/// Redraws one row from the stored state. It picks the progress, the stored level, the tier
	/// count and the current tier's data, then shows a done banner, a progress bar or the redeem
	/// button.
	/// </summary>
	private void UpdateAchievement(AchEnum _ach)
	{
		// progress is the count so far, storedLevel the stored tier number and countAchs how many
		// tiers exist.
		int progress = 0;
		int storedLevel = 0;
		int countAchs = 0;
		bool finish = false;
		
		Achievement achievementUI = null;
		AchievementsInfo achInfo = null;

		switch(_ach)
		{
		// first
		case AchEnum.ThePreparator:
		{
			// One-shot rows read single chars: progress from achsValues and the flag from
			// achsCurrentLevels at the same index, so each value is 0 to 9.
			progress = int.Parse(AchievementsScript.ins.achsValues[0].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[0].ToString());
			// There is a single tier, so a flag of 1 means active and 2 means finished.
			countAchs = 1;
			achInfo = AchievementsScript.ins._achThePreparator;
			achievementUI = _achThePreparator;
		}
			break;

		// second
		case AchEnum.TheRookie:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[1].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[1].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achTheRookie;
			achievementUI = _achTheRookie;
		}
			break;

		// third
		case AchEnum.Victory:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[2].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[2].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achVictory;
			achievementUI = _achVictory;
		}
			break;

		// fourth
		case AchEnum.TheImmortal:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[3].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[3].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achTheImmortal;
			achievementUI = _achTheImmortal;
		}
			break;
			
		// fifth
		case AchEnum.Switcherinho:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[4].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[4].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achSwitcherinho;
			achievementUI = _achSwitcherinho;
		}
			break;

		// sixth
		case AchEnum.TwoInOne:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[5].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[5].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achTwoInOne;
			achievementUI = _achTwoInOne;
		}
			break;

		// seventh
		case AchEnum.Kamikaze:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[6].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[6].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achKamikaze;
			achievementUI = _achKamikaze;
		}
			break;
			
		// eighth
		case AchEnum.WhosYourDaddy:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[7].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[7].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achWhosYourDaddy;
			achievementUI = _achWhosYourDaddy;
		}
			break;

		// ninth
		case AchEnum.Sharing:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[8].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[8].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achSharing;
			achievementUI = _achSharing;
		}
			break;
			
		// tenth
		case AchEnum.JustABadDay:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[9].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[9].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achJustABadDay;
			achievementUI = _achJustABadDay;
		}
			break;

		// eleventh
		case AchEnum.OnTheEdge:
		{
			progress = int.Parse(AchievementsScript.ins.achsValues[10].ToString());
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[10].ToString());
			countAchs = 1;
			achInfo = AchievementsScript.ins._achOnTheEdge;
			achievementUI = _achOnTheEdge;
		}
			break;

		// levels
		case AchEnum.Level:
		{
			// Progress for the level row is the player's current level from UserData, not a stored
			// counter.
			progress = UserData.ins.GetLevel();
			storedLevel = int.Parse(AchievementsScript.ins.achsCurrentLevels[11].ToString());
			countAchs = AchievementsScript.ins.levelAvailableAch.Count;
			// The index is clamped so that a finished level of countAchs + 1 still shows the last
			// tier's texts; with 5 tiers, level 6 shows index 4.
			achInfo = AchievementsScript.ins.levelAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _levelAch;
		}
			break;

		case AchEnum.Undefeatable:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.undefeatable);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.undefeatableCurrentLevel);
			countAchs = AchievementsScript.ins.undefeatableAvailableAch.Count;
			achInfo = AchievementsScript.ins.undefeatableAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _achUndefeatable;
		}
			break;
			
		case AchEnum.TheRespected:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.respected);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.respectedCurrentLevel);
			countAchs = AchievementsScript.ins.respectedAvailableAch.Count;
			achInfo = AchievementsScript.ins.respectedAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _theRespected;
		}
			break;
			
		case AchEnum.Win:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.wins);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.winsCurrentLevel);
			countAchs = AchievementsScript.ins.winAvailableAch.Count;
			achInfo = AchievementsScript.ins.winAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _winAch;
		}
			break;
			
		case AchEnum.Kill:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.kills);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.killsCurrentLevel);
			countAchs = AchievementsScript.ins.killAvailableAch.Count;
			achInfo = AchievementsScript.ins.killAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _killAch;
		}
			break;
			
		case AchEnum.Rocket:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.rockets);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.rocketsCurrentLevel);
			countAchs = AchievementsScript.ins.rocketAvailableAch.Count;
			achInfo = AchievementsScript.ins.rocketAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _rocketAch;
		}
			break;
			
		case AchEnum.Laser:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.lasers);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.lasersCurrentLevel);
			countAchs = AchievementsScript.ins.laserAvailableAch.Count;
			achInfo = AchievementsScript.ins.laserAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _laserAch;
		}
			break;
			
		case AchEnum.Bomb:
		{
			progress = UserData.ConvertStringToInt(AchievementsScript.ins.bombs);
			storedLevel = UserData.ConvertStringToInt(AchievementsScript.ins.bombsCurrentLevel);
			countAchs = AchievementsScript.ins.bombAvailableAch.Count;
			achInfo = AchievementsScript.ins.bombAvailableAch[Mathf.Clamp(storedLevel - 1, 0, countAchs - 1)];
			achievementUI = _bombAch;
		}
			break;
		}

		// A stored level beyond the last tier means the achievement is done, and each such call
		// adds one to finished.
		if(storedLevel > countAchs)
		{
			finish = true;
			finished++;
		}

		completedText.text = "COMPLETED : " + finished + "/19";
		achievementUI.title.text = achInfo.title.ToUpper();
		achievementUI.description.text = achInfo.description;
		// Concatenating with string.Empty turns the int reward into text.
		achievementUI.rewardValue.text = string.Empty + achInfo.rewardValue;

		if(finish)
		{
			// A finished row hides everything but the done banner and returns early, so
			// textOverIcon is not updated for it.
			achievementUI.redeemButton.SetActive(false);
			achievementUI.slider.parent.gameObject.SetActive(false);
			achievementUI.completedText.SetActive(false);
			achievementUI.doneBanner.SetActive(true);
			achievementUI.rewardValue.gameObject.SetActive(false);
			return;
		}
		else
		{
			achievementUI.doneBanner.SetActive(false);

			// Below the target, the row shows a progress bar; at or above it, the redeem button.
			if(progress < achInfo.targetValue)
			{
				achievementUI.sliderText.text = string.Empty + progress + " / " + achInfo.targetValue;
				// The bar fills by scaling its x from 0 to 1. The float cast keeps integer
				// division from rounding down, so 3 of 10 gives 0.3 rather than 0.
				achievementUI.slider.localScale = new Vector3((float)progress / achInfo.targetValue, 1, 1);
				
				achievementUI.slider.parent.gameObject.SetActive(true);
				achievementUI.completedText.SetActive(false);
				achievementUI.redeemButton.SetActive(false);
			}
			else
			{
				// Target reached: the bar gives way to the completed text and the redeem button,
				// and the reward value is made visible.
				achievementUI.slider.parent.gameObject.SetActive(false);
				achievementUI.completedText.SetActive(true);
				achievementUI.redeemButton.SetActive(true);
				achievementUI.rewardValue.gameObject.SetActive(true);
			}
		}

		// textOverIcon is optional per row; when present, it shows the current tier's target.
		if(achievementUI.textOverIcon != null)
		{
			achievementUI.textOverIcon.text = achInfo.targetValue.ToString();
		}
	}
}
