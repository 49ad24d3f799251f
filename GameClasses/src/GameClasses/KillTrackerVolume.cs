/*
 * Tracks a set of registered enemies, counts each one's death once, and triggers itself off when
 * every tracked enemy is gone and the count has reached the limit. Other objects add enemies
 * through registerWatchObject and can raise the limit with updateKillLimit. Each Update removes
 * dead enemies through countKills and then advances the DORMANT, WAITING_FOR_ENEMIES, ACTIVE,
 * DEFEATED state machine. On its first update it registers with the current kill-quota or
 * kill-time challenge. The kill count and the ids of surviving enemies go into the quick save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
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
    public class KillTrackerVolume : Volume
    {
        // Level properties
        [LevEditInt]
        public int KillLimit
        {
            get { return killLimit; }
            set { killLimit = value; }
        }

        public override void PostLoad()
        {
            base.PostLoad();
            createEnemyList();
        }

        // helper function
        protected void createEnemyList()
        {
            // Created lazily because registerWatchObject can run before PostLoad; both paths call
            // this, so the list exists whichever comes first.
            if (enemyList == null)
            {
                enemyList = new List<GameObj>();
            }
        }


        // functions

        // call this before anything else because of thread execution ordering
        public void registerWatchObject(GameObj enemy)
        {
            createEnemyList();
            // Duplicates are ignored, so one enemy can add only one kill.
            if (!enemyList.Contains(enemy))
            {
                enemyList.Add(enemy);
            }
        }

        // increment by spawner limit if spawner is alive
        public void updateKillLimit(int spawnerLimit)
        {
            // Adds to whatever the limit currently holds: starting from the default -1, adding 5
            // gives 4.
            killLimit += spawnerLimit;
        }

        /// <summary>
        /// Write-only, so state changes stay inside the class; other objects read the state through
        /// getCurrentState.
        /// </summary>
        private STATES CurrentState
        {
            set
            {
                currentState = value;
            }
        }

        public STATES getCurrentState()
        { return currentState; }
        
        // gameobj functions
        public override void TriggerOn(int number)
        {
            base.TriggerOn(number);
            // Only a dormant volume switches to ACTIVE; later triggers leave the state alone.
            if (currentState == STATES.DORMANT)
            {
                CurrentState = STATES.ACTIVE;
            }            
        }

        public override void TriggerOff(int number)
        {
            base.TriggerOff(number);

            // DEFEATED is terminal because Update does nothing in that state, so reaching the
            // limit fires TriggerOff only once.
            CurrentState = STATES.DEFEATED;
            activate();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (!A_U)
            {
                A_U = true;
                SetAlwaysUpdateLayers(true);
            }

            // Registration is attempted on the first Update in any mode, and hasReported stops it
            // from repeating. Outside challenge mode, or with another challenge type, nothing is
            // registered.
            if (!hasReported)
            {
                if (MidGame.ChallengeMode)
                {
                    if (MidGameAccess.CurrentChallenge is ChallengeKillQuota)
                    {
                        ((ChallengeKillQuota)MidGameAccess.CurrentChallenge).registerKillVolume(this);
                    }
                    else if (MidGameAccess.CurrentChallenge is ChallengeKillTime)
                    {
                        ((ChallengeKillTime)MidGameAccess.CurrentChallenge).registerKillVolume(this);
                    }
                }
                hasReported = true;
            }

            countKills();

            switch (currentState)
            {
                case STATES.DORMANT:
                    // The first update decides: with no enemies yet, the volume waits for
                    // registrations; otherwise tracking starts at once.
                    if (enemyList.Count == 0)
                    {
                        CurrentState = STATES.WAITING_FOR_ENEMIES;
                    }
                    else
                    {
                        CurrentState = STATES.ACTIVE;
                    }
                    break;
                case STATES.WAITING_FOR_ENEMIES:
                    if (enemyList.Count > 0)
                    {
                        CurrentState = STATES.ACTIVE;
                    }
                    break;
                case STATES.ACTIVE:
                    // turn off when kill limit reached
                    if (enemyList.Count == 0)
                    {
                        // A limit of -1 means no limit, so the volume stays ACTIVE. For example,
                        // with a limit of 6, six kills and an empty list trigger off, while six
                        // kills with one enemy still alive keep waiting.
                        if (killCount >= killLimit && killLimit != -1)
                        {
                            TriggerOff(0);
                        }
                    }
                    // else wait for kill limit reached
                    break;
                case STATES.DEFEATED:
                    break;
            }
        }

        public int KillCount
        {
            get { return killCount; }
            set { killCount = value; }
        }

        // helper function for "Update"
        public void countKills()
        {
            // Iterates over a copy because dead enemies are removed from enemyList inside the
            // loop, which a foreach over the list itself would not allow. Null entries are skipped
            // and stay in the list, which keeps its count above zero.
            List<GameObj> tempList = new List<GameObj>(enemyList);
            foreach (GameObj obj in tempList)
            {
                if (obj != null)
                {
                    if (obj.IsDead())
                    {
                        enemyList.Remove(obj);
                        killCount++;
                    }
                }
            }
        }

        public enum STATES
        {
            DORMANT,
            ACTIVE,
            WAITING_FOR_ENEMIES,
            DEFEATED
        }

        // game state saving
        public override void QuickSave(BinaryWriter fs)
        {
            // Layout is the id, the base data, the kill count, the enemy count, then one id per
            // tracked enemy. QuickLoad reads the last three in this same order.
            saveId(fs);
            saveDataForQuickloadNoDraw(fs);

            // this volume's data
            GameObj.write(fs, killCount);
            // write # enemys
            GameObj.write(fs, enemyList.Count);

            // record the ids of the guys we are keeping track of
            foreach (GameObj enemyGuy in enemyList)
            {
                GameObj.write(fs, enemyGuy.id);
            }
        }

        public override void QuickLoad(BinaryReader fs)
        {
            base.QuickLoad(fs);
            loadDataForQuickloadNoDraw(fs);

            int nguys = 0;
            int tempid = 0;

            GameObj.read(fs, ref killCount);

            GameObj.read(fs, ref nguys);

            // Restored entries are appended to the list as it stands; for example, 3 saved ids
            // with one unresolved restore 2 enemies.
            for (int i = 0; i < nguys; ++i)
            {
                GameObj.read(fs, ref tempid);

                GameObj tempobj = null;
                // Ids resolve to the objects loaded in this session; if an id isn't found, nothing
                // is added.
                level.FindGameObjQuickSave(tempid, ref tempobj);
                if (tempobj != null)
                {
                    enemyList.Add(tempobj);
                }
            }
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            base.DebugDraw(ddraw);
            Quad.PreDrawString(MidGameAccess.graphics);
            Vector2 textPos = new Vector2(600, 200);
            BitmapFont gFont = LowGame.fonts[2];

            gFont.DrawStringShadowed("Enemys Left:" + enemyList.Count, textPos, Color.White);
            
            Quad.PostDrawString(MidGameAccess.graphics);
        }

        private int killCount = 0;
        private bool hasReported = false;

        /// <summary>
        /// Null until createEnemyList runs; holds only enemies not yet seen dead.
        /// </summary>
        private List<GameObj> enemyList = null;
        protected int killLimit = -1;

        private STATES currentState = STATES.DORMANT;
    }
}
