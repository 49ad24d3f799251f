/*
 * Runs a flying boss enemy with five jet thrusters as a state machine. States are entered through
 * the CurrentState setter, which restarts stateTime and starts each state's animation, and are
 * advanced each frame in Update. Attacks are picked in a fixed rotation, and projectiles are drawn
 * from pooled object lists. Hits on a jet limb drain that jet; below three working jets the boss
 * falls, lands, and spawns monkeys that are each handed a thruster index to repair, and once all
 * five jets are on again it takes off. Health thresholds advance a stage counter that widens the
 * attack rotation and triggers linked volumes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace CloudberryKingdom
{
    /// <summary>
    /// Properties marked LevEditGameObjLink hold editor object ids. PostLoad resolves the stage,
    /// trigger and fly volume ids, and the DIE entry resolves the dying movie director id.
    /// </summary>
    [LevEditClass]
    public class GorillaBoss : BossBase
    {
        /// <summary>
        /// Values are animation indices passed to PlayAnim and PlayLayeredAnim.
        /// JET_LAYER_WITH_BLADE also serves as the saw blade joint id through sawBladeJoint below.
        /// </summary>
        new enum ANIMS
        {
            IDLE = 0,
            FLY_FORWARD = 1,
            FLY_BACK = 2,
            SHOOTGRENADE = 3,
            SHOOT_BLADE = 4,
            SHOOT_EYE = 5,
            SWING_BLADE = 6,
            KNOCK_BACK = 7,
            TAUNT = 8,
            FALLING_DAMAGE = 9,
            FALLING_HIT_GROUND = 10,
            BLASTOFF = 11,
            DYING = 12,
            GROUND = 13,
            JET_LAYER = 14,
            JET_LAYER_WITH_BLADE = 15,
        };
        /// <summary>
        /// Looping cues are kept so Update can position their volume and the stop paths can end
        /// them. The play helpers start a cue only while its field is null.
        /// </summary>
        protected Cue jetSound = null, bladeSound = null;
        int nofMonkeysToSpawn = 4;
        /// <summary>
        /// Once the blade's contact damage lands, didDamage stays true until this timer is ready,
        /// so the blade cannot hit again in between.
        /// </summary>
        DelayTimer bladeDamageResetTimer = new DelayTimer(500);

        /// <summary>
        /// Index into grenadeExitJoints. shootGrenades advances it on each grenade and wraps it to
        /// 0.
        /// </summary>
        int currentGrenadeJoint = 0;
        DelayTimer bloodTimer = new DelayTimer(300);
        bool killedAllEnemies = false;
        /// <summary>
        /// PostLoad draws hoverHeight between hoverHeightBase and hoverHeightBase plus
        /// hoverHeightAdd. travelTime caps how long FLY lasts and is recomputed for each
        /// destination.
        /// </summary>
        float hoverHeight = 0, travelTime = 2000;
        /// <summary>
        /// collTestTimer counts down by the frame step and CollTest runs when it goes negative.
        /// With collTestTime at 0, that is every update with a positive step.
        /// </summary>
        float collTestTimer = 0, checkAttackTimer = 0;
        DelayTimer eyeShootTimer = new DelayTimer(300);

        Vector2 targetPos;
        /// <summary>
        /// Extra velocity added to the position on top of vel. It is multiplied by effectVelDamp
        /// each update and cut to 40% on entering HIT.
        /// </summary>
        Vector2 effectVel = Vector2.Zero;

        Vector2 heroTargetPos = Vector2.Zero;

        /// <summary>
        /// Built in PostLoad. Each entry supplies the flame and jet limb joint ids read by
        /// turnOnJet, turnOffJet, DamageHit and getThrusterPos.
        /// </summary>
        GorillaJet[] jets;

        float playSpeed = .5f;
        /// <summary>
        /// Count of jets whose JetOn is set. turnOnJet and turnOffJet change it only when the flag
        /// actually flips, which keeps the two in step.
        /// </summary>
        int jetsOn = 0;
        /// <summary>
        /// Sign of the sideways push and tilt while FALLING: -1, 0 or 1. It is set by turnOffJet
        /// and reset to 0 by either jet toggle.
        /// </summary>
        int fallDir = 1;

        /// <summary>
        /// The saw blade launch joint, shared with the ANIMS value of the same number.
        /// </summary>
        static int sawBladeJoint = (int)GorillaBoss.ANIMS.JET_LAYER_WITH_BLADE;

        // Visual Stage Data
        static float jetsPlaySpeed = 1.6f;

        /// <summary>
        /// When the absolute value of vel.X is below this, chooseFlyAnim plays IDLE rather than a
        /// forward or back flight animation.
        /// </summary>
        static float diffFlyAnimThresh = .02f;

        //jets and their status
        static int nofJets = 5;
        /// <summary>
        /// turnOffJet starts FALLING once fewer than this many jets remain on. Starting from five,
        /// the third jet lost leaves two, which is below 3.
        /// </summary>
        static int jetsToStayUp = 3;

        /// <summary>
        /// Per-step acceleration while FALLING. X is scaled by fallDir and facingDirX; Y always
        /// pulls downward.
        /// </summary>
        static Vector2 fallAccel = new Vector2(.0004f, .0002f);

        /// <summary>
        /// While in FALL_RECOVER, one monkey spawns each time this timer comes ready.
        /// </summary>
        DelayTimer monkeyTimer = new DelayTimer( 3000 );
        public bool onGround = false;
        static float tiltSpeed = .0004f;

        // Attack Stage Data
        static float destinationRange = 20;
        static float deadFallRate = .01f;
        /// <summary>
        /// Animation frame numbers that time the attacks: the saw launch, the monkey summon, the
        /// swipe sound and the start of grenade fire.
        /// </summary>
        static int shootFrame = 12;
        static int monkeySummonFrame = 4;
        static float monkeySpacing = 100;
        static float swipeWidth = 60;
        static float swipeOfsX = 50;
        static float swipeFrame = 10;
        static float swipeDamage = 10;
        static float pushTime = 500;
        static float swipeHitAccel = .5f;
        static float grenadeLaunchFrame = 5;
        /// <summary>
        /// Joint ids that grenades leave from, used in turn.
        /// </summary>
        static int[] grenadeExitJoints = { 11, 12, 13 };
        /// <summary>
        /// In DIE, IsDead turns true and every enemy is killed at dieTime. The boss becomes DEAD
        /// after dieTimeFull, and Alpha fades from 1 to 0 over that full span.
        /// </summary>
        static float dieTime = 3000;
        static float dieTimeFull = 7000;
        static float hoverHeightBase = 100;
        static float hoverHeightAdd = 50;
        protected static float maxFallSpeedX = .5f;
        static float travelDist = 150;
        static float flySpeed = .5f;
        static float collTestTime = 0;
        /// <summary>
        /// CheckAttack reloads its timer with playSpeed times this value, giving 0.5 * 100 = 50.
        /// </summary>
        static float checkAttackTime = 100;
        /// <summary>
        /// Applied once per update, so after ten updates effectVel is 0.8^10, about 0.107 of its
        /// starting value.
        /// </summary>
        static float effectVelDamp = .8f;
        bool hasSuccess = false;
        /// <summary>
        /// Indices 0 to 2 map to Stage1Vol to Stage3Vol. PostLoad connects only ids above 0, so
        /// other values leave that stage's volume null, and DamageHit and DIE skip null entries.
        /// </summary>
        private Volume[] stages = new Volume[nofStages];
        private int[] stageNums = new int[nofStages];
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
        /// Ranges from 0 up to the length of healthThreshes. DamageHit advances it, pickAttack
        /// reads it to choose the rotation, and QuickSave stores it.
        /// </summary>
        int currentStage = 0;
        GameObj triggerVol = null;
        /// <summary>
        /// PostLoad resolves this link. When an object comes back, the boss starts in TRIGGER_WAIT
        /// until that object reports active during a movie.
        /// </summary>
        protected int triggerLink = -1;
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        /// <summary>
        /// Resolved on entering DIE and cast to MovieDirectorVolume with no null check, so the link
        /// must name such a volume.
        /// </summary>
        int dyingMovieDirectorLink = -1;
        [LevEditGameObjLink]
        public int DyingMovieDirectorLink
        {
            get { return dyingMovieDirectorLink; }
            set { dyingMovieDirectorLink = value; }
        }
        /// <summary>
        /// Set to the fly volume in PostLoad. KeepInBoundary reads its edges directly, so
        /// FlyVolumeId must resolve before any state that clamps to the boundary runs.
        /// </summary>
        Volume boundaryVol = null;
        
        /// <summary>
        /// STAGE_0_MAX and STAGE_1_MAX share values with SHOOT_EYE and SHOOT_BLADE; they are the
        /// rotation limits pickAttack uses. Stage 0 cycles through values 0 to 2, stage 1 through 0
        /// to 3, and later stages through 0 to 4. MAX marks the end.
        /// </summary>
        public enum ATTACKS
        {
            SWIPE_BLADE = 0,
            SHOOT_GRENADES = 1,
            SHOOT_EYE = 2,
            STAGE_0_MAX = 2,
            SHOOT_BLADE = 3,
            STAGE_1_MAX = 3,
            SUMMON_MONKEYS = 4,
            MAX = 5,
        };

        /// <summary>
        /// The next attack pickAttack will start. Because it begins at SHOOT_EYE, the first stage-0
        /// pick is SHOOT_EYE, after which the rotation wraps to SWIPE_BLADE.
        /// </summary>
        ATTACKS attackToPick = ATTACKS.SHOOT_EYE;

        int volumeID = -1;
        Volume flyVol = null;

        ATTACKS _currentAttack = ATTACKS.SHOOT_EYE;
        /// <summary>
        /// Setting the attack starts it at once: SWIPE_BLADE enters SWIPE and every other attack
        /// enters SHOOT. The backing field is written before the state so that the SHOOT entry case
        /// reads the new attack to choose its animation.
        /// </summary>
        public ATTACKS CurrentAttack
        {
            get { return _currentAttack; }
            set
            {
                _currentAttack = value;
                switch( CurrentAttack )
                {
                    case ATTACKS.SHOOT_BLADE:
                        CurrentState = STATES.SHOOT;
                        break;
                    case ATTACKS.SHOOT_EYE:
                        CurrentState = STATES.SHOOT;
                        break;
                    case ATTACKS.SHOOT_GRENADES:
                        CurrentState = STATES.SHOOT;
                        break;
                    case ATTACKS.SWIPE_BLADE:
                        CurrentState = STATES.SWIPE;
                        break;
                    case ATTACKS.SUMMON_MONKEYS:
                        CurrentState = STATES.SHOOT;
                        break;
                }
            }
        }
        public override STATES CurrentState
        {
            get { return state; }
            set
            {
                STATES old = state;
                // Most entry animations blend over 400. SWIPE uses four times that, 1600.
                const float blendTime = 400;

                // playSpeed is 0.5, so HIT plays at 1.0 and FLY_TAKEOFF at 0.25.
                float playScale = playSpeed;

                state = value;
                // Every assignment restarts stateTime, even to the same state, and replays that
                // state's entry actions. FLY, DIE and the death timers all measure from here.
                stateTime = 0;
                switch (state)
                {
                    case STATES.INIT:
                        // INIT only starts the jet layer animation; Update moves INIT to HOVER on
                        // the next update.
                        PlayLayeredAnim((int)ANIMS.JET_LAYER_WITH_BLADE, AnimBlend.defaultBlendTime, jetsPlaySpeed);
                        break;
                    case STATES.HOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, blendTime, playScale);
                        break;
                    case STATES.FALLING:
                        PlayAnim((int)ANIMS.FALLING_DAMAGE, blendTime, playScale);
                        break;
                    case STATES.FALL_RECOVER:
                        PlayAnim((int)ANIMS.FALLING_HIT_GROUND, blendTime, playScale);
                        break;
                    case STATES.HIT:
                        effectVel *= .4f;
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playScale * 2);
                        break;
                    case STATES.KNOCK_BACK:
                        // Restarts the knockback tracker each time this state is entered.
                        knockbackTracker.reset();
                        playWoundSound();
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime, playScale);
                        break;
                    case STATES.FLY:
                        // Picks idle, forward or back flight from the current vel.
                        // PickFlyDestination sets vel before it assigns FLY, so the choice matches
                        // the new heading.
                        chooseFlyAnim();
                        break;
                    case STATES.FLY_TAKEOFF:
                        PlayAnim((int)ANIMS.BLASTOFF, blendTime, playScale / 2);
                        break;
                    case STATES.SHOOT:
                        // Turns toward the hero before the attack animation starts, so later shots
                        // and the facing-based fallback aim use the new FacingDirX.
                        facePlayer();
                        switch (CurrentAttack)
                        {
                            case ATTACKS.SHOOT_BLADE:
                                PlayAnim((int)ANIMS.SHOOT_BLADE, blendTime, playScale);
                                break;
                            case ATTACKS.SHOOT_EYE:
                                PlayAnim((int)ANIMS.SHOOT_EYE, blendTime, playScale);
                                break;
                            case ATTACKS.SHOOT_GRENADES:
                                PlayAnim((int)ANIMS.SHOOTGRENADE, blendTime, playScale);
                                break;
                            case ATTACKS.SUMMON_MONKEYS:
                                PlayAnim((int)ANIMS.TAUNT, blendTime, playScale);
                                break;
                        }
                        break;
                    case STATES.SWIPE:
                        facePlayer();
                        // Clearing didDamage lets the blade's contact damage land again during
                        // this swing.
                        didDamage = false;
                        vel.X = 0;
                        PlayAnim((int)ANIMS.SWING_BLADE, blendTime * 4, playScale);
                        break;
                    case STATES.DIE:
                        // No null check: a missing or mistyped dying movie link throws here.
                        MovieDirectorVolume mdVol = ( MovieDirectorVolume )ConnectObj( dyingMovieDirectorLink );
                        mdVol.ForceOn();
                        vel = Vector2.Zero;
                        StopSound( ref jetSound );
                        StopSound(ref bladeSound);
                        PlayAnim((int)ANIMS.DYING, blendTime, playScale);
                        playDeathSound();
                        CollOn = false;
                        // Releases the current-boss slot and deactivates every connected stage
                        // volume as the death begins.
                        MidGame.BossCurrent = null;
                        for (int i = 0; i < stages.Length; i++)
                        {
                            if (stages[i] != null)
                            {
                                stages[i].deactivate();
                            }
                        }
                        break;
                    case STATES.CHEER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.TAUNT, blendTime, playScale);
                        PlaySound("GorillaTaunt");
                        // Clears the success flag on entry. CHEER clears it again when its
                        // animation ends, before returning to FLY.
                        hasSuccess = false;
                        break;
                    case STATES.DEAD:
                        // DEAD hides the boss and turns off collision. Update has no case for it,
                        // so it stays in this state.
                        health = 0;
                        dead = true;
                        DrawOn = false;
                        CollOn = false;
                        break;
                }
            }
        }
        /// <summary>
        /// After base setup, clears drawNodeName and names the gameplay asset path.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            this.drawNodeName = "";
            gameplayName = "monsters\\gorillaboss";
        }
        [LevEditGameObjLink]
        public int FlyVolumeId
        {
            get { return volumeID; }
            set { volumeID = value; }
        }
        public override void PostLoad()
        {
            // Base post load
            base.PostLoad();

            // Set health
            bladeCount = 0;
            // With 2800 maximum health, the stage thresholds in healthThreshes fall at 2100, 1400
            // and 700.
            healthMax = 2800;
            health = healthMax;

            // Enable
            CurrentState = STATES.INIT;

            // Trigger wait
            triggerVol = ConnectObj(triggerLink);
            // INIT is assigned first and then replaced by TRIGGER_WAIT when the trigger resolves.
            // Each assignment runs that state's entry actions.
            if (triggerVol != null)
            {
                CurrentState = STATES.TRIGGER_WAIT;
            }

            // Clear ground
            ClearGround();

            // Allow collisions and boundary checks
            CollOn = true;

            // Fly info
            hoverHeight = (float)level.Rand.NextDouble() * hoverHeightAdd + hoverHeightBase;
            UniformScale = 1;

            A_U = true;


            #region Spawn object lists
            // Fills the pooled lists that the fire and spawn methods draw from with GetNew.
            // LevelDestroyStatic tears down the same five lists.
            BananaExplosion.SpawnExplodeList(this, layer);
            ChimputeeShot.SpawnObjList(this, layer);
            Chimputee.SpawnObjList(this, layer);
            GorillaSawBlade.SpawnObjList(this, layer);
            GorillaLaser.SpawnObjList(this, layer);
            #endregion

            #region Get the FlyVolume, and force us to stay in it.
            // When the fly volume resolves, it serves both as the destination area for
            // PickFlyDestination and as the clamp box for KeepInBoundary.
            if (volumeID != -1)
            {
                flyVol = (Volume)ConnectVolume(volumeID);
                boundaryVol = flyVol;
            }
            #endregion

            #region Jets initialized
            // Five jets are built. jetsOn is then set to nofJets (5), and turnOnJet and turnOffJet
            // adjust it from there.
            jets = new GorillaJet[5];
            jets[0] = new GorillaJet(19, 24, this);
            jets[1] = new GorillaJet(20, 25, this);
            jets[2] = new GorillaJet(21, 26, this);
            jets[3] = new GorillaJet(22, 27, this);
            jets[4] = new GorillaJet(23, 28, this);

            jetsOn = nofJets;
            #endregion

            #region Volumes for each stage
            // Connects only stage ids greater than 0; other slots stay null.
            for (int i = 0; i < stages.Length; i++)
            {
                if (stageNums[i] > 0)
                {
                    stages[i] = (Volume)ConnectVolume(stageNums[i]);
                }
            }
            #endregion
        }
        /// <summary>
        /// Besides the base death handling, stops both looping cues so they do not outlive the
        /// boss.
        /// </summary>
        public override void Die()
        {
            base.Die();
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
        }
        /// <summary>
        /// Stops both cues whenever the boss leaves the update range.
        /// </summary>
        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
        }
        /// <summary>
        /// Cues are stopped and the shared projectile lists torn down before the base teardown
        /// runs.
        /// </summary>
        public override void LevelDestroy()
        {
            StopSound(ref jetSound);
            StopSound(ref bladeSound);
            LevelDestroyStatic();
            base.LevelDestroy();
        }
        /// <summary>
        /// Only updated while the boss is not dead. shootGrenades is called every frame past the
        /// launch frame, but this timer holds it to one grenade per 500.
        /// </summary>
        DelayTimer grenadeTimer = new DelayTimer(500);
        void shootGrenades(int newThreadIndex)
        {
            if (grenadeTimer.isReady())
            {
                grenadeTimer.reset();
                ChimputeeShot cs = null;
                var listAccess = ChimputeeShot.ObjListAccess;
                if (listAccess == null) return;
                // A null from the pool skips the shot, and the timer has already been reset.
                cs = (ChimputeeShot)listAccess.GetNew();

                if (cs != null)
                {
                    cs.Maker = this;
                    cs.UpdateDead = false;
                    Vector3 pos = Vector3.One;

                    // The index is read and then advanced: shots go out from joints 11, 12, 13,
                    // then 11 again.
                    Joint thatJoint = GetJoint(grenadeExitJoints[currentGrenadeJoint++]);
                    if (currentGrenadeJoint >= grenadeExitJoints.Length)
                    {
                        currentGrenadeJoint = 0;
                    }
                    Vector2 vec = MathHelp.AngToVector(thatJoint.drawInfo.angle);
                    // Aims from the exit joint at the hero's PosSam. A zero offset falls back to
                    // the facing direction, so Normalize never sees a zero vector. The shot speed
                    // is half the unit direction.
                    vec = GetHero().PosSam - thatJoint.DrawPos;
                    if (vec == Vector2.Zero)
                    {
                        vec = new Vector2(facingDirX, 0);
                    }
                    vec.Normalize();
                    cs.Fire(ChimputeeShot.ObjListAccess,
                            thatJoint.DrawPos,
                            facingDirX,
                            1,
                            vec * .5f, newThreadIndex);
                    // Doubles the grenade's scale after Fire has set it up.
                    cs.UniformScale *= 2;
                    playFireSound();
                }
            }
        }
        static int laserLimb = 32;
        /// <summary>
        /// Fires one laser from joint 32 toward the hero. The direction passed to Fire is the raw
        /// offset from the joint to the hero's PosSam.
        /// </summary>
        void fireLaser(int newThreadIndex)
        {
            ManyList listAccess = GorillaLaser.ObjListAccess; ;
            GorillaLaser l = null;
            l = (GorillaLaser)listAccess.GetNew();

            if (l != null)
            {
                PlaySound("BiomechSmallFire");
                l.Maker = this;
                l.UpdateDead = false;
                Vector3 pos = Vector3.One;
                Joint thatJoint = GetJoint(laserLimb);
                Vector2 fromPos = thatJoint.DrawPos;
                Vector2 vec = Vector2.UnitX * facingDirX;
                vec = GetHero().PosSam - fromPos;
                float ang = MathHelp.VectorToAng(vec);

                l.Fire(listAccess, fromPos, facingDirX, 1, vec, newThreadIndex);
            }
        }
        /// <summary>
        /// Joint where the blade's contact damage box is centred each update. swipeRad 100 makes
        /// that box 200 by 200.
        /// </summary>
        int bladeJointId = 15;
        static float swipeRad = 100;
        /// <summary>
        /// Static, so it is shared by all instances. PostLoad resets it to 0 and FireSaw adds one
        /// per saw launched.
        /// </summary>
        static int bladeCount = 0;
        void FireSaw(int newThreadIndex)
        {
            GorillaSawBlade s = null;
            var listAccess = GorillaSawBlade.ObjListAccess;
            if (listAccess == null) return;
            s = (GorillaSawBlade)listAccess.GetNew();
            
            if (s != null)
            {
                s.Maker = this;
                s.UpdateDead = false;
                Vector3 pos = Vector3.One;
                // Launches from the sawBladeJoint position toward the hero, with the same
                // zero-offset fallback as the grenades.
                Joint thatJoint = GetJoint((int)sawBladeJoint);
                Vector2 vec = MathHelp.AngToVector(thatJoint.drawInfo.angle);
                vec = GetHero().PosSam - thatJoint.DrawPos;
                if (vec == Vector2.Zero)
                {
                    vec = new Vector2(facingDirX, 0);
                }
                vec.Normalize();

                s.Fire( GorillaSawBlade.ObjListAccess, thatJoint.DrawPos, facingDirX, vec, newThreadIndex );
                playFireSound();
                bladeCount++;
            }
        }
        int lastMoveXDir = 1, lastMoveYDir = 1;
        Vector2 lastPos = Vector2.Zero;
        float colRad = 400;
        /// <summary>
        /// Casts two 400-unit solid rays: a vertical one (upward when vel.Y is above 0, otherwise
        /// downward) and a horizontal one (rightward when vel.X is above 0, otherwise leftward). On
        /// a hit that did not start inside, it snaps the boss to stay colRad from the hit point and
        /// zeroes that velocity axis. Nothing is tested when the position has not changed since the
        /// last call.
        /// </summary>
        void CollTest()
        {
            CollSharedInfo shared = CollSharedInfo.collShared[ updateThreadIndex ];

            // A zero lastPos counts as unset and is seeded from the current position; QuickLoad
            // clears it to force this.
            if (lastPos == Vector2.Zero)
            {
                lastPos = Pos;
            }

            // Collisions
            Vector2 a = Pos, b = Pos;
            if (a != lastPos)
            {
                // Vertical
                var pVert = 1f;
                if (this.vel.Y > 0)
                {
                    pVert = 1;
                }
                else
                {
                    pVert = -1;
                }
                b = new Vector2(a.X, a.Y + colRad * pVert);
                Vector2 vec = b - a;
                float length = vec.Length();
                vec.Normalize();
                shared.generalCollHit.Reset();

                debugDraw.DrawLine(a, b, Vector3.UnitZ);
                if (level.LineCollFull(this, CollNode.SOLID, a, b, shared.generalCollHit))
                {
                    if (!shared.generalCollHit.startInside)
                    {
                        collTestTimer = 0;
                        // Example: falling with the ray direction at (0,-1) and a floor hit at y =
                        // 100 gives Pos.Y = 100 + 400 = 500, so the boss rests 400 above the
                        // floor.
                        Pos = new Vector2(pos.X, (shared.generalCollHit.pos -
                            vec * colRad).Y);
                        // Hitting a surface while FALLING is the landing. It stops all motion,
                        // switches to FALL_RECOVER and plays the impact sound; in any other state
                        // only vertical motion stops.
                        if( this.CurrentState == STATES.FALLING )
                        {
                            this.vel = Vector2.Zero;
                            CurrentState = STATES.FALL_RECOVER;
                            PlaySound("ExplosionBomb");
                        }
                        else
                        {
                            vel.Y = 0;
                        }
                    }
                }

                // Horizontal
                a = Pos;
                var pHor = 1f;
                if( this.vel.X > 0)
                {
                    pHor = 1;
                }
                else
                {
                    pHor = -1;
                }
                b = new Vector2( a.X + pHor * colRad, a.Y );
                vec = b - a;
                vec.Normalize();
                shared.generalCollHit.Reset();

                debugDraw.DrawLine(a, b, Vector3.UnitZ);
                if (level.LineCollFull(this, CollNode.SOLID, a, b, shared.generalCollHit))
                {
                    if (!shared.generalCollHit.startInside)
                    {
                        collTestTimer = 0;
                        Pos = new Vector2((shared.generalCollHit.pos -
                            vec * colRad).X, pos.Y);
                        vel.X = 0;
                    }
                }
            }
            // Recorded after both passes so the next call can tell whether the boss moved.
            lastPos = pos;

        }
        protected DelayTimer sightTimer = new DelayTimer(1000);
        /// <summary>
        /// Picks a random point in the fly volume and pulls its X back toward the boss by
        /// hoverHeight. It adds a random offset built from travelDist, then heads there at
        /// flySpeed; travelTime is the distance over flySpeed. If the target equals the current
        /// position, it hovers instead.
        /// </summary>
        void PickFlyDestination()
        {
            HeroObj hero = GetHero();

            // The two signs step through (1,1), (1,-1), (-1,-1), (-1,1) and back to (1,1) on
            // successive calls.
            if (lastMoveXDir == lastMoveYDir)
            {
                lastMoveYDir *= -1;
            }
            else
            {
                lastMoveXDir *= -1;
            }

            float range = MidGame.Rand.Next(200);
            targetPos = pos + new Vector2(lastMoveXDir * range, lastMoveYDir * range);
            targetPos = flyVol.GetRandomPoint();

            // Example: boss at x 0, random point at x 500 and hoverHeight 120 give a target x of
            // 380. The same pull applies from the other side.
            if (targetPos.X > pos.X)
            {
                targetPos.X -= hoverHeight;
            }
            else
            {
                targetPos.X += hoverHeight;
            }

            Vector2 ofs = MathHelp.RandVector2(level.Rand, travelDist);
            targetPos += ofs;

            float dist = Vector2.Distance(targetPos, pos);
            // Example: a target 300 away gives travelTime 300 / 0.5 = 600 before FLY gives up and
            // hovers.
            travelTime = dist / flySpeed;
            vel = targetPos - pos;
            if (vel == Vector2.Zero)
            {
                CurrentState = STATES.HOVER;
            }
            else
            {
                vel.Normalize();
                vel = flySpeed * vel;
                // Skips reassigning FLY when already flying, so stateTime is not restarted by this
                // call.
                if (CurrentState != STATES.FLY)
                {
                    CurrentState = STATES.FLY;
                }
            }
        }
        /// <summary>
        /// Runs every 50 units of frame time once the boss has sight of the hero. It turns the boss
        /// toward a living hero and then chooses SWIPE or FLY from the distance to the hero.
        /// </summary>
        void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();
            if (!hasSight)
                return;
            if (checkAttackTimer <= 0)
            {
                checkAttackTimer = playSpeed * checkAttackTime;
                HeroObj hero = GetHero();
                if (!hero.IsDead())
                {

                    if (hero.Pos.X < pos.X && facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                    else if (hero.Pos.X > pos.X && facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }

                    float distToHero = Vector2.Distance(hero.PosSam, Pos);
                    {
                        CurrentState = STATES.JUMP_ATTACK;
                        // Swipe range is 50 + 0.5 * 60 - 2 = 78. A hero 70 away gets SWIPE, and
                        // anything farther gets FLY.
                        if (distToHero < swipeOfsX + .5f * swipeWidth - 2)
                        {
                            CurrentState = STATES.SWIPE;
                        }
                        else if (CurrentState != STATES.FLY)
                        {
                            CurrentState = STATES.FLY;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sight holds while the aware timer runs or there is a line of sight to the hero. Gaining
        /// sight plays the sight sound once and sets a 5000 sightTimer; losing it sets a 1000 one.
        /// </summary>
        protected void checkPlayerSight()
        {
            HeroObj hero = GetHero();
            if (hero == null)
                return;
            if (attackAwareTimer.GreaterThanZero() ||
                LineOfSight(hero.PosSam))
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

        #region Jets
        /// <summary>
        /// Returns early when the flame joint is missing or the jet is already on, so jetsOn is
        /// never counted twice. Restores the jet's visuals and full health. Once all five are on,
        /// it swaps in the working jet cue and starts FLY_TAKEOFF.
        /// </summary>
        public void turnOnJet(int jetNum)
        {
            Joint gFlame = GetJoint(jets[jetNum].FlameLimb);
            Joint gJet = GetJoint(jets[jetNum].JetLimb);
            if (gFlame == null) return;
            if (jets[jetNum].JetOn == true) return;
            gFlame.Alpha = 1;
            jets[jetNum].Health = GorillaJet.maxHealth;
            gJet.Tint = Vector3.One;
            jetsOn++;
            jets[jetNum].JetOn = true;
            fallDir = 0;
            if (jetsOn == jets.Length)
            {
                // playJetSound only starts a cue when the field is null, so stopping first is what
                // replaces the broken-jet loop.
                StopSound(ref jetSound);
                playJetSound();
                PlaySound("GorillaBlastOff");
                CurrentState = STATES.FLY_TAKEOFF;
            }
        }
        /// <summary>
        /// Mirrors turnOnJet: the guard stops a jet already off from being counted twice, and the
        /// jet's health is set to 0. The negative alpha and tint give the off look.
        /// </summary>
        public void turnOffJet(int jetNum)
        {
            Joint gFlame = GetJoint(jets[jetNum].FlameLimb);
            Joint gJet = GetJoint(jets[jetNum].JetLimb);
            if (gFlame == null) return;
            if (jets[jetNum].JetOn == false) return;
            gFlame.Alpha = -1;
            gJet.Tint = Vector3.One * -.5f;
            jetsOn--;
            jets[jetNum].JetOn = false;
            jets[jetNum].Health = 0;
            fallDir = 0;
            float width = 0;
            // Each working jet adds the same Pos.X minus the middle jet's flame X. fallDir
            // therefore becomes the sign of the boss's X relative to that flame joint, or 0 when
            // they are equal.
            float middle = GetJoint( jets[2].FlameLimb ).DrawPos.X;
            
            if (jetsOn < jetsToStayUp)
            {
                // Falling
                for (int i = 0; i < jets.Length; i++)
                {
                    if( jets[i].JetOn )
                    {
                        width += Pos.X - middle;
                    }
                }

                if (width == 0)
                    fallDir = 0;
                else if (width > 0)
                    fallDir = 1;
                else
                    fallDir = -1;
                
                CurrentState = STATES.FALLING;
                // Stops the cue first so playJetSoundBroken, which needs a null field, can start
                // the broken loop.
                StopSound(ref jetSound);
                playJetSoundBroken();
            }
        }
        #endregion
        /// <summary>
        /// Per frame, in order: position the cues, hold still during movies, move, check for the
        /// hero's death, tick timers and collision, apply blade contact damage, advance stateTime,
        /// run the current state, and gather collision extents.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            HeroObj hero;

            // Sparks
            if (!IsDead())
            {
                SetVolume(ref jetSound, GetJoint(jets[2].JetLimb).DrawPos);
                SetVolume(ref bladeSound, GetJoint(sawBladeJoint).DrawPos);
            }

            // Intro
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            {
                // While a movie plays, the only work is releasing TRIGGER_WAIT once the trigger is
                // active. The boss then claims the current-boss slot, hovers and starts its loops.
                // Every state but DIE returns here, so the death keeps playing under the movie DIE
                // turned on.
                if (state == STATES.TRIGGER_WAIT)
                {
                    if (triggerVol.isActive())
                    {
                        if (GetHero().Pos.X < pos.X) FacingDirX = -1;
                        MidGame.BossCurrent = this;
                        CurrentState = STATES.HOVER;
                        playJetSound();
                        playBladeSound();
                    }
                }
                if (state != STATES.DIE)
                    return;
            }

            float step = frameTime.GetStep();
            // Position advances by vel plus effectVel, each scaled by the frame step; effectVel
            // then decays.
            Pos = pos + vel * step + effectVel * step;
            effectVel *= effectVelDamp;

            if (GetHero() != null)
            {
                if (GetHero().IsDead())
                {
                    // A dead hero sets hasSuccess, which makes the next FLY update switch to
                    // CHEER.
                    hasSuccess = true;
                }
            }

            //die timers
            if (!IsDead())
            {
                collTestTimer -= step;
                grenadeTimer.update(frameTime);
                sightTimer.update(frameTime);
                // Only reset here when ready; checkPlayerSight replaces this timer when sight
                // changes.
                if (sightTimer.isReady())
                {
                    sightTimer.reset();
                }
                if (collTestTimer < 0)
                {
                    collTestTimer = collTestTime;
                    CollTest();
                }

                hero = GetHero();
                // Blade contact damage is skipped while the saw-shooting attack is in its SHOOT
                // state.
                if (CurrentAttack != ATTACKS.SHOOT_BLADE || CurrentState != STATES.SHOOT)
                if (!dead)
                {                    
                    if (didDamage)
                    {
                        bladeDamageResetTimer.update(frameTime);
                        if (bladeDamageResetTimer.isReady())
                        {
                            didDamage = false;
                        }
                    }

                    bool oldDidDamage = didDamage;
                    Joint knifeJoint = GetJoint(bladeJointId);
                    Vector2 swipePos = knifeJoint.DrawPos;
                    // A 200 by 200 box around the blade joint deals 10 contact damage to heroes. A
                    // didDamage that changes from false to true across this call marks a new hit.
                    AttackDamageFull(swipePos, swipeRad * 2, swipeRad * 2, swipeDamage, CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
                    if (!oldDidDamage && didDamage)
                    {
                        bladeDamageResetTimer.reset();
                        HeroObj heroThatWasHit = GetHero();
                        // Knockback goes up and away from the boss: (0.5, 0.5) when the hero is to
                        // the right, (-0.5, 0.5) otherwise, with a push time of 500.
                        Vector2 forcerec = heroThatWasHit.PosSam - Pos;
                        if (forcerec.X > 0)
                        {
                            forcerec = new Vector2(1, 1);
                        }
                        else
                        {
                            forcerec = new Vector2(-1, 1);
                        }
                        forcerec *= swipeHitAccel;
                        GetHero().PunchedHard(forcerec, pushTime);
                    }

                }
            }

            //update main timer
            stateTime += step;
            groundInfo.GroundTimer += step;
            Vector2 spawnLoc;
            
            switch (CurrentState)
            {
                case STATES.INIT:
                    CurrentState = STATES.HOVER;
                    break;
                // pickAttack sets CurrentAttack, whose setter moves the boss into SHOOT or SWIPE,
                // so HOVER lasts a single update whenever there is a hero.
                case STATES.HOVER:
                    pickAttack();
                    break;
                // While grounded, spawns a monkey at a random offset (Y 200 to 299 higher, X -300
                // to 299), stays clamped in bounds, eases the tilt 10% toward 0 each update, and
                // plays the ground animation once the landing animation finishes.
                case STATES.FALL_RECOVER:
                    monkeyTimer.update(frameTime);
                    if (monkeyTimer.isReady())
                    {
                        monkeyTimer.reset();
                        spawnLoc = Pos;
                        spawnLoc.Y += 200 + MidGame.Rand.Next(100);
                        spawnLoc.X += MidGame.Rand.Next(-300,300);
                        makeMonkey(newThreadIndex, spawnLoc,false);
                    }
                    KeepInBoundary();
                    if (angle != 0f)
                    {
                        Angle = MathHelper.Lerp( angle, 0 , .1f );
                    }
                    if( AnimDone() )
                    {
                        onGround = true;
                        PlayAnim((int)ANIMS.GROUND, AnimBlend.defaultBlendTime, playSpeed);
                    }
                    break;

                case STATES.FALLING:
                    // vel.X moves by fallDir * 0.0004 * step against facingDirX and is clamped to
                    // ±0.5. vel.Y falls by 0.0002 * step down to the base maxFallSpeedY. The
                    // landing itself is detected in CollTest.
                    vel.X -= fallDir * fallAccel.X * step * facingDirX;
                    vel.Y -= fallAccel.Y * step;

                    if (vel.X < -maxFallSpeedX)
                    {
                        vel.X = -maxFallSpeedX;
                    }
                    else if (vel.X > maxFallSpeedX)
                    {
                        vel.X = maxFallSpeedX;
                    }

                    if (vel.Y < maxFallSpeedY)
                    {
                        vel.Y = maxFallSpeedY;
                    }
                    KeepInBoundary();
                    if (fallDir == 0)
                    {
                        if (angle != 0f)
                        {
                            Angle = MathHelper.Lerp(angle, 0, .1f);
                        }
                    }
                    else
                    {
                        // With a fall direction, the boss keeps tilting by 0.0004 per step unit;
                        // with none, the tilt eases back to 0.
                        Angle += fallDir * step * tiltSpeed;
                    }
                    break;

                case STATES.CHEER:
                    if (AnimDone())
                    {
                        hasSuccess = false;
                        CurrentState = GorillaBoss.STATES.FLY;
                    }
                    break;

                case STATES.HIT:
                    if (AnimDone())
                    {
                        CurrentState = GorillaBoss.STATES.FLY;
                    }
                    break;

                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = GorillaBoss.STATES.FLY;
                    }
                    break;

                case STATES.FLY:
                    KeepInBoundary();
                    Chimputee.bossSuccess = false;
                    chooseFlyAnim();
                    if (hasSuccess)
                    {
                        CurrentState = STATES.CHEER;
                    }
                    else
                    {
                        // FLY ends in HOVER when the travel time has run out, the boss is within
                        // 20 of the target, or it has no velocity.
                        if ((stateTime > travelTime) || ((pos - targetPos).Length() < destinationRange) || (vel == Vector2.Zero))
                        {
                            CurrentState = STATES.HOVER;
                        }
                    }
                    break;
                case STATES.FLY_TAKEOFF:
                    onGround = false;
                    Chimputee.bossSuccess = true;
                    // Climbs by 0.001 per step unit up to 0.4 and emits thrust effects at every
                    // jet's flame each update until the blast-off animation ends.
                    vel.Y += .001f * step;
                    if (vel.Y > .4) vel.Y = .4f;
                    KeepInBoundary();

                    foreach (GorillaJet gj in jets)
                    {
                        specialThrustEffect(GetJoint(gj.FlameLimb).Pos);
                    }

                    if (AnimDone())
                    {
                        // FLY is assigned after PickFlyDestination no matter what it chose,
                        // restarting stateTime; a zero velocity then sends FLY to HOVER on the
                        // next update.
                        PickFlyDestination();
                        CurrentState = GorillaBoss.STATES.FLY;
                        playJetSound();
                    }
                    break;

                case STATES.SWIPE:
                    if (JustPastFrame(swipeFrame))
                    {
                        PlaySound("swishbig");
                    }
                    if (AnimDone())
                    {
                        PickFlyDestination();
                        CurrentState = GorillaBoss.STATES.FLY;
                    }
                    break;

                case STATES.POST_SWIPE:
                    break;

                case STATES.DIVE_SWIPE:
                    break;

                case STATES.FALLING_DEAD:
                    break;

                case STATES.POST_DIVE_STAND:
                    break;

                case STATES.EXPLODE_DEAD:
                    break;



                case STATES.SHOOT:
                    switch (CurrentAttack)
                    {
                        // The saw fires once as the animation passes frame 12; the eye laser fires
                        // every 300 while the animation runs.
                        case ATTACKS.SHOOT_BLADE:
                            if (JustPastFrame(shootFrame))
                            {
                                FireSaw(newThreadIndex);
                            }
                            break;
                        case ATTACKS.SHOOT_EYE:
                            eyeShootTimer.update(frameTime);
                            if (eyeShootTimer.isReady())
                            {
                                fireLaser(newThreadIndex);
                                eyeShootTimer.reset();
                            }
                            break;
                        case ATTACKS.SHOOT_GRENADES:
                            // Every update past frame 5 tries a grenade, and grenadeTimer limits
                            // how often one is fired.
                            if (GetAnimFrame() > grenadeLaunchFrame)
                            {
                                shootGrenades(newThreadIndex);
                            }
                            break;
                        case ATTACKS.SUMMON_MONKEYS:
                            if (JustPastFrame(monkeySummonFrame))
                            {
                                for (int i = 0; i < nofMonkeysToSpawn; i++)
                                {
                                    // With four monkeys and spacing 100, X offsets are (i - 2) *
                                    // 100: -200, -100, 0, 100. All four appear colRad (400)
                                    // higher.
                                    makeMonkey(newThreadIndex, Pos + new Vector2((i - nofMonkeysToSpawn/2) * monkeySpacing,colRad), true);
                                }
                            }
                            break;
                    }

                    if (AnimDone())
                    {
                        PickFlyDestination();
                        CurrentState = GorillaBoss.STATES.FLY;
                    }
                    break;

                #region Dieing
                case STATES.DIE:
                    // Sinks 0.01 per step unit while fading out over dieTimeFull.
                    Pos -= new Vector2(0, deadFallRate) * step;
                    Alpha = MathHelper.Lerp(1, 0, stateTime / dieTimeFull);

                    bloodTimer.update( step );
                    if( bloodTimer.isReady() )
                    {
                        // Camera shake and the death sound repeat only until IsDead turns true at
                        // dieTime; blood and gore keep launching every bloodTimer period until
                        // DEAD.
                        if( !IsDead() )
                        {
                            MidGameAccess.CamShakeAndControllerVibration( MidGame.Rand,
                                .5f, 10, 300, 5, 5, 300 );
                            playDeathSound();
                        }
                        bloodTimer.reset();
                        BloodHit.LaunchGroupSpread( 2, MidGameAccess, FxSparkLists.thisObj, Pos, 6, Vector2.UnitY,
                            new Vector2( 4 ), 0 );
                        BloodSpew.LaunchGroupSpread( 3, MidGameAccess, FxSparkLists.thisObj, Pos, 6, Vector2.UnitY,
                            new Vector2( 4 ), 1f, 0 );
                        if( MidGame.allowGoreChunks == true )
                        {
                            BoneChunks.LaunchGroupSpread( 2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, Vector2.UnitY,
                                new Vector2( 1 ), 1, 1, (int)BoneChunks.ANIMS.GNARR_LIMB, 0.5f, Color.Red );
                            BoneChunks.LaunchGroupSpread( 2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, Vector2.UnitY,
                                new Vector2( 2 ), 1, .9f, (int)BoneChunks.ANIMS.GNARR_BODY, 0.3f, Color.Red );
                        }
                    }

                    // The flag makes the enemy and spawner sweep run once, on the first update at
                    // or past dieTime.
                    if( stateTime >= dieTime && !killedAllEnemies )
                    {
                        KillAllEnemiesAndSpawners( newThreadIndex );
                        killedAllEnemies = true;
                    }

                    if (stateTime > dieTimeFull)
                    {
                        CurrentState = GorillaBoss.STATES.DEAD;
                    }
                    break;
                #endregion
            }

            GatherCollExtents(newThreadIndex);
        }
        /// <summary>
        /// Launches violet flash and spark groups at a jet flame's position; FLY_TAKEOFF calls it
        /// for every jet each update.
        /// </summary>
        public void specialThrustEffect(Vector2 ePos)
        {
            FlashObj.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, ePos, 2, 4,
                300f, Color.BlueViolet);
            SparkNormal.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj, ePos, MathHelper.TwoPi,
                new Vector2(0, 1), new Vector2(1), true, Color.BlueViolet);
        }

        /// <summary>
        /// A hero at exactly the boss's X counts as the left side, giving -1.
        /// </summary>
        public void facePlayer()
        {
            HeroObj hero = GetHero();
            if (hero == null) return;
            if (hero.PosSam.X > Pos.X)
            {
                FacingDirX = 1;
            }
            else
            {
                FacingDirX = -1;
            }
        }
        /// <summary>
        /// Each animation is started only when it is not already the current one, so calling this
        /// every FLY update does not restart it. Forward means vel.X has the same sign as the
        /// facing; otherwise it plays back flight. IDLE is index 0.
        /// </summary>
        public void chooseFlyAnim()
        {
            if ( System.Math.Abs(vel.X) < diffFlyAnimThresh)
            {
                if (CurrentAnimIndex() != 0)
                {
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else if(vel.X * FacingDirX > 0)
            {
                if (CurrentAnimIndex() != (int)ANIMS.FLY_FORWARD)
                {
                    PlayAnim((int)ANIMS.FLY_FORWARD, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else
            {
                if (CurrentAnimIndex() != (int)ANIMS.FLY_BACK)
                {
                    PlayAnim((int)ANIMS.FLY_BACK, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
        }
        /// <summary>
        /// Plays the explosion sound and spawns a banana explosion near the boss, credited to the
        /// boss's own Maker or, when there is none, to the boss.
        /// </summary>
        public void MakeExplosion( int newThreadIndex )
        {
            PlaySound( "ExplosionBanana" );
            Vector2 ofs = MathHelp.RandVector2( level.Rand, 1 );
            Vector2 rotOfs = MathHelp.RandVector2( level.Rand, 1 );
            rotOfs = Vector2.Zero;
            GameObj godMaker = Maker;
            if( godMaker == null )
            {
                godMaker = this;
            }

            BananaExplosion.MakeBananaExplosionDuringGame( pos + ofs, godMaker, rotOfs,
                newThreadIndex );
        }
        int lastThrustNum = 0;
        /// <summary>
        /// Starts the queued attack and advances the queue, wrapping to SWIPE_BLADE past the
        /// stage's limit. Stage 0 runs 2, 0, 1, 2, 0...; stage 1 adds SHOOT_BLADE; stage 2 and
        /// beyond add SUMMON_MONKEYS. The queue carries over when the stage rises.
        /// </summary>
        public void pickAttack()
        {
            HeroObj hero = GetHero();
            if (hero == null) return;
            int changeDirectionProb = MidGame.Rand.Next(100);
            bool playerIsBelow = hero.PosSam.Y > Pos.Y;
            bool playerOnGround = hero.groundInfo.OnGround;
            bool swipeInRad = hero.PosSam.X - Pos.X < swipeRad;

            if (currentStage == 0)
            {
                CurrentAttack = attackToPick;
                attackToPick++;
                if (attackToPick > ATTACKS.STAGE_0_MAX)
                {
                    attackToPick = ATTACKS.SWIPE_BLADE;
                }
            }
            else if( currentStage == 1 )
            {
                CurrentAttack = attackToPick;
                attackToPick++;
                if( attackToPick > ATTACKS.STAGE_1_MAX)
                {
                    attackToPick = ATTACKS.SWIPE_BLADE;
                }
            }
            else
            {
                CurrentAttack = attackToPick;
                attackToPick++;
                if (attackToPick < ATTACKS.MAX)
                {
                }
                else
                {
                    attackToPick = ATTACKS.SWIPE_BLADE;
                }
            }
        }
        /// <summary>
        /// These helpers start their loop only when the field is null and begin it at volume 0.
        /// Update's SetVolume calls then place it at the jet or blade joint.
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
            if( jetSound == null )
            {
                jetSound = PlaySoundFull( "GorillaJets" );
                jetSound.SetVariable( "setVolume", 0 );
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
        /// <summary>
        /// Clamps the position field to the boundary volume's edges, X between Left and Right and Y
        /// between Bottom and Top, writing pos directly rather than through Pos.
        /// </summary>
        void KeepInBoundary()
        {
            if( pos.X > boundaryVol.Right )
            {
                pos.X = boundaryVol.Right;
            }

            if( pos.X < boundaryVol.Left )
            {
                pos.X = boundaryVol.Left;
            }

            if( pos.Y < boundaryVol.Bottom )
            {
                pos.Y = boundaryVol.Bottom;
            }

            if( pos.Y > boundaryVol.Top )
            {
                pos.Y = boundaryVol.Top;
            }
        }
        /// <summary>
        /// Round-robin search for a jet that is off, starting just after the last one returned.
        /// Example: lastThrustNum 4 with jets 1 and 3 off starts at 5, wraps to 0 (on) and returns
        /// 1. If all jets are on, it starts FLY_TAKEOFF and returns -1.
        /// </summary>
        public int getThrusterToFix()
        {
            int curThrust = lastThrustNum + 1;
            bool foundOne = false;
            for (int i = 0; i < jets.Length; i++, curThrust++)
            {
                if (curThrust >= jets.Length)
                    curThrust = 0;

                if (!jets[curThrust].JetOn)
                {
                    foundOne = true;
                    break;
                }
            }

            if (!foundOne)
            {
                CurrentState = STATES.FLY_TAKEOFF;
                return -1;
            }
            else
            {
                if (curThrust >= jets.Length) curThrust = 0;
                lastThrustNum = curThrust;
                return curThrust;
            }
        }
        public void makeMonkey(int newThreadIndex, Vector2 spawnPos,bool doAttack)
        {
            Chimputee c = null;
            ManyList listAccess = null;
            listAccess = Chimputee.ObjListAccess;
            c = (Chimputee)Chimputee.ObjListAccess.GetNew();
            if (c != null)
            {
                // Each monkey is given the next jet to repair. When all jets are on, this call
                // starts takeoff and the monkey receives -1.
                int thrust = getThrusterToFix();
                
                c.SpawnInGameplay( listAccess , spawnPos, doAttack, this, thrust, newThreadIndex );

                c.Maker = this;
                c.UpdateDead = false;
                
                c.U_D = U_D;
                HeroObj hero = GetHero();
                if (hero.Pos.X < c.Pos.X)
                {
                    c.FacingDirX = -1;
                }
                c.DoAttack = doAttack;
            }
            // The spawn sound plays even when the pool had no monkey to give.
            PlaySound("SpawnEffect");
        }
        /// <summary>
        /// A negative index or a missing joint falls back to the boss's position, covering the -1
        /// that getThrusterToFix returns.
        /// </summary>
        public Vector2 getThrusterPos(int num)
        {
            if (num < 0)
                return Pos;

            Joint thrusterJoint = GetJoint(jets[num].JetLimb);
            if (thrusterJoint == null)
                return Pos;

            return thrusterJoint.DrawPos;
        }
        /// <summary>
        /// Adds repairAmount to the jet. Reaching full health while off turns the jet on, and
        /// health is then capped at maxHealth. Returns the next jet to repair, or -1 after starting
        /// takeoff when none is left.
        /// </summary>
        public int repairThruster( int thrustNum )
        {
            jets[thrustNum].Health += GorillaJet.repairAmount;

            if( !jets[ thrustNum ].JetOn &&
                jets[ thrustNum ].Health >= GorillaJet.maxHealth )
            {
                turnOnJet( thrustNum );
            }

            if( jets[ thrustNum ].Health > GorillaJet.maxHealth )
                jets[ thrustNum ].Health = GorillaJet.maxHealth;

            return getThrusterToFix();
        }
        public static void LevelDestroyStatic()
        {
            Chimputee.LevelDestroyStatic();
            ChimputeeShot.LevelDestroyStatic();
            BananaExplosion.LevelDestroyStatic();
            GorillaSawBlade.LevelDestroyStatic();
            GorillaLaser.LevelDestroyStatic();
        }
        /// <summary>
        /// Lets outside code mark a hit on the hero, so the next FLY update switches to CHEER.
        /// </summary>
        public void reportSuccess()
        {
            hasSuccess = true;
        }
        /// <summary>
        /// True only while in DIE past dieTime; other states, DEAD included, return false here.
        /// </summary>
        public override bool IsDead()
        {
            if (CurrentState == STATES.DIE && stateTime > dieTime)
                return true;
            return false;
        }
        /// <summary>
        /// Health fractions that advance currentStage; with healthMax 2800 they fall at 2100, 1400
        /// and 700.
        /// </summary>
        static float[] healthThreshes = { .75f, .5f, .25f};
        static int nofStages = 3;
        public override bool DamageHit(DamageInfo damage)
        {
            // Damage of 0 or less, or any hit during DIE, is ignored.
            if (damage.amount <= 0 || state == STATES.DIE) return false;

            Vector2 hitDir = Vector2.UnitY;
            if (CurrentState != STATES.FALL_RECOVER)
            {
                for (int j = 0; j < jets.Length; j++)
                {
                    // Outside FALL_RECOVER, a hit on a jet limb takes its full amount from that
                    // jet and passes a quarter on to the body. Example: 40 on a jet costs it 40
                    // and the body 10, before DamageMod.
                    if (damage.hitColl != null && jets[j].JetLimb == damage.hitColl.BindJointId)
                    {
                        jets[j].Health -= damage.amount;
                        if (jets[j].Health <= 0)
                        {
                            jets[j].Health = 0;
                            turnOffJet(j);
                        }
                        damage.amount *= .25f;
                    }
                }
            }

            if (damage.hitColl != null)
            {
                hitDir = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                hitDir = damage.hitPos - Pos;
            }
            hitDir.Normalize();
            
            if (!Enemy.invincible)
            {
                base.DamageHit(damage);
                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                {
                    float prevHealth = health;
                    // In video capture mode health is left alone, but the hit still reports as
                    // taken.
                    health -= Enemy.DamageMod(damage.amount);

                    // Stage triggers
                    if (currentStage < healthThreshes.Length)
                    {
                        float thresh = healthThreshes[currentStage] * healthMax;
                        // A hit must start strictly above the threshold and end strictly below it.
                        // Example: 2110 minus 20 gives 2090, which triggers stage volume 0 and
                        // moves to stage 1. Only one stage advances per hit, even when a hit
                        // crosses two thresholds.
                        if (health < thresh && prevHealth > thresh)
                        {
                            if (stages[currentStage] != null)
                            {
                                stages[currentStage].TriggerOn(0);
                            }
                            currentStage++;
                        }
                    }
                }

                // Zero health fires the standard damage effects and enters DIE, which runs the
                // death movie and cleanup.
                if (health <= 0 && !dead)
                {
                    Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1f);

                    health = 0;
                    if (CurrentState != STATES.DIE)
                    {
                        CurrentState = STATES.DIE;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else
                return false;
        }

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
        public override void QuickSave( System.IO.BinaryWriter fs )
        {
            base.QuickSave( fs );

            // Written after the base data; QuickLoad reads the stage and queued attack back in
            // this order.
            AnimNode.AddTextLine( fs, currentStage.ToString() );
            AnimNode.AddTextLine( fs, ((int)attackToPick).ToString() );
        }
        public override void QuickLoad( System.IO.BinaryReader sr )
        {
            base.QuickLoad( sr );

            currentStage = AnimNode.ReadIntInternational( sr );
            int val2 = AnimNode.ReadIntInternational( sr );
            attackToPick = (ATTACKS) val2;

            // A boss still waiting on its trigger, dying or dead must not reclaim the current-boss
            // slot. IsDead is true only late in DIE, so the states are tested.
            if (state != STATES.TRIGGER_WAIT && state != STATES.DIE && state != STATES.DEAD)
            {
                MidGame.BossCurrent = this;
            }
            // Restarts the jet layer animation and clears lastPos so CollTest reseeds it from the
            // loaded position.
            PlayLayeredAnim( (int)ANIMS.JET_LAYER_WITH_BLADE, AnimBlend.defaultBlendTime, jetsPlaySpeed );
            lastPos = Vector2.Zero;
        }
    }
}
