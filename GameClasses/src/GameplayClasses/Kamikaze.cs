/*
 * A ground enemy that runs at a target and blows itself up when the target is close, with
 * instances drawn from a static pool. Each Update runs base logic and then, unless a movie is
 * playing, applies gravity and moves from oldPos to the new Pos. CollTest then probes along those
 * lines and snaps the position, after which the state machine runs. The CurrentState setter starts
 * the matching animation and resets per-state data, so every state change goes through it. Damage
 * or a close target leads to EXPLODE_DEAD, which spawns the explosion and gore and moves to DEAD.
 * A looping scream cue plays while running and is stopped on death, on leaving update range and on
 * level teardown.
 */
#region Using Statements

using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace GameplayClasses
{
    /// <summary>
    /// Enemy that can be placed from the level editor; its behaviour is the STATES machine driven
    /// by Update, CheckAttack, CollTest and DamageHit.
    /// </summary>
    [LevEditClass]
    public class Kamikaze : Enemy
    {
        ////////////////////////////////////////////////////////////////////////////////////////
        // Private/Protected Member Variables
        ////////////////////////////////////////////////////////////////////////////////////////

        protected GameObj specialAttackObj = null;
        /// <summary>
        /// A value of -1 means no linked object; the link is written by QuickSave and resolved
        /// through the SpecialAttackObjLink property.
        /// </summary>
        protected int specialAttackObjLink = -1;

        /// <summary>
        /// PostLoad sets playSpeed to playSpeedBase + random * playSpeedAdd, a value from 2.2 up to
        /// but not including 2.4, so the 1.8 below is only a pre-load value.
        /// </summary>
        protected float playSpeedAdd = 0.2f;
        protected float playSpeedBase = 2.2f;
        protected float playSpeed = 1.8f;
        /// <summary>
        /// Playback speed for the stand, fall and fall-recover animations; running and knockback
        /// use the randomized playSpeed.
        /// </summary>
        protected float playSpeedDef = 1.3f;

        /// <summary>
        /// Extra length of the vertical ground probe, scaled by UniformScale in CollTest; set per
        /// instance in PostLoad.
        /// </summary>
        protected float footDownTestLen = 0.0f;

        /// <summary>
        /// Spark bursts fire each time 100 units of step time have accumulated.
        /// </summary>
        private DelayTimer sparksTimer = new DelayTimer(100.0f);

        /// <summary>
        /// Counts down by the step each Update and is zeroed whenever a probe snaps the position.
        /// </summary>
        private float collTestTimer = 0.0f;
        /// <summary>
        /// Starts at 100, so the first attack check runs once 100 units of step time have passed.
        /// </summary>
        private float checkAttackTimer = 100.0f;

        protected static float footDownTestLenBase = SoldierBase.footDownTestLenBase;
        /// <summary>
        /// Random.Next excludes its upper bound, so PostLoad adds an offset from -5 to 19 to the
        /// base probe length.
        /// </summary>
        public static int footDownTestLenVar = 5;

        ////////////////////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////////////////////

        public override Enemy.STATES CurrentState
        {
            get { return state; }
            set
            {
                Enemy.STATES oldState = state;
                // Leaving FALLING shortens the blend to 50, but only STAND and RUN use this blend
                // time; the other states always use the default.
                float blendTime = AnimBlend.defaultBlendTime;
                switch (oldState)
                {
                    case Enemy.STATES.FALLING:
                        blendTime = 50.0f;
                        break;
                }

                state = value;
                // stateTime restarts on every assignment, including one to the same state; Update
                // adds the step after this.
                stateTime = 0.0f;

                // INIT and EXPLODE_DEAD have no case, so assigning them only changes state and
                // stateTime; Update handles both on its next pass.
                switch (state)
                {
                    case Enemy.STATES.STAND:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.STAND, blendTime, playSpeedDef);
                        break;

                    case Enemy.STATES.FALLING:
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case Enemy.STATES.FALL_RECOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case Enemy.STATES.RUN:
                        // Walk speed is recomputed before the run animation starts.
                        CalcWalkSpeed();
                        PlayAnim((int)ANIMS.RUN, blendTime, playSpeed);
                        break;

                    case Enemy.STATES.JUMP_UP_PAD:
                        // Only vertical speed is cleared; Update applies jumpPadGravityVec and
                        // forces vel.X to jumpPadVel.X while in this state.
                        vel.Y = 0.0f;
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
                        break;

                    case Enemy.STATES.DIE:
                        PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, 1.0f);
                        health = 0.0f;
                        dead = true;
                        // Collision is switched off and health zeroed here, so the death animation
                        // plays without taking more hits.
                        CollOn = false;
                        vel = Vector2.Zero;
                        break;

                    case Enemy.STATES.KNOCK_BACK:
                        vel.X = 0.0f;
                        PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
                        // Resets knockbackTracker, the tracker that the RUN case in Update polls
                        // to enter knockback.
                        knockbackTracker.reset();
                        break;

                    case Enemy.STATES.DEAD:
                        stopScream();
                        // Die also stops the scream, so entering DEAD stops it twice; the second
                        // call does nothing because the cue is already null.
                        Die();
                        break;
                }
            }
        }

        /// <summary>
        /// How long, in step units, GroundTimer must exceed while grounded before a missed ground
        /// probe counts as a real fall.
        /// </summary>
        private static float realFallTime = 1000.0f;

        /// <summary>
        /// Multiplied by playSpeed to give the attack-check interval, for example 2.3 * 100 = 230.
        /// </summary>
        private static float checkAttackTime = 100.0f;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "";
            gameplayName = "monsters\\kamikaze";
            // Health itself is filled from healthMax later, in PostLoad and in SpawnInGameplay.
            healthMax = 4.0f;
        }

        //<summary>
        //Called after objects typical main init function, in place
        //of typical post init function.  Useful for functions which
        //might require other objects to already be initialized or
        //for loading.
        //</summary>
        public override void PostLoad()
        {
            base.PostLoad();

            // Created here rather than in Initialize; the KNOCK_BACK state and the RUN case both
            // use it.
            knockbackTracker = new DamageTimeTracker(1.0f, 1.0f);

            UniformScale = SoldierBase.bomberScale;
            health = healthMax;
            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;

            // INIT has no setter case; the first Update moves it to STAND.
            CurrentState = STATES.INIT;
            ClearGround();
            CollOn = true;


            walkSpeed = 0.215f;
            walkSpeedBase = HeroObj.walkSpeedDef + 0.1f;
            walkSpeedAdd = 0.01f;
            // The 0.215 above is overwritten here: the final speed is walkSpeedDef + 0.1 plus a
            // random amount below 0.01.
            walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;

            // Prepares the explosion effects list that MakeKamikazeExplosionDuringGame uses later.
            KamikazeExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);

            // The override also stops any scream cue, besides calling the base sound.
            playDeathSound();
            // Example: a base of 30 and a roll of 10 gives a probe length of 40, which CollTest
            // scales by UniformScale.
            footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar, footDownTestLenVar * 4);
            oldPos = Pos;
            ObjToAttack = GetHero();

            // Abs keeps the range positive when scale.X is negative for a mirrored object.
            turnAroundRangeX = Math.Abs(SoldierBase.forwardTestLen * scale.X);
        }

        /// <summary>
        /// Reuses a pooled instance: it resets the object, sets STAND before moving it, then
        /// refreshes the skeleton on the caller's thread index so the pose matches the new
        /// position.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            manyList = newManyList;

            Reset();

            CurrentState = STATES.STAND;

            Pos = newPos;
            // oldPos equals Pos, so the first CollTest probes start at the spawn point instead of
            // the instance's previous location.
            oldPos = Pos;
            vel = Vector2.Zero;
            health = healthMax;
            dead = false;

            Angle = 0.0f;

            CollOn = true;
            RefreshSkel(newThreadIndex);

            // Writes the field directly, while PostLoad goes through the ObjToAttack property.
            objToAttack = GetHero();
        }


        static readonly Vector2 sparkScale = new Vector2(0.3f, 0.3f);
        /// <summary>
        /// Two joint ids looked up with GetJoint on each spark burst.
        /// </summary>
        static readonly int[] sparksJointId = { 340, 341 };

        /// <summary>
        /// Runs up to three line probes from oldPos, one vertical and two horizontal, and each time
        /// resets the per-thread shared hit record before testing.
        /// </summary>
        private void CollTest()
        {
            CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

            Vector2 lineStart = oldPos;
            // Any vel.Y that is not positive, including zero, counts as -1; landing below requires
            // -1.
            int facingVel = vel.Y > 0.0f ? 1 : -1;
            
            // Example: with footDownTestLen 20, UniformScale 1.5 and vel.Y of 0 or less, the probe
            // ends 30 units from Pos along -Y.
            Vector2 lineEnd = Pos + facingVel * footDownTestLen * UniformScale * Vector2.UnitY;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(lineStart, lineEnd, Vector3.UnitZ);


            if (level.LineCollFull(this, Enemy.envCollFlags, lineStart, lineEnd, collShared.generalCollHit))
            {
                // A jump pad hit returns at once, so the horizontal probes are skipped that frame.
                if (checkForJumpPad(collShared))
                {
                    return;
                }

                // A one-sided platform the probe started inside, while grounded and not moving
                // along +Y, holds Y at its old value instead of snapping.
                if ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 &&
                collShared.generalCollHit.startInside && vel.Y <= 0.0f &&
                groundInfo.OnGround)
                {
                    vel.Y = 0.0f;
                    pos.Y = oldPos.Y;
                }
                else if (collShared.generalCollHit.collNode != null &&
                 ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 ||
                 ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 &&
                !collShared.generalCollHit.startInside && vel.Y <= 0.0f)))
                {
                    collTestTimer = 0.0f;

                    Vector2 posDif = collShared.generalCollHit.pos - lineEnd;

                    // Moves the object by the gap between the hit and the probe end, then one unit
                    // along -Y; for example, a hit 15 above the probe end lifts Pos.Y by 14.
                    Pos = pos + posDif - Vector2.UnitY;
                    if (collShared.generalCollHit.startInside)
                    {
                        // A probe that began inside geometry cancels the snap and returns to the
                        // last position.
                        Pos = oldPos;
                    }

                    vel.Y = 0.0f;

                    if (!groundInfo.OnGround)
                    {
                        // Landing is only registered on the -Y probe; a dead kamikaze skips
                        // FALL_RECOVER but still gets new ground.
                        if (facingVel < 0)
                        {
                            if (IsDead())
                            { }
                            else
                            {
                                CurrentState = STATES.FALL_RECOVER;
                            }
                            NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);
                        }
                    }
                    // The last ground point and normal are updated on every snap, grounded or not.
                    groundInfo.lastGroundPos = collShared.generalCollHit.pos;
                    groundInfo.lastGroundNormal = collShared.generalCollHit.normal;
                }
            }
            else
            {
                // A miss drops the ground only after GroundTimer passes realFallTime while
                // grounded, so brief gaps under the probe do not start a fall.
                if (groundInfo.GroundTimer > realFallTime &&
                    groundInfo.OnGround)
                {
                    ClearGround();
                    if (!IsDead())
                    {
                        if (CurrentState != STATES.FALLING)
                        {
                            CurrentState = STATES.FALLING;
                        }
                    }
                }
            }

            lineStart = oldPos;
            facingVel = vel.X > 0.0f ? 1 : -1;
            // With no horizontal speed, the probes point the way the object faces.
            if (vel.X == 0.0f)
            {
                facingVel = facingDirX;
            }

            // While falling, an extra probe runs opposite to facingVel, so walls behind the object
            // also push it out.
            if (CurrentState == STATES.FALLING)
            {
                lineEnd = Pos - SoldierBase.forwardTestLen * facingVel * UniformScale * Vector2.UnitX;
                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(lineStart, lineEnd, Vector3.UnitZ);

                if (level.LineCollFull(this, Enemy.envCollFlags, lineStart, lineEnd, collShared.generalCollHit))
                {
                    if (!collShared.generalCollHit.startInside &&
                        collShared.generalCollHit.collNode != null &&
                        (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                    {
                        collTestTimer = 0.0f;

                        Vector2 posDif = collShared.generalCollHit.pos - lineEnd;
                        Pos = pos + posDif - Vector2.UnitX;

                        if ((vel.X > 0.0f && facingDirX > 0) ||
                            (vel.X < 0.0f && facingDirX < 0))
                        {
                            vel.X = 0.0f;
                            if (CurrentState == STATES.RUN)
                            {
                                CalcWalkSpeed();
                            }
                        }
                    }
                }
            }

            // The forward probe runs in every state.
            lineEnd = Pos + SoldierBase.forwardTestLen * facingVel * UniformScale * Vector2.UnitX;
            collShared.generalCollHit.Reset();
            debugDraw.DrawLine(lineStart, lineEnd, Vector3.UnitZ);
            
            if (level.LineCollFull(this, Enemy.envCollFlags, lineStart, lineEnd, collShared.generalCollHit))
            {
                if (!collShared.generalCollHit.startInside &&
                    collShared.generalCollHit.collNode != null &&
                    (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                {
                    collTestTimer = 0.0f;

                    Vector2 posDif = collShared.generalCollHit.pos - lineEnd;
                    Pos = pos + posDif - Vector2.UnitX;

                    // Only motion toward the facing side is stopped; a running kamikaze also turns
                    // around, so it paces between walls.
                    if ((vel.X > 0.0f && facingDirX > 0) ||
                        (vel.X < 0.0f && facingDirX < 0))
                    {
                        vel.X = 0.0f;
                        if (CurrentState == STATES.RUN)
                        {
                            FacingDirX = (-FacingDirX);//flip
                            CalcWalkSpeed();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throttled: a check runs only when the timer expires, and the timer is refilled to
        /// playSpeed * checkAttackTime before the target is tested, even when there is no live
        /// target.
        /// </summary>
        private void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();
            if (checkAttackTimer <= 0.0f)
            {
                checkAttackTimer = playSpeed * checkAttackTime;
                if (objToAttack != null && !objToAttack.IsDead())
                {
                    Vector2 targetPos = objToAttack.Pos;
                    float xDif = Math.Abs(targetPos.X - Pos.X);
                    float yDif = Math.Abs(targetPos.Y - Pos.Y);

                    // Faces the target before the range test, so a later run heads toward it.
                    if (targetPos.X < pos.X && facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                    else if (targetPos.X > pos.X && facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }

                    if (objToAttack is HeroObj)
                    {
                        // A hero must be inside both limits: with a radius R, horizontal distance
                        // under R - 50 and vertical distance under R; other targets are tested on
                        // horizontal distance only.
                        if (xDif < KamikazeExplosion.explodeDamageRadius - 50.0f &&
                            yDif < KamikazeExplosion.explodeDamageRadius)
                        {
                            CurrentState = STATES.EXPLODE_DEAD;
                            return;
                        }
                    }
                    else
                    {
                        if (xDif < KamikazeExplosion.explodeDamageRadius - 50.0f)
                        {
                            CurrentState = STATES.EXPLODE_DEAD;
                            return;
                        }
                    }

                    // Out of range, it runs; walk speed is recomputed on each check, and the
                    // setter already recomputed it when switching into RUN.
                    if (CurrentState != STATES.RUN)
                    {
                        CurrentState = STATES.RUN;
                    }
                    if (CurrentState == STATES.RUN)
                    {
                        CalcWalkSpeed();
                    }
                }
            }
        }

        /// <summary>
        /// Each burst launches one spark at each of the two joints, aimed along the joint's draw
        /// angle.
        /// </summary>
        private void UpdateSparks( float timeStep )
        {
            sparksTimer.update(timeStep);
            if (sparksTimer.isReady()) 
            { 
                sparksTimer.reset();

                for (int sparkI = 0; sparkI < sparksJointId.Length; ++sparkI )
                {
                    Joint curJoint = GetJoint(sparksJointId[sparkI]);
                    Vector2 worldJointPos = curJoint.DrawPos;

                    // Rotated a quarter turn and mirrored when facing -X: a joint angle of PiOver2
                    // gives 0, which becomes -Pi when facing -X.
                    float sparksAngle = curJoint.drawInfo.angle - MathHelper.PiOver2;
                    if (facingDirX < 0)
                        sparksAngle = - sparksAngle - MathHelper.Pi;
                    SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, worldJointPos, .2f, MathHelp.AngToVector(sparksAngle),
                    sparkScale + MathHelp.RandVector2(level.Rand, .1f), true, Color.White);
                }

            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float timeStep = frameTime.GetStep();

            // Only live kamikazes spark and adjust the scream volume.
            if (!IsDead())
            {
                UpdateSparks(timeStep);
                SetVolume(ref screamSound);
            }

            // Blood is requested before base.Update in the frame that explodes.
            if (CurrentState == STATES.EXPLODE_DEAD)
            {
                BloodSplatRequestPool();
                Enemy.makeBlood = true;
            }
            base.Update(frameTime, newThreadIndex);

            // During a movie only base.Update runs: no gravity, movement, collision, state
            // handling or collision extents.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
                return;

            collTestTimer -= timeStep;

            if (CurrentState == STATES.JUMP_UP_PAD)
            {
                vel += timeStep * jumpPadGravityVec;
            }
            else
            {
                vel += timeStep * gravityVec;
            }

            // oldPos is saved before integrating so CollTest can probe the path just travelled.
            oldPos = Pos;

            Pos = pos + vel * timeStep;

            CollTest();


            // Advanced after CollTest, so a state set during collision starts with one step
            // already counted.
            stateTime += timeStep;
            groundInfo.GroundTimer += timeStep;

            switch (CurrentState)
            {
                case STATES.INIT:
                    CurrentState = STATES.STAND;
                    break;

                case STATES.STAND:
                    CheckAttack(frameTime);
                    break;

                case STATES.RUN:
                    playWalkSound();
                    // A ready knockback tracker takes priority over the attack check for this
                    // frame.
                    if (knockbackTracker.isReady())
                    {
                        CurrentState = STATES.KNOCK_BACK;
                    }
                    else
                    {
                        CheckAttack(frameTime);
                    }
                    break;

                case STATES.JUMP_UP_PAD:
                    vel.X = jumpPadVel.X;
                    // The jump pad launch lasts jumpPadLaunchTime, then the object falls with
                    // normal gravity.
                    if (stateTime > jumpPadLaunchTime)
                    {
                        CurrentState = STATES.FALLING;
                    }
                    break;

                case STATES.FALL_RECOVER:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;

                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;

                // Lasts a single frame: the death sound stops the scream, DEAD calls Die through
                // the setter, and then the explosion is spawned at Pos.
                case STATES.EXPLODE_DEAD:
                    playDeathSound();
                    CurrentState = STATES.DEAD;

                    KamikazeExplosion.MakeKamikazeExplosionDuringGame(Pos, (GameObj)this, Vector2.Zero, newThreadIndex);

                    if (vel == Vector2.Zero)
                        vel = Vector2.UnitY;
                    // Gore velocity is the halved velocity plus 1 on Y; for example (4, -2) gives
                    // (2, 0), and a zero velocity gives (0, 1.5).
                    vel = new Vector2(vel.X * .5f, vel.Y * .5f + 1);
                    // Three groups of two chunks each, with different count-like and spread
                    // settings, only when gore is enabled.
                    if (MidGame.allowGoreChunks)
                    {
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, vel + Vector2.UnitY, new Vector2(0.6f, 0.6f),
                            1.0f, 0.5f, 2, 0.5f, Color.White);
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, vel, new Vector2(0.6f, 0.6f),
                            1.0f, 0.5f, 3, 0.3f, Color.White);
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3.0f, vel + Vector2.UnitY, new Vector2(0.6f, 0.6f),
                            1.0f, 0.5f, 4, 0.4f, Color.White);
                    }
                    break;
            }

            // Collision extents are gathered after every non-movie update, after the position and
            // state have settled.
            GatherCollExtents(newThreadIndex);
        }

        //<summary>
        //Called when traveling damage hits a Hittable object.
        //</summary>
        //<param name="damage">Damage holds information about the damage such as amount and type.</param>
        public override bool DamageHit(DamageInfo damage)
        {
            if (damage.amount <= 0.0f)
                return false;
            Vector2 damageDir = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                // The push direction points from the hit collider to the hit point, or from Pos
                // when there is no collider.
                damageDir = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                damageDir = damage.hitPos - Pos;
            }
            damageDir.Normalize();

            if (!Enemy.invincible)
            {
                base.DamageHit(damage);
                // In video capture mode the base hit still applies, but health does not drop.
                if (!MidGame.videoCaptureModeOn)
                {
                    health -= DamageMod(damage.amount);
                }

                // The dead check keeps a second lethal hit from re-entering the explosion; the
                // explosion itself runs on the next Update.
                if (health <= 0.0f && !dead)
                {
                    StandardDamageEffects(this, damage.hitPos, damageDir, 1.0f);
                    health = 0.0f;
                    CurrentState = STATES.EXPLODE_DEAD;
                    return true;
                }
                else
                {
                    // A surviving hit retargets the attacker and plays the hit animation as a
                    // layer over the current one.
                    SetObjToAttack(damage.damager);
                    PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Values are animation indices in declaration order, from STAND = 0 to GETHIT_LAYER = 6.
        /// </summary>
        private enum ANIMS : int
        {
            STAND = 0,
            FALL,
            FALL_RECOVER,
            RUN,
            DIE,
            KNOCKBACK,
            GETHIT_LAYER
        }


        /// <summary>
        /// One static pool shared by all instances; it stays null until SpawnObjList builds it.
        /// </summary>
        private static ManyList objList = null;
        public static ManyList ObjListAccess { get { return objList; } }
        private static int preMakeObjList = 20;
        /// <summary>
        /// Only the first call builds the pool: it creates preMakeObjList (20) instances and then
        /// kills them all so GetNew can hand them out later.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();
                for (int index = 0; index < preMakeObjList; ++index)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }
                objList.DieAll();
            }
        }

        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Reuses a free instance from objList if one exists; only when none is available does
            // it spawn a new object and register it in objList.
            Kamikaze newObj = (Kamikaze)objList.GetNew();
            if (newObj == null)
            {
                newObj = (Kamikaze)GameObj.SpawnObj("GameplayClasses.Kamikaze", obj, obj, obj.Pos, 0.0f, obj.Scale,
                    1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;
                // Asserts that the maker's DepthFull is zero, the check that catches an object
                // placed in the wrong layer.
                obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            newObj.Maker = obj;
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            stopScream();
            // Instance teardown also clears the static pool and explosion data.
            LevelDestroyStatic();
        }

        public override void Die()
        {
            base.Die();
            stopScream();
        }

        /// <summary>
        /// Calls destroyObjList, which calls back here while the list still exists; objList is set
        /// to null first, so the second pass only repeats the explosion teardown.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            KamikazeExplosion.LevelDestroyStatic();
            destroyObjList();
        }

        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();
            // Leaving update range stops the scream, so no cue keeps playing for an object that is
            // no longer updated.
            stopScream();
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

        /// <summary>
        /// Looping scream cue; null when none is playing.
        /// </summary>
        protected Cue screamSound;

        public override void playDeathSound()
        {
            base.playDeathSound();
            stopScream();
        }

        public override void playWalkSound()
        {
            base.playWalkSound();
            playScream();
        }

        public override void playWoundSound()
        {
            base.playWoundSound();
            PlaySound("BeheadedWound");
        }

        public override void playFireSound()
        {
            base.playFireSound();
        }

        /// <summary>
        /// Starts only when no cue is held, at volume 0; SetVolume in Update sets the real level
        /// each frame.
        /// </summary>
        public void playScream()
        {
            if (screamSound == null)
            {
                screamSound = PlaySoundFull("AttackKamikaze");
                screamSound.SetVariable("setVolume", 0.0f);
            }
        }

        public void stopScream()
        {
            if (screamSound != null)
            {
                // Stops at once and drops the reference so a later run can start a new cue.
                screamSound.Stop(AudioStopOptions.Immediate);
                screamSound = null;
            }
        }

        public override void playSightSound()
        {
            base.playSightSound();
            PlaySound("BeheadedSight");
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);
            
            // Assigning the property also resolves the linked object through ConnectObj.
            SpecialAttackObjLink = ReadIntInternational(sr);

            // Retargets only a linked object that still exists and is alive.
            if (specialAttackObj != null && !specialAttackObj.Deleted && !specialAttackObj.IsDead())
            {
                ObjToAttack = specialAttackObj;
            }
        }

        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);

            // Written as a text line after base data; QuickLoad reads it back in the same
            // position.
            AddTextLine(fs, specialAttackObjLink.ToString());
        }

        public int SpecialAttackObjLink
        {
            get { return specialAttackObjLink; }
            set
            {
                specialAttackObjLink = value;
                // Setting -1 keeps whatever object was linked before, because only other values
                // resolve a new link.
                if (specialAttackObjLink != -1)
                {
                    specialAttackObj = ConnectObj(specialAttackObjLink);
                }
            }
        }
    }


}
