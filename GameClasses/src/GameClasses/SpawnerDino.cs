/*
 * Spawner that produces one of three dinosaur kinds from pooled object lists. PostLoad creates the
 * Theriz, Thalas and Spino pools whatever type is chosen, and LevelDestroy tears all three down.
 * spawn takes an object from the pool for DinoType, runs the base setup and sets armor from
 * EatingPlants. It links a Spino to a safe volume, or a Thalas to an idle volume and a rider, and
 * turns the dino to face +X when the spawner is mirrored. The static helpers apply kill-all
 * operations to all three pools.
 */
using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


namespace GameClasses
{
    [LevEditClass]
    public class SpawnerDino : Spawner
    {
        /// <summary>
        /// Values are the DinoType numbers: 0 is Theriz, 1 is Thalas and 2 is Spino.
        /// </summary>
        private enum DINO_TYPE
        {
            THERIZ = 0,
            THALAS,
            SPINO
        };

        private int dinoType = 0;
        private bool eatingPlants = false;

        /// <summary>
        /// Object link ids; -1 means no link, and spawn then skips that linking.
        /// </summary>
        protected int safeVolLink = -1;
        protected int guyOnMeLink = -1;

        public SpawnerDino()
        { }

        [LevEditInt]
        public int DinoType
        {
            get { return dinoType; }
            set
            {
                // Clamped to 0..2 so the value always names a DINO_TYPE: -3 stores 0 and 7 stores
                // 2.
                int dino_t = value;
                if (dino_t < 0) dino_t = 0;
                if (dino_t > 2) dino_t = 2;
                dinoType = dino_t;
            }
        }

        [LevEditBool]
        public bool EatingPlants
        {
            get { return eatingPlants; }
            set { eatingPlants = value; }
        }

        // safe volume link
        [LevEditGameObjLink]
        public int SafeVolLink
        {
            get { return safeVolLink; }
            set { safeVolLink = value; }
        }

        [LevEditGameObjLink]
        public int GuyOnMeLink
        {
            get { return guyOnMeLink; }
            set { guyOnMeLink = value; }
        }

        // initialize
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            // Draw node names -------------------
            drawNodeName = "monsters\\spawner_gnarr";
        }

        // called after all guys are loaded
        public override void PostLoad()
        {
            base.PostLoad();

            // spawn objlists of monster
            Theriz.SpawnObjList(this, Layer);
            Thalas.SpawnObjList(this, Layer);
            Spino.SpawnObjList(this, Layer);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            Theriz.destroyObjList();
            Thalas.destroyObjList();
            Spino.destroyObjList();
        }

        // spawn the monster
        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newDino = null;
            ManyList objlist = null;

            // default shares the Theriz branch, so any unmatched value spawns a Theriz.
            switch (dinoType)
            {
                case (int)DINO_TYPE.THERIZ :
                default:
                    objlist = Theriz.ObjListAccess;
                    newDino = Theriz.ObjListAccess.GetNew();
                    break;
                case (int)DINO_TYPE.THALAS:
                    objlist = Thalas.ObjListAccess;
                    newDino = Thalas.ObjListAccess.GetNew();
                    break;
                case (int)DINO_TYPE.SPINO:
                    objlist = Spino.ObjListAccess;
                    newDino = Spino.ObjListAccess.GetNew();
                    break;
            }
            
            if (newDino != null)
            {
                ((DinoBase)newDino).SpawnInGameplay(objlist, spawnPos, Vector2.Zero, newThreadIndex);
                BaseSpawnSetup((Enemy)newDino, this);
                // Plant-eaters of every kind lose their armor, but only a Theriz gets the
                // EatingPlants flag.
                if (eatingPlants)
                {
                    ((DinoBase)newDino).HasArmor = false;
                    if (newDino is Theriz)
                    {
                        ((Theriz)newDino).EatingPlants = true;
                    }
                }
                else
                {
                    ((DinoBase)newDino).HasArmor = true;
                }

                if (safeVolLink != -1)
                {

                    // The casts follow dinoType, which matches the pool the object came from. A
                    // Theriz ignores the safe-volume link, and guyOnMeLink is used only for a
                    // Thalas that also has a safe-volume link.
                    if ((DINO_TYPE)dinoType == DINO_TYPE.SPINO)
                    {
                        ((Spino)newDino).SafeVolLinkConnect(safeVolLink);
                    }
                    else if ((DINO_TYPE)dinoType == DINO_TYPE.THALAS)
                    {
                        ((Thalas)newDino).IdleVolLinkConnect(safeVolLink);
                        if (guyOnMeLink != -1)
                        {
                            GameObj temp = ConnectObj(guyOnMeLink);
                            ((Thalas)newDino).NewGuyOnMe(temp);
                        }
                    }
                }
                ((DinoBase)newDino).HasArmorPostLoad();

                // A mirrored spawner (negative X scale) makes the dino face +X; otherwise
                // FacingDirX is not touched here.
                if (scale.X < 0)
                {
                    newDino.FacingDirX = 1;
                }
            }

            // Holds the newest spawn, or null when GetNew returned nothing and no setup ran.
            lastSpawned = newDino;
        }

        /// <summary>
        /// Applies Enemy.DieAllPurgeVolume to each of the three pools with the same object.
        /// </summary>
        public static void DieAllPurgeVolume(GameObj objCheck)
        {
            Enemy.DieAllPurgeVolume(Theriz.ObjListAccess, objCheck);
            Enemy.DieAllPurgeVolume(Thalas.ObjListAccess, objCheck);
            Enemy.DieAllPurgeVolume(Spino.ObjListAccess, objCheck);
        }

        public static void DieAll()
        {
            Theriz.DieAll();
            Thalas.DieAll();
            Spino.DieAll();
        }

    }
}
