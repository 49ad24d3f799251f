/*
 * Drives a flying dino enemy through a state machine: the CurrentState setter does the entry and
 * exit work for each state, and Update applies velocity, runs CollTest's line probes, updates
 * targeting, switches flight animations and then runs that frame's state logic. With armor it
 * turns hostile, turns toward its target, shoots volleys of grenades and reverses when too far
 * away. Without armor it patrols inside an idle volume or around its start point, and it can
 * trigger a linked object and remove itself near the camera. PostLoad resolves editor links, fills
 * the helmet and grenade pools and caches a shared draw-node copy that SpawnInGameplay uses to
 * restore collision nodes. QuickSave and QuickLoad carry the idle volume, the rider and the cruise
 * height.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.GameClasses
{
    [LevEditClass]
    public class Thalas : DinoBase
    {
        /// <summary>
        /// Cast to int for PlayAnim and CurrentAnimIndex, so each member's position is its
        /// animation index.
        /// </summary>
        protected enum ANIMS
        {
            IDLE,
            GLIDE,
            KNOCK_BACK,
            ATTACK,
            GET_HIT,
            DIE_AIR,
            DEAD_FALLING,
            DEAD_HIT_GROUND,
        }
        
        /// <summary>
        /// Link ids default to -1 and are turned into objects by ConnectVolume and ConnectObj in
        /// PostLoad.
        /// </summary>
        protected int idleVolLink = -1;
        protected Volume idleVolObj = null;
        protected GameObj warpInTrigger = null;
        protected int warpInTriggerLink = -1;
        private GameObj triggerVol  = null;
        protected int triggerLink = -1;

        /// <summary>
        /// Shared by every Thalas: it is filled once from the first instance's drawNode in PostLoad
        /// and cleared by LevelDestroyStatic.
        /// </summary>
        private static ObjScene staticDrawNodeReference = null;
        /// <summary>
        /// An idle Thalas with a warp-in trigger fires the trigger and removes itself once its
        /// distance to the camera middle falls below this value.
        /// </summary>
        private static float warpOutDist = 350;
        /// <summary>
        /// Holds vel.X from the previous changeTimer tick; it is compared with the current vel.X to
        /// detect a crossing of glideThresh.
        /// </summary>
        private float lastXVel;
        
        public static float thalasScale = 0.6f;

        /// <summary>
        /// Acceleration per unit of frame step: with a step of 16 the RUN state adds 0.004 per
        /// frame, so it climbs from 0 to maxFlySpeed 0.3 in 75 frames.
        /// </summary>
        private float runningSpeed = 0.00025f;
        private float idleFlySpeed = 0.2f;
        private float maxFlySpeed = 0.3f;
        /// <summary>
        /// Horizontal speed that separates the GLIDE animation from the ATTACK animation in
        /// Update's animation switch.
        /// </summary>
        private float glideThresh = 0.15f;
        private float flyAnimBlendTime = 1000;

        public static int laserLimb = 79;

        private DelayTimer turretTimer = new DelayTimer(5000);
        /// <summary>
        /// Time between shots in SHOOT; each volley therefore takes about three of these periods.
        /// </summary>
        private DelayTimer shootTimer = new DelayTimer(1000);
        /// <summary>
        /// How long TURNING lasts, measured against stateTime, before turnAround actually flips the
        /// facing.
        /// </summary>
        private static float turningTime = 1500;
        /// <summary>
        /// Gates the patrol and chase turn-arounds; InitStateUpdate replaces it with a 5000 timer,
        /// and turnAround resets it after every turn.
        /// </summary>
        private DelayTimer turnTimer = new DelayTimer(500);
        private DelayTimer changeTimer = new DelayTimer(200);
        /// <summary>
        /// Reset on each landing and each wall turn; CollTest steers back toward initialHeight only
        /// once it is ready.
        /// </summary>
        private DelayTimer hitWallTimer = new DelayTimer(1000);
        private DelayTimer enemyTestTimer = new DelayTimer(1000);
        protected bool hasShot = false;
        /// <summary>
        /// playerSafeDist limits how far an idle Thalas strays from startPos and how close a target
        /// may get on X before STAND picks MELEE.
        /// </summary>
        private float playerSafeDist = 100;
        /// <summary>
        /// Turns RUN into SHOOT once the target is closer than this on X; if it is farther than
        /// playerTurnDist, the Thalas turns around instead.
        /// </summary>
        private float playerAttackDist = 250;
        private float playerTurnDist = 400;
        private static int shotsToFire = 3;
        private int shotsFired = 0;
        public static int footDownTestLenVar = 15;
        /// <summary>
        /// Scaled by UniformScale in CollTest, so at thalasScale 0.6 the vertical probe reaches 84
        /// units.
        /// </summary>
        protected float footDownTestLen = 140;
        private static float forwardTestLen = 200;
        private static int flapFrameNum = 13;
        /// <summary>
        /// Cruise altitude that CollTest returns to; it is reset on load and on spawn and saved by
        /// QuickSave.
        /// </summary>
        public float initialHeight = 0;
        /// <summary>
        /// Flips at each downward landing and sets the sign of the small vertical push given after
        /// a wall turn.
        /// </summary>
        protected int vertFlyDir = -1;

        /// <summary>
        /// A rider that keeps the Thalas in HOVER; once it is gone, HOVER returns to IDLE.
        /// </summary>
        private GameObj guyOnMe = null;

        /// <summary>
        /// Recorded when INIT is entered; an idle Thalas with no idle volume turns around by its
        /// distance from this point.
        /// </summary>
        private Vector2 startPos = Vector2.Zero;

        private Enemy.STATES lastState = STATES.INIT;
        /// <summary>
        /// The setter first undoes what the state being left switched off, then sets up the new
        /// state, then zeroes stateTime. Assigning the state it already has still replays its
        /// setup and restarts the timer.
        /// </summary>
        public override Enemy.STATES CurrentState
        {
            get { return state; }
            set
            {
                lastState = state;
                // Leaving TRIGGER_WAIT or CHARGE restores the drawing and collision those states
                // turned off; this runs before the new state's setup, so entering either state
                // again turns them back off.
                switch (lastState)
                {
                    case STATES.TRIGGER_WAIT:
                        DrawOn = true;
                        CollOn = true;
                        break;
                    case STATES.CHARGE:
                        CollOn = true;
                        break;
                }

                state = value;

                switch (state)
                {
                    case STATES.INIT:
                        // PostLoad and SpawnInGameplay both pass through INIT, so startPos is
                        // where the Thalas was loaded or spawned.
                        startPos = Pos;
                        break;
                    case STATES.IDLE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.GLIDE, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    case STATES.CHARGE:
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        CollOn = false;
                       
                        break;
                    case STATES.TRIGGER_WAIT:
                        vel = Vector2.Zero;
                        DrawOn = false;
                        CollOn = false;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    case STATES.TURNING:
                        // vel.X is kept so that the TURNING case in Update can slow it down
                        // gradually instead of stopping dead.
                        vel.Y = 0;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, 1.5f);
                        break;
                    case STATES.FLY:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    case STATES.STAND:
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    // RUN keeps the current velocity and animation; InitStateUpdate starts the
                    // IDLE animation itself after choosing RUN.
                    case STATES.RUN:
                        
                        break;
                    case STATES.MELEE:
                        break;
                    case STATES.KNOCK_BACK:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.KNOCK_BACK, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    case STATES.SHOOT:
                        break;
                    case STATES.DIE_FALLING:
                        // Only horizontal motion stops, so the body keeps its vertical velocity
                        // while the dying animation plays.
                        vel.X = 0;
                        PlayAnim((int)ANIMS.DIE_AIR, AnimBlend.defaultBlendTime,
                            playSpeedDef * 2);
                        break;
                    case STATES.FALLING_DEAD:
                        vel.X = 0;
                        PlayAnim((int)ANIMS.DEAD_FALLING, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        break;
                    case STATES.HOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;
                    case STATES.DIE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.DEAD_HIT_GROUND, AnimBlend.defaultBlendTime,
                            playSpeedDef);
                        // The body on the ground switches to one-sided pass-through hits.
                        HitFlagsOverride = CollNode.ONE_SIDED_PASSTHROUGH;
                        break;
                    case STATES.DEAD:
                        // Marks the Thalas dead with zero health before Die removes it; the IDLE
                        // warp-out path uses this.
                        dead = true;
                        health = 0;
                        Die(); 
                        break;
                }

                stateTime = 0;
            }
        }

        /// <summary>
        /// The editor sets only the id; PostLoad resolves it into idleVolObj.
        /// </summary>
        [LevEditGameObjLink]
        public int IdleVolLink
        {
            get { return idleVolLink; }
            set
            {
                idleVolLink = value;
            }
        }

        [LevEditGameObjLink]
        public int WarpInTriggerLink
        {
            get { return warpInTriggerLink; }
            set
            {
                warpInTriggerLink = value;
            }
        }

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set
            {
                triggerLink = value;
            }
        }
        /////////////////////////////////////////////

        public override void  Initialize(Level newLevel, Vector2 startPos, string objName)
        {
 	         base.Initialize(newLevel, startPos, objName);

            // These values are set again or used by PostLoad, which also resets healthMax and
            // health to 300.
            gameplayName = "monsters\\thalas";

            healthMax = 300;
            health = healthMax;
            // Joint and light ids are read by the dino base type; they are indices into this
            // model's joints.
            helmetAttachJoint = 11;
            armorLights = new int[] { 109 };
            collHeadId = 0;
        }

        public override void PostLoad()
        {
            // Every state entry plays its animation at playSpeedDef, so this value sets the
            // default animation rate.
            playSpeed = 0.8f;
            playSpeedDef = playSpeed;
           
            
            healthMax = 300;
            health = healthMax;

            // Built after healthMax is set, so its arguments are 150 and 100, the latter from
            // integer division of 300 by 3.
            knockbackTracker = new DamageTimeTracker(healthMax/2.0f, healthMax/3);

            // The sign of the loaded Scale.X stores the facing, and UniformScale overwrites it, so
            // it is saved first; a negative X gives facing -1 with both scales at 0.6.
            float savedSign = Scale.X;
            UniformScale = thalasScale;

            if (savedSign < 0)
            {
                Scale = new Vector2(thalasScale, thalasScale);
                FacingDirX = -1;
            }
            else
            {
                FacingDirX = 1;
            }

            armorJointId = 78;
            
            // armorJointId and the scale are set before base.PostLoad runs.
            base.PostLoad();

            // INIT records startPos first; a connected trigger volume then moves the Thalas to the
            // hidden TRIGGER_WAIT.
            CurrentState = STATES.INIT;

            CollOn = true;

            initialHeight = pos.Y;

            // connect up object links
            idleVolObj = ConnectVolume(idleVolLink);
            warpInTrigger = ConnectObj(warpInTriggerLink);
            triggerVol = ConnectObj(triggerLink);

            if (triggerVol != null)
            {
                CurrentState = STATES.TRIGGER_WAIT;
            }

            // Both pools are static and fill only when empty, so later instances reuse them.
            ThalasHelmet.SpawnObjList(this, layer);

            GrenaderGrenade.SpawnObjList(this, layer);

            HasArmor = hasArmor;

            // Seeds oldPos so that the first CollTest probes start at the current position.
            oldPos = Pos;

            // Only the first Thalas loaded after a level teardown copies its drawNode into the
            // shared reference.
            if (staticDrawNodeReference == null)
            {
                if (staticDrawNodeReference == null)
                {
                    staticDrawNodeReference = new ObjScene(MidGameAccess, "drawNode");
                }
                staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
            }
        }

        public void IdleVolLinkConnect(int newLink)
        {
            // Stores the new link and resolves it immediately, unlike the editor property, which
            // waits for PostLoad.
            idleVolLink = newLink;
            idleVolObj = ConnectVolume(idleVolLink);
        }

        public override void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, 
            int newThreadIndex)
        {
            // A pooled Thalas is reset to INIT, and its collision nodes are restored from the
            // shared copy that PostLoad made.
            base.SpawnInGameplay(newManyList, newPos, startVel, newThreadIndex);

            CurrentState = STATES.INIT;
            drawNode.CopyCollNodes(staticDrawNodeReference);
            initialHeight = pos.Y;
            guyOnMe = null;
        }

        public void NewGuyOnMe(GameObj newGuyOnMe)
        {
            // A null rider changes nothing here; if the Thalas is already in HOVER, the HOVER case
            // sends it back to IDLE on its next update.
            guyOnMe = newGuyOnMe;

            if (guyOnMe != null)
            {
                CurrentState = STATES.HOVER;
            }
        }


        ////////////////////////////////////////////

        public override void HasArmorPostLoad()
        {
            base.HasArmorPostLoad();

            // An armored Thalas gets its helmet only once; later calls keep the existing helmet
            // and only redo the alpha and hit flags.
            if (hasArmor)
            {
                if (helmet == null)
                {
                    helmet = ThalasHelmet.spawnInGameplay();
                    helmet.setParentDino(this);
                }

                Joint armorJoint = GetJoint(armorJointId);
                armorJoint.Alpha = 0;
                HitFlagsOverride = CollNode.RAY | CollNode.PIERCE_DAMAGE | CollNode.VULNERABLE;
            }
            else
            {
                Joint armorJoint = GetJoint(armorJointId);
                armorJoint.Alpha = -2;
            }
        }

        private void CollTest()
        {
            // Collision scratch data is taken per update thread, so probes running on different
            // threads do not share a hit record.
            CollSharedInfo pg = CollSharedInfo.collShared[this.updateThreadIndex];
            Vector2 startPos = oldPos;
            // Y grows upward (FALLING_DEAD subtracts from vel.Y to fall), so -1 probes down
            // whenever the Thalas is not rising.
            int testDist = vel.Y > 0 ? 1 : -1;
            Vector2 endPos = Pos + testDist * footDownTestLen * UniformScale * Vector2.UnitY;
            pg.generalCollHit.Reset();

            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);

            if (level.LineCollFull(this, CollNode.SOLID, startPos, endPos, pg.generalCollHit))
            {

                // By operator precedence, SOLID always counts, but a one-sided surface counts only
                // when the probe started outside it and the Thalas is not rising.
                if ((pg.generalCollHit.collNode != null &&
                    ((pg.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 ||
                    (pg.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 &&
                    !pg.generalCollHit.startInside  && vel.Y <= 0)))
                {

                    // The shift puts the probe's end point on the hit, minus 1 in Y. Example: with
                    // the end 84 below and a hit 60 below, Pos rises 24 and then drops 1.
                    Vector2 fixitVec = pg.generalCollHit.pos - endPos;

                    Pos = pos + fixitVec - Vector2.UnitY;
                    vel.Y = 0;
                    // A probe that began inside geometry cannot give a usable shift, so the
                    // position returns to where it was at the start of the frame.
                    if (pg.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }
                    
                    if ( !groundInfo.OnGround || state == STATES.FALLING_DEAD)
                    {
                        // Only downward probes count as a landing; an upward hit just stops
                        // vertical motion.
                        if (testDist < 0)
                        {
                            if (IsDead())
                            {
                                // The state check makes the impact sound and the switch to DIE
                                // happen once per dead body.
                                if (state != STATES.DIE)
                                {
                                    PlaySound("ThalasBodyImpact");
                                    CurrentState = STATES.DIE;
                                }
                            }

                            NewGround(pg.generalCollHit.HitObj, pg.generalCollHit.pos,
                                pg.generalCollHit.normal, true,pg.generalCollHit.collNode.HitFlags);
                            // Reversing vertFlyDir makes the next wall bounce push the other way
                            // vertically.
                            vertFlyDir *= -1;

                            hitWallTimer.reset();
                        }
                        
                    }
                }
            }

            startPos = oldPos;
            testDist = vel.X > 0 ? 1 : -1;
            if (vel.X == 0)
            {
                // When standing still, the Thalas probes toward -facingDirX.
                testDist = -facingDirX;
            }
            // The horizontal probe is 200 units scaled, which is 120 at thalasScale 0.6.
            endPos = Pos + forwardTestLen * testDist * UniformScale * Vector2.UnitX;
            pg.generalCollHit.Reset();
            debugDraw.DrawLine(startPos, endPos, Vector3.UnitZ);
            if (level.LineCollFull(this, CollNode.SOLID, startPos, endPos, pg.generalCollHit))
            {

                if (!pg.generalCollHit.startInside && pg.generalCollHit.collNode!=null && (pg.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    
                    Vector2 fixitVec = pg.generalCollHit.pos - endPos;

                    Pos = pos + fixitVec - Vector2.UnitX;
                    
                    // turn around
                    if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                    {
                        vel.X = 0;
                        int lastXDir = facingDirX;
                        StartTurnAround();
                        hitWallTimer.reset();

                        // StartTurnAround only enters TURNING, and the facing changes later in
                        // turnAround, so a patrolling Thalas takes a 0.2 vertical push in
                        // vertFlyDir and a 0.03 creep toward the wall.
                        if (!eatingPlants)
                        {
                            if (lastXDir == facingDirX)
                            {
                                vel.Y = vertFlyDir * 0.2f;
                                vel.X = 0.03f * facingDirX;
                            }
                        }
                        else if (state == STATES.TURNING)
                        {
                            vel = Vector2.Zero;
                            turnAround();
                        }

                    }
                }
            }
                // if hit nothing start flat flying
            else
            {
                if (!IsDead())
                {
                    if (hitWallTimer.isReady())
                    {

                        // Steers back to cruise altitude. Example: 50 above initialHeight gives
                        // sign 1 and vel.Y -0.2 (down); within 20 units, vertical speed is zeroed.
                        if (Math.Abs(pos.Y - initialHeight) > 20)
                        {
                            float sign = ((pos.Y - initialHeight) / Math.Abs(pos.Y - initialHeight));


                            vel.Y = sign * -0.2f;
                        }
                        else
                        {
                            vel.Y = 0;
                        }
                    }
                }
            }
        }

        private void InitStateUpdate()
        {
            // Runs from both INIT and TRIGGER_WAIT, so armor, hostility and the starting state are
            // decided on the first active frame.
            HasArmorPostLoad();


            turnTimer = new DelayTimer(5000);
            if (hasArmor)
            {
                isEnemy = true;
                isPlayerFriend = false;
                CurrentState = STATES.RUN;
                PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime,
                                playSpeedDef);
            }
            else
            {
                isEnemy = false;
                CurrentState = STATES.IDLE;
            }
        }

        private void StartTurnAround()
        {
            CurrentState = STATES.TURNING;
        }

        protected void turnAround()
        {
            if (!IsDead())
            {
                int savedDirX = facingDirX;

                if (hasArmor)
                {
                    // awayFromPlayer returns 1 when the Thalas is right of its target, so negating
                    // it turns the Thalas toward the target.
                    FacingDirX = -awayFromPlayer();
                }
                else
                {
                    FacingDirX = -facingDirX;
                }

                // hasShot clears only when the facing really changes, which limits RUN to one
                // volley per pass.
                if (savedDirX != facingDirX)
                {
                    hasShot = false;
                }

                turnTimer.reset();


                if (hasArmor)
                {
                    CurrentState = STATES.RUN;

                }
                else
                {
                    CurrentState = STATES.IDLE;
                }
            }
        }

        private void UpdateWingFlap()
        {
            int currentAnim = CurrentAnimIndex();

            if (drawOn)
            {
                if (currentAnim == (int)ANIMS.IDLE)
                {
                    // The flap sound plays once each time the IDLE animation passes frame 13, and
                    // only while the Thalas is drawn.
                    if (JustPastFrame(flapFrameNum))
                    {
                        Cue cue = PlaySoundFull("ThalasFlapWings");
                        SetVolume(ref cue);
                    }
                }
            }
        }

        private void UpdateTargetAll(FrameTime frameTime, int newThreadIndex)
        {
            if (hasArmor)
            {

                // A player-friendly armored Thalas re-picks a target at most once per
                // enemyTestTimer period: friendly dinos, dead or deleted objects and the hero are
                // dropped.
                if (isPlayerFriend)
                {
                    enemyTestTimer.update(frameTime.GetStep());
                    if (enemyTestTimer.isReady())
                    {

                        if (objToAttack != null)
                        {
                            if (objToAttack is DinoBase)
                            {
                                DinoBase target = (DinoBase)objToAttack;
                                if (target.IsPlayerFriend)
                                {
                                    objToAttack = null;
                                }
                            }
                        }
                        
                        if (objToAttack == null || objToAttack.IsDead() || objToAttack.Deleted ||
                            objToAttack is HeroObj)
                        {
                            enemyTestTimer.reset();
                            FindNewEnemy();
                        }


                    }
                }

                updateTarget();
            }
            else
            {
                // An unarmored Thalas stops updating its target while eating plants.
                if (!eatingPlants)
                {
                    updateTarget();
                }
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            stateTime += frameTime.GetStep();

            base.Update(frameTime, newThreadIndex);

            hitWallTimer.update(frameTime);

            // oldPos is taken before moving, so CollTest probes from this frame's start point to
            // its end point.
            oldPos = Pos;

            if (!IsDead())
            {
                if (isEnemy)
                {
                    HeroObj hero = GetHero();
                    // A hero standing on a hostile Thalas for more than 2000 sends it into CHARGE,
                    // which turns off collision; the early return skips the rest of this frame.
                    if (hero.groundInfo.groundObj == this)
                    {
                        if (hero.groundInfo.GroundTimer > 2000)
                        {
                            CurrentState = STATES.CHARGE;
                            return;
                        }
                    }
                }

                UpdateWingFlap();

                turnTimer.update(frameTime);

                Pos = pos + vel * frameTime.GetStep();

                CollTest();

                GatherCollExtents(newThreadIndex);

                UpdateTargetAll(frameTime, newThreadIndex);

                // Every changeTimer tick (200), crossing glideThresh picks the animation. Example:
                // lastXVel 0.1 and vel.X 0.2 with vel.Y 0 gives GLIDE, and any vertical motion
                // gives ATTACK.
                if (!eatingPlants)
                {
                    changeTimer.update(frameTime);
                    if (changeTimer.isReady())
                    {
                        if (Math.Abs(vel.X) > glideThresh && Math.Abs(lastXVel) < glideThresh &&
                            vel.Y == 0)
                        {
                            if (CurrentAnimIndex() != (int)ANIMS.GLIDE)
                            {
                                PlayAnim((int)ANIMS.GLIDE, flyAnimBlendTime,
                                    1);
                                changeTimer.reset();
                            }
                        }

                        if ((Math.Abs(vel.X) < glideThresh && Math.Abs(lastXVel) > glideThresh) || vel.Y != 0)
                        {
                            if (CurrentAnimIndex() != (int)ANIMS.ATTACK)
                            {
                                PlayAnim((int)ANIMS.ATTACK, flyAnimBlendTime,
                                    playSpeedDef);
                                changeTimer.reset();
                            }
                        }
                        lastXVel = vel.X;
                    }
                }
            }
            else
            {
                // A dead body still moves and probes, so a falling corpse can land and reach DIE.
                Pos = pos + vel * frameTime.GetStep();
                CollTest();

                GatherCollExtents(newThreadIndex);
            }

            switch (state)
            {
                case STATES.INIT:
                    InitStateUpdate();                  
                    break;
                case STATES.TRIGGER_WAIT:
                        // PostLoad enters this state only when triggerVol was connected.
                        if (triggerVol.isActive())
                        {
                            if (!eatingPlants)
                            {
                                PlaySpawnEffect();
                            }
                            InitStateUpdate();
                        }
                    break;
                case STATES.TURNING:
                    // Slows vel.X against the facing by 0.00018 per step unit for turningTime;
                    // then IDLE is entered and turnAround picks the final state and direction.
                    float speed = 0.00018f;
                    if (facingDirX > 0)
                        vel.X -= frameTime.GetStep()*speed;
                    else
                        vel.X += frameTime.GetStep()*speed;

                    if (stateTime > turningTime)
                    {
                        CurrentState = STATES.IDLE;
                        turnAround();
                    }

                    break;
                case STATES.IDLE:
                    // Patrol speed is set every frame, replacing any leftover velocity.
                    vel.X = idleFlySpeed * facingDirX;

                    if (idleVolObj != null)
                    {
                        // With an idle volume, an unarmored Thalas counts as eating plants, which
                        // changes how it turns at walls and whether it updates targets.
                        eatingPlants = !hasArmor;
                        if ((vel.X > 0 && pos.X > idleVolObj.Right) ||
                            (vel.X < 0 && pos.X < idleVolObj.Left))
                        {
                            StartTurnAround();
                        }
                    }
                    else if (Math.Abs(pos.X - startPos.X) > playerSafeDist && turnTimer.isReady())
                    {
                        StartTurnAround();
                    }

                    // Knockback takes priority over the warp-out check within the same frame.
                    if (knockbackTracker.isReady())
                    {
                        CurrentState = STATES.KNOCK_BACK;
                        PlaySound("ThalasHurt");
                    }

                    else if (warpInTrigger != null)
                    {
                        if (GameObj.DistToCameraMiddle(CamAccess.Pos, Pos, depthFull, DepthY) < warpOutDist)
                        {
                            warpInTrigger.TriggerOn(0);
                            PlaySpawnEffect();
                            CurrentState = STATES.DEAD;
                        }
                    }

                    break;
                case STATES.CHARGE:
                    // Collision comes back after 2000 of stateTime, and the Thalas then stands and
                    // decides what to do next.
                    if (stateTime > 2000)
                    {
                        CollOn = true;
                        CurrentState = STATES.STAND;
                    }
                    break;
                case STATES.STAND:
                    // STAND faces away from the target and leaves on the same frame: KNOCK_BACK,
                    // RUN when the target is at least playerSafeDist away on X, otherwise MELEE.
                    FacingDirX = awayFromPlayer();

                    if (knockbackTracker.isReady())
                    {
                        CurrentState = STATES.KNOCK_BACK;
                    }
                    else  if (checkPlayerDistance())
                    {
                        CurrentState = STATES.RUN;
                    }
                    else
                    {
                        CurrentState = STATES.MELEE;
                    }
                    break;
                case STATES.RUN:
                    // During movies the method returns, freezing all RUN logic, including
                    // acceleration.
                    if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return;
                    turnTimer.update(frameTime);

                    float distance = getTargetXDistance();
                    if (distance > playerTurnDist && turnTimer.isReady())
                    {
                        StartTurnAround();
                    }
                    else if (distance < playerAttackDist && !hasShot && stateTime > 2000)
                    {
                        if (currentTarget != null)
                        {
                            if (!(currentTarget is HeroObj) || !isPlayerFriend)
                            {
                                CurrentState = STATES.SHOOT;
                                hasShot = true;
                            }
                        }
                        break;
                    }
                    vel.X += facingDirX * runningSpeed * frameTime.GetStep();

                    // Clamps horizontal speed to ±0.3 in both directions.
                    if (vel.X > maxFlySpeed)
                        vel.X = maxFlySpeed;
                    if (-vel.X > maxFlySpeed)
                        vel.X = -maxFlySpeed;

                    break;
                case STATES.SHOOT:
                    if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return;
                    shootTimer.update(frameTime);
                    // Fires once per shootTimer period and returns to RUN after shotsToFire shots,
                    // resetting the count for the next volley.
                    if (shootTimer.isReady())
                    {
                        shotsFired++;
                        shootTimer.reset();
                        fireGun(newThreadIndex);
                        if (shotsFired >= shotsToFire)
                        {
                            shotsFired = 0;
                            CurrentState = STATES.RUN;
                        }
                    }

                    // Brakes against the facing by runningSpeed per step, but only while the speed
                    // is larger than that step's change.
                    float velMagShoot = -facingDirX * runningSpeed*frameTime.GetStep();
                    if (Math.Abs(vel.X) - Math.Abs(velMagShoot) > 0)
                    {
                        vel.X += velMagShoot;
                    }

                    if (vel.X > maxFlySpeed)
                        vel.X = maxFlySpeed;
                    if (-vel.X > maxFlySpeed)
                        vel.X = -maxFlySpeed;
                    break;
                case STATES.HOVER:
                        // Leaves HOVER when the rider is missing, deleted or dead, and forgets the
                        // rider.
                        if (guyOnMe == null || guyOnMe.Deleted || guyOnMe.IsDead())
                        {
                            guyOnMe = null;
                            CurrentState = STATES.IDLE;
                        }

                        break;
                case STATES.KNOCK_BACK:
                        // The knockback animation plays out before the Thalas returns to its
                        // normal state for its armor.
                        if (AnimDone())
                        {
                            if (hasArmor)
                            {
                                CurrentState = STATES.RUN;
                            }
                            else
                            {
                                CurrentState = STATES.IDLE;
                            }
                        }
                        break;
                case STATES.MELEE:
                        // MELEE's entry plays no animation, so it waits for whatever animation is
                        // already playing.
                        if (AnimDone())
                        {
                            CurrentState = STATES.STAND;
                        }
                        break;
                case STATES.DIE_FALLING:
                        if (AnimDone())
                        {
                            CurrentState = STATES.FALLING_DEAD;
                        }
                        break;
                case STATES.FALLING_DEAD:
                        // Gravity for a falling corpse at 0.001 per step unit; CollTest's landing
                        // switches it to DIE.
                        vel.Y -= .001f * frameTime.GetStep();
                        break;
            }
        }

        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();
            // Only a Thalas in FLY is deleted when it leaves the update range.
            if (state == STATES.FLY)
            {
                Delete();
            }
        }


        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);

            if (helmet != null)
            {
                // The helmet is drawn after the body.
                helmet.Draw(graphics, ddraw, camInfo);
            }

        }


        public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage returns false before the base class sees it.
            if (damage.amount <= 0)
                return false;

            if (!IsDead() )
            {
                // Whoever deals the damage becomes the attack target, even on the killing hit.
                SetObjToAttack(damage.damager);

                health -= damage.amount;
                if (health <= 0)
                {

                    PlaySound("ThalasDies");

                    CurrentState = STATES.DIE_FALLING;
                }
                else
                {
                    // Only contact hits from another dino cause a full knockback; other hits play
                    // a layered flinch over the current animation.
                    if (damage.damager is DinoBase && damage.style == DamageInfo.Style.CONTACT)
                    {
                        CurrentState = STATES.KNOCK_BACK;
                        PlaySound("ThalasHurt");
                    }
                    else
                    {
                        PlayLayeredAnim((int)ANIMS.GET_HIT, AnimBlend.defaultBlendTime, playSpeed);
                    }
                }
            }
            // The base call runs even when the Thalas is already dead.
            return base.DamageHit(damage);
        }

        protected bool checkPlayerDistance()
        {
            Vector2 target = getTarget();

            // A zero target vector counts as no target, which reports the target as far enough
            // away.
            if (target != Vector2.Zero)
            {
                if (Math.Abs(Pos.X - target.X) < playerSafeDist)
                {
                    return false;
                }
            }

            return true;
        }

        protected float getTargetXDistance()
        {
            Vector2 target = getTarget();

            // There is no zero-target check here, so a missing target yields |Pos.X|.
            return (float)Math.Abs(Pos.X - target.X);
        }


        /// <summary>
        /// Example: Pos.X 500 with the target at 300 returns 1; a missing target also returns 1.
        /// </summary>
        protected int awayFromPlayer()
        {
            Vector2 target = getTarget();

            if (target != Vector2.Zero)
            {
                if (Pos.X > target.X)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else
                return 1;

        }

        public void fireGun(int newThreadIndex)
        {
            ManyList ml = GrenaderGrenade.ObjListAccess;

            GrenaderGrenade shot=null;
            // GetNew hands out a free pooled grenade; when all are in use it returns null and no
            // shot is fired.
            shot = (GrenaderGrenade)ml.GetNew();

            if (shot != null)
            {
                shot.Maker = this;
                shot.UpdateDead = false;
                Vector3 gunTipOffset = new Vector3(1,1,1);

                Joint laserJoint = GetJoint(laserLimb);

                Vector2 startPos = laserJoint.DrawPos;
                Vector2 launchDir = Vector2.UnitX * facingDirX;

                // Aims at currentTarget, which RUN checked for null before entering SHOOT.
                launchDir = currentTarget.Pos - startPos;

                float ang = MathHelp.VectorToAng(launchDir);

                // Turning the direction into an angle and back gives a unit vector, scaled to a
                // launch speed of 0.25.
                launchDir = MathHelp.AngToVector(ang) * .25f;
                shot.Maker = this;
                shot.Fire(ml,startPos, facingDirX, 1, launchDir, newThreadIndex);
            }
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            base.DebugDraw(ddraw);
            if (helmet != null)
            {
                helmet.DebugDraw(ddraw);
            }
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            // Clears the shared draw node and pools when any Thalas is torn down with the level.
            LevelDestroyStatic();
        }

        public static void LevelDestroyStatic()
        {
            if (staticDrawNodeReference != null)
            {
                staticDrawNodeReference = null;
            }

            ThalasHelmet.LevelDestroyStatic();
            GrenaderGrenade.LevelDestroyStatic();
            // destroyObjList calls back into this method, but it nulls objList first, so the
            // second pass stops at its null check.
            destroyObjList();
        }
        
        // related to object lists

        protected static ManyList objList = null;
        /// <summary>
        /// Number of Thalas instances created up front for the pool.
        /// </summary>
        private static int preMakeObjList = 14;

        public static ManyList ObjListAccess
        {
            get { return Thalas.objList; }
        }

        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();
                // The pool is built once; DieAll then leaves every entry inactive until it is
                // handed out.
                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj,  useLayer);
                }
                objList.DieAll();
            }
        }

        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Reuses a free pooled Thalas when one exists; otherwise it spawns a new one by type
            // name and adds it to the pool.
            Thalas tempObj = (Thalas)objList.GetNew();
            if (tempObj == null)
            {
                tempObj =
                    (Thalas)GameObj.SpawnObj("ProjectMercury.GameClasses.Thalas", obj, obj, obj.Pos, 0,
                    obj.Scale, 1, 1, obj.LevelAccess, useLayer,
                    GameObj.AddStyle.IN_SPECIFIC_LAYER);
                tempObj.ManyNode = objList.AddNewObj(tempObj);
                tempObj.ManyListAccess = newManyList;
                // Pooled objects are expected in a layer whose DepthFull is 0.
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            tempObj.Maker = obj;

        }

        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
                LevelDestroyStatic();
            }
        }

        public static void DieAll()
        {
            if (objList != null)
            {
                objList.DieAll();
            }
        }

        ///////////////////////////
        /////QuicksaveLol/////////
        ////////////////////////////
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            // Writes three text lines after the base data: idle volume id, rider id or -1, and
            // initial height; QuickLoad reads them in the same order.
            base.QuickSave(fs);

            if (idleVolObj != null)
            {
                // The id is refreshed from the connected volume so the saved link matches the
                // volume actually in use.
                idleVolLink = idleVolObj.id;
            }
            AnimNode.AddTextLine(fs, idleVolLink.ToString());

            int guyOnMeId = -1;
            if (guyOnMe != null)
            {
                guyOnMeId = guyOnMe.id;
            }

            AnimNode.AddTextLine(fs, guyOnMeId.ToString()); 

            AnimNode.AddTextLine(fs, initialHeight.ToString());
        }
        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            base.QuickLoad(sr);
            idleVolLink = AnimNode.ReadIntInternational(sr);
            idleVolObj = ConnectVolume(idleVolLink);

            int onMeLink = -1;
            onMeLink = AnimNode.ReadIntInternational(sr);
            initialHeight = AnimNode.ReadFloatInternational(sr);

            // A -1 rider leaves the loaded state alone; a living rider forces HOVER, and a gone
            // rider drops a saved HOVER back to IDLE.
            if (onMeLink != -1)
            {
                guyOnMe = ConnectObj(onMeLink);
                if (guyOnMe != null && !guyOnMe.Deleted && !guyOnMe.IsDead())
                {
                    CurrentState = STATES.HOVER;
                }
                else if (state == STATES.HOVER)
                {
                    guyOnMe = null;
                    CurrentState = STATES.IDLE;
                }
            }
            
        }

    }

}
