/*
 * An explosion effect taken from a static pool that is built once per level. SpawnExplodeList
 * creates ten MarshExplosion objects, registers them in a ManyList and kills them all so they wait
 * as free entries. MakeMarshExplosionDuringGame takes a free entry and explodes it with a random
 * rotation, fixed damage and radius, and blood effects and a sound. LevelDestroyStatic empties the
 * pool, so the next SpawnExplodeList builds a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GameClasses
{
	public class MarshExplosion : EnemyExplosion
	{

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);

			drawNodeName = "";
			gameplayName = "EFFECTS\\explosioncloud";
		}

		public static ManyList explodeList = null;
		private static int preMakeExplodeList = 10;
		public static float explodeDamageRadius = 110.0f;
		private static float explodeDamage = 10.0f;

		public static void SpawnExplodeList(GameObj obj, GameLayer useLayer)
		{
			if (explodeList == null)
			{
				explodeList = new ManyList();

				for (int i = 0; i < preMakeExplodeList; i++)
				{
					SpawnExplode(explodeList, obj, useLayer);
				}
				// Killing every new explosion right after it is made leaves the whole pool free
				// for GetNew to hand out.
				explodeList.DieAll();
			}
		}

		private static void SpawnExplode(ManyList newManyList, GameObj obj, GameLayer useLayer)
		{
			// A free pooled entry is reused when there is one; a new object is spawned and added
			// to the list only when GetNew returns null.
			MarshExplosion explode = (MarshExplosion)newManyList.GetNew();
			if (explode == null)
			{
				explode = (MarshExplosion)SpawnObj("GameClasses.MarshExplosion", obj, obj, obj.Pos,
					0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);

				explode.ManyNode = newManyList.AddNewObj(explode);
				explode.ManyListAccess = newManyList;
				obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
			}
			explode.Maker = obj;
		}

		public static void LevelDestroyStatic()
		{
			if (explodeList != null)
			{
				explodeList.DieAll();
				explodeList = null;
			}
		}

		public static void MakeMarshExplosionDuringGame(Vector2 newPos, GameObj newMaker, Vector2 newVel, int newThreadIndex)
		{
			MarshExplosion explode = null;
			// Calling this before SpawnExplodeList, or once the pool is in use in full, produces
			// no explosion and no effects.
			if (explodeList == null) return;
			explode = (MarshExplosion)explodeList.GetNew();

			if (explode != null)
			{
				explode.Maker = newMaker;
				explode.UpdateDead = false;

                // The rotation is random from 0 to π, and each blast does 10 damage within a
                // radius of 110.
                explode.Explode(explodeList, explode, newPos, (float)(newMaker.LevelAccess.Rand.NextDouble() * Math.PI), explodeDamageRadius, explodeDamage, 1, 1.0f, newThreadIndex);

                BloodHit.LaunchGroupSpread(4, explode.MidGameAccess, FxSparkLists.thisObj, explode.Pos, .3f, Vector2.UnitY, Vector2.One, 1);
				BloodSpew.LaunchGroupSpread(10, explode.MidGameAccess, FxSparkLists.thisObj, explode.Pos, .3f, Vector2.UnitY, Vector2.One, 1.0f, 1);

                explode.PlaySound("Splat");
            }
		}
	}
}
