/*
 * Keeps a shared pool of explosion objects and fires them on demand. SpawnExplodeList fills the
 * pool once during load and marks every entry dead so it can be reused.
 * MakeBomberExplosionDuringGame takes a free entry and explodes it with the shared radius and
 * damage, adding sparks, fireballs, a flash, a sound and camera shake. LevelDestroyStatic clears
 * the pool so the next SpawnExplodeList call builds a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class HamsterExplosion : EnemyExplosion
    {
        /// <summary>
        /// While this is null, MakeBomberExplosionDuringGame returns null and fires nothing.
        /// </summary>
        public static ManyList explodeList = null;
        private static int preMakeExplodeList = 10;
        public static float explodeDamageRadius = 100;
        private static float explodeDamage = 30;

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = String.Empty;
            gameplayName = "EFFECTS\\explosioncloud";
        }

        public static void SpawnExplodeList(GameObj obj, GameLayer useLayer)  // call this during load before creating levels, to spawn the pool of objects
        {
            // Prevents a second pool from being built when this is called again before
            // LevelDestroyStatic.
            if (explodeList == null)
            {
                explodeList = new ManyList();
                for (int i = 0; i < preMakeExplodeList; i++)
                    SpawnExplode(explodeList, obj, useLayer);
                // Marks every prebuilt explosion dead so that GetNew can hand them out later.
                explodeList.DieAll();
            }
        }
        private static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Reuses a free pool entry when one is returned. A new object is spawned and linked to
            // the list only when none is.
            HamsterExplosion newExplosion = (HamsterExplosion)newManyList.GetNew();

            if (newExplosion == null)
            {
                // had to make a new one
                newExplosion = (HamsterExplosion)SpawnObj("GameClasses.HamsterExplosion", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
                newExplosion.ManyNode = newManyList.AddNewObj(newExplosion);
                newExplosion.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            newExplosion.Maker = obj;
        }

        public static void LevelDestroyStatic() // manually, for reloading the level without reloading everything
        {
            if (explodeList != null)
            {
                explodeList.DieAll();
                explodeList = null;
            }
        }

        public static HamsterExplosion MakeBomberExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, int newThreadIndex)
        {
            HamsterExplosion newExp = null;
            // Without a pool there is nothing to fire, so the caller gets null. A null from GetNew
            // also reaches the caller unchanged.
            if (explodeList == null)
                return null;

            // actually fire it
            newExp = (HamsterExplosion)explodeList.GetNew();
            if (newExp != null)
            {
                newExp.Maker = newMaker;
                newExp.UpdateDead = false;
                // The explosion angle is random between 0 and π.
                newExp.Explode(explodeList, newExp, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), explodeDamageRadius, explodeDamage,
                    1, 1f, newThreadIndex);

                SparkNormal.LaunchGroupSpread(8, newExp.MidGameAccess, FxSparkLists.thisObj, newExp.Pos, MathHelper.TwoPi, Vector2.UnitY, Vector2.One, true, Color.BlueViolet);
                FireballFx.LaunchGroupSpread(5, newExp.MidGameAccess, FxSparkLists.thisObj, newExp.Pos, MathHelper.TwoPi, Vector2.UnitY, Vector2.One, true, Color.BlueViolet);
                FlashObj.LaunchGroupSpread(1, newExp.MidGameAccess, FxSparkLists.thisObj, newExp.Pos, 2, 4, 300, Color.BlueViolet);

                newExp.PlaySound("ExplosionBomb");
                newExp.MidGameAccess.CamShakeAndControllerVibration(newExp.LevelAccess.Rand, .4f, 10, 500, 10, 10, 1000);
            }
            return newExp;
        }

        public HamsterExplosion() 
        { }
    }
}
