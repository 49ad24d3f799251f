/*
 * Defines an empty explosion subclass and a kamikaze explosion that is taken from a static pool.
 * SpawnExplodeList builds the pool once per level with ten objects and at once marks them all
 * dead, so they are free for reuse. MakeKamikazeExplosionDuringGame takes a free entry, sets its
 * maker and detonates it at the given point with a random angle, the shared radius and the shared
 * damage. It then launches spark, fireball, blood and flash effects, plays a sound and shakes the
 * camera. LevelDestroyStatic empties and drops the pool, so the next level's SpawnExplodeList
 * builds a fresh one. Nothing happens if the pool is null or GetNew returns null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

// An enemy explosion is something hearts have to dodge.

public class EnemyExplosion : Explosion
{
    public EnemyExplosion()
    {
    }
}

public class KamikazeExplosion : EnemyExplosion
{
    /// <summary>
    /// Pool shared by all kamikaze explosions. Null means it has not been built for the current
    /// level.
    /// </summary>
    public static ManyList explodeList = null;
    /// <summary>
    /// Number of objects built when the pool is first filled.
    /// </summary>
    static int preMakeExplodeList = 10;
    /// <summary>
    /// Radius and base damage used by every kamikaze detonation. The second overload scales only
    /// the damage.
    /// </summary>
    public static float explodeDamageRadius = 120.0f;
    static float explodeDamage = 30.0f;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "";
        this.gameplayName = "EFFECTS\\explosioncloud";
    }

    /// <summary>
    /// Builds the pool only when it is null, so repeated calls within a level do nothing. obj
    /// supplies the spawn position, scale, level and layer for the prebuilt objects. DieAll
    /// afterwards frees every entry for GetNew.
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



    /// <summary>
    /// Reuses a free pooled object when GetNew returns one. Otherwise it spawns a new
    /// KamikazeExplosion and links it into the list. The assert checks that obj sits at zero depth.
    /// </summary>
    private static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        KamikazeExplosion kExplode = (KamikazeExplosion)newManyList.GetNew();

        if (kExplode == null)
        {
            // make it
            kExplode = (KamikazeExplosion)GameObj.SpawnObj("KamikazeExplosion", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER );

            // Storing both the node and the list matters: Explosion.Die returns the object to the
            // pool only when manyNode is set, and deletes it otherwise.
            kExplode.ManyNode = newManyList.AddNewObj(kExplode);
            kExplode.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        kExplode.Maker = obj;
    }

    /// <summary>
    /// Frees every entry, then nulls the pool, so later detonation calls return at once until
    /// SpawnExplodeList runs again.
    /// </summary>
    public static void LevelDestroyStatic()
    {
        if (explodeList != null)
        {
            explodeList.DieAll();
            explodeList = null;
        }
    }
    public static void MakeKamikazeExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, int newThreadIndex)
    {
        // Spawn a fireball
        KamikazeExplosion explodeObj = null;
        if (explodeList == null ) return;

        explodeObj = (KamikazeExplosion)explodeList.GetNew();

        if (explodeObj != null)
        {
            explodeObj.Maker = newMaker;
            explodeObj.UpdateDead = false;
            // The angle is random in [0, π) from the level's generator. This overload takes
            // collision flags before play speed, so 17 is the flag set and 1.0 the play speed.
            explodeObj.Explode(explodeList, explodeObj, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), KamikazeExplosion.explodeDamageRadius, KamikazeExplosion.explodeDamage, 17, 1.0f, newThreadIndex );
            SparkNormal.LaunchGroupSpread(5, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, Vector2.One, true, Color.White );


            FireballFx.LaunchGroupSpread(4, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, new Vector2(2, 2), true, Color.White);
            // Subtracting (0, -50) adds 50 to Y. PosToScreen subtracts Y from half the screen
            // height, so this second burst of fireballs appears higher on screen.
            FireballFx.LaunchGroupSpread(4, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos - new Vector2(0,-50), MathHelper.TwoPi, Vector2.UnitY, new Vector2(2, 2), true, Color.White);

            BloodHit.LaunchGroupSpread(2, newMaker.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, 300.0f / 1000.0f, Vector2.UnitY, new Vector2(1f), 0);
            BloodSpew.LaunchGroupSpread(6, newMaker.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, new Vector2(1.4f), 1.0f, 0);

            FlashObj.LaunchGroupSpread(1, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, 2.0f, 4.0f, 300.0f, Color.White);
            explodeObj.PlaySound("ExplosionKamikaze");
            #region MUST BE IN

            explodeObj.MidGameAccess.CamShakeAndControllerVibration(explodeObj.LevelAccess.Rand, 0.5f, 10f, 800f, 10, 10, 1000);
            #endregion
        }
    }
    /// <summary>
    /// Same sequence as the overload above, except the damage is scaled: damagePercent 0.5 gives
    /// 0.5 × 30 = 15. The radius and effects are unchanged.
    /// </summary>
    public static void MakeKamikazeExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, int newThreadIndex, float damagePercent)
    {
        // Spawn a fireball
        KamikazeExplosion explodeObj = null;
        if (explodeList == null ) return;

        explodeObj = (KamikazeExplosion)explodeList.GetNew();

        if (explodeObj != null)
        {
            explodeObj.Maker = newMaker;
            explodeObj.UpdateDead = false;
            explodeObj.Explode(explodeList, explodeObj, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), KamikazeExplosion.explodeDamageRadius, damagePercent * KamikazeExplosion.explodeDamage, 17, 1.0f, newThreadIndex);
            SparkNormal.LaunchGroupSpread(5, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, Vector2.One, true, Color.White );

            FireballFx.LaunchGroupSpread(4, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, new Vector2(2, 2), true, Color.White);
            FireballFx.LaunchGroupSpread(4, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos - new Vector2(0, -50), MathHelper.TwoPi, Vector2.UnitY, new Vector2(2, 2), true, Color.White);

            BloodHit.LaunchGroupSpread(2, newMaker.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, 300.0f / 1000.0f, Vector2.UnitY, new Vector2(1f), 0);
            BloodSpew.LaunchGroupSpread(6, newMaker.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, MathHelper.TwoPi, Vector2.UnitY, new Vector2(1.4f), 1.0f, 0);

            FlashObj.LaunchGroupSpread(1, explodeObj.MidGameAccess, FxSparkLists.thisObj, explodeObj.Pos, 2.0f, 4.0f, 300.0f, Color.White);
            explodeObj.PlaySound("ExplosionKamikaze");
            #region MUST BE IN
            explodeObj.MidGameAccess.CamShakeAndControllerVibration(explodeObj.LevelAccess.Rand, 0.5f, 10f, 800f, 10, 10, 1000);
            #endregion
        }
    }
}
