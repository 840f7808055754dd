/*
 * Numbers projectile kinds from None at 0 without gaps, including plain and Epic arrow variants
 * and trap, boss, minion and story projectiles.
 */
using UnityEngine;

public enum ProjectileType
{
	None = 0,
	Fireball = 1,
	Meteor = 2,
	FireWave = 3,
	Lightningball = 4,
	Lightning = 5,
	IceShard = 6,
	IceBlast = 7,
	MagicMissile = 8,
	Beam = 9,
	Arrow = 10,
	ArrowEpic = 11,
	FireArrow = 12,
	FireArrowEpic = 13,
	MagicArrow = 14,
	MagicArrowEpic = 15,
	IceArrow = 16,
	IceArrowEpic = 17,
	PoisonArrow = 18,
	PoisonArrowEpic = 19,
	AcidSpit = 20,
	BladeWave = 21,
	EvilMissile = 22,
	ArrowBouncer = 23,
	ArrowSeeker = 24,
	ArrowEthereal = 25,
	TrapProjectile = 26,
	BossProjectile = 27,
	MinionProjectile = 28,
	GreaterEnemyProjectile = 29,
	LightningShards = 30,
	StatueProjectiles = 31,
	ArrowMighty = 32,
	ArrowSavage = 33,
	StoryProjectile = 34,
	/// <summary>
	/// With no explicit value, SpecialProjectile takes one more than StoryProjectile's 34, so it
	/// equals 35.
	/// </summary>
	SpecialProjectile
}
