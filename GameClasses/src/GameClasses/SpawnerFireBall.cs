/*
 * A level-editor volume that fires FireBall enemies from a shared pool in timed batches. PostLoad
 * builds a start-delay timer and a spawn timer, links an optional trigger and turn-off object, and
 * fills the FireBall pool. Update waits until the spawner is active, the trigger object is active,
 * the start delay is over and the spawn timer is ready. It then fires SpawnedEachTime fireballs at
 * the spawner or at random points near the hero. An active turn-off object, or a boss fight with
 * no current boss, stops spawning. QuickSave and QuickLoad store the timers, the active flag and
 * the id of the last spawned object, in that order.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
	/// <summary>
	/// Spawns FireBall enemies every so often
	/// </summary>
    [LevEditClass()]
    public class SpawnerFireBall : VolumeSimple
    {
        GameObj triggerVol = null;
        protected int triggerLink = -1;

        [LevEditGameObjLink()]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        
        private float timeBetweenSpawns = .25f;

        [LevEditFloat()]
        public float TimeBetweenSpawns
        {
            get { return timeBetweenSpawns; }
            set { timeBetweenSpawns = value; }
        }

        DelayTimer startTimer = null;
        // Duration in Ms until spawning starts
        private float startDelay = 0f;

        [LevEditFloat()]
        public float StartDelayMS
        {
            get { return startDelay; }
            set { startDelay = value; }
        }

        private int numToSpawn = 2;

        [LevEditInt()]
        public int SpawnedEachTime
        {
            get { return numToSpawn; }
            set
            {
                // Zero or negative values are stored as 1, so each batch fires at least one
                // fireball.
                if (value > 0)
                {
                    numToSpawn = value;
                }
                else
                {
                    numToSpawn = 1;
                }
            }
        }

        private bool playEffect = true;

        [LevEditBool()]
        public bool PlayEffect
        {
            get { return playEffect; }
            set { playEffect = value; }
        }

        GameObj turnOffObj = null;
        protected int turnOffLink = -1;

        [LevEditGameObjLink()]
        public int TurnOffLink
        {
            get { return turnOffLink; }
            set { turnOffLink = value; }
        }
        private DelayTimer spawnTimer;
        private bool bossFightActive = false;

        private bool active = false;
        protected GameObj lastSpawned = null;
        
        /// <summary>Set members of a object.  May load sprites and animations here</summary>
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "monsters\\spawner_horse";

            Tint = Vector3.UnitX;
        }


        /// <summary>After all objects have been loaded, give a chance to get connections, etc. </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            startTimer = new DelayTimer(startDelay);
            startTimer.reset();

            // The editor value is in seconds and the timer takes milliseconds; the default of 0.25
            // gives 250.
            spawnTimer = new DelayTimer(timeBetweenSpawns*1000f);

            triggerVol = ConnectObj( triggerLink );
            // With no trigger link the spawner starts active and checks its own isActive in place
            // of a trigger.
            if (triggerVol == null)
            {
                active = true;
                triggerVol = this;
            }

            turnOffObj = ConnectObj(turnOffLink);

            // Shots
            FireBall.SpawnObjList(this, Layer);

			A_U = true;
			SetAlwaysUpdateLayers(true);
        }

        public GameObj LastSpawned
        {
            get { return lastSpawned; }
        }

        public override void TriggerOn(int number)
        {
            base.TriggerOn(number);

            // The start delay restarts only when going from inactive to active, so repeated
            // triggers do not push the first spawn further back.
            if (!active)
                startTimer.reset();

            active = true;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // The spawn timer runs before the turn-off check, so it keeps counting while spawning
            // is turned off.
            spawnTimer.update(frameTime);
            if (turnOffObj != null && turnOffObj.isActive()) return;
                
            if (active)
            {
                if (triggerVol != null)
                {
                    if (!triggerVol.isActive())
                    {
                        // Losing the trigger turns the spawner off and skips the rest of this
                        // frame.
                        TriggerOff(0);
                        return;
                    }
                }

                startTimer.update(frameTime);
                if (!startTimer.isReady())
                    return;

                if (spawnTimer.isReady())
                {
                    // The flag is latched: once a boss fight has been seen it stays set, and
                    // spawning waits whenever no boss is current.
                    bossFightActive |= MidGame.bossFight;
                    if (bossFightActive && MidGame.bossCurrent == null)
                    {
                        // A boss fight can happen after a new checkpoint, aka bossFight is false after spawner spawns.
                        return;
                    }
                    for (int i = 0; i < numToSpawn; i++)
                    {
                        // Resetting inside the loop still fires the whole batch in one frame, and
                        // the next batch waits one full interval.
                        spawnTimer.reset();
						System.Console.WriteLine(HalfSizeX);
                        Vector2 spawnPos = pos;
                        // A spawner at unit scale fires from its own position; any other scale
                        // fires at random points near the hero.
                        if (scale.X != 1 || scale.Y != 1)
                        {
                            spawnPos = getSpawnPos();
                        }
                        spawn(newThreadIndex, spawnPos);
                    }
                }
            }
            else
            {
                if (triggerVol != null)
                {
                    if (triggerVol.isActive())
                    {
                        TriggerOn(0);
                    }
                }
                else
                {
                	TriggerOn(0);
                }
            }
        }

        public Vector2 getSpawnPos()
        {
            HeroObj hero = GetHero();

            Vector2 spawnPos = Vector2.Zero;

            // X is up to 900 units to either side of the hero, and Y is 800 to 900 units off;
            // NextDouble 0.5 with Next(2) = 1 gives X = -450.
            spawnPos.X = (float)MidGame.Rand.NextDouble() * 900f * (1 - 2*MidGame.Rand.Next(2));
            spawnPos.Y = 800f + (float)MidGame.Rand.NextDouble() * 100; 

            spawnPos += hero.PosSam;
            return spawnPos;
        }

        public static void genericSpawn(int newThreadIndex, Vector2 spawnPos, ManyList targetList, GameObj maker)
        {
            GameObj gameObj = null;

            gameObj = targetList.GetNew();
        }

        /// <summary>Takes a FireBall from the shared list and fires it at the given position.</summary>
        public void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj gameObj = null;
            ManyList targetList = null;

            targetList = FireBall.ObjListAccess;
            // When the FireBall pool has no free entry, nothing is fired for that slot in the
            // batch.
            gameObj = FireBall.ObjListAccess.GetNew();
            if (gameObj != null)
            {
                ((FireBall)gameObj).Fire(targetList, spawnPos, 1, 1, Vector2.Zero, newThreadIndex);
            }
        }

        public override void QuickSave(BinaryWriter fs)
        {
            saveId(fs);
            saveDataForQuickloadNoDraw(fs);

            startTimer.saveState(fs);

            spawnTimer.saveState(fs);
            GameObj.write(fs, active);
            int lastSpawnedId = -1;
            // A missing or deleted last-spawned object is saved as -1.
            if (lastSpawned != null && !lastSpawned.Deleted)
            {
                lastSpawnedId = lastSpawned.id;
            }
            GameObj.write(fs, lastSpawnedId);
        }

        public override void QuickLoad(BinaryReader fs)
        {
            base.QuickLoad(fs);
            loadDataForQuickloadNoDraw(fs);

            startTimer.loadState(fs);

            spawnTimer.loadState(fs);
            GameObj.read(fs, ref active);
            int saveId = -1;
            GameObj.read(fs, ref saveId);
            // An id of -1 leaves lastSpawned as it was before the load.
            if (saveId != -1)
            {
                lastSpawned = ConnectObj(saveId);
            }

        }


        /// <summary>Called during pre-render phase. </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            // Clearing the FireBall static pool makes the next level's PostLoad build a new one.
            FireBall.LevelDestroyStatic();
        }
    }
}
