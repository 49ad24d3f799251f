/*
 * Spawns worms of one of two sizes. PostLoad creates the object lists for both big and small
 * worms, and LevelDestroy destroys both, whatever SizeType says. spawn takes a new worm from the
 * list that SizeType selects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
	[LevEditClass]
	public class WormSpawner : Spawner
	{
		[LevEditInt]
		public int SizeType
		{
			get { return sizeType; }
			set
			{
				// Out-of-range values are clamped: -3 becomes 0 and 5 becomes 1.
				int temp = value;
				if (temp < 0) temp = 0;
				if (temp > 1) temp = 1;
				sizeType = temp;
			}
		}
		private int sizeType = 0;

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);
			drawNodeName = "monsters\\spawner_worm";
		}
		public override void PostLoad()
		{
			base.PostLoad();

			WormBig.SpawnObjList(this, Layer);

			WormSmall.SpawnObjList(this, Layer);
		}
		public override void LevelDestroy()
		{
			base.LevelDestroy();
			WormBig.destroyObjList();
			WormSmall.destroyObjList();
		}

		public static void DieAllPurgeVolume(GameObj objCheck)
		{
			Enemy.DieAllPurgeVolume(WormBig.ObjListAccess, objCheck);
			Enemy.DieAllPurgeVolume(WormSmall.ObjListAccess, objCheck);
		}

		public override void spawn(int newThreadIndex, Vector2 spawnPos)
		{
			GameObj spawnGO = null;
			ManyList spawnMaster = null;
			switch (sizeType)
			{
				case 0:
				// Any other value falls back to small worms, though the setter keeps sizeType at 0
				// or 1.
				default:
					spawnMaster = WormSmall.ObjListAccess;
					spawnGO = WormSmall.ObjListAccess.GetNew();
					break;
				case 1:
					spawnMaster = WormBig.ObjListAccess;
					spawnGO = WormBig.ObjListAccess.GetNew();
					break;
			}
			// When GetNew yields null, nothing is spawned and lastSpawned is set to null.
			if (spawnGO != null)
			{
				((Worm)spawnGO).SpawnInGameplay(spawnMaster, spawnPos, Vector2.Zero, newThreadIndex);
				BaseSpawnSetup((Enemy)spawnGO, this);
			}
			lastSpawned = spawnGO;
		}
	}
}
