/*
 * Builds the game's achievement catalogue in Start: eleven one-off achievements held in their own
 * fields, plus eight tiered lists. Each entry is an AchievementsInfo with a title, description,
 * reward value and target value. Within each list, the entries are ordered by rising targetValue,
 * so index 0 is the first tier of that category. Other scripts reach the catalogue through the
 * static ins set in Awake. The data exists only after Start, so anything that reads it earlier
 * sees Inspector-serialized values or null.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Must sit on an active GameObject for Awake and Start to run, and ins is assigned before Start
/// has built any entries.
/// </summary>
public class AchievementsScript : MonoBehaviour {

	/// <summary>
	/// Holds the last instance that ran Awake, so a second copy in a scene would replace the first.
	/// </summary>
	public static AchievementsScript ins;

	void Awake(){
		ins = this;
	}

	public bool ok;

	public char[] achsValues;
	public char[] achsCurrentLevels;

	public string respected;
	public string respectedCurrentLevel;
	public string undefeatable;
	public string undefeatableCurrentLevel;
	public string wins;
	public string winsCurrentLevel;
	public string kills;
	public string killsCurrentLevel;
	public string rockets;
	public string rocketsCurrentLevel;
	public string lasers;
	public string lasersCurrentLevel;
	public string bombs;
	public string bombsCurrentLevel;


	//ACHIEVEMENTS SINGLE ITEM
	public AchievementsInfo _achThePreparator;
	public AchievementsInfo _achTheRookie;
	public AchievementsInfo _achVictory;
	public AchievementsInfo _achTheImmortal;
	public AchievementsInfo _achSwitcherinho;
	public AchievementsInfo _achTwoInOne;
	public AchievementsInfo _achKamikaze;
	public AchievementsInfo _achWhosYourDaddy;
	public AchievementsInfo _achSharing;
	public AchievementsInfo _achJustABadDay;
	public AchievementsInfo _achOnTheEdge;




	/// <summary>
	/// Every list is replaced wholesale in Start, so any entries set in the Inspector are discarded
	/// at play time. Within each list, targetValue strictly increases from one element to the next.
	/// </summary>
	public List<AchievementsInfo> respectedAvailableAch;
	public List<AchievementsInfo> undefeatableAvailableAch;
	public List<AchievementsInfo> winAvailableAch;
	public List<AchievementsInfo> killAvailableAch;
	public List<AchievementsInfo> rocketAvailableAch;
	public List<AchievementsInfo> laserAvailableAch;
	public List<AchievementsInfo> bombAvailableAch;
	public List<AchievementsInfo> levelAvailableAch;

	// Use this for initialization
	void Start () {
		// Start overwrites all eleven one-off fields, so Inspector values for them never survive
		// into play. Their rewards add up to 1630: 10, 20, 50, 100, 100, 150, 300, 400, 100, 100
		// and 300.
		_achThePreparator = new AchievementsInfo {
			title = "The Preparator",
			description = "Play your first single player match",
			rewardValue = 10,
			targetValue = 1
		};
		_achTheRookie = new AchievementsInfo {
			title = "The Rookie",
			description = "Play your first multiplayer match",
			rewardValue = 20,
			targetValue = 1
		};
		_achVictory = new AchievementsInfo {
			title = "Victory!",
			description = "Win your first game",
			rewardValue = 50,
			targetValue = 1
		};
		// Its target is 1 like most one-off entries, so a single qualifying game is enough to
		// reach it.
		_achTheImmortal = new AchievementsInfo {
			title = "The Immortal",
			description = "Win a game without dying",
			rewardValue = 100,
			targetValue = 1
		};
		_achSwitcherinho = new AchievementsInfo {
			title = "Switcherinho",
			description = "Win a round by using all possible weapons",
			rewardValue = 100,
			targetValue = 1
		};
		_achTwoInOne = new AchievementsInfo {
			title = "Two in One ?",
			description = "Destroy 2 enemy tanks with a single bomb",
			rewardValue = 150,
			targetValue = 1
		};
		_achKamikaze = new AchievementsInfo {
			title = "Kamikaze",
			description = "Explode yourself and your enemy with a bomb in order to make a draw",
			rewardValue = 300,
			targetValue = 1
		};
		// At 400, this is the highest reward among the one-off achievements.
		_achWhosYourDaddy = new AchievementsInfo {
			title = "Who's your Daddy ?",
			description = "Win a game versus enemies that are +4 higher level than you and never die",
			rewardValue = 400,
			targetValue = 1
		};
		_achSharing = new AchievementsInfo {
			title = "Sharing is caring",
			description = "Share your score on facebook. Thanks for helping the community grow !",
			rewardValue = 100,
			targetValue = 1
		};
		// The only one-off entry whose targetValue is above 1, with three losses in a row as the
		// streak length.
		_achJustABadDay = new AchievementsInfo {
			title = "Just a bad day",
			description = "Lose 3 games in a row",
			rewardValue = 100,
			targetValue = 3
		};
		_achOnTheEdge = new AchievementsInfo {
			title = "On the edge",
			description = "Win a 5 rounds game",
			rewardValue = 300,
			targetValue = 1
		};
		// Targets are the level numbers themselves (2, 5, 10, 20, 30), and rewards rise from 10 to
		// 2000, for a total of 3360 across all five tiers.
		levelAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Baby steps",
				description = "Achieve level 2",
				rewardValue = 10,
				targetValue = 2

			},
			new AchievementsInfo {
				title = "Growing up",
				description = "Achieve level 5",
				rewardValue = 50,
				targetValue = 5
			},
			new AchievementsInfo {
				title = "Big boy",
				description = "Achieve level 10",
				rewardValue = 300,
				targetValue = 10
			},
			new AchievementsInfo {
				title = "El Patron",
				description = "Achieve level 20",
				rewardValue = 1000,
				targetValue = 20
			},
			new AchievementsInfo {
				title = "The Godfather",
				description = "Achieve level 30",
				rewardValue = 2000,
				targetValue = 30
			}
		};
			
		// Four tiers with targets 1, 20, 100 and 500 and rewards 100, 500, 1000 and 5000. That is
		// 100 per ad at the first tier and 10 per ad at the last.
		respectedAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				// The last two entries of this list share the title "Great Fan" and differ only in
				// description, target and reward, so a lookup by title cannot tell them apart.
				title = "The Honest one",
				description = "Watch an ad to double your XP. Thank you for caring about the devs!",
				rewardValue = 100,
				targetValue = 1
			},
			new AchievementsInfo {
				title = "The Respected",
				description = "Watch 20 ads to double your XP. You deserve our respect!",
				rewardValue = 500,
				targetValue = 20
			},
			new AchievementsInfo {
				title = "Great Fan",
				description = "Watch 100 ads to double your XP. You deserve our respect!",
				rewardValue = 1000,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "Great Fan",
				description = "Watch 500 ads to double your XP. You deserve our respect!",
				rewardValue = 5000,
				targetValue = 500
			}
		};


		// Five streak tiers at 3, 5, 10, 20 and 30 wins in a row. The first target equals
		// _achJustABadDay's target of 3 losses in a row.
		undefeatableAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Undefeatable",
				description = "Win 3 games in a row",
				rewardValue = 100,
				targetValue = 3
			},
			new AchievementsInfo {
				title = "Undefeatable 2",
				description = "Win 5 games in a row",
				rewardValue = 300,
				targetValue = 5
			},
			new AchievementsInfo {
				title = "Undefeatable 3",
				description = "Win 10 games in a row",
				rewardValue = 500,
				targetValue = 10
			},
			new AchievementsInfo {
				title = "Undefeatable 4",
				description = "Win 20 games in a row",
				rewardValue = 2000,
				targetValue = 20
			},
			new AchievementsInfo {
				title = "Undefeatable 5",
				description = "Win 30 games in a row",
				rewardValue = 5000,
				targetValue = 30
			}
		};

		// Eight cumulative tiers from 10 to 5000 wins, with rewards from 10 to 3000. The reward
		// per win therefore falls from 1 at the first tier to 0.6 at the last.
		winAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "10th Win",
				description = "Win 10 matches",
				rewardValue = 10,
				targetValue = 10
			},
			new AchievementsInfo {
				title = "25th Win",
				description = "Win 25 matches",
				rewardValue = 50,
				targetValue = 25
			},
			new AchievementsInfo {
				title = "50th Win",
				description = "Win 50 matches",
				rewardValue = 100,
				targetValue = 50
			},
			new AchievementsInfo {
				title = "100th Win",
				description = "Win 100 matches",
				rewardValue = 200,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "500th Win",
				description = "Win 500 matches",
				rewardValue = 400,
				targetValue = 500
			},
			new AchievementsInfo {
				title = "1000th Win",
				description = "Win 1000 matches",
				rewardValue = 1000,
				targetValue = 1000
			},
			new AchievementsInfo {
				title = "3000th Win",
				description = "Win 3000 matches",
				rewardValue = 2000,
				targetValue = 3000
			},
			new AchievementsInfo {
				title = "5000th Win",
				description = "Win 5000 matches",
				rewardValue = 3000,
				targetValue = 5000
			}
		};

		// Eight tiers from 10 to 20000 kills. The top reward of 9000 is the largest anywhere in
		// the catalogue, against 3000 for the top win tier.
		killAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Assasin of the 10",
				description = "Kill 10 enemy tanks",
				rewardValue = 10,
				targetValue = 10

			},
			new AchievementsInfo {
				title = "Assasin of the 50",
				description = "Kill 50 enemy tanks",
				rewardValue = 50,
				targetValue = 50
			},
			new AchievementsInfo {
				title = "Assasin of the 100",
				description = "Kill 100 enemy tanks",
				rewardValue = 100,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "Assasin of the 500",
				description = "Kill 500 enemy tanks",
				rewardValue = 300,
				targetValue = 500
			},
			new AchievementsInfo {
				title = "Assasin of the 1000",
				description = "Kill 1000 enemy tanks",
				rewardValue = 1000,
				targetValue = 1000
			},
			new AchievementsInfo {
				title = "Assasin of the 5000",
				description = "Kill 5000 enemy tanks",
				rewardValue = 2000,
				targetValue = 5000
			},
			new AchievementsInfo {
				title = "Assasin of the 10000",
				description = "Kill 10000 enemy tanks",
				rewardValue = 5000,
				targetValue = 10000
			},
			new AchievementsInfo {
				title = "Assasin of the 20000",
				description = "Kill 20000 enemy tanks",
				rewardValue = 9000,
				targetValue = 20000
			}
		};

		// Seven tiers with targets 10, 100, 500, 1000, 5000, 10000 and 20000 and rewards 10, 50,
		// 300, 1000, 2000, 3000 and 5000.
		rocketAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Rookie Rocketeer",
				description = "Hit 10 tanks with the rocket",
				rewardValue = 10,
				targetValue = 10

			},
			new AchievementsInfo {
				title = "Regular Rocketeer",
				description = "Hit 100 tanks with the rocket",
				rewardValue = 50,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "Full-time Rocketeer",
				description = "Hit 500 tanks with the rocket",
				rewardValue = 300,
				targetValue = 500
			},
			new AchievementsInfo {
				title = "Veteran Rocketeer",
				description = "Hit 1000 tanks with the rocket",
				rewardValue = 1000,
				targetValue = 1000
			},
			new AchievementsInfo {
				title = "Old Veteran Rocketeer",
				description = "Hit 5000 tanks with the rocket",
				rewardValue = 2000,
				targetValue = 5000
			},
			new AchievementsInfo {
				title = "Big Veteran Rocketeer",
				description = "Hit 10000 tanks with the rocket",
				rewardValue = 3000,
				targetValue = 10000
			},
			new AchievementsInfo {
				title = "Last Veteran Rocketeer",
				description = "Hit 20000 tanks with the rocket",
				rewardValue = 5000,
				targetValue = 20000
			}
		};

		// Only six tiers. The first five match the rocket and bomb lists, but the last tier needs
		// 15000 hits for a 5000 reward instead of 20000.
		laserAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Laser Fan",
				description = "Shoot 10 tanks with the laser",
				rewardValue = 10,
				targetValue = 10
			},
			new AchievementsInfo {
				title = "Laser Addict",
				description = "Shoot 100 tanks with the laser",
				rewardValue = 50,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "Laser Maniac",
				description = "Shoot 500 tanks with the laser",
				rewardValue = 300,
				targetValue = 500
			},
			new AchievementsInfo {
				title = "Laser Veteran",
				description = "Shoot 1000 tanks with the laser",
				rewardValue = 1000,
				targetValue = 1000
			},
			new AchievementsInfo {
				title = "The Sniper",
				description = "Shoot 5000 tanks with the laser",
				rewardValue = 2000,
				targetValue = 5000
			},
			new AchievementsInfo {
				title = "The Old Sniper",
				description = "Shoot 15000 tanks with the laser",
				rewardValue = 5000,
				targetValue = 15000
			}

		};
		// Targets and rewards are identical to rocketAvailableAch tier for tier, and only the
		// titles and descriptions differ.
		bombAvailableAch = new List<AchievementsInfo>{
			new AchievementsInfo {
				title = "Special Delivery",
				description = "Destroy 10 tanks with the bomb",
				rewardValue = 10,
				targetValue = 10
			},
			new AchievementsInfo {
				title = "Special Delivery 2",
				description = "Destroy 100 tanks with the bomb",
				rewardValue = 50,
				targetValue = 100
			},
			new AchievementsInfo {
				title = "Special Delivery 3",
				description = "Destroy 500 tanks with the bomb",
				rewardValue = 300,
				targetValue = 500
			},
			new AchievementsInfo {
				title = "Special Delivery 4",
				description = "Destroy 1000 tanks with the bomb",
				rewardValue = 1000,
				targetValue = 1000
			},
			new AchievementsInfo {
				title = "Special Delivery 5",
				description = "Destroy 5000 tanks with the bomb",
				rewardValue = 2000,
				targetValue = 5000
			},
			new AchievementsInfo {
				title = "Special Delivery 6",
				description = "Destroy 10000 tanks with the bomb",
				rewardValue = 3000,
				targetValue = 10000
			},
			new AchievementsInfo {
				title = "Final Special Delivery",
				description = "Destroy 20000 tanks with the bomb",
				rewardValue = 5000,
				targetValue = 20000
			}
		};

	}
	
	public void CheckForFinishedAchievements(){
		
	}
}
