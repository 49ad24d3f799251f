/*
 * Pools the explosions of the hero's grenade and sets off one, scaled to its maker, each time a
 * grenade blows up. SpawnExplodeList fills the static pool once per level with ten idle objects,
 * and LevelDestroyStatic kills it and drops it. MakeDuringGameplay takes an idle entry, adds the
 * charge to the base damage, passes both through the golden-damage check and explodes with the
 * hero's damage flags. It then sizes sparks, fireballs, flash and camera shake from the maker's
 * UniformScale. If the pool was never built, or has no idle entry, no explosion is made and null
 * is returned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class HeroGrenadeExplosion : HeroExplosion
{
    /// <summary>
    /// Shared by every grenade in the level. It is null before SpawnExplodeList runs and again
    /// after LevelDestroyStatic.
    /// </summary>
    static public ManyList explodeList = null;
    static int preMakeExplodeList = 10;
    static public float explodeDamageRadius = 150;
    static float explodeDamage = 30;
    static public float chargeDamage = 30;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = string.Empty;
        gameplayName = "EFFECTS\\explosioncloud";

        speedAddMag = .7f;
        gunType = 6;
    }

    /// <summary>
    /// Runs only while the pool is null, so later calls cost nothing. All ten spawned objects are
    /// killed at once and wait idle until MakeDuringGameplay revives one.
    /// </summary>
    public static void SpawnExplodeList(GameObj obj, GameLayer useLayer)
    {
        if (explodeList == null)
        {
            explodeList = new ManyList();
            for (int i = 0; i < preMakeExplodeList; i++)
            {
                SpawnExplode(explodeList, obj, useLayer);
            }
            
            explodeList.DieAll();
        }
    }

    static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        HeroGrenadeExplosion newExplode = (HeroGrenadeExplosion)newManyList.GetNew();
        if (newExplode == null) 
        {
            // New pool members spawn at unit scale, unlike the bomber pool, which copies the
            // maker's scale. Node and list links let the pool reclaim them later.
            newExplode = (HeroGrenadeExplosion)GameObj.SpawnObj("HeroGrenadeExplosion", obj, obj, obj.Pos, 0, Vector2.One, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            newExplode.ManyNode = newManyList.AddNewObj(newExplode);
            newExplode.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        newExplode.Maker = obj;
    }

    static public void LevelDestroyStatic()
    {
        if (explodeList != null)
        {
            explodeList.DieAll();
            explodeList = null;
        }
    }

    /// <summary>
    /// Within this method, chargeDamage means the parameter, which hides the static field of the
    /// same name. A null return means no pool or no idle entry.
    /// </summary>
    static public HeroGrenadeExplosion MakeDuringGameplay(Vector2 newPos, float chargeDamage, GameObj newMaker, Vector2 newVel, int newThreadIndex)
    {
        HeroGrenadeExplosion explosion = null;

        if (explodeList == null)
            return null;

        explosion = (HeroGrenadeExplosion)explodeList.GetNew();
        if (explosion != null)
        {
            explosion.Maker = newMaker;
            // Clearing UpdateDead lets Level.RecursiveGameUpdate pick this object up again.
            explosion.UpdateDead = false;

            explosion.UniformScale = explosion.CheckGoldenScale(1);

            // Effect size follows the maker: at UniformScale 1 this is 6.5, so the sparks and
            // fireballs launch at 6.5, the flash gets 26 and 6.5 * 250 + 100 = 1725, and
            // camChargeBoost below is 6.5 * 200 + 100 = 1400.
            float uniformScale = 6.5f * newMaker.UniformScale;
            // Base damage of 30 plus the charge; a charge of 20, for example, gives 50 before
            // CheckGoldenDamage adjusts it.
            float useExplodeDamage = explosion.CheckGoldenDamage(explodeDamage + chargeDamage);

            // The radius is 150 and the flags come from heroDamageFlags, where the bomber uses 100
            // and a fixed value.
            explosion.Explode(explodeList, explosion, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), explodeDamageRadius, useExplodeDamage, (int)heroDamageFlags, 1f, newThreadIndex);

            SparkNormal.LaunchGroupSpread(8, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos, MathHelper.TwoPi, Vector2.UnitY,
                    uniformScale * Vector2.One, true, Color.White);
            FireballFx.LaunchGroupSpread(5, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos, MathHelper.TwoPi, Vector2.UnitY,
                    uniformScale * Vector2.One, true, Color.White);
            FlashObj.LaunchGroupSpread(1, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos,
                2, uniformScale * 4, uniformScale * 250 + 100, Color.White);
            explosion.PlaySound("ExplosionBomb");

            float camChargeBoost = uniformScale * 200 + 100;
            explosion.MidGameAccess.CamShakeAndControllerVibration(explosion.LevelAccess.Rand, 1, 10, camChargeBoost, 8, 8, camChargeBoost);
        }

        return explosion;
    }

}
