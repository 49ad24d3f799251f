/*
 * Keeps a static pool of pre-made bomber explosions so that each blast reuses an idle object
 * instead of spawning a new one. SpawnExplodeList builds the pool once per level with
 * preMakeExplodeList objects and then kills them all. MakeBomberExplosionDuringGame takes one idle
 * entry, revives it, applies area damage around a point, and fires sparks, fireballs, a flash, a
 * sound and camera shake. LevelDestroyStatic kills and drops the pool, so the next level has to
 * build it again before any explosion can be made.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class BomberExplosion : EnemyExplosion
{
    /// <summary>
    /// Shared by every bomber in the level. It is null until SpawnExplodeList runs and null again
    /// after LevelDestroyStatic.
    /// </summary>
    static public ManyList explodeList = null;
    static int preMakeExplodeList = 10;
    static public float explodeDamageRadius = 100;
    static float explodeDamage = 30;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = string.Empty;
        gameplayName = "EFFECTS\\explosioncloud";
    }

    /// <summary>
    /// A non-null list means the pool already exists, so repeat calls do nothing. DieAll at the end
    /// leaves all ten objects idle, waiting for MakeBomberExplosionDuringGame to take them.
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
        // An entry that GetNew hands back is reused. Only when it returns null is a fresh object
        // spawned at the maker's position and scale, then linked to the pool through its node and
        // list reference.
        BomberExplosion newExplode = (BomberExplosion)newManyList.GetNew();
        if (newExplode == null)
        {
            newExplode = (BomberExplosion)GameObj.SpawnObj("BomberExplosion", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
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

    static public BomberExplosion MakeBomberExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, int newThreadIndex)
    {
        BomberExplosion explosion = null;

        // With no pool built, the caller gets null. The same happens below when GetNew has no idle
        // entry to give.
        if (explodeList == null)
            return null;

        explosion = (BomberExplosion)explodeList.GetNew();
        if (explosion != null)
        {
            explosion.Maker = newMaker;
            // Clearing UpdateDead lets Level.RecursiveGameUpdate update this object again, since
            // it skips objects marked UpdateDead.
            explosion.UpdateDead = false;

            // Rotation is random in [0, π) from the level's Random. The radius of 100 and the
            // damage of 30 come from the static fields.
            explosion.Explode(explodeList, explosion, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), explodeDamageRadius, explodeDamage, 17, 1, newThreadIndex);

            SparkNormal.LaunchGroupSpread(8, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos, MathHelper.TwoPi, Vector2.UnitY,
                    Vector2.One, true, Color.White);
            FireballFx.LaunchGroupSpread(5, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos, MathHelper.TwoPi, Vector2.UnitY,
                    Vector2.One, true, Color.White);
            FlashObj.LaunchGroupSpread(1, explosion.MidGameAccess, FxSparkLists.thisObj, explosion.Pos, 2, 4, 300, Color.White);
            explosion.PlaySound("ExplosionBomb");

            explosion.MidGameAccess.CamShakeAndControllerVibration(explosion.LevelAccess.Rand, .4f, 10, 500, 10, 10, 1000);
        }

        return explosion;
    }

}
