/*
 * Keeps a static pool of banana explosion objects that is built once per level and then reused.
 * SpawnExplodeList fills the pool with ten objects and marks them all dead.
 * MakeBananaExplosionDuringGame takes a free entry, triggers its blast damage, and fires sparks,
 * fireballs, a flash, a sound and a camera shake at that spot. LevelDestroyStatic empties the pool
 * so the next SpawnExplodeList builds a new one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class BananaExplosion : EnemyExplosion
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        // The explosion draws no scene node of its own; only the named gameplay effect is set.
        drawNodeName = string.Empty;
        gameplayName = @"EFFECTS\explosioncloud";
    }


    public static void SpawnExplodeList(GameObj obj, GameLayer useLayer)
    {
        // Builds the pool only while explodeList is null, so later calls in the same level reuse
        // it; every object is spawned at obj's position in useLayer.
        if (explodeList == null)
        {
            explodeList = new ManyList();

            for (int i = 0; i < preMakeExplodeList; i++)
                SpawnExplode(explodeList, obj, useLayer);

            // Kills every pre-made entry so each one counts as free for the GetNew call in
            // MakeBananaExplosionDuringGame.
            explodeList.DieAll();
        }
    }

    /// <summary>
    /// Reuses a free entry when GetNew returns one; otherwise it spawns a new BananaExplosion and
    /// links it both ways with the list, through ManyNode and ManyListAccess.
    /// </summary>
    private static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        BananaExplosion myExplode = (BananaExplosion)newManyList.GetNew();

        if (myExplode == null)
        {
            myExplode = (BananaExplosion)SpawnObj("BananaExplosion", obj, obj, obj.Pos, 0, 
                obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
            myExplode.ManyNode = newManyList.AddNewObj(myExplode);
            myExplode.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an " +
                "object in the wrong layer.");
        }
        myExplode.Maker = obj;
    }


    //Call at end of MidGame.LeaveGame
    public static void LevelDestroyStatic()
    {
        if (explodeList != null)
        {
            explodeList.DieAll();
            explodeList = null;
        }
    }


    public static BananaExplosion MakeBananaExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, 
        int newThreadIndex)
    {
        // Uses the default explodeDamage of 20.
        return MakeBananaExplosionDuringGame(newPos, newMaker, newVel, newThreadIndex, explodeDamage);
    }


    //This is called to make an explosion object, in case you want explosions going off during gameplay.
    //"newPos" is the position of the explosion
    //"newMaker" is the maker of this explosion (can be null)
    //"newVel" is the velocity of the explosion
    //"newThreadIndex" is the index of the update (important to figure out which common variables to use)
    //Returns the new BananaExplosion.
    public static BananaExplosion MakeBananaExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, 
        int newThreadIndex, float useDamage)
    {
        BananaExplosion explode = null;

        if (explodeList == null)
        {
            // Returns null when the pool was never built or was cleared by LevelDestroyStatic; the
            // result is also null when GetNew yields nothing.
            return null;
        }

        explode = (BananaExplosion)explodeList.GetNew();

        if (explode != null)
        {
            explode.Maker = newMaker;
            explode.UpdateDead = false;

            // The blast angle is random, from 0 up to pi; the radius is explodeDamageRadius (110),
            // and every hit flag is allowed.
            explode.Explode(explodeList, (GameObj)explode, newPos, (float)(explode.LevelAccess.Rand.NextDouble() * Math.PI), 
                explodeDamageRadius, useDamage, CollNode.ALL_HIT_FLAGS, 1.0f, newThreadIndex);

            SparkNormal.LaunchGroupSpread(8, explode.MidGameAccess, 
                FxSparkLists.thisObj, explode.Pos, (float)(Math.PI * 2),
                Vector2.UnitY, Vector2.One, true, Color.White);

            FireballFx.LaunchGroupSpread(5,
                explode.MidGameAccess, FxSparkLists.thisObj, explode.Pos, (float)(Math.PI * 2),
                Vector2.UnitY, Vector2.One, true, Color.White);

            FlashObj.LaunchGroupSpread(1, explode.MidGameAccess, FxSparkLists.thisObj, 
                explode.Pos, 2f, 4f, 300, Color.White);

            explode.PlaySound("ExplosionBanana");

            explode.MidGameAccess.CamShakeAndControllerVibration(explode.LevelAccess.Rand, 0.35f, 10f, 400, 10, 10, 1000);
        }

        return explode;
    }


    public static ManyList explodeList = null;
    static int preMakeExplodeList = 10;
    public static float explodeDamageRadius = 110;
    static float explodeDamage = 20;
}
