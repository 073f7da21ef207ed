/*
 * The game's shared enumerations.
 */

// Connection state that ConnectionScript keeps and the menu, lobby and friends screens read.
// NoErrors is a second name of None.
public enum ErrorType
{
	None = 0,
	NoErrors = None,
	NoInternet,
	NoPhoton,
	PhotonFull,
	NoDatabaseConnection,
	NoDatabaseCredentials,
	NoUser,
	NoUserFB,
	IncorrectPassword,
}

public enum TankColors { Green, Blue, Red }

// The number after the underscore is the tank's index in the per-tank tables and strings.
public enum TankModel { Panzer_0 = 0, Iraqi_1 = 1, Tiger_2 = 2, Nemesis_3 = 3, Angel_4 = 4, Rocketeer_5 = 5 }

// Tank stats first, then the eight weapon stats; WeaponsScript buttons pass the weapon values as ints.
public enum UpGun
{
	Life, Speed, Power, Armor,
	LaserLength, LaserDamage, BombRadius, BombDamage, RocketSpeed, RocketDamage, ShieldLife, ShieldDuration,
}

public enum GunsTypes { Ball, Laser, Bomb, Missile }

public enum SoundType { Click, Laser, Bomb, TankHit, Background_1, GameScene }

// The nineteen achievement rows, in the order of the achievements screen.
public enum AchEnum
{
	ThePreparator, TheRookie, Victory, TheImmortal, Switcherinho, TwoInOne, Kamikaze, WhosYourDaddy,
	Sharing, JustABadDay, OnTheEdge, Level, TheRespected, Undefeatable, Win, Kill, Rocket, Laser, Bomb,
}

public enum PathFollowMode { Once, Loop, GoAndBack }

// Which local axis of a path follower looks along the path: Red is x, Green is y, Blue is z.
public enum FollowerAxis { Red, Green, Blue }
