/*
 * A trigger-driven enemy spawner volume. PostLoad links the trigger, turn-off and kill-tracker
 * objects and builds the timers. Update waits for the trigger, then the start delay, then spawns a
 * batch each time the spawn timer is ready, respecting the wave count, the live-enemy cap and any
 * boss-fight pause. The base spawn is empty, so subclasses do the spawning and report it through
 * lastSpawned, which Update uses for effects, live tracking, kill tracking and the wave count.
 * QuickSave and QuickLoad keep the remaining waves, the timers, the active flag and the last
 * spawn.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    public class Spawner : Volume
    {
        /// <summary>
        /// Object whose activity turns the spawner on; when TriggerLink resolves to nothing,
        /// PostLoad points it at the spawner itself.
        /// </summary>
        private GameObj triggerVol = null;
        protected int triggerLink = -1;

        private int killTracker = -1; //*** For a KillTrackerVolume which allows for Stolen soul rewards for surviving a spawn session without raising numbers
        private KillTrackerVolume killTrackerVolume = null;

        /// <summary>
        /// In seconds; PostLoad multiplies it by 1000 for the spawn timer, so 1.5 becomes 1500.
        /// </summary>
        private float timeBetweenSpawns = 1;
        public int totalEnemies = 0;

        /// <summary>
        /// Waves left to spawn; -1 means no limit. Update lowers it by one after each batch that
        /// produced a spawn and calls activate once it reaches 0.
        /// </summary>
        private int maxSpawned = -1;
        /// <summary>
        /// Cap on tracked live spawns; -1 disables the cap and leaves liveList null.
        /// </summary>
        private int maxAlive = -1;
        List<GameObj> liveList = null;
        DelayTimer spawnTimer;

        private DelayTimer startTimer = null;
        private float startDelay = 0;

        private int numToSpawn = 1;
		private bool playEffect = true;
		private bool doIntro = false;

        private float magicAwareness = 0;

        private GameObj turnOffObj = null;
		protected int turnOffLink = -1;

        /// <summary>
        /// Sticky: once a boss fight is seen, spawning stays paused whenever there is no current
        /// boss.
        /// </summary>
        private bool bossFightActive = false;

        private bool active = false;

        protected GameObj lastSpawned = null;

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        [LevEditGameObjLink]
        public int KillTracker
        {
            get { return killTracker; }
            set { killTracker = value; }
        }

        [LevEditFloat]
        public float TimeBetweenSpawns
        {
            get { return timeBetweenSpawns; }
            set { 
                timeBetweenSpawns = value;
                 }
        }

        [LevEditInt]
        public int MaxSpawned
        {
            get { return maxSpawned; }
            set { maxSpawned = value; }
        }

        [LevEditInt]
        public int MaxAlive
        {
            get { return maxAlive; }
            set { maxAlive = value; }
        }

        [LevEditFloat]
        public float StartDelayMS
        {
               get { return startDelay; }
                set { startDelay = value; }
        }

        /// <summary>
        /// Values of zero or less become 1, so each batch spawns at least one enemy.
        /// </summary>
        [LevEditInt]
        public int SpawnedEachTime
        {
            get { return numToSpawn; }
            set { if(value > 0) numToSpawn = value; 
            else
                numToSpawn = 1;
            
            }
        }

        [LevEditBool]
        public bool PlayEffect
        {
            get { return playEffect; }
            set { playEffect = value;}
        }
 
        [LevEditBool]
        public bool DoIntro
        {
            get { return doIntro; }
            set { doIntro = value; }
        }

        [LevEditFloat]
        public float MagicAwarenessMS
        {
            get { return magicAwareness; }
            set { magicAwareness = value; }
        }

        [LevEditGameObjLink]
        public int TurnOffLink
		{
			get { return turnOffLink; }
			set { turnOffLink = value; }
		}

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // The start delay is already in milliseconds, unlike TimeBetweenSpawns.
            startTimer = new DelayTimer(startDelay);
            startTimer.reset();

            spawnTimer = new DelayTimer(timeBetweenSpawns*1000);

            triggerVol = ConnectObj(triggerLink);

            // With no trigger the spawner starts active and acts as its own trigger.
            if (triggerVol == null)
            {
                active = true;
                triggerVol = this;
            }
            else
            {
                // A triggered spawner has its spawn timer readied here, so the first batch comes
                // once the start delay ends instead of one interval later.
                spawnTimer.readyUp();
            }

            turnOffObj = ConnectObj(turnOffLink);

            // Waves times batch size; for example, 3 waves of 2 gives 6, which is passed to the
            // kill tracker as its limit.
            totalEnemies = maxSpawned * SpawnedEachTime;

            //Kill Tracker
            Volume tempKillTracker = ConnectVolume(killTracker);
            // Only a KillTrackerVolume is used; any other linked volume is ignored.
            if (tempKillTracker is KillTrackerVolume)
            {
                killTrackerVolume = (KillTrackerVolume)tempKillTracker;
                killTrackerVolume.updateKillLimit(totalEnemies);
            }
            else
            {
                killTrackerVolume = null;
            }

            if (maxAlive > -1)
            {
                liveList = new List<GameObj>();
            }

        }

        public int getTotalEnemies()
        {
            return totalEnemies;
        }

        public GameObj LastSpawned
        {
            get { return lastSpawned; }
        }



        public virtual void spawn(int newThreadIndex, Vector2 spawnPos)
        {

        }

        /// <summary>
        /// Common setup for a fresh enemy: it records the maker, turns off UpdateDead, copies magic
        /// awareness and U_D, and makes it face left when the hero is to its left.
        /// </summary>
        protected void BaseSpawnSetup(Enemy newEnemy, GameObj newMaker)
        {
            newEnemy.Maker = newMaker;

            newEnemy.UpdateDead = false;
            newEnemy.MagicAwarenessMS = magicAwareness;

            newEnemy.U_D = U_D;

            HeroObj hero = GetHero();

            if (hero.Pos.X < newEnemy.Pos.X)
            {
                newEnemy.FacingDirX = -1;
            }
        }

        /// <summary>
        /// Restarts the start delay only when going from inactive to active, so repeated triggers
        /// do not push the first spawn back.
        /// </summary>
        public override void TriggerOn(int number)
        {
            base.TriggerOn(number);

            //*** Just turned on, start a timer 
            if (!active)
            {
                startTimer.reset();
            }

            active = true;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // While the turn-off object is active, the spawner is frozen: no timers advance and no
            // spawns happen.
            if ( turnOffObj != null && turnOffObj.isActive() )
			{
			}
			else if (active)
            {
                startTimer.update(frameTime);

                if (startTimer.isReady())
                {
                    // Reached when the remaining waves are used up; any negative value other than
                    // -1 also lands here.
                    if (maxSpawned != -1 && maxSpawned <= 0)
                    {
                        activate();
                    }
                    else
                    {
                        spawnTimer.update(frameTime);

                        if (spawnTimer.isReady())
                        {
                            bossFightActive |= MidGame.bossFight;
                            // Returns without resetting the spawn timer, so spawning resumes on
                            // the first ready frame after a boss exists.
                            if (bossFightActive && MidGame.bossCurrent == null)
                            {
                                return;
                            }

                            if (maxAlive != -1)
                            {
                                // Iterates over a copy because removing from a List during foreach
                                // would throw.
                                List<GameObj> tempList = new List<GameObj>(liveList);
                                foreach (GameObj checkDead in tempList)
                                {
                                    if (checkDead.IsDead())
                                    {
                                        liveList.Remove(checkDead);
                                    }
                                }

                                // The cap is checked once per batch, not per enemy. With MaxAlive
                                // 3 and 2 per batch, 2 alive passes the check and the batch brings
                                // it to 4.
                                if (liveList.Count >= maxAlive)
                                {
                                    return;
                                }
                            }

                            Vector2 placeToSpawn;

                            // The spawn timer is reset inside the loop, so the next interval
                            // starts from this batch.
                            for (int i = 0; i < numToSpawn; i++)
                            {
                                spawnTimer.reset();

                                Console.WriteLine(HalfSizeX);

                                placeToSpawn = Pos;

                                // An unscaled volume spawns at its own position; a scaled one
                                // picks a random point inside itself.
                                if (scale.X != 1f || scale.Y != 1f)
                                {
                                    placeToSpawn = GetRandomPoint();
                                }

                                // If the override sets no new lastSpawned, the previous value
                                // stays and is processed again below.
                                spawn(newThreadIndex, placeToSpawn);

                                if (lastSpawned != null)
                                {
                                    if (playEffect)
                                        lastSpawned.PlaySpawnEffect();

                                    // The Contains check keeps a repeated lastSpawned from being
                                    // counted twice.
                                    if (maxAlive != -1 && !liveList.Contains(lastSpawned))
                                        liveList.Add(lastSpawned);

                                    if (killTrackerVolume != null)
                                        killTrackerVolume.registerWatchObject(lastSpawned);
                                }
                            }

                            // Checks only the last enemy of the batch, so one wave counts once.
                            if (lastSpawned != null)
                            {
                                if (maxSpawned > 0)
                                {
                                    maxSpawned--;
                                }
                            }
                        }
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

        public static void genericSpawn(int newThreadIndex, Vector2 spawnPos, ManyList targetList, GameObj maker)
        {
            GameObj newEnemy = null;
            //*** Basically any spawner object can use this if its provided the right parameters, such as position, the target manylist and the source

            newEnemy = targetList.GetNew();
        }

        /// <summary>
        /// Write order must match the read order in QuickLoad: the id and base data, then waves
        /// left, start timer, spawn timer, active flag and last spawn id.
        /// </summary>
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            saveId(fs);
            saveDataForQuickloadNoDraw(fs);
            write(fs, maxSpawned);
            startTimer.saveState(fs);
            spawnTimer.saveState(fs);
            write(fs, active);

            // A deleted or missing last spawn is saved as -1.
            int lastSpawnId = -1;
            if (lastSpawned != null && !lastSpawned.Deleted)
            {
                lastSpawnId = lastSpawned.id;
            }
            write(fs, lastSpawnId);
        }

        /// <summary>
        /// Reads the same fields in the same order as QuickSave writes them.
        /// </summary>
        public override void QuickLoad(System.IO.BinaryReader fs)
        {
            base.QuickLoad(fs);

            loadDataForQuickloadNoDraw(fs);
            read(fs, ref maxSpawned);
            startTimer.loadState(fs);
            spawnTimer.loadState(fs);
            read(fs, ref active);

            int lastSpawnId = -1;
            read(fs, ref lastSpawnId);
            // With -1, lastSpawned keeps its value from before the load. The rebuilt level's
            // liveList starts empty: the saved last spawn counts against MaxAlive again.
            if (lastSpawnId != -1)
            {
                lastSpawned = ConnectObj(lastSpawnId);
                if (liveList != null && lastSpawned != null) liveList.Add(lastSpawned);
            }
        }

        /// <summary>
        /// Draws nothing; the spawner has no visible form in play.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
        }
    }
}
