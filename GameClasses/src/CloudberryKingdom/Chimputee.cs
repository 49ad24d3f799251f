/*
 * A flying monkey enemy that hovers near a target hero and attacks with thrown shots or an axe
 * swipe, or, in repair mode, flies to a GorillaBoss thruster and swipes at it to repair it.
 * Assigning CurrentState runs each state's entry action (animation, sound, velocity changes), and
 * Update moves the body, refreshes target, sight and repair mode, then runs the per-state logic
 * that picks the next state. PickFlyDestination, CollTest and DamageHit also drive state changes.
 * Instances come from a static ManyList pool filled by SpawnObjList and are reused through
 * SpawnThis or SpawnInGameplay.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;

namespace CloudberryKingdom
{
    [LevEditClass]
    public class Chimputee : Enemy
    {
        /// <summary>
        /// Destination chosen by PickFlyDestination. In repair mode, HOVER and FLY also compare it
        /// with Pos to decide when to swipe at the thruster.
        /// </summary>
        Vector2 targetPos;
        /// <summary>
        /// Extra velocity from hits, added to the position each frame and then multiplied by
        /// effectVelDamp (0.8). A push of 1.0 is about 0.33 after five frames.
        /// </summary>
        Vector2 effectVel = Vector2.Zero;
        Vector2 heroTargetPos = Vector2.Zero;
        /// <summary>
        /// Animation rate, also used to scale the checkAttackTimer reset. PostLoad rolls it between
        /// 0.9 and 1.1.
        /// </summary>
        float playSpeed = 1;
        /// <summary>
        /// True: the chimputee chases and attacks objToAttack. False: repair mode, where it targets
        /// bossToFix's thruster.
        /// </summary>
        bool doAttack = true;
        /// <summary>
        /// Marks a repair-capable chimputee. While it is attacking, Update puts it back into repair
        /// mode whenever the boss is on the ground and alive with a thruster to fix.
        /// </summary>
        bool didRepair = false;
        GorillaBoss bossToFix = null;
        /// <summary>
        /// Index of the thruster being repaired; -1 means none.
        /// </summary>
        int thrusterToFix = -1;
        /// <summary>
        /// Vertical offset added to the target's Y when choosing a destination. PostLoad rolls it
        /// between 100 and 150.
        /// </summary>
        float hoverHeight = 0;

        /// <summary>
        /// How long, in stateTime units, a FLY or HOVER lasts before the next decision.
        /// PickFlyDestination sets it to distance / flySpeed.
        /// </summary>
        float travelTime = 1000;

        /// <summary>
        /// Counts down by the frame step. With collTestTime at zero it is reset to zero whenever it
        /// goes negative, so CollTest runs on each update with a positive step.
        /// </summary>
        float collTestTimer = 0;
        static float collTestTime = 0;

        /// <summary>
        /// Counts down in CheckAttack and is reset there to playSpeed * checkAttackTime.
        /// </summary>
        float checkAttackTimer = 100;
        static float checkAttackTime = 100;

        /// <summary>
        /// Drawn position of joint groundTestJointId, recorded after each CollTest. It is zeroed on
        /// spawn and on quick load.
        /// </summary>
        Vector2 lastPos = Vector2.Zero;
        /// <summary>
        /// Padding added to the swept collision line, so the body stops colRad short of the surface
        /// it hits.
        /// </summary>
        float colRad = 40;
        /// <summary>
        /// Random scatter radius around a thruster target. 1.5 times this (90) is how close the
        /// chimputee must be before a repair swipe starts.
        /// </summary>
        float thrusterRad = 60;
        
        /// <summary>
        /// Interval between sight checks: 1000 while the target is unseen, 5000 once sight has been
        /// gained.
        /// </summary>
        protected DelayTimer sightTimer = new DelayTimer(1000);
        /// <summary>
        /// Set when the target hero is dead, when bossSuccess is set, or through reportSuccess. It
        /// makes FLY switch to CHEER and is cleared again by CHEER.
        /// </summary>
        bool hasSuccess = false;

        static int shootJointId = 9;
        static int groundTestJointId = 1;
        /// <summary>
        /// In HOVER, a target within this distance is swiped at; a farther target is shot at.
        /// </summary>
        static float meleeDist = 100;

        static float playSpeedAdd = .2f, playSpeedBase = .9f;
        /// <summary>
        /// On a hit, effectVel gains -dir * 0.1 * damage, so 10 damage adds a push of length 1.0.
        /// </summary>
        static float hitKnockBack = .1f;
        /// <summary>
        /// Horizontal speeds below this make chooseFlyAnim play IDLE instead of a fly animation.
        /// </summary>
        static float diffFlyAnimThresh = .02f;
        static float effectVelDamp = .8f;
        /// <summary>
        /// Static and shared by every chimputee. While it is set, each update sets hasSuccess, so
        /// flying chimputees switch to cheering.
        /// </summary>
        public static bool bossSuccess = false;

        public bool DoAttack { set { doAttack = value; } }
        /// <summary>
        /// The values are the animation indices passed to PlayAnim as ints, so their order selects
        /// which animation plays.
        /// </summary>
        enum ANIMS
        {
            IDLE,
            FORWARD_FLY,
            BACKWARD_FLY,
            FIRE_LAYER,
            AXE_SWIPE,
            KNOCKBACK,
            DIE,
            CHEER
        }
        /// <summary>
        /// Frame of the layered fire animation at which FireShot runs.
        /// </summary>
        static int shootFrame = 4;
        /// <summary>
        /// The swipe hit box is 60 by 50, centred at facingDirX * 50 horizontally and +25
        /// vertically from pos, and deals 10 damage at frame 10. CheckAttack's melee range is 50 +
        /// 30 - 2 = 78.
        /// </summary>
        static float swipeWidth = 60;
        static float swipeHeight = 50;
        static float swipeOfsX = 50;
        static float swipeOfsY = 25;
        static float swipeFrame = 10;
        static float swipeDamage = 10;

        static float hoverHeightBase = 100, hoverHeightAdd = 50;

        /// <summary>
        /// Radius of the random offset added to each chosen destination.
        /// </summary>
        static float travelDist = 150;
        /// <summary>
        /// Speed along the flight direction. A 150-unit trip gives travelTime = 150 / 0.2 = 750.
        /// </summary>
        static float flySpeed = 0.2f;

        /// <summary>
        /// Each assignment, even to the current state, resets stateTime and reruns the entry
        /// action. Reassigning a state therefore restarts its animation, which is why callers check
        /// the state before setting FLY.
        /// </summary>
        public override STATES CurrentState
        {
            get { return state; }
            set
            {
                state = value;
                stateTime = 0;

                if (state == STATES.HOVER)
                {
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                }
                else if (state == STATES.HIT)
                {
                    // Keeps 40% of the knockback push and plays the knockback animation at double
                    // speed as a short flinch.
                    effectVel *= .4f;
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed * 2);
                }
                else if (state == STATES.KNOCK_BACK)
                {
                    // Restarts damage accumulation so another full run of hits is needed for the
                    // next knock back.
                    knockbackTracker.reset();
                    playWoundSound();
                    PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
                }
                else if (state == STATES.FLY)
                {                    
                    // Picks the animation from the velocity at this moment. The FLY case in Update
                    // calls it again each frame once vel is set.
                    chooseFlyAnim();
                }
                else if (state == STATES.SHOOT)
                {
                    // A layered animation, so the base animation keeps playing. The SHOOT case
                    // waits on AnimDoneLayered rather than AnimDone.
                    PlayLayeredAnim((int)ANIMS.FIRE_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                }
                else if (state == STATES.SWIPE)
                {
                    // didDamage is cleared so this swing can hit again. Horizontal motion stops,
                    // but vertical motion continues.
                    didDamage = false;
                    vel.X = 0;
                    PlayAnim((int)ANIMS.AXE_SWIPE, AnimBlend.defaultBlendTime, playSpeed);
                }
                else if (state == STATES.DIE)
                {
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, playSpeed);
                    playDeathSound();

                    // Marks the chimputee dead and turns collision off at once, before the death
                    // animation finishes. The DIE case explodes it and moves to DEAD afterwards.
                    health = 0;
                    dead = true;
                    CollOn = false;
                }
                else if (state == STATES.CHEER)
                {
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.CHEER, AnimBlend.defaultBlendTime, playSpeed);
                    PlaySound("Monkeytaunt");
                    hasSuccess = false;
                }
                else if (state == STATES.DEAD)
                {
                    Die();
                }
            }
        }

        /// <summary>
        /// Sets the draw node and gameplay resource names before the base initialization is used
        /// further.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "monsters\\Chimputee";
        }

        /// <summary>
        /// The post-load will be run by every level that's using this object, but should 
        /// only be for the level in which the object is to be placed.
        /// </summary>
        public override void PostLoad()
        {
            // Per-level setup. It rolls playSpeed and hoverHeight from level.Rand, starts in INIT
            // (which the first Update turns into HOVER), and pre-spawns the explosion and shot
            // pools that MakeExplosion and FireShot draw from.
            base.PostLoad();
            healthMax = 20;
            health = healthMax;

            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;

            CurrentState = STATES.INIT;
            ClearGround();
            CollOn = true;

            hoverHeight = (float)level.Rand.NextDouble() * hoverHeightAdd + hoverHeightBase;
            UniformScale = .3f;

            BananaExplosion.SpawnExplodeList(this, layer);
            ChimputeeShot.SpawnObjList(this, layer);

            // Matches oldPos to Pos so the first CollTest sees no movement.
            oldPos = Pos;

            // The hero may not exist yet at this point. Update looks it up again while objToAttack
            // is null or deleted.
            objToAttack = GetHero();

            turnAroundRangeX = 30;
        }

        public override void LevelDestroy()
        {
            // Clears the static pools before the base class tears down the object.
            LevelDestroyStatic();
            base.LevelDestroy();
        }
        /// <summary>
        /// Clears all three static pools. destroyObjList calls back here after nulling objList, so
        /// the nested call finds no list and the recursion stops after one level.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            BananaExplosion.LevelDestroyStatic();
            ChimputeeShot.LevelDestroyStatic();
            destroyObjList();
        }

        /// <summary>
        /// Returns the instance's node to the given list. This does nothing for an instance that
        /// has no pool node.
        /// </summary>
        public static void Dead(ManyList manyList, Chimputee deadChimputee)
        {
            if (deadChimputee.manyNode != null)
            {
                manyList.Die(deadChimputee.manyNode);
            }
        }

        /// <summary>
        /// Reuses a pooled instance: it places the chimputee, resets it, and starts it in FLY along
        /// newDir at flySpeed, with full health and collision on.
        /// </summary>
        public void SpawnThis(ManyList newManyList, GameObj newMaker, Vector2 newPos, int newFaceX, Vector2 newDir, int newThreadIndex)
        {
            Pos = newPos;
            oldPos = Pos;

            manyList = newManyList;
            RefreshSkel(newThreadIndex);

            FacingDirX = newFaceX;
            Reset();
            CurrentState = STATES.FLY;
            vel = newDir;

            // The first flight lasts 1000 stateTime units before HOVER, because no destination has
            // been picked yet.
            travelTime = 1000;

            // Only a non-zero direction is normalized. For example, newDir (3, 4) becomes (0.12,
            // 0.16).
            if (vel != Vector2.Zero) { vel.Normalize(); vel = flySpeed * vel; }
            health = healthMax;
            dead = false;
            Angle = 0;
            CollOn = true;
            maker = newMaker;

            // For shrinking chimputee's
            UniformScale = maker.UniformScale;
        }

        /// <summary>
        /// Takes a shot from the ChimputeeShot pool and fires it from the shoot joint toward the
        /// target's current position at speed 0.5. Nothing happens, and no sound plays, when the
        /// pool or target is missing or the pool has no free shot.
        /// </summary>
        void FireShot(int newThreadIndex)
        {
            // Grab a shot
            ChimputeeShot shot = null;
            if (ChimputeeShot.ObjListAccess == null || objToAttack == null) return;
            shot = (ChimputeeShot)ChimputeeShot.ObjListAccess.GetNew();

            // Fire a shot if there are enough left-over ones
            if (shot != null)
            {
                shot.Maker = this;
                shot.UpdateDead = false;

                Vector3 color = Vector3.One;

                // Fire at a direction
                Joint joint = GetJoint(shootJointId);
                Vector2 dir = MathHelp.AngToVector(joint.drawInfo.angle);

                dir = objToAttack.Pos - joint.DrawPos;

                // A target exactly at the joint falls back to the facing direction, so a zero
                // vector is never normalized.
                if (dir == Vector2.Zero)
                {
                    dir = new Vector2(facingDirX, 0);
                }
                dir.Normalize();

                // For example, a target straight to the right gives a shot velocity of (0.5, 0).
                shot.Fire(ChimputeeShot.ObjListAccess, joint.DrawPos, facingDirX, 1, dir * .5f, newThreadIndex);

                playFireSound();
            }
        }

        /// <summary>
        /// Sweeps a line along this frame's movement, extended by colRad. If the line hits a
        /// surface from outside, the body is placed colRad short of the hit and stopped. If the
        /// sweep starts inside geometry, a new destination is picked and the chimputee flies off.
        /// The test is skipped in repair mode and while cheering after a repair.
        /// </summary>
        void CollTest()
        {
            if (!doAttack || (state == STATES.CHEER && didRepair)) return;

            CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];

            Vector2 pos0 = oldPos, pos1 = Pos;
            // A chimputee that did not move is not swept, but lastPos is still updated below.
            if (pos0 != pos1)
            {
                Vector2 dir = pos1 - pos0;
                float len = dir.Length();
                dir.Normalize();
                // For example, moving 3 units right tests a 43-unit line, catching a wall within
                // the body radius ahead.
                pos1 = pos0 + dir * (colRad + len);
                info.generalCollHit.Reset();
                debugDraw.DrawLine(pos0, pos1, Vector3.UnitZ);
                if (level.LineCollFull(this, 64, pos0, pos1, info.generalCollHit))
                {
                    if (!info.generalCollHit.startInside)
                    {
                        collTestTimer = 0;
                        Pos = info.generalCollHit.pos - dir * colRad;
                        vel = Vector2.Zero;
                    }
                    else
                    {
                        PickFlyDestination();
                        CurrentState = STATES.FLY;
                    }
                }
            }

            // Recorded on every call, whether or not a hit occurred.
            lastPos = GetJoint(groundTestJointId).DrawPos;
        }

        /// <summary>
        /// Does nothing unless the target is alive and in sight; targetPos, vel and state are then
        /// left as they were. When attacking, the base target is halfway between self and hero in X
        /// at hero Y + hoverHeight, for example self x 0, hero x 200 gives x 100. In repair mode it
        /// is a point within thrusterRad of the thruster. Both then get a random offset of up to
        /// travelDist.
        /// </summary>
        void PickFlyDestination()
        {
            if (objToAttack != null && !objToAttack.IsDead() && hasSight)
            {
                targetPos = new Vector2((objToAttack.Pos.X + pos.X) * .5f, hoverHeight + objToAttack.Pos.Y);

                if (!doAttack && bossToFix != null)
                {
                    targetPos = bossToFix.getThrusterPos(thrusterToFix) + MathHelp.RandVector2(MidGame.Rand, thrusterRad);
                }


                Vector2 rand = MathHelp.RandVector2(level.Rand, travelDist);
                targetPos += rand;

                // Choose facing direction
                if (targetPos.X > pos.X)
                {
                    FacingDirX = -1;
                }
                else
                {
                    FacingDirX = 1;
                }

                // Set velocity to be directed at the target and proportional to the distance
                // to get there relatively quickly.
                float dist = Vector2.Distance(targetPos, pos);
                // For example, a 300-unit trip gives travelTime 1500.
                travelTime = dist / flySpeed;
                vel = targetPos - pos;

                // A destination exactly on the current position gives no direction to fly, so the
                // chimputee hovers instead.
                if (vel == Vector2.Zero)
                {
                    CurrentState = STATES.HOVER;
                }
                else
                {
                    vel.Normalize();
                    vel = flySpeed * vel;
                    // Re-entering FLY resets stateTime and restarts the fly animation, so it is only
                    // set when the state actually changes.
                    if (state != STATES.FLY)
                    {
                        CurrentState = STATES.FLY;
                    }
                }
            }
        }

        /// <summary>
        /// The timer runs down even without sight, but decisions need sight. When the timer expires
        /// and the target is alive, a target behind the chimputee only turns it around. When it
        /// already faces the target, it swipes under 78 units and otherwise flies.
        /// </summary>
        void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();

            if (!hasSight)
            {
                return;
            }

            if (checkAttackTimer <= 0)
            {
                checkAttackTimer = playSpeed * checkAttackTime;

                if (objToAttack != null && !objToAttack.IsDead())
                {
                    if (objToAttack.Pos.X < pos.X && facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                    else if (objToAttack.Pos.X > pos.X && facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }
                    else
                    {
                        float dist = Vector2.Distance(objToAttack.Pos, Pos);
                        if (dist < swipeOfsX + .5f * swipeWidth - 2)
                        {
                            CurrentState = STATES.SWIPE;
                        }
                        else
                        {
                            if (state != STATES.FLY)
                            {
                                CurrentState = STATES.FLY;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// See if the player is within line of sight.
        /// </summary>
        protected void checkPlayerSight()
        {
            // Sight is gained while attackAwareTimer is positive or a line of sight exists.
            // Gaining sight plays the sight sound and lengthens the check interval to 5000; losing
            // it sets 1000.
            if (objToAttack == null) return;

            if (attackAwareTimer.GreaterThanZero() || LineOfSight(objToAttack.Pos))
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
        /// Per-frame order: move by vel plus the decaying effectVel, refresh the target and success
        /// flags, then, while alive, tick timers, check sight, toggle repair mode, run CollTest and
        /// set facing. Finally stateTime advances and the current state's case runs.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // Returns before any movement, so nothing moves and stateTime stays frozen while a
            // movie plays.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return; 

            // Saved before moving so CollTest sweeps exactly this frame's movement.
            oldPos = Pos;

            // For example, vel (0.2, 0) with a step of 16 moves 3.2 units right, plus any
            // knockback push.
            Pos = pos + vel * frameTime.GetStep() + effectVel * frameTime.GetStep();
            effectVel *= effectVelDamp;

            // The hero spawns after the level's post load: without a target, look it up.
            if (objToAttack == null || objToAttack.Deleted) objToAttack = GetHero();
            if (objToAttack != null)
            {
                if (objToAttack.IsDead())
                {
                    // A dead hero makes the next FLY update switch to CHEER.
                    hasSuccess = true;
                }
            }

            if (bossSuccess)
            {
                hasSuccess = true;
            }

            if (!IsDead())
            {
                collTestTimer -= frameTime.GetStep();

                sightTimer.update(frameTime);
                if (sightTimer.isReady())
                {
                    checkPlayerSight();
                    sightTimer.reset();
                }

                // Check repair status
                if (!doAttack )
                {
                    // Repair mode ends when there is no boss, or the boss is dead or airborne.
                    if (bossToFix == null)
                    {
                        doAttack = true;
                    }
                    else if (bossToFix.IsDead() || !bossToFix.onGround)
                    {
                        doAttack = true;
                    }
                }
                else
                {
                    // A repair-capable chimputee returns to repair once the boss is back on the
                    // ground and alive. If the boss reports no thruster to fix (-1), it keeps
                    // attacking.
                    if (didRepair)
                    {
                        if (bossToFix != null)
                        {
                            if (bossToFix.onGround && !bossToFix.IsDead())
                            {
                                doAttack = false;
                                thrusterToFix = bossToFix.getThrusterToFix();
                                if (thrusterToFix == -1)
                                    doAttack = true;
                            }
                        }
                    }
                }

                if (collTestTimer < 0)
                {
                    collTestTimer = collTestTime;
                    CollTest();
                }

                // While attacking, it faces the hero every frame, overriding any facing set
                // elsewhere. In repair mode heroTargetPos tracks the thruster instead.
                if (doAttack)
                {
                    if (objToAttack != null)
                    {
                        heroTargetPos = objToAttack.Pos;
                        if (heroTargetPos.X < Pos.X)
                        {
                            FacingDirX = -1;
                        }
                        else
                        {
                            FacingDirX = 1;
                        }
                    }
                }
                else
                {
                    if (bossToFix != null)
                    {
                        heroTargetPos = bossToFix.getThrusterPos(thrusterToFix);
                    }
                }
            }

            // Advances even while dying, so state timing keeps running through DIE.
            stateTime += frameTime.GetStep();

            groundInfo.GroundTimer += frameTime.GetStep();

            switch (state)
            {
                // INIT lasts one update, so PostLoad's setup is done before the first HOVER entry.
                case STATES.INIT:
                    CurrentState = STATES.HOVER;
                    break;

                case STATES.CHEER:
                    // While cheering near a boss, it drifts toward the boss at 80% of flySpeed. It
                    // leaves for FLY when the cheer animation ends.
                    if (bossToFix != null)
                    {
                        Vector2 dir = bossToFix.Pos - pos;
                        dir.Normalize();
                        vel = dir * flySpeed * .8f;
                    }

                    if (AnimDone())
                    {
                        hasSuccess = false;
                        CurrentState = STATES.FLY;
                    }
                    break;

                case STATES.HOVER:
                    // When attacking, it waits out travelTime, then swipes within meleeDist or
                    // shoots farther away. Without sight it keeps hovering. In repair mode it
                    // swipes within 90 units of targetPos, otherwise picks a new destination.
                    if (doAttack)
                    {
                        if (stateTime > travelTime)
                        {
                            if (hasSight && objToAttack != null)
                            {
                                if ((Pos - objToAttack.Pos).Length() < meleeDist)
                                {
                                    CurrentState = STATES.SWIPE;
                                }
                                else
                                {
                                    CurrentState = STATES.SHOOT;
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((targetPos - Pos).Length() < 1.5f * thrusterRad)
                        {
                            CurrentState = STATES.SWIPE;
                        }
                        else
                        {
                            PickFlyDestination();
                            CurrentState = STATES.FLY;
                        }
                    }
                    break;

                case STATES.SHOOT:
                    // Fires once, on the update where the layered animation passes shootFrame.
                    // When the layer finishes, a new destination is picked.
                    if (JustPastLayeredFrame(shootFrame))
                    {
                        // Fire the shot
                        FireShot(newThreadIndex);
                    }
                    if (AnimDoneLayered())
                    {
                        PickFlyDestination();
                        CurrentState = STATES.FLY;
                    }
                    break;

                case STATES.HIT:
                    // After the flinch, FLY resumes with whatever velocity was already set.
                    if (AnimDone())
                    {
                        CurrentState = STATES.FLY;
                    }
                    break;

                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = STATES.FLY;
                    }
                    break;

                case STATES.FLY:
                    chooseFlyAnim();

                    // Cheering takes priority over flying. When attacking, FLY ends in HOVER once
                    // travelTime passes, and HOVER's entry zeroes the velocity.
                    if (hasSuccess)
                    {
                        CurrentState = STATES.CHEER;
                    }
                    else if (doAttack)
                    {
                        if (stateTime > travelTime)
                        {
                            CurrentState = STATES.HOVER;
                        }
                    }
                    else
                    {
                        // In repair mode a new destination is picked when time runs out or the
                        // chimputee has nearly stopped (speed under 0.01). PickFlyDestination does
                        // not re-enter FLY here because the state is already FLY.
                        if (stateTime > travelTime || vel.Length() < 0.01f)
                        {
                            PickFlyDestination();
                        }
                        if ((targetPos - Pos).Length() < thrusterRad * 1.5f)
                        {
                            CurrentState = STATES.SWIPE;
                        }
                    }
                    break;

                case STATES.SWIPE:
                    // Damage is dealt once per swing, on the update that passes swipeFrame, to
                    // heroes inside the swipe box.
                    if (doAttack)
                    {
                        if (JustPastFrame(swipeFrame))
                        {
                            PlaySound("swish");
                            Vector2 swipeHitPos = new Vector2(facingDirX * swipeOfsX, swipeOfsY) + pos;
                            AttackDamageFull(swipeHitPos, swipeWidth, swipeHeight, swipeDamage, CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
                        }
                    }
                    else
                    {
                        // In repair mode the swing throws sparks away from the thruster.
                        // repairThruster returns the next thruster to fix, and -1 ends repair
                        // mode.
                        if (JustPastFrame(swipeFrame))
                        {
                            Vector2 hitPos = Pos;
                            Vector2 dir = Pos - bossToFix.getThrusterPos(thrusterToFix);
                            dir.Normalize();
                            Vector2 sprinkleSize = new Vector2(1.5f, 1.5f);
                            SparkNormal.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, hitPos, .6f, dir, sprinkleSize, true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, hitPos, .3f, dir, sprinkleSize, true, Color.White);

                            if (!doAttack && thrusterToFix > -1)
                            {
                                thrusterToFix = bossToFix.repairThruster(thrusterToFix);
                            }

                            if (thrusterToFix == -1)
                            {
                                doAttack = true;
                            }
                        }
                    }

                    // After the swing, an attacker hovers; a repairer picks its next destination.
                    if (AnimDone())
                    {
                        if (doAttack)
                        {
                            CurrentState = STATES.HOVER;
                        }
                        else
                        {
                            PickFlyDestination();
                            CurrentState = STATES.FLY;
                        }
                    }
                    break;

                case STATES.DIE:
                    // The explosion waits for the death animation. DEAD then calls Die().
                    if (AnimDone())
                    {
                        MakeExplosion(newThreadIndex);
                        CurrentState = STATES.DEAD;
                    }
                    break;

                // Entered from DamageHit for close explosions and chainsaw kills; it skips the
                // death animation and explodes in the same update.
                case STATES.EXPLODE_DEAD:
                    CurrentState = STATES.DEAD;
                    MakeExplosion(newThreadIndex);
                    break;
            }

            // Collision extents are gathered after movement and state changes, so they match this
            // frame's pose.
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// Restarts an animation only when it differs from the current one, so calling it each
        /// frame does not reset playback. Forward means vel.X has the same sign as FacingDirX. For
        /// example, vel.X 0.15 facing 1 plays forward, and facing -1 plays backward.
        /// </summary>
        public void chooseFlyAnim()
        {
            if (Math.Abs(vel.X) < diffFlyAnimThresh)
            {
                if (CurrentAnimIndex() != (int)ANIMS.IDLE)
                {
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else if (vel.X * FacingDirX > 0)
            {
                if (CurrentAnimIndex() != (int)ANIMS.FORWARD_FLY)
                {
                    PlayAnim((int)ANIMS.FORWARD_FLY, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
            else
            {
                if (CurrentAnimIndex() != (int)ANIMS.BACKWARD_FLY)
                {
                    PlayAnim((int)ANIMS.BACKWARD_FLY, AnimBlend.defaultBlendTime, playSpeed);
                }
            }
        }

        #region Make Explosion
        /// <summary>
        /// Spawns the banana explosion, credited to Maker or to this chimputee when Maker is null,
        /// plus blood effects. Bone chunks are launched only when gore is allowed.
        /// </summary>
        public void MakeExplosion(int newThreadIndex)
        {
            PlaySound("ExplosionBanana");
            Vector2 rand = MathHelp.RandVector2(level.Rand, 1);
            Vector2 newVel = MathHelp.RandVector2(level.Rand, 1);
            newVel = Vector2.Zero;

            GameObj useMaker = Maker;
            if (useMaker == null)
            {
                useMaker = this;
            }
            BananaExplosion.MakeBananaExplosionDuringGame(pos + rand, useMaker, newVel, newThreadIndex);

            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, .3f, Vector2.UnitY, new Vector2(1, 1), 0);
            BloodSpew.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, Pos, 2 * (float)Math.PI, Vector2.UnitY, new Vector2(1.4f, 1.4f), 1, 0);

            // Add chunks        
            if (vel == Vector2.Zero)
            {
                vel = Vector2.UnitY;
            }
            vel = new Vector2(vel.X * .2f, vel.Y * .2f + 1);
            if (MidGame.allowGoreChunks)
            {
                BoneChunks.LaunchGroupSpread(4, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, vel + Vector2.UnitY, new Vector2(.6f, .6f), 1, .5f, 5, .5f, Color.White);
            }
        }

        /// <summary>
        /// Lets other code trigger a cheer; it takes effect at the next FLY update.
        /// </summary>
        public void reportSuccess()
        {
            hasSuccess = true;
        }

        /// <summary>
        /// Non-positive damage and hits while invincible return false and change nothing. Otherwise
        /// health drops by DamageMod(amount) and the chimputee is pushed along -dir, where dir
        /// points from hitColl (or from this chimputee) to the hit point.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            if (damage.amount <= 0) return false;

            Vector2 dir = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                dir = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                dir = damage.hitPos - Pos;
            }
            dir.Normalize();

            if (!invincible)
            {
                base.DamageHit(damage);

                if (MidGame.videoCaptureModeOn)
                {
                }
                else
                    health -= DamageMod(damage.amount);

                effectVel += -dir * hitKnockBack * damage.amount;

                // dead is set on entering DIE, so a chimputee already dying is not sent into a
                // death state again. Close explosions (under gibExplodeDistance) and chainsaw hits
                // gib it at once, while other lethal hits play the death animation.
                if (health <= 0 && !dead)
                {
                    StandardDamageEffects(this, damage.hitPos, dir, 1);
                    health = 0;

                    if ((damage.style == DamageInfo.Style.EXPLOSION && Vector2.Distance(damage.hitPos, Pos) < gibExplodeDistance) || damage.style == DamageInfo.Style.CHAINSAW)
                    {
                        CurrentState = STATES.EXPLODE_DEAD;
                    }
                    else
                    {
                        CurrentState = STATES.DIE;
                    }

                    return true;
                }
                else
                {
                    // A surviving chimputee retargets its attacker and accumulates damage. A full
                    // tracker gives KNOCK_BACK; otherwise it flinches in HIT unless a HIT or
                    // KNOCK_BACK is already running, which would restart.
                    SetObjToAttack(damage.damager);

                    knockbackTracker.addDamage(damage.amount);
                    if (knockbackTracker.isReady())
                    {
                        CurrentState = STATES.KNOCK_BACK;
                    }
                    else
                        // Change to hit animation, but only if we're not already in a hit animation (or knockback)
                        if (state != STATES.HIT && state != STATES.KNOCK_BACK)
                    {
                        CurrentState = STATES.HIT;
                    }

                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Called when spawned into the game.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool doIntro)
        {
            // Spawns in attack mode with full health, no boss and zero velocity, starting in CHEER
            // for an intro and HOVER otherwise. Reset runs before the state is set, so the entry
            // action is not undone.
            manyList = newManyList;

            Reset();

            if (doIntro)
            {
                CurrentState = STATES.CHEER;
            }
            else
            {
                CurrentState = STATES.HOVER;
            }

            Pos = newPos;
            vel = Vector2.Zero;

            health = healthMax;
            dead = false;
            Angle = 0;
            CollOn = true;

            RefreshSkel(newThreadIndex);
            lastPos = Vector2.Zero;

            objToAttack = GetHero();
            doAttack = true;
            didRepair = false;

            thrusterToFix = -1;
            bossToFix = null;

            objToAttack = GetHero();

        }

        /// <summary>
        /// Repair variant: it spawns without intro, then a false newDoAttack puts it in repair mode
        /// and marks it repair-capable. After the boss takes off and it resumes attacking, Update
        /// returns it to repair when the boss lands.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, bool newDoAttack, GorillaBoss newBoss, int thruster, int newThreadIndex)
        {

            SpawnInGameplay(newManyList, newPos, Vector2.Zero, newThreadIndex, false);

            doAttack = newDoAttack;
            didRepair = !newDoAttack;
            bossToFix = newBoss;
            thrusterToFix = thruster;
        }
        #endregion

        #region ObjList
        public static ManyList ObjListAccess
        {
            get
            {
                return objList;
            }
        }
        /// <summary>
        /// Static pool shared by all chimputees; 20 are pre-made on first use.
        /// </summary>
        static ManyList objList = null;
        static int preMakeObjList = 20;
        /// <summary>
        /// Builds the pool only once per level. DieAll marks every pre-made object free so GetNew
        /// can hand them out.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();
                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
        }
        /// <summary>
        /// Uses a free pooled object when there is one; otherwise it spawns a new chimputee after
        /// obj in the layer and registers it in the pool.
        /// </summary>
        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            Chimputee new_obj = (Chimputee)objList.GetNew();

            // Spawn new object if none are available on the object list
            if (new_obj == null)
            {
                new_obj = (Chimputee)GameObj.SpawnObj("CloudberryKingdom.Chimputee", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.AFTER_OBJ);
                new_obj.ManyNode = objList.AddNewObj(new_obj);
                new_obj.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            new_obj.Maker = obj;
        }
        /// <summary>
        /// objList is nulled before LevelDestroyStatic is called, so that call's own destroyObjList
        /// finds no list and returns.
        /// </summary>
        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;

                Chimputee.LevelDestroyStatic();
            }
        }
        #endregion

        #region Sounds
        /// <summary>
        /// Each sound override plays the base sound and then a monkey-specific one. The walk sound
        /// adds nothing.
        /// </summary>
        public override void playDeathSound()
        {
            base.playDeathSound();
            PlaySound("Monkeydie");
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
            PlaySound("Monkeysight");
        }
        #endregion

        /// <summary>
        /// Uses the base instant-death handling without the chimputee's death states.
        /// </summary>
        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }

        #region Savable

        /// <summary>
        /// Writes thrusterToFix after the base data. QuickLoad must read it back in the same order.
        /// </summary>
        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);

            GameObj.write(fs, thrusterToFix);
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);

            // lastPos is not saved, so it restarts at zero after a load.
            lastPos = Vector2.Zero;

            GameObj.read(sr, ref thrusterToFix);
        }
        #endregion
    }
}
