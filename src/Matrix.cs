/*
 * The game's balance tables, read through UserData. Stat and weapon levels are single digits 0..9,
 * so each level table has ten entries, one per level; per-tank tables have one entry per TankModel
 * (Panzer_0 .. Rocketeer_5). Costs are the price of moving from that level to the next. xpForLevel
 * is the XP needed to leave a player level, indexed by level up to 30.
 */
public static class Matrix
{
	// tank stats by level
	public static readonly byte[] life = { 100, 110, 120, 130, 140, 150, 160, 170, 180, 190 };
	public static readonly byte[] speed = { 50, 55, 60, 65, 70, 75, 80, 85, 90, 95 };
	public static readonly byte[] power = { 10, 12, 14, 16, 18, 20, 22, 24, 26, 28 };
	// armor is the percentage of a hit that the tank ignores
	public static readonly byte[] armor = { 0, 3, 6, 9, 12, 15, 18, 21, 24, 27 };

	// weapons by level
	public static readonly byte[] laserLength = { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };
	public static readonly byte[] laserDamage = { 20, 23, 26, 29, 32, 35, 38, 41, 44, 47 };
	public static readonly byte[] bombDamage = { 40, 45, 50, 55, 60, 65, 70, 75, 80, 85 };
	public static readonly float[] bombRadius = { 2.4f, 2.6f, 2.8f, 3.0f, 3.2f, 3.4f, 3.6f, 3.8f, 4.1f, 4.45f };
	public static readonly byte[] missileDamage = { 30, 34, 38, 42, 46, 50, 54, 58, 62, 66 };
	public static readonly float[] missileSpeed = { 3.0f, 3.3f, 3.6f, 3.9f, 4.2f, 4.5f, 4.8f, 5.1f, 5.4f, 5.7f };
	public static readonly byte[] shieldLife = { 30, 35, 40, 45, 50, 55, 60, 65, 70, 75 };
	public static readonly byte[] shieldDuration = { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 };

	// weapon upgrade costs by current level
	public static readonly int[] laserLengthCost = { 100, 150, 220, 320, 450, 620, 850, 1150, 1550, 2100 };
	public static readonly int[] laserDamageCost = { 120, 180, 260, 370, 520, 720, 980, 1320, 1780, 2400 };
	public static readonly int[] bombRadiusCost = { 100, 150, 220, 320, 450, 620, 850, 1150, 1550, 2100 };
	public static readonly int[] bombDamageCost = { 120, 180, 260, 370, 520, 720, 980, 1320, 1780, 2400 };
	public static readonly int[] rocketSpeedCost = { 100, 150, 220, 320, 450, 620, 850, 1150, 1550, 2100 };
	public static readonly int[] rocketDamageCost = { 120, 180, 260, 370, 520, 720, 980, 1320, 1780, 2400 };
	public static readonly int[] shieldLifeCost = { 100, 150, 220, 320, 450, 620, 850, 1150, 1550, 2100 };
	public static readonly int[] shieldDurationCost = { 100, 150, 220, 320, 450, 620, 850, 1150, 1550, 2100 };

	// per tank
	public static readonly int[] tanksCost = { 0, 5000, 12000, 25000, 45000, 80000 };
	public static readonly byte[] maxLifesLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxSpeedLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxPowerLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxArmorLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxLaserLengthLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxLaserDamageLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxBombRadiusLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxBombDamageLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxRocketSpeedLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxRocketDamageLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxShieldLifeLevel = { 4, 5, 6, 7, 8, 9 };
	public static readonly byte[] maxShieldDurationLevel = { 4, 5, 6, 7, 8, 9 };

	// player level
	public static readonly int[] xpForLevel = { 0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500, 5500, 6600, 7800, 9100, 10500, 12000, 13600, 15300, 17100, 19000, 21000, 23100, 25300, 27600, 30000, 32500, 35100, 37800, 40600, 43500, 46500 };
}
