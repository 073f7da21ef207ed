/*
 * One achievement tier: its texts, the coins it pays and the progress it needs.
 */
using System;

[Serializable]
public class AchievementsInfo
{
	public string title;
	public string description;
	public int rewardValue;
	public int targetValue;
}
