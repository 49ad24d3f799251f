/*
 * Runs a multi-stage boss enemy as a state machine driven from Update. It waits hidden until its
 * trigger volume is active while a movie plays, then alternates between IDLE, single walking steps
 * toward the hero, and attacks chosen by pickAttack. An attack starts through the CurrentAttack
 * setter, which plays the attack animation and then sets CurrentState; that setter zeroes
 * stateTime, which every timed transition in Update counts from. DamageHit lowers health, advances
 * currentStage at fixed fractions of healthMax and finally enters DIE, which fades the boss out
 * before DEAD calls Die. Projectiles and spawned enemies come from pools built in PostLoad, and
 * QuickSave and QuickLoad must keep the same field order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Tharsis.Game
{
    /// <summary>
    /// Link ids set through the attributed properties are turned into objects and volumes in
    /// PostLoad, so they must hold their values before PostLoad runs.
    /// </summary>
    [LevEditClass]
    public class FinalBoss : BossBase
    {
        #region Variables
        /// <summary>
        /// Handles are kept so StopSound can end the jet and blade sounds on death, on leaving the
        /// update range and on level teardown; the play methods only start a cue while its handle
        /// is null.
        /// </summary>
        protected Cue jetSound;
        protected Cue bladeSound;
        /// <summary>
        /// Playback speed for the blade and claw attack animations; the other animations use
        /// playSpeed.
        /// </summary>
        private float knifePlaySpeed = 0.6f;

        /// <summary>
        /// Counts only while didDamage is set and clears it after 500 ms, so the boss can register
        /// its next hit.
        /// </summary>
        private DelayTimer bladeDamageResetTimer = new DelayTimer(500);
        /// <summary>
        /// Minimum gap between rockets in MISSILE_SHOOT; the CurrentAttack setter resets it when
        /// the attack starts.
        /// </summary>
        private DelayTimer missileTimer = new DelayTimer(500);
        private DelayTimer makeFemTimer = new DelayTimer(300);
        /// <summary>
        /// Joint ids the boot gun fires from; currentBootJoint walks back and forth across this
        /// array, and bootJointChangeDir (+1 or -1) flips at each end.
        /// </summary>
        private int[] bootShotExitJoints = new int[] { 6, 7, 8 };
        private DelayTimer bootShotTimer = new DelayTimer(250);
        private int currentBootJoint = 0;
        private int bootJointChangeDir = 1;
        /// <summary>
        /// Set once in PostLoad to a random value from hoverHeightBase to hoverHeightBase +
        /// hoverHeightAdd, that is 100 to 150.
        /// </summary>
        private float hoverHeight = 0;
        private float collTestTimer = 0;
        private static Vector2 fallAccel = new Vector2(.0004f, .0002f);
        private static float hoverHeightBase = 100;
        private static float hoverHeightAdd = 50;
        private DelayTimer eyeShootTimer = new DelayTimer(300);
        /// <summary>
        /// Extra velocity added to the position each frame and multiplied by effectVelDamp every
        /// frame, so 10 becomes 8, then 6.4; entering HIT cuts it to 40%.
        /// </summary>
        private Vector2 effectVel = Vector2.Zero;
        private Vector2 heroTargetPos = Vector2.Zero;
        private static float effectVelDamp = .8f;
        private float playSpeed = .45f;
        private DelayTimer monkeyTimer = new DelayTimer(3000);
        public bool onGround = false;
        /// <summary>
        /// Sizes stages and stageNums, and it must match the length of healthThreshes, because
        /// DamageHit indexes stages with the same counter that walks healthThreshes.
        /// </summary>
        private static int nofStages = 3;
        /// <summary>
        /// Health fractions that end each stage; with healthMax 18000 they fall at 16200, 7200 and
        /// 4500 health.
        /// </summary>
        private static float[] healthThreshes = new float[] { .9f, .4f, .25f };
        /// <summary>
        /// Volumes resolved from stageNums in PostLoad; DamageHit triggers the entry for the stage
        /// just ended, and entering DIE deactivates all of them.
        /// </summary>
        private Volume[] stages = new Volume[nofStages];
        private int[] stageNums = new int[nofStages];
        /// <summary>
        /// Number of health thresholds already crossed, from 0 to nofStages; any value above 0 lets
        /// pickAttack choose MISSILE_SHOOT.
        /// </summary>
        private int currentStage = 0;
        private Volume flyVol = null;
        /// <summary>
        /// Health recorded at the last threshold crossing; a stage only advances when this is still
        /// above the threshold that health has just reached.
        /// </summary>
        private float oldHealth = 0;
        private GameObj triggerVol = null;
        protected int triggerLink = -1;
        private Volume boundaryVol = null;
        protected int boundaryVolLink = -1;
        private GameObj heathVolTrigger = null;
        protected int heathVolTriggerLink = -1;
        private int faceMovieDirectorLink = -1;
        /// <summary>
        /// Keeps the missile movie to a single run; it is saved and loaded with the boss.
        /// </summary>
        private bool ranMissileMovie = false;
        private int missileMovieDirectorLink = -1;
        private int dyingMovieDirectorLink = -1;
        private DelayTimer bloodTimer = new DelayTimer(300);
        private static int chestJointId = 13;
        private bool killedAllEnemies = false;
        /// <summary>
        /// IsDead turns true after dieTime in DIE; the fade and the switch to DEAD use the longer
        /// dieTimeFull.
        /// </summary>
        private static float dieTime = 3000;
        private static float dieTimeFull = 7000;
        /// <summary>
        /// Shots, volleys or spawns left in the current attack; the CurrentAttack setter refills it
        /// and each firing branch in Update decrements it.
        /// </summary>
        private int shotsToShoot = 5;
        /// <summary>
        /// Blend time for the attack animations and also how long IDLE waits before it calls
        /// pickAttack.
        /// </summary>
        private float animBlend = 800;

        private int firstHeadJoint = 559;
        private int eyeHeadJoint = 37;

        /// <summary>
        /// IDLE starts a run when the hero is more than runDis away horizontally; RUN only chains
        /// another step beyond colRad + runDis, which is 2500.
        /// </summary>
        private float runDis = 1000;
        private int volumeID = -1;
        /// <summary>
        /// Direction of the boundary edge the boss last hit while facing it; IDLE and RUN will not
        /// start a run toward that side.
        /// </summary>
        private int atWall = 0;
        private Vector2 lastPos = Vector2.Zero;
        /// <summary>
        /// The blade collision segment runs from this joint to bladeEndCollJointId during the swipe
        /// window.
        /// </summary>
        private static int bladeStartCollJointId = 25;
        private static int bladeEndCollJointId = 1066;
        float colRad = 1500;

        /// <summary>
        /// Set when the KNOCK_BACK animation ends; it enables CIRCLE_SHOTS and the per-frame pull
        /// of joints 603 and 604 toward the hero, and QuickLoad restores the matching joint alphas.
        /// </summary>
        bool maskOff = false;

        /// <summary>
        /// checkPlayerSight replaces this timer with a 5000 ms one when sight is gained and a 1000
        /// ms one when it is lost.
        /// </summary>
        protected DelayTimer sightTimer = new DelayTimer(1000);

        private bool seePlayer = false;
        #endregion Variables


        /// <summary>
        /// Each value is cast to int and passed to PlayAnim, so the order of these names decides
        /// which animation plays.
        /// </summary>
        private enum ANIMS
        {
            IDLE,
            WALK,
            DIE,
            GET_HIT,
            KNOCK_BACK,
            MISSILE_SHOOT,
            BLADE_HIGH,
            BLADE_MED,
            BLADE_LOW,
            CLAW_HIGH,
            CLAW_MED,
            CLAW_LOW,
            SECOND_HEAD,
            SINGLE_STEP,
        }

        /// <summary>
        /// QuickSave stores the attack as its int value and QuickLoad casts it back, so reordering
        /// these values changes what saved games load.
        /// </summary>
        public enum ATTACKS
        {
            MISSILE_SHOOT,
            FEMI_SPAWN,
            KNIFE_GRIND,
            BOOT_GUN,
            CIRCLE_SHOTS
        }

        /// <summary>
        /// The three stage properties write into stageNums; PostLoad only resolves ids greater than
        /// zero into stages.
        /// </summary>
        [LevEditGameObjLink]
        public int Stage1Vol
        {
            get { return stageNums[0]; }
            set { stageNums[0] = value; }
        }

        [LevEditGameObjLink]
        public int Stage2Vol
        {
            get { return stageNums[1]; }
            set { stageNums[1] = value; }
        }

        [LevEditGameObjLink]
        public int Stage3Vol
        {
            get { return stageNums[2]; }
            set { stageNums[2] = value; }
        }

        /// <summary>
        /// Resolved into triggerVol in PostLoad; while in TRIGGER_WAIT and a movie is playing, an
        /// active triggerVol starts the fight.
        /// </summary>
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        [LevEditGameObjLink]
        public int BoundaryVolLink
        {
            get { return boundaryVolLink; }
            set { boundaryVolLink = value; }
        }

        /// <summary>
        /// Resolved into heathVolTrigger in PostLoad and triggered by StartFight.
        /// </summary>
        [LevEditGameObjLink]
        public int HeathVolTriggerLink
        {
            get { return heathVolTriggerLink; }
            set { heathVolTriggerLink = value; }
        }

        /// <summary>
        /// The movie director this id links to is forced on at the first health threshold, together
        /// with the knock-back.
        /// </summary>
        [LevEditGameObjLink]
        public int FaceMovieDirectorLink
        {
            get { return faceMovieDirectorLink; }
            set { faceMovieDirectorLink = value; }
        }

        /// <summary>
        /// The movie director this id links to is forced on the first time pickAttack chooses
        /// MISSILE_SHOOT.
        /// </summary>
        [LevEditGameObjLink]
        public int MissileMovieDirectorLink
        {
            get { return missileMovieDirectorLink; }
            set { missileMovieDirectorLink = value; }
        }

        /// <summary>
        /// The movie director this id links to is forced on when the boss enters DIE.
        /// </summary>
        [LevEditGameObjLink]
        public int DyingMovieDirectorLink
        {
            get { return dyingMovieDirectorLink; }
            set { dyingMovieDirectorLink = value; }
        }

        private FinalBoss.ATTACKS currentAttack;
        /// <summary>
        /// Setting an attack plays its animation first and then sets CurrentState; the state setter
        /// plays no animation for SHOOT, SWIPE or MELEE, so the attack animation stays, while
        /// stateTime restarts from zero.
        /// </summary>
        public FinalBoss.ATTACKS CurrentAttack
        {
            get { return currentAttack; }
            set
            {
                currentAttack = value;
                float distY;
                switch (CurrentAttack)
                {
                    case ATTACKS.FEMI_SPAWN:
                        // Vertical offset of the hero from the boss, where larger values pick the
                        // HIGH animations: -20 gives LOW, 150 gives MED and 250 gives HIGH.
                        distY = GetHero().PosSam.Y - Pos.Y;
                        // With sight the claw always goes high, whatever the offset.
                        if (hasSight)
                        {
                            PlayAnim((int)ANIMS.CLAW_HIGH, animBlend, knifePlaySpeed);
                        }
                        else if (distY < 0)
                        {
                            PlayAnim((int)ANIMS.CLAW_LOW, animBlend, knifePlaySpeed);
                        }
                        else if (distY > 200)
                        {
                            PlayAnim((int)ANIMS.CLAW_HIGH, animBlend, knifePlaySpeed);
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.CLAW_MED, animBlend, knifePlaySpeed);
                        }
                        CurrentState = Enemy.STATES.MELEE;
                        // Three Femikaze are spawned during the MELEE window in Update.
                        shotsToShoot = 3;
                        break;
                    case ATTACKS.CIRCLE_SHOTS:
                        CurrentState = Enemy.STATES.SHOOT;
                        PlayAnim((int)ANIMS.MISSILE_SHOOT, animBlend, 1);
                        // Circle shots reuse the missile animation; the flash marks joint 603, the
                        // joint the eye shots leave from.
                        Vector2 eyeLocStart = GetJoint(603).DrawPos;
                        FlashObj.Launch(MidGameAccess, this, eyeLocStart, 4, .5f, 500, 1, Color.Teal);
                        didDamage = false;
                        break;
                    // No animation is started here, so the current one keeps playing; shotsToShoot
                    // counts volleys of three shots.
                    case ATTACKS.BOOT_GUN:
                        CurrentState = Enemy.STATES.SHOOT;
                        shotsToShoot = 5;
                        break;
                    case ATTACKS.MISSILE_SHOOT:
                        PlayAnim((int)ANIMS.MISSILE_SHOOT, animBlend, 1);
                        missileTimer.reset();
                        CurrentState = Enemy.STATES.SHOOT;
                        shotsToShoot = 3;
                        // Clearing the smoke flag lets makeSmokeDamage land a hit again during
                        // this attack.
                        didSmokeDamage = false;
                        break;
                    case ATTACKS.KNIFE_GRIND:
                        distY = GetHero().PosSam.Y - Pos.Y;
                        if (distY < 0)
                        {
                            PlayAnim((int)ANIMS.BLADE_LOW, animBlend, knifePlaySpeed);
                        }
                        else if (distY > 200)
                        {
                            PlayAnim((int)ANIMS.BLADE_HIGH, animBlend, knifePlaySpeed);
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.BLADE_MED, animBlend, knifePlaySpeed);
                        }
                        CurrentState = Enemy.STATES.SWIPE;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on every state change, both on the old state before the assignment and on the new
        /// state after it.
        /// </summary>
        public override Enemy.STATES CurrentState
        {
            get { return state; }
            set
            {
                // INIT and TRIGGER_WAIT hide the boss and disable collision, so leaving either one
                // turns both back on before the new state applies.
                switch (state)
                {
                    case STATES.INIT:
                    case STATES.TRIGGER_WAIT:
                        DrawOn = true;
                        CollOn = true;
                        break;
                }
                float transitionTime = 400;
                state = value;
                // Every state change restarts stateTime, which the per-state timeouts in Update
                // measure from.
                stateTime = 0;
                switch (state)
                {
                    case STATES.INIT:
                        PlayAnim((int)ANIMS.IDLE, transitionTime, playSpeed);
                        DrawOn = false;
                        CollOn = false;
                        break;
                    case STATES.TRIGGER_WAIT:
                        PlayAnim((int)ANIMS.IDLE, transitionTime, playSpeed);
                        DrawOn = false;
                        CollOn = false;
                        break;
                    case STATES.HOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, transitionTime, playSpeed);
                        break;
                    case STATES.IDLE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, transitionTime, playSpeed);
                        break;
                    // The step animation blends over four times the usual transition; velocity
                    // stays zero until Update starts walking 500 ms into the state.
                    case STATES.RUN:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.SINGLE_STEP, transitionTime * 4, playSpeed);
                        break;
                    case STATES.HIT:
                        // Cuts any remaining push to 40% so the knock-back animation is not
                        // overrun by it.
                        effectVel *= .4f;
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playSpeed * 2);
                        break;
                    case STATES.KNOCK_BACK:
                        // Entering KNOCK_BACK starts the unmasking sequence that Update plays on
                        // its animation frames.
                        knockbackTracker.reset();
                        playWoundSound();
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playSpeed);
                        vel = Vector2.Zero;
                        break;
                    // SHOOT and SWIPE only turn toward the hero; their animation was already
                    // chosen by the CurrentAttack setter.
                    case STATES.SHOOT:
                        facePlayer();
                        break;
                    case STATES.SWIPE:
                        facePlayer();
                        didDamage = false;
                        vel.X = 0;
                        break;
                    case STATES.DIE:
                        // Starts the dying movie, silences the cues, clears the boss slot and
                        // deactivates the stage volumes; the fade and effects follow in Update.
                        MovieDirectorVolume deathMoveDir = ((MovieDirectorVolume)ConnectObj(dyingMovieDirectorLink));
                        deathMoveDir.ForceOn();
                        StopSound(ref jetSound);
                        StopSound(ref bladeSound);
                        PlayAnim((int)ANIMS.DIE, transitionTime, playSpeed);
                        playDeathSound();
                        CollOn = false;
                        MidGame.BossCurrent = null;
                        for (int i = 0; i < stages.Length; i++)
                        {
                            if (stages[i] != null)
                                stages[i].deactivate();
                        }
                        break;
                    case STATES.DEAD:
                        // DEAD is reached from DIE after dieTimeFull and hands removal to Die.
                        Die();
                        break;

                }
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "monsters\\FinalBoss";
        }

        [LevEditGameObjLink]
        public int FlyVolumeId
        {
            get { return volumeID; }
            set { volumeID = value; }
        }

        /// <summary>
        /// Sets health, hides the boss and resolves every link, and it must run before Update
        /// relies on triggerVol, heathVolTrigger or boundaryVol.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();
            UniformScale = 2.8f;
            healthMax = 18000;
            health = healthMax;
            oldHealth = healthMax;
            // Passing through INIT and then TRIGGER_WAIT leaves the boss hidden and without
            // collision, idling until the fight starts.
            CurrentState = STATES.INIT;
            triggerVol = ConnectObj(triggerLink);
            heathVolTrigger = ConnectObj(heathVolTriggerLink);
            CurrentState = STATES.TRIGGER_WAIT;
            ClearGround();
            hoverHeight = ((float)level.Rand.NextDouble() * hoverHeightAdd) + hoverHeightBase;
            A_U = true;
            // Builds the pools for rockets, boot shots, eye shots and Femikaze, which the attack
            // branches in Update draw from with GetNew.
            FinalBossRocket.SpawnObjList(this, layer);
            FinalBossBootShot.SpawnObjList(this, layer);
            FinalBossEyeShot.SpawnObjList(this, layer);
            Femikaze.SpawnObjList(this, layer);
            if (volumeID != -1)
            {
                flyVol = ConnectVolume(volumeID);
            }
            for (int i = 0; i < stages.Length; i++)
            {
                // Only positive ids are resolved, so any stage left at zero keeps a null volume,
                // and DamageHit and DIE skip null entries.
                if (stageNums[i] > 0)
                {
                    stages[i] = ConnectVolume(stageNums[i]);
                }
            }
            walkSpeed = .3f;
            // RUN clamps the boss between this volume's Left and Right edges.
            boundaryVol = ConnectVolume(boundaryVolLink);
        }

        /// <summary>
        /// Stops both cues after base.Die so no jet or blade sound keeps playing; ExitedUpdateRange
        /// and LevelDestroy do the same.
        /// </summary>
        public override void Die()
        {
            base.Die();
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
        }

        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
        }

        public override void LevelDestroy()
        {
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
            // Frees the static projectile and Femikaze pools before the base teardown.
            LevelDestroyStatic();
            base.LevelDestroy();
        }

        /// <summary>
        /// Sight is gained through either a running attackAwareTimer or a clear line of sight; the
        /// sound and the 5000 ms timer fire only on the change from unseen to seen.
        /// </summary>
        protected void checkPlayerSight()
        {
            HeroObj hero = GetHero();
            if (hero == null)
            {
                return;
            }
            if (attackAwareTimer.GreaterThanZero() || LineOfSight(hero.PosSam))
            {
                if (!hasSight)
                {
                    hasSight = true;
                    sightTimer = new DelayTimer(5000);
                    playSightSound();
                }
            }
            else
            {
                if (hasSight)
                {
                    hasSight = false;
                    sightTimer = new DelayTimer(1000);
                }
            }
        }

        /// <summary>
        /// Chooses the next attack from the hero's height relative to joint 6, line of sight,
        /// currentStage and maskOff, and starts it through CurrentAttack.
        /// </summary>
        public void pickAttack()
        {
            Vector2 heroPos = GetHero().PosSam;
            int randOption = 0;
            // This branch runs when the hero's Y is below joint 6's drawn Y; one roll in five (a 1
            // from 0 to 4) picks FEMI_SPAWN, and all others pick BOOT_GUN.
            if (heroPos.Y < GetJoint(6).DrawPos.Y)
            {
                randOption = MidGame.Rand.Next(5);
                if (randOption == 1)
                {
                    CurrentAttack = ATTACKS.FEMI_SPAWN;
                }
                else CurrentAttack = ATTACKS.BOOT_GUN;

            }
            else
            {
                // A roll from 0 to 99 is split into bands below; without line of sight the boss
                // always spawns Femikaze and returns.
                randOption = MidGame.Rand.Next(100);
                if (LineOfSight(GetHero().PosSam))
                {
                    seePlayer = true;
                }
                else
                {
                    seePlayer = false;
                    CurrentAttack = ATTACKS.FEMI_SPAWN;
                    return;
                }
                bool didMovie = false;
                // Rolls 0 to 29 give the knife grind; seePlayer is always true here because the
                // no-sight case has already returned.
                if (randOption < 30 && seePlayer)
                {
                    PlaySound("FinalbossAttack");
                    CurrentAttack = ATTACKS.KNIFE_GRIND;
                }
                else
                {
                    // Rolls 30 to 49 give missiles once currentStage is above 0 and the knife
                    // grind before that, so 42 gives the knife at stage 0 and missiles at stage 1.
                    if (randOption < 50)
                    {
                        if (currentStage > 0)
                        {
                            CurrentAttack = ATTACKS.MISSILE_SHOOT;
                        }
                        else
                        {
                            PlaySound("FinalbossAttack");
                            CurrentAttack = ATTACKS.KNIFE_GRIND;
                        }
                        didMovie = true;
                    }
                    else if (randOption < 80)
                    {
                        // Rolls 50 to 79 prefer eye shots once the mask is off, then missiles from
                        // stage 1, otherwise the knife; rolls 80 to 99 spawn Femikaze.
                        if (maskOff)
                        {
                            CurrentAttack = ATTACKS.CIRCLE_SHOTS;
                        }
                        else if (currentStage > 0)
                        {
                            CurrentAttack = ATTACKS.MISSILE_SHOOT;
                        }
                        else
                        {
                            CurrentAttack = ATTACKS.KNIFE_GRIND;
                        }
                        didMovie = true;
                    }
                    else
                    {
                        CurrentAttack = ATTACKS.FEMI_SPAWN;
                        didMovie = true;
                    }

                    if (didMovie)
                    {
                        // The missile movie is forced on only the first time missiles are picked,
                        // and ranMissileMovie is saved so it stays used.
                        if (!ranMissileMovie && currentAttack == ATTACKS.MISSILE_SHOOT)
                        {
                            MovieDirectorVolume deathMoveDir = ((MovieDirectorVolume)ConnectObj(missileMovieDirectorLink));
                            deathMoveDir.ForceOn();
                            ranMissileMovie = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deals 20 heavy damage to hero nodes within 350 units of smokePos, using its own hit flag
        /// so the blade's didDamage is left as it was.
        /// </summary>
        public void makeSmokeDamage(Vector2 smokePos)
        {
            Vector2 range = new Vector2(350, 350);
            // AttackDamageFull works on didDamage, so the smoke flag is swapped in for the call
            // and the blade's flag is put back afterward.
            bool oldDidDamage = didDamage;
            didDamage = didSmokeDamage;
            AttackDamageFull(smokePos, range.X, range.Y, 20, CollNode.ALL_HERO, DamageInfo.Style.HEAVY_CONTACT,
                            updateThreadIndex);
            didSmokeDamage = didDamage;
            didDamage = oldDidDamage;
            // Once the smoke has hit and didSmokeDamageTimer (updated in Update while alive) is
            // ready, both are reset so the smoke can hit again about every 500 ms.
            if (didSmokeDamage && didSmokeDamageTimer.isReady())
            {
                didSmokeDamageTimer.reset();
                didSmokeDamage = false;
            }
        }

        /// <summary>
        /// Starts the blade cue only while no handle is held; the jet methods below follow the same
        /// rule, so whichever jet variant starts first keeps the jetSound slot until StopSound
        /// clears it.
        /// </summary>
        public void playBladeSound()
        {
            if (bladeSound == null)
            {
                bladeSound = PlaySoundFull("GorillaBladeSpinning");
                bladeSound.SetVariable("setVolume", 0);
            }
        }

        public void playJetSound()
        {
            if (jetSound == null)
            {
                jetSound = PlaySoundFull("GorillaJets");
                jetSound.SetVariable("setVolume", 0);
            }
        }

        public void playJetSoundBroken()
        {
            if (jetSound == null)
            {
                jetSound = PlaySoundFull("GorillaJetsBroken");
                jetSound.SetVariable("setVolume", 0);
            }
        }

        private bool didSmokeDamage = false;
        private DelayTimer didSmokeDamageTimer = new DelayTimer(500);

        /// <summary>
        /// Shows the spawn effect, activates the boss and turns it toward the hero before the
        /// SAFE_WAIT pause.
        /// </summary>
        public void WarpIn()
        {
            PlaySpawnEffect();
            activate();
            if (GetHero().Pos.X < pos.X)
            {
                FacingDirX = -1;
            }
            else
            {
                FacingDirX = 1;
            }
            CurrentState = Enemy.STATES.SAFE_WAIT;
        }

        public override void PlaySpawnEffect()
        {
            ElectricSpawnSparks.LaunchGroupSpread(16, MidGameAccess, FxSparkLists.thisObj, Pos, 2000, MathHelper.TwoPi, Vector2.UnitY, new Vector2(10, 10), Color.White);
            FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 20, 80, 1000, Color.White);
            PlaySound("SpawnEffect");
        }

        /// <summary>
        /// Faces the hero, registers this boss as current, starts both cues and triggers the health
        /// volume; SAFE_WAIT then holds for 2000 ms after any movie ends.
        /// </summary>
        public void StartFight()
        {
            if (GetHero().Pos.X < pos.X)
            {
                FacingDirX = -1;
            }
            else
            {
                FacingDirX = 1;
            }
            MidGame.BossCurrent = this;
            CurrentState = STATES.SAFE_WAIT;
            PlaySound("FinalbossIntro");
            playJetSound();
            playBladeSound();
            heathVolTrigger.TriggerOn(0);
        }

        /// <summary>
        /// True only in DIE once dieTime has passed, which is earlier than the switch to DEAD at
        /// dieTimeFull.
        /// </summary>
        public override bool IsDead()
        {
            if ((state == STATES.DIE) && (stateTime > dieTime))
                return true;
            else
                return false;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // The smoke timer stops counting once IsDead turns true.
            if (!IsDead())
            {
                didSmokeDamageTimer.update(frameTime);
            }
            // Each frame moves the drawn positions of joints 603 and 604 8 units toward the hero.
            if (maskOff)
            {
                int[] otherHeads = new int[] { 603, 604 };
                for (int i = 0; i < otherHeads.Length; i++)
                {
                    Joint headJoint = GetJoint(otherHeads[i]);
                    Vector2 vecToPlayer = GetHero().Pos - headJoint.DrawPos;
                    vecToPlayer.Normalize();
                    vecToPlayer *= 8;
                    headJoint.DrawPos += vecToPlayer;
                }
            }
            // The fight can only start while a movie plays, and only if triggerVol exists and is
            // active.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            {
                if (state == STATES.TRIGGER_WAIT)
                {
                    if (triggerVol != null && triggerVol.isActive())
                    {
                        StartFight();
                    }
                }
            }
            // Both velocities are scaled by the frame step; the effect push then decays by
            // effectVelDamp each frame.
            Pos = pos + vel * frameTime.GetStep() + effectVel * frameTime.GetStep();
            effectVel *= effectVelDamp;
            if (!IsDead())
            {
                collTestTimer -= frameTime.GetStep();

                sightTimer.update(frameTime);
                if (sightTimer.isReady())
                {
                    sightTimer.reset();
                }

                HeroObj hero = GetHero();
                // While a hit is registered, bladeDamageResetTimer counts up and clears didDamage
                // after 500 ms.
                if (didDamage)
                {
                    bladeDamageResetTimer.update(frameTime);
                    if (bladeDamageResetTimer.isReady())
                    {
                        didDamage = false;
                        bladeDamageResetTimer.reset();
                    }
                }
            }
            // stateTime grows here after the setter zeroed it, so a state set during this frame's
            // switch starts counting on the next frame.
            stateTime += frameTime.GetStep();
            groundInfo.GroundTimer += frameTime.GetStep();
            switch (CurrentState)
            {
                // INIT moves straight to IDLE here if it is ever left set.
                case STATES.INIT:
                    CurrentState = STATES.IDLE;
                    break;
                case STATES.SAFE_WAIT:
                    // Holds at least 2000 ms, and longer while any movie is playing.
                    if (stateTime > 2000 && !MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                    {
                        CurrentState = STATES.IDLE;
                    }
                    break;
                case STATES.RUN:
                    // Each footfall on frames 14 and 29 shakes the camera and plays the footstep
                    // sound twice.
                    if (JustPastFrame(14) || JustPastFrame(29))
                    {
                        CamShakeAndControllerVibration(LevelAccess.Rand, 1, 4, 500, 10, 10, 500);
                        PlaySound("TherizFootstep");
                        PlaySound("TherizFootstep");
                    }
                    // The first 500 ms of a step stand still; after that the boss moves at
                    // walkSpeed (0.3) in its facing direction.
                    if (stateTime > 500)
                    {
                        vel.X = walkSpeed * FacingDirX;
                    }
                    float heroX = GetHero().PosSam.X;
                    // Past an edge of boundaryVol the boss is clamped to it, and atWall records
                    // that side only if the boss faces it.
                    if (Pos.X < boundaryVol.Left)
                    {
                        vel.X = 0;
                        Pos = new Vector2(boundaryVol.Left, pos.Y);
                        if (FacingDirX == -1)
                        {
                            atWall = FacingDirX;
                        }
                    }
                    if (Pos.X > boundaryVol.Right)
                    {
                        vel.X = 0;
                        Pos = new Vector2(boundaryVol.Right, pos.Y);
                        if (FacingDirX == 1)
                        {
                            atWall = FacingDirX;
                        }
                    }
                    if (AnimDone() || atWall == FacingDirX)
                    {
                        MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, .5f, 10, 800, 10, 10, 1000);
                        // A finished step chains another only if the hero is still more than 2500
                        // units away and the boss is not facing the wall it hit; otherwise it
                        // idles, and IDLE may start a new run beyond 1000.
                        if (Math.Abs(heroX - Pos.X) > colRad + runDis && FacingDirX != atWall)
                        {
                            CurrentState = STATES.RUN;
                        }
                        else
                        {
                            CurrentState = STATES.IDLE;
                        }
                    }
                    break;
                case STATES.SHOOT:
                    switch (CurrentAttack)
                    {
                        // Eye shots leave joint 603 on frames 18, 20 and 22, aimed at the hero
                        // with speed 1.5; when the pool returns none, that shot is skipped.
                        case ATTACKS.CIRCLE_SHOTS:
                            if (JustPastFrame(18) || JustPastFrame(20) || JustPastFrame(22))
                            {
                                PlaySound("FinalbossPlasma");
                                FinalBossEyeShot fires = (FinalBossEyeShot)FinalBossEyeShot.ObjListAccess.GetNew();
                                if (fires != null)
                                {
                                    Vector2 eyePos = GetJoint(603).DrawPos;
                                    Vector2 vecToHero = GetHero().PosSam - eyePos;
                                    vecToHero.Normalize();
                                    vecToHero *= 1.5f;
                                    fires.Fire(FinalBossEyeShot.ObjListAccess, eyePos, 1, 1, vecToHero, newThreadIndex);
                                }
                            }
                            if (AnimDone())
                            {
                                CurrentState = STATES.IDLE;
                            }
                            break;
                        case ATTACKS.BOOT_GUN:
                            // Every 250 ms one volley of three shots leaves the current boot joint
                            // while volleys remain.
                            bootShotTimer.update(frameTime);
                            if (bootShotTimer.isReady())
                            {
                                // The fire point is read once per volley, yet the joint index
                                // advances after each shot fired in the volley.
                                Vector2 firePoint = GetJoint(bootShotExitJoints[currentBootJoint]).DrawPos;
                                float singleAngle = MathHelp.VectorToAng(GetHero().PosSam - firePoint);
                                if (shotsToShoot > 0)
                                {
                                    PlaySound("CaterfighterLaser1");
                                    for (int i = 0; i < 3; i++)
                                    {

                                        FinalBossBootShot fires = (FinalBossBootShot)FinalBossBootShot.ObjListAccess.GetNew();
                                        if (fires != null)
                                        {
                                            FlashObj.Launch(MidGameAccess, this, firePoint, 2, 3, 500, 1, Color.White);
                                            // Shots are spread by -π/8, 0 and +π/8 around the
                                            // direct angle to the hero.
                                            Vector2 fireVec = MathHelp.AngToVector(singleAngle + ((i - 1) * MathHelper.Pi / 8));
                                            fires.Fire(FinalBossBootShot.ObjListAccess, firePoint, 1, 1, fireVec, newThreadIndex);
                                            bootShotTimer.reset();
                                            // The index bounces between 0 and 2: from 0 it goes 1,
                                            // 2, 3, is turned back to 2, so after a full volley
                                            // from joint 6 the next volley fires from joint 8 and
                                            // then back from joint 6.
                                            currentBootJoint += bootJointChangeDir;
                                            if (currentBootJoint > bootShotExitJoints.Length - 1 || currentBootJoint < 0)
                                            {
                                                bootJointChangeDir *= -1;
                                                currentBootJoint += bootJointChangeDir;
                                            }
                                        }
                                    }
                                    // stateTime restarts per volley, so the 2000 ms exit wait
                                    // counts from the last volley.
                                    stateTime = 0;
                                    shotsToShoot--;
                                }
                                else
                                {
                                    // With no volleys left the boss waits 2000 ms after the last
                                    // volley before it idles.
                                    if (stateTime > 2000)
                                    {
                                        CurrentState = STATES.IDLE;
                                    }
                                }

                            }

                            break;
                        case ATTACKS.MISSILE_SHOOT:

                            missileTimer.update(frameTime);

                            float shootFrame = GetAnimFrame();
                            // Rockets only launch between animation frames 22 and 32, at most one
                            // each 500 ms while shots remain.
                            if (shootFrame > 22 && shootFrame < 32)
                            {
                                if (missileTimer.isReady() && shotsToShoot > 0)
                                {
                                    FinalBossRocket rocketFired = (FinalBossRocket)FinalBossRocket.ObjListAccess.GetNew();
                                    if (rocketFired != null)
                                    {
                                        Vector2 firePos = GetJoint(432).DrawPos;
                                        Vector2 fireVec = Vector2.UnitY;
                                        Vector2 targetPos = GetHero().Pos;
                                        // The target lands up to 100 units left or right of the
                                        // hero, since 1 - 2 * Next(2) is +1 or -1, and 100 units
                                        // higher; NextDouble 0.3 with Next(2) = 1 gives -30.
                                        targetPos.X += 100 * (float)MidGame.Rand.NextDouble() * (1 - 2 * MidGame.Rand.Next(2));
                                        targetPos.Y += 100;
                                        // The single-value Vector2 constructor sets X and Y to the
                                        // same random amount from 0 to 100, so the launch point
                                        // moves along a diagonal.
                                        rocketFired.Fire(FinalBossRocket.ObjListAccess, firePos + new Vector2((float)MidGame.Rand.NextDouble() * 100), FacingDirX, FacingDirY, fireVec, newThreadIndex,
                                            FinalBossRocket.FLIGHT_TYPE.TALL_ARCH, targetPos, 300);
                                        missileTimer.reset();
                                        PlaySound("SpiderMissile1");
                                        shotsToShoot--;
                                    }
                                }
                            }

                            if (AnimDone())
                            {
                                CurrentState = STATES.IDLE;
                            }
                            break;
                    }
                    break;
                case STATES.IDLE:
                    heroX = GetHero().PosSam.X;
                    facePlayer();
                    // A run starts when the hero is more than runDis away and the boss does not
                    // face the recorded wall; otherwise, after animBlend (800 ms) in IDLE, an
                    // attack is picked.
                    if (Math.Abs(heroX - Pos.X) > runDis && FacingDirX != atWall)
                    {
                        CurrentState = STATES.RUN;
                    }
                    else
                    {
                        if (stateTime > animBlend)
                        {
                            pickAttack();
                        }
                    }
                    break;
                case STATES.JUMP_UP_PAD:
                    break;
                case STATES.MELEE:
                    float animFrame = GetAnimFrame();
                    makeFemTimer.update(frameTime);
                    if (JustPastFrame(17))
                    {
                        PlaySound("FinalbossHandOpen");
                    }
                    // Between frames 22 and 40 a Femikaze spawns from joint 474 every 300 ms until
                    // shotsToShoot is used up.
                    if (animFrame > 22 && animFrame < 40)
                    {
                        if (makeFemTimer.isReady())
                        {
                            if (shotsToShoot > 0)
                            {
                                Femikaze fires = (Femikaze)Femikaze.ObjListAccess.GetNew();
                                if (fires != null)
                                {
                                    Vector2 firePos = GetJoint(474).DrawPos;
                                    // The random index only picks the flash colour from the three
                                    // options.
                                    int newFemtype = MidGame.Rand.Next(3);
                                    Color[] colorOptions = new Color[] { Color.Purple, Color.White, Color.DeepPink };
                                    fires.SpawnInGameplay(Femikaze.ObjListAccess, firePos, new Vector2(FacingDirX * 2, 5), newThreadIndex);
                                    fires.AddVelocity(new Vector2(FacingDirX * 4, 10));
                                    fires.DamagePercent = .25f;
                                    fires.blowUpTrueProximity = true;
                                    FlashObj.Launch(MidGameAccess, this, firePos, 4, 16, 400, 1, colorOptions[newFemtype]);
                                    shotsToShoot--;
                                    makeFemTimer.reset();
                                    fires.PlaySpawnEffect();
                                }
                            }
                        }
                    }
                    if (AnimDone())
                    {
                        CurrentState = STATES.IDLE;
                    }
                    break;
                case STATES.SWIPE:
                    animFrame = GetAnimFrame();
                    if (JustPastFrame(15))
                    {
                        PlaySound("FinalbossChainsawSwipe");
                    }
                    // Blade frames 15 to 22: sparks appear at a random point along the segment
                    // between the two blade joints, and a line collision against hero nodes deals
                    // 10 heavy damage.
                    if (animFrame >= 15 && animFrame < 23)
                    {
                        Joint bladeStartJoint = GetJoint(bladeStartCollJointId);
                        Joint bladeEndJoint = GetJoint(bladeEndCollJointId);
                        Vector2 knifePoint = bladeEndJoint.DrawPos - bladeStartJoint.DrawPos;
                        float knifeLen = knifePoint.Length();
                        knifePoint.Normalize();
                        // The normalized blade direction is scaled by a random fraction of its
                        // length, then offset from the start joint, so the spark falls on the
                        // blade.
                        knifePoint = (((float)level.Rand.NextDouble()) * knifeLen) * knifePoint;
                        knifePoint += bladeStartJoint.DrawPos;
                        SparkNormal.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                            knifePoint, 2f, -Vector2.UnitY, new Vector2(1, 1), true, Color.White);
                        CollSharedInfo cs = CollSharedInfo.collShared[updateThreadIndex];
                        cs.generalCollHit.Reset();
                        int bladeDamage = 10;
                        if (level.LineCollFull(this, CollNode.ALL_HERO, bladeStartJoint.DrawPos, bladeEndJoint.DrawPos, cs.generalCollHit))
                        {
                            cs.damageInfo.Setup(bladeDamage, cs.generalCollHit.pos, cs.generalCollHit.normal,
                                cs.generalCollHit.collNode,
                                DamageInfo.Style.HEAVY_CONTACT,
                                this);
                            GameObj hitObj = (GameObj)cs.generalCollHit.gameObj;
                            // A hit on SamSkelObj returns from Update at once, so the animation
                            // check and GatherCollExtents are skipped for this frame; other hero
                            // nodes are damaged and the hero is pushed along -Y.
                            if (hitObj is SamSkelObj)
                            {
                                hitObj.DamageHit(cs.damageInfo);
                                return;
                            }
                            else
                            {
                                hitObj.DamageHit(cs.damageInfo);
                                GetHero().AddVelocity(-Vector2.UnitY);
                            }
                        }
                    }
                    if (AnimDone())
                    {
                        CurrentState = STATES.IDLE;
                    }
                    break;

                case STATES.DIE:
                    if (JustPastFrame(15))
                    {
                        PlaySound("FinalbossHit");
                    }
                    float step = frameTime.GetStep();
                    // Sinks 0.01 units per ms and fades alpha linearly over dieTimeFull, so at
                    // stateTime 3500 alpha is 0.5.
                    Pos -= 0.01f * new Vector2(0, 1) * step;
                    Alpha = MathHelper.Lerp(1.0f, 0.0f, stateTime / dieTimeFull);
                    bloodTimer.update(step);
                    if (bloodTimer.isReady())
                    {
                        Vector2 eyePos = GetJoint(chestJointId).DrawPos;
                        // Blood bursts come every 300 ms for the whole fade, but the shake and
                        // death sound stop once IsDead turns true after dieTime.
                        if (!IsDead())
                        {
                            MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand, .5f, 10, 300, 5, 5, 300);
                            playDeathSound();
                        }
                        bloodTimer.reset();
                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, eyePos, 6, Vector2.UnitY,
                            new Vector2(4), 0);
                        BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, eyePos, 6, Vector2.UnitY,
                            new Vector2(4), 1, 0);
                        if (MidGame.allowGoreChunks)
                        {
                            BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, eyePos, 3, Vector2.UnitY,
                                new Vector2(1), 1, 1, 6, .5f, Color.Red);
                            BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, eyePos, 3, Vector2.UnitY,
                                new Vector2(2), 1, 0.9f, 7, .3f, Color.Red);
                        }
                    }
                    // killedAllEnemies makes the spawner cleanup run once, at dieTime.
                    if ((stateTime >= dieTime) && !killedAllEnemies)
                    {
                        KillAllEnemiesActiveSpawners(newThreadIndex);
                        killedAllEnemies = true;
                    }
                    if (stateTime > dieTimeFull)
                    {
                        CurrentState = STATES.DEAD;
                    }
                    break;
                case STATES.KNOCK_BACK:
                    // On frame 5 the first head joint is hidden, the eye joint shown and joints
                    // 603 and 604 hidden; on frame 8 those two reappear with flashes.
                    if (JustPastFrame(5))
                    {
                        FlashObj.Launch(MidGameAccess, this, GetJoint(eyeHeadJoint).DrawPos, 40, 3, 3000, 1, Color.White);
                        GetJoint(firstHeadJoint).Alpha = -1;
                        GetJoint(eyeHeadJoint).Alpha = 1;
                        GetJoint(603).Alpha = -1;
                        GetJoint(604).Alpha = -1;
                    }
                    if (JustPastFrame(8))
                    {
                        FlashObj.Launch(MidGameAccess, this, GetJoint(603).DrawPos, 4, 2, 3000, 1, Color.White);
                        FlashObj.Launch(MidGameAccess, this, GetJoint(604).DrawPos, 4, 2, 4000, 1, Color.White);
                        GetJoint(603).Alpha = 1;
                        GetJoint(604).Alpha = 1;
                        PlaySound("FinalbossChangeOoh");
                    }
                    // The mask counts as off only when the knock-back animation finishes.
                    if (AnimDone())
                    {
                        CurrentState = STATES.IDLE;
                        maskOff = true;
                    }
                    break;
            }
            // Runs last so collision extents match this frame's final position and pose.
            GatherCollExtents(newThreadIndex);
        }

        public void specialThrustEffect(Vector2 ePos)
        {
            // Fires violet flashes and sparks at the given point.
            FlashObj.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, ePos, 2, 4, 300, Color.BlueViolet);
            SparkNormal.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj,
                ePos, MathHelper.TwoPi, Vector2.UnitY, new Vector2(1, 1), true, Color.BlueViolet);
        }

        /// <summary>
        /// When the hero is exactly level on X the boss faces -1.
        /// </summary>
        public void facePlayer()
        {
            HeroObj hero = GetHero();
            if (hero == null)
            {
                return;
            }
            if (hero.PosSam.X > Pos.X)
            {
                FacingDirX = 1;
            }
            else
            {
                FacingDirX = -1;
            }
        }

        public void MakeExplosion(int newThreadIndex)
        {
            PlaySound("ExplosionBanana");
            // The position gets a random offset of at most one unit; the explosion is credited to
            // Maker, or to the boss when Maker is null.
            Vector2 locAdjust = MathHelp.RandVector2(level.Rand, 1);
            Vector2 velAdjust = MathHelp.RandVector2(level.Rand, 1);
            velAdjust = Vector2.Zero;
            GameObj maker = Maker;
            if (maker == null)
            {
                maker = this;
            }
            BananaExplosion.MakeBananaExplosionDuringGame(pos + locAdjust, maker, velAdjust, newThreadIndex);
        }

        /// <summary>
        /// Releases the four pools created in PostLoad.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            FinalBossEyeShot.LevelDestroyStatic();
            FinalBossBootShot.LevelDestroyStatic();
            FinalBossRocket.LevelDestroyStatic();
            Femikaze.LevelDestroyStatic();
        }

        /// <summary>
        /// Returns false for non-positive damage or while invincible and true otherwise; only the
        /// death check sends the boss to DIE.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            if (damage.amount <= 0)
                return false;
            // The direction runs from the hit collision node, or from the boss when there is none,
            // to the hit point, and is only used for the death effects.
            Vector2 dirFrom = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                dirFrom = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                dirFrom = damage.hitPos - Pos;
            }
            dirFrom.Normalize();
            if (!invincible)
            {

                base.DamageHit(damage);
                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                {
                    // Health loss and stage checks run only when video capture mode is off.
                    health -= DamageMod(damage.amount);
                    if (currentStage < healthThreshes.Length)
                    {
                        float newVelocity = healthThreshes[currentStage] * healthMax;
                        // A stage advances when health falls to or below its threshold while
                        // oldHealth is still above it; from 16300, a 200 hit reaches 16100 at or
                        // below 16200, so stage 0 ends.
                        if (health <= newVelocity && oldHealth > newVelocity)
                        {
                            oldHealth = health;
                            // The first crossing starts the knock-back and the face movie unless
                            // the boss is already knocked back; later crossings only play the
                            // laugh.
                            if (currentStage == 0)
                            {
                                if (state != STATES.KNOCK_BACK)
                                {
                                    CurrentState = STATES.KNOCK_BACK;
                                    MovieDirectorVolume moveDir = ((MovieDirectorVolume)ConnectObj(faceMovieDirectorLink));
                                    moveDir.ForceOn();
                                    PlaySound("FinalbossHit");
                                }
                            }
                            else
                            {
                                PlaySound("FinalbossLaugh");
                            }
                            // The volume of the stage just ended is triggered if it was linked,
                            // and then currentStage moves to the next threshold.
                            if (stages[currentStage] != null)
                            {
                                stages[currentStage].TriggerOn(0);
                            }
                            currentStage++;
                        }
                    }
                }

                // The dead check keeps a second fatal hit from restarting DIE; health is clamped
                // to zero.
                if (health <= 0 && !dead)
                {
                    StandardDamageEffects(this, damage.hitPos, dirFrom, 1);
                    health = 0;
                    PlaySound("FinalbossHit");
                    CurrentState = STATES.DIE;
                    return true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each override plays the base sound and then this boss's own cue; playWalkSound adds
        /// none.
        /// </summary>
        public override void playDeathSound()
        {
            base.playDeathSound();
            PlaySound("GorillaDie");
        }

        public override void playWalkSound()
        {
            base.playWalkSound();
        }

        public override void playWoundSound()
        {
            base.playWoundSound();
            PlaySound("Monkeywound");
        }

        public override void playFireSound()
        {
            base.playFireSound();
            PlaySound("Monkeyshoot");
        }

        public override void playSightSound()
        {
            base.playSightSound();
            PlaySound("GorillaIntro");
        }

        /// <summary>
        /// The stage and movie flag are written as text lines, then the mask flag, attack number
        /// and shot count; QuickLoad reads them back in this same order.
        /// </summary>
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            base.QuickSave(fs);
            AnimNode.AddTextLine(fs, currentStage.ToString());
            AnimNode.AddTextLine(fs, ranMissileMovie.ToString());
            GameObj.write(fs, maskOff);
            GameObj.write(fs, (int)currentAttack);
            GameObj.write(fs, shotsToShoot);
        }

        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            base.QuickLoad(sr);
            currentStage = AnimNode.ReadIntInternational(sr);
            ranMissileMovie = AnimNode.ReadBoolInternational(sr);
            // A loaded boss past its waiting states and still alive is registered as the current
            // boss again.
            if ((state != STATES.TRIGGER_WAIT && state != STATES.INIT) && health > 0)
            {
                MidGame.BossCurrent = this;
            }
            lastPos = Vector2.Zero;
            read(sr, ref maskOff);
            // Reapplies the joint alphas the knock-back sequence leaves, since they are not saved.
            if (maskOff)
            {
                GetJoint(firstHeadJoint).Alpha = -1;
                GetJoint(eyeHeadJoint).Alpha = 1;
                GetJoint(603).Alpha = 1;
                GetJoint(604).Alpha = 1;
            }
            int attackNum = 0;
            read(sr, ref attackNum);
            // The field is set directly, so loading does not replay the setter's animation or
            // state change.
            currentAttack = (FinalBoss.ATTACKS)attackNum;
            read(sr, ref shotsToShoot);
        }
    }
}
