/*
 * Hero-fired shot that keeps its owning hero and gun, and doubles damage and scale when its gun
 * type is gold in persistent hero data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class HeroShot : Shot
{
    protected HeroObj ownerHero = null;
    public HeroObj OwnerHero
    {
        get { return ownerHero; }
        set { ownerHero = value; Owner = value; }
    }
    protected HeroGun gunMaker = null;
    public HeroGun GunMaker
    {
        get { return gunMaker; }
        set { gunMaker = value; }
    }
    /// <summary>
    /// Index into goldGuns; it must match the firing gun for the golden checks to apply.
    /// </summary>
    public int gunType = (int)HeroGun.GUN_LIST.MACHINEPISTOL;

    public static float goldenDamageMult = 2;
    public static float goldenScale = 2;

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

		currentStateTime += frameTime.GetStepHeroMod();
    }

    public float CheckGoldenDamage(float damageCheck)
    {
        // Worked value: 10 damage from a gold gun becomes 20, and stays 10 otherwise.
        return damageCheck * (MidGame.heroPersist.goldGuns[gunType] ? goldenDamageMult : 1);
    }

    public float CheckGoldenScale(float startScale)
    {
        return startScale * (MidGame.heroPersist.goldGuns[gunType] ? goldenScale : 1);
    }
}
