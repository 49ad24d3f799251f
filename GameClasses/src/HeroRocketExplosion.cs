/*
 * Keeps a static pool of rocket explosion objects and sets one off on demand. SpawnExplodeList
 * builds the pool once per level. MakeDuringGameplay takes a free entry, applies area damage and
 * launches sparks, fireballs, a flash, a sound and camera shake. LevelDestroyStatic kills and
 * drops the pool so the next level builds a new one. MakeDuringGameplay never creates objects, so
 * it returns null until the pool exists.
 */
#region Using Statements

using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

public class HeroRocketExplosion : HeroExplosion
{
    // **** ExplodeList ****
    public static ManyList explodeList = null;
    private static int preMakeExplodeList = 10;

    // **** Initialize ****
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = string.Empty;
        gameplayName = "EFFECTS\\explosioncloud";

        speedAddMag = 0.7f;

        gunType = 4;
    }

    /// <summary>
    /// Radius and base damage shared by every rocket explosion; the damage goes through
    /// CheckGoldenDamage, the radius is passed unchanged.
    /// </summary>
    public static float explodeDamageRadius = 150;
    public static float explodeDamage = 30;

    // **** SpawnExplodeList ****
    public static void SpawnExplodeList(GameObj obj, GameLayer useLayer)
    {
        // A non-null list means the pool is already built, so later calls in the same level do
        // nothing.
        if (explodeList == null)
        {
            explodeList = new ManyList();

            for (int i = 0; i < preMakeExplodeList; i++)
            {
                SpawnExplode(explodeList, obj, useLayer);
            }

            // The pre-made explosions are killed at once so the pool starts with no live entries.
            explodeList.DieAll();
        }
    }

    // **** SpawnExplode ****
    private static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        HeroRocketExplosion temp = (HeroRocketExplosion)newManyList.GetNew();

        // A null result means the list had nothing to hand out, so a new object is spawned and
        // given its node and owning list.
        if (temp == null)
        {
            temp = (HeroRocketExplosion)GameObj.SpawnObj("HeroRocketExplosion", obj, obj,
                obj.Pos, 0, Vector2.One, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
            temp.ManyNode = newManyList.AddNewObj(temp);
            temp.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        temp.Maker = obj;
    }

    // **** LevelDestroyStatic ****
    public static void LevelDestroyStatic()
    {
        if (explodeList != null)
        {
            explodeList.DieAll();
            explodeList = null;
        }
    }

    // **** MakeDuringGameplay ****
    public static HeroRocketExplosion MakeDuringGameplay(Vector2 newPos, GameObj newMaker, Vector2 newVel,
        int newThreadIndex)
    {
        HeroRocketExplosion temp = null;

        if (explodeList == null)
        {
            return null;
        }

        // GetNew can give null, in which case no damage or effects happen and null is returned.
        temp = (HeroRocketExplosion)explodeList.GetNew();
        if (temp != null)
        {
            temp.Maker = newMaker;
            temp.UpdateDead = false;

            // The checked scale is kept in useScale so the sparks, fireballs and flash below grow
            // with the explosion.
            temp.UniformScale = temp.CheckGoldenScale(1);

            float useScale = temp.UniformScale;

            float checkDamage = temp.CheckGoldenDamage(explodeDamage);

            // The rotation is random between 0 and π and comes from newMaker's level, so newMaker
            // must be non-null.
            temp.Explode(explodeList, (GameObj)temp, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI),
                explodeDamageRadius, 
                checkDamage, (int)HeroExplosion.heroDamageFlags, 1.0f, newThreadIndex);

            SparkNormal.LaunchGroupSpread(8, temp.MidGameAccess, 
            FxSparkLists.thisObj, temp.Pos, MathHelper.TwoPi, Vector2.UnitY, useScale * Vector2.One, true,
            Color.White);
            
            FireballFx.LaunchGroupSpread(5, temp.MidGameAccess,
            FxSparkLists.thisObj, temp.Pos, MathHelper.TwoPi, Vector2.UnitY, useScale * Vector2.One, true,
            Color.White);

            FlashObj.LaunchGroupSpread(1,
                temp.MidGameAccess,
            FxSparkLists.thisObj, temp.Pos, 2.0f,
            useScale * 4.0f * 1.0f, 300, Color.White);

            temp.PlaySound("ExplosionBomb");

            temp.MidGameAccess.CamShakeAndControllerVibration(temp.LevelAccess.Rand,
                0.4f, 10, 500,
                5, 5, 500);
        }

        return temp;
    }
}
