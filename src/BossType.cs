/// <summary>
/// Six boss kinds: three dragon variants, then Golem, Lich and Yeti.
/// </summary>
public enum BossType
{
	DragonBone,
	DragonFire,
	DragonIce,
	Golem,
	Lich,
	Yeti
}
