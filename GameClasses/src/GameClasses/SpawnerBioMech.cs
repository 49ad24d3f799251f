/*
 * Spawns biomech enemies of one of three sizes from pooled object lists. PostLoad builds the
 * small, large and SheMech pools, and when DoIntro is set it also creates an unplaced rocketer
 * soldier that small biomechs receive. LevelDestroy tears those pools down. spawn takes a free
 * enemy from the pool chosen by SoldierSize, places it and applies the editor flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    [LevEditClass]
    public class SpawnerBiomech : Spawner
    {
        int soldierType = 0;
        bool hitsJumpthrough = false;
        bool useAttachInfo = false;
        bool fadesOnDeath = false;
        RocketerSoldier squishSoldier = null;

        /// <summary>
        /// The value is clamped to 0..2, so 5 becomes 2 and -1 becomes 0. 0 picks small, 1 large
        /// and 2 SheMech.
        /// </summary>
        [LevEditInt]
        public int SoldierSize
        {
            get { return soldierType; }
            set
            {
                int newValue = value;
                if (newValue < 0)
                    newValue = 0;
                if (newValue > 2)
                    newValue = 2;
                soldierType = newValue;
            }
        }

        [LevEditBool]
        public bool HitsJumpthrough
        {
            get { return hitsJumpthrough; }
            set { hitsJumpthrough = value; }
        }

        [LevEditBool]
        public bool UseAttachInfo
        {
            get { return useAttachInfo; }
            set { useAttachInfo = value; }
        }

        [LevEditBool]
        public bool FadesOnDeath
        {
            get { return fadesOnDeath; }
            set { fadesOnDeath = value; }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = @"monsters\spawner_biomech";
        }

        public override void PostLoad()
        {
            base.PostLoad();

            BiomechSmall.SpawnObjList(this, Layer);
            BiomechLarge.SpawnObjList(this, Layer);
            SheMech.SpawnObjList(this, Layer);

            if (DoIntro)
            {
                // AddStyle.DONT_ADD creates the soldier without adding it to the level. It is
                // handed only to small biomechs spawned while DoIntro is set.
                squishSoldier = (RocketerSoldier)SpawnObj("GameClasses.RocketerSoldier", this, this, Pos, 0, Scale, 1, 1, LevelAccess, layer, AddStyle.DONT_ADD);
            }
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            BiomechSmall.destroyObjList();
            BiomechLarge.destroyObjList();
            SheMech.destroyObjList();
        }

        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newObj = null;
            ManyList list = null;
            switch (soldierType)
            {
                case 0:
                    list = BiomechSmall.ObjListAccess;
                    // A null from GetNew skips all the setup below.
                    newObj = BiomechSmall.ObjListAccess.GetNew();
                    if (DoIntro && newObj != null)
                    {
                        ((BiomechSmall)newObj).squishSoldier = squishSoldier;
                    }
                    break;
                case 1:
                    list = BiomechLarge.ObjListAccess;
                    newObj = BiomechLarge.ObjListAccess.GetNew();
                    break;
                case 2:
                    list = SheMech.ObjListAccess;
                    newObj = SheMech.ObjListAccess.GetNew();
                    break;
            }

            // SpawnInGameplay runs before BaseSpawnSetup, and the jumpthrough and fade flags are
            // applied after both.
            if (newObj != null)
            {
                ((BiomechBase)newObj).SpawnInGameplay(list, spawnPos, Vector2.Zero, newThreadIndex, useAttachInfo, DoIntro);
                BaseSpawnSetup((Enemy)newObj, this);
                if (hitsJumpthrough == true)
                    ((BiomechBase)newObj).SetForJumpthrough();
                ((BiomechBase)newObj).FadesOnDeath = fadesOnDeath;
            }
            // Set even when nothing was spawned, so lastSpawned becomes null when the pool gave
            // nothing.
            lastSpawned = newObj;
        }
    }
}
