/// <summary>
/// Golden versions of gun gunType (6 by default) scale explosion damage and scale by
/// HeroShot.goldenDamageMult; otherwise values return unchanged.
/// </summary>
public class HeroExplosion : Explosion
{
	public static CollNode.HitFlagsEnum heroDamageFlags = CollNode.HitFlagsEnum.TAKE_DAMAGE_FULL | CollNode.HitFlagsEnum.THE_HERO;

	public int gunType = 6;

	public float CheckGoldenDamage(float damageCheck)
	{
		return damageCheck * (MidGame.heroPersist.goldGuns[gunType] ? HeroShot.goldenDamageMult : 1f);
	}

	public float CheckGoldenScale(float startScale)
	{
		return startScale * (MidGame.heroPersist.goldGuns[gunType] ? HeroShot.goldenDamageMult : 1f);
	}
}
