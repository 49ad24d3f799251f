/*
 * Drives a ground-bound melee enemy with a state machine. The CurrentState setter runs the entry
 * actions for each state: animation, velocity, sounds and death bookkeeping. Update applies
 * gravity, moves the body, runs CollTest on a timer and advances the current state. CheckAttack
 * chooses between jumping, swiping and running toward the target, and DamageHit picks the reaction
 * or death state. PostLoad prepares level-placed instances and SpawnInGameplay re-initializes one
 * at a new position. The shared static gnarrLiveCount goes up on spawn and down on the first
 * transition into a death state.
 */
using System;

using Microsoft.Xna.Framework;

using System.IO;

namespace Game
{
    /// <summary>
    /// Base class for Gnarr style enemies
    /// </summary>
    public class GnarrBase : Enemy
    {
        /// <summary>
        /// Resolved in PostLoad by passing triggerLink to ConnectObj. When it is found, the enemy
        /// waits hidden in TRIGGER_WAIT until the volume's isActive returns true.
        /// </summary>
        private GameObj triggerVol = null;
        /// <summary>
        /// Editor link whose backing field starts at -1. Only a non-null ConnectObj result for it
        /// puts the enemy into TRIGGER_WAIT.
        /// </summary>
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get {
                return triggerLink;
            }
            set {
                triggerLink = value;
            }
        }
        protected int triggerLink = -1;

		static public int gnarrLiveMax = 20;
		/// <summary>
		/// Incremented in SpawnInGameplay and decremented once per death, because the `dead` flag
		/// guards every decrement in the setter.
		/// </summary>
		static public int gnarrLiveCount = 0;
        /// <summary>
        /// Set in PostLoad to 180 plus an offset from Rand.Next(-10, 10). CollTest scales it by
        /// UniformScale, so 180 at scale 0.3 gives a 54-unit vertical probe.
        /// </summary>
        protected float footDownTestLen = 0;
        static float footDownTestLenBase = 180f;
        /// <summary>
        /// Side probe length, also scaled by UniformScale (70 * 0.3 = 21 units). PostLoad uses it
        /// unscaled by UniformScale for turnAroundRangeX.
        /// </summary>
        static float forwardTestLen = 70f;
        /// <summary>
        /// Larger swipe trigger window, checked only while in RUN.
        /// </summary>
        static float swipeTestDistanceX = 100;
        static float swipeTestDistanceY = 100;

        /// <summary>
        /// PostLoad sets playSpeed to playSpeedBase plus a random share of playSpeedAdd, giving 1.5
        /// up to 1.7. Run, swipe and knockback play at playSpeed, while stand and fall clips use
        /// playSpeedDef. playSpeed also stretches the attack-check interval.
        /// </summary>
        protected float playSpeedAdd = 0.2f;
        protected float playSpeedBase = 1.5f;
        protected float playSpeed = 1.3f;
        protected float playSpeedDef = 1.3f;

        /// <summary>
        /// Compared against groundInfo.GroundTimer, which Update advances by the frame step. It
        /// decides both whether a landing plays FALL_RECOVER and when an unsupported enemy starts
        /// falling.
        /// </summary>
        static float realFallTime = 150; // time until actual falling state is entered
        static public int footDownTestLenVar = 5;

        /// <summary>
        /// Swipe damage box. Its centre sits swipeOfsX ahead in the facing direction and swipeOfsY
        /// above pos. CheckAttack starts a swipe within 40 + 0.5 * 80 - 2 = 78 units horizontally.
        /// </summary>
        static float swipeWidth = 80;
        static float swipeHeight = 120;
        static float swipeOfsX = 40;
        static float swipeOfsY = 40;
        /// <summary>
        /// Animation frames at which the swipe deals damage, so one swipe can hit twice.
        /// </summary>
        static float swipeFrame = 6;
        static float swipeFrame2 = 12;
        static float swipeDamage = 5;
        /// <summary>
        /// Time spent in POST_SWIPE, measured by stateTime, before returning to STAND.
        /// </summary>
        static float postDiveRecoverTime = 1000;
        /// <summary>
        /// Interval between ground/wall tests while grounded. In FALLING, JUMP_UP_PAD and
        /// DIE_FALLING the timer is not refilled, so CollTest runs every update.
        /// </summary>
        static float collTestTime = 50;
        /// <summary>
        /// Multiplied by playSpeed when CheckAttack rearms its timer. For example, 1.6 * 200 = 320.
        /// </summary>
        static float checkAttackTime = 200;

        private float collTestTimer = 0;
        /// <summary>
        /// Starts at 200, so a fresh instance waits one interval before its first attack decision.
        /// </summary>
        private float checkAttackTimer = 200;

        /// <summary>
        /// Applied through UniformScale in PostLoad. It scales both collision probes.
        /// </summary>
        public static float gnarrScale = 0.3f;
        
        /// <summary>
        /// Gates both the jump-to-target and swipe decisions in CheckAttack.
        /// </summary>
        protected bool canSwipe = true;

        /// <summary>
        /// Set when a damage volume on the ceiling kills the enemy, or when a DIE_FALLING body hits
        /// a damage volume while moving up. It selects the ceiling death clip and the corpse hit
        /// flags, and QuickSave persists it.
        /// </summary>
        private bool diedOnCeiling = false;

        /// <summary>
        /// Joint indices whose nodes RemoveBlood adjusts.
        /// </summary>
        private static int bloodRedJoint1 = 252;
        private static int bloodRedJoint2 = 253;

        static public float purgeDist = 800;

        /// <summary>
        /// Counts updates spent in DEAD_VISIBLE. On the fifth such update (count 5 &gt; updateMax
        /// 4) the corpse moves to DEAD_VISIBLE_NO_COLLISION. SpawnInGameplay resets it.
        /// </summary>
        int updateCount = 0;
        static int updateMax = 4;

        /// <summary>
        /// AnimClip indexes
        /// </summary>
		enum ANIMS
		{
			/// <summary>
			/// Values are cast to int and passed to PlayAnim and PlayLayeredAnim as clip indexes,
			/// so their order matters.
			/// </summary>
			STAND = 0,
			RUN,
			SWIPE,
			KNOCKBACK,
			FALL, //4
            FALL_RECOVER,
            GETHIT_LAYER, //6
            DIE, //7
            DIE_JUMPTHROUGH, //8
            DIE_JUMPTHROUGH_2, //9
            DIE_CEILING, //10
            FALLING_DEAD // 11
		};
        /// <summary>
        /// Sets up the names and health of this enemy.
        /// </summary>
		public override void Initialize(Level newLevel, Vector2 startPos, string objName) {
			// The base initialization runs first, then the names and healthMax are overridden.
			// PostLoad and SpawnInGameplay later copy healthMax into health.
			base.Initialize(newLevel, startPos, objName);

			drawNodeName = "";
			gameplayName = "monsters\\gnarr_female";
			healthMax = 8;
		}

        /// <summary>
        /// The object that will attacked, eg., the nearest player/human.
        /// </summary>
        protected GameObj targetAttackObj = null;
        /// <summary>
        /// The setter first looks at the outgoing state, then stores the new one and applies its
        /// entry actions. Assigning the current state again replays those entry actions, which is
        /// why CheckAttack only sets RUN when not already running.
        /// </summary>
        public override STATES CurrentState
        {
            get
            {
                return state;
            }
            set
            {
                float blend = AnimBlend.defaultBlendTime;
                // CurrentState still returns the outgoing state here because `state` is assigned
                // afterwards. Leaving FALLING or SWIPE shortens the blend to 50, and leaving
                // TRIGGER_WAIT re-enables drawing and collision. The shortened blend only reaches
                // the STAND, TRIGGER_WAIT, POST_SWIPE and RUN entries.
                switch (CurrentState)
                {
                    case STATES.FALLING:
                    case STATES.SWIPE:
                        blend = 50;
                        break;
                    case STATES.TRIGGER_WAIT:
                        DrawOn = true;
                        CollOn = true;
                        break;
                }
				state = value;
				// Every state change restarts stateTime, so timed states like POST_SWIPE and
				// JUMP_UP_PAD count from their own entry.
				stateTime = 0;
				switch (state)
				{
					case STATES.STAND:
                        vel = Vector2.Zero;
						PlayAnim((int)ANIMS.STAND, blend, playSpeedDef);
						break;
                    case STATES.TRIGGER_WAIT:
                        vel = Vector2.Zero;
                        // Hidden and non-colliding until the trigger fires. The first switch above
                        // restores both flags on exit.
                        DrawOn = false;
                        CollOn = false;
                        PlayAnim((int)ANIMS.STAND, blend, playSpeedDef);
                        break;
                    case STATES.POST_SWIPE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.STAND, blend, playSpeedDef);
						playFireSound();
						break;
					case STATES.FALLING:
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
						break;
					case STATES.FALL_RECOVER:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.FALL_RECOVER, AnimBlend.defaultBlendTime, playSpeedDef);
						break;
					case STATES.RUN:
                        // Walk speed is recomputed on every RUN entry, so a turn or new target
                        // direction is taken into account.
                        CalcWalkSpeed();
                        PlayAnim((int)ANIMS.RUN, blend, playSpeed);
						break;
                    case STATES.JUMP_UP_PAD:
                        PlayAnim((int)ANIMS.FALL, AnimBlend.defaultBlendTime, playSpeedDef);
						break;
					case STATES.SWIPE:
                        // Cleared so the didDamage check after AttackDamageFull in Update reflects
                        // this swipe only.
                        didDamage = false;
                        vel.X = 0;
                        PlayAnim((int)ANIMS.SWIPE, AnimBlend.defaultBlendTime, playSpeed);
						playWoundSound();
						break;
					case STATES.KNOCK_BACK:
                        vel.X = 0;
						// Restarts the damage accumulation that DamageHit uses to decide on the
						// next knockback.
						knockbackTracker.reset();
						playWoundSound();
						PlayAnim((int)ANIMS.KNOCKBACK, AnimBlend.defaultBlendTime, playSpeed);
						break;
                    case STATES.DIE_FALLING:
                        // A dying enemy can pass through several of these states (for example
                        // DIE_FALLING, then DIE, then DEAD_VISIBLE). The `dead` flag makes the
                        // live count drop and the kill count register only on the first one.
                        if (!dead)
                        {
                            gnarrLiveCount--;
                            dead = true;
                            KillCountAchievementRegister();
                        }
                        PlayAnim((int)ANIMS.FALLING_DEAD, AnimBlend.defaultBlendTime, playSpeedDef);
                        health = 0;
                        break;
                    case STATES.DEAD_VISIBLE:
                        if (!dead)
                        {
                            gnarrLiveCount--;
                            dead = true;
                        }
                        SetDeadHitFlags();
                        break;
                    case STATES.DEAD:
                        if (!dead)
                        {
                            gnarrLiveCount--;
                            dead = true;
                        }
                        break;
                    case STATES.EXPLODE_DEAD:
                        // Registered without the `dead` guard. The following DEAD state then sets
                        // `dead` and decrements the live count.
                        KillCountAchievementRegister();
                        break;
                    case STATES.DIE:
                        if (!dead)
                        {
                            gnarrLiveCount--;
                            dead = true;
                            KillCountAchievementRegister();
                        }
                        // Randomized clip speed between 0.5 and 0.75. For example, NextDouble 0.4
                        // gives 0.6.
                        float dieSpeed = 0.5f + (float)level.Rand.NextDouble() * 0.25f;
                        // Deaths from a damage volume, or while standing on a jump-through
                        // platform or on another enemy, use the alternate death clips. Among
                        // these, diedOnCeiling selects the ceiling clip and otherwise a coin flip
                        // picks one of two jump-through clips.
                        if (killedByDamageVolume || (groundInfo.groundObj != null && (groundInfo.OnJumpThrough() || groundInfo.OnEnemy())))
                        {
                            if (diedOnCeiling)
                            {
                                PlayAnim((int)ANIMS.DIE_CEILING, 0, dieSpeed);
                                HeroObj.gnarrCeilCount++;
                                // Checked with equality, so the achievement call happens when the
                                // shared ceiling-kill counter reaches exactly 10.
                                if (HeroObj.gnarrCeilCount == 10)
                                {
                                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_CEILING_SLAUGHTER);
                                }
                            }
                            else {
                                if (level.Rand.Next(2) == 0)
                                {
                                    PlayAnim((int)ANIMS.DIE_JUMPTHROUGH, 0, dieSpeed);
                                }
                                else 
                                {
                                    PlayAnim((int)ANIMS.DIE_JUMPTHROUGH_2, 0, dieSpeed);
                                }
                            }
                        }
                        else
                        {
                            PlayAnim((int)ANIMS.DIE, 0, dieSpeed);
                        }
                        playDeathSound();
                        health = 0;
                        vel = Vector2.Zero;
                        // bodyTimer drives the alpha fade in Update once the death clip ends, for
                        // bodies that fade on death.
                        bodyTimer.reset();
                        break;
                }
			}
		}

        /// <summary>
        /// Prepares a level-placed instance. It sets scale and health and randomizes playSpeed,
        /// walkSpeed and footDownTestLen so a group does not move in lockstep. The INIT state makes
        /// the first Update switch to STAND, unless a trigger volume is linked, in which case the
        /// enemy starts in TRIGGER_WAIT.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();
            UniformScale = gnarrScale;
            health = healthMax;
            playSpeed = playSpeedBase + (float)level.Rand.NextDouble() * playSpeedAdd;
            CurrentState = STATES.INIT;
            // Starts grounded against no object, with UnitY as the surface normal.
            NewGround(null, Vector2.Zero, Vector2.UnitY, true, 0);
            CollOn = true;
            jumpSpeedX = 0.15f;
            walkSpeed = 0.2f;
            walkSpeedBase = HeroObj.walkSpeedDef + 0.03f;
            walkSpeedAdd = 0.01f;
            // Overwrites the 0.2 assigned above with the hero's default walk speed plus 0.03, plus
            // up to 0.01 more at random.
            walkSpeed = walkSpeedAdd * (float)level.Rand.NextDouble() + walkSpeedBase;
            footDownTestLen = footDownTestLenBase + LevelAccess.Rand.Next(-footDownTestLenVar * 2, footDownTestLenVar * 2);
            fadesOnDeath = false;
            oldPos = Pos;
            triggerVol = ConnectObj(triggerLink);
            if (triggerVol != null)
            {
                CurrentState = STATES.TRIGGER_WAIT;
            }
            objToAttack = GetHero();
            // Abs keeps the range positive whatever the sign of scale.X.
            turnAroundRangeX = Math.Abs(forwardTestLen * scale.X);
        }

        /// <summary>
        /// Increments the hero's shared kill counter. The equality test makes the achievement call
        /// happen when the count reaches exactly 50.
        /// </summary>
        void KillCountAchievementRegister()
        {
            HeroObj.gnarrCount++;
            if (HeroObj.gnarrCount == 50)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_GNAAR_BODYS_FOOL);
            }
        }

        /// <summary>
        /// Remove blood from dying
        /// </summary>
        protected void RemoveBlood()
        {
			// For any blood type other than RED, sets the alpha of the two joints to -2.
			if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
			{
				((AnimNode)GetJoint(bloodRedJoint1)).Alpha = -2;
				((AnimNode)GetJoint(bloodRedJoint2)).Alpha = -2;
			}
        }

        /// <summary>
        /// Chooses the corpse hit-flag override by diedOnCeiling. Entering DEAD_VISIBLE calls it,
        /// and so does a non-fading DIE once its clip passes frame 2.
        /// </summary>
        protected void SetDeadHitFlags()
        {
            if (diedOnCeiling)
            {
                HitFlagsOverride = 160;
            }
            else
            {
                HitFlagsOverride = 128;
            }
        }
        /// <summary>
        /// Spawn this enemy
        /// </summary>
        public virtual void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            // Re-initializes this instance at a new position and counts it as live. Reset runs
            // before any state is set, and the enemy starts in FALLING with ground cleared.
            // Per-life flags (diedOnCeiling, deadCollSet, updateCount) are cleared so death
            // handling starts fresh.
            gnarrLiveCount++;
            manyList = newManyList;

            Reset();
            HitFlagsOverride = 0x0;
            CurrentState = STATES.FALLING;
            ClearGround();
            // Set after ClearGround. Starting at realFallTime means any elapsed update puts
            // GroundTimer past the threshold CollTest compares against.
            groundInfo.GroundTimer = realFallTime;
            Pos = newPos;
            oldPos = Pos;
            vel = Vector2.Zero;
            health = healthMax;
            dead = false;
            Angle = 0;
			CollOn = true;

            // Rebuilds the skeleton for the update thread this spawn runs on.
            RefreshSkel(newThreadIndex);
			Alpha = 1;
            diedOnCeiling = false;
            deadCollSet = false;

            objToAttack = GetHero();
            
            updateCount = 0;
        }

        /// <summary>
        /// Zero pushes are ignored, and so are pushes to corpses in DEAD_VISIBLE or EXPLODE_DEAD.
        /// Only a grounded enemy is affected: it is lifted off into FALLING, or into DIE_FALLING if
        /// IsDead reports it dead, then the push is added. Airborne enemies keep their current
        /// velocity.
        /// </summary>
        public override void AddVelocity(Vector2 newVelocity)
        {
            if (state != STATES.DEAD_VISIBLE && 
                state != STATES.EXPLODE_DEAD && newVelocity != Vector2.Zero)
            {
                if (groundInfo.OnGround)
                {
                    if (IsDead())
                    {
                        CurrentState = STATES.DIE_FALLING;
                    }
                    else
                    {
                        CurrentState = STATES.FALLING;
                    }
                    ClearGround();
                    vel = vel + newVelocity;
                }
            }
        }

		/// <summary>
		/// Test to see what we collided with
		/// </summary>
        void CollTest()
        {
            // Each update thread has its own shared hit buffer, selected by updateThreadIndex.
            CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
			Vector2 oldPos = this.oldPos;
            // do a linecoll to test the ground
            int dir = (vel.Y > 0) ? 1 : -1;

			Vector2 gndTestPos = Pos;
            gndTestPos = Pos + dir * footDownTestLen * UniformScale * Vector2.UnitY;

            collShared.generalCollHit.Reset();
			debugDraw.DrawLine(oldPos, gndTestPos, Vector3.UnitZ);
            touchingSticky = false;
            bool groundTestEnd = true;
            // The line runs from last frame's position to the probe end, so it covers this frame's
            // movement plus the probe length.
            if (level.LineCollFull(this, envCollFlags, oldPos, gndTestPos, collShared.generalCollHit))
            {
                // only check to land on the platform if we are going down
                // if we decide to 'land' on ground, but we are actually much lower then we thought we would land, just move and ignore, that is what a dog would do thought, so we should play this type of AI as well
                if (checkForJumpPad(collShared))
                    return; // bump over pad positve jump

                // Other enemies count as ground. A one-sided platform counts only when the probe
                // did not start inside it and vertical speed is zero or downward.
                bool hitEnemy = (collShared.generalCollHit.HitObj is Enemy) && !collShared.generalCollHit.startInside;
                bool hitJumpthrough = (collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && !collShared.generalCollHit.startInside && (vel.Y <= 0);
                // Already inside a one-sided platform while grounded and not rising. Vertical
                // position and speed are restored, and landing logic is skipped.
                if ((collShared.generalCollHit.collNode.HitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0 && collShared.generalCollHit.startInside && (vel.Y <= 0) && groundInfo.OnGround)
                {
                    // we have probaly been pushed up through the jumpthrough
                    vel.Y = 0;
                    pos.Y = oldPos.Y;
                    groundTestEnd = false;
                }
                else if (collShared.generalCollHit.collNode != null && ((collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0 || hitEnemy || hitJumpthrough))
                {
                    groundTestEnd = false;
                    // this equals 0 only if the actual stop position is 1 unit below the thing we hit, just move up 1 unit and use that y

					collTestTimer = 0;
                    // Worked example for a downward probe: Pos.Y 100, probe length 54 and a hit at
                    // y 60. dif.Y = 14, so Pos.Y becomes 113, which leaves the probe end at 59.
                    // That is one unit under the surface, so the next probe still hits it.
                    Vector2 dif = collShared.generalCollHit.pos - gndTestPos;

                    // move out of stuff we hit, undoes the collided velocity
                    Pos = pos + dif - Vector2.UnitY;
                    vel.Y = 0;
                    // if a start was inside a solid, just reset position, assuming this floor is a good place to land
                    if (collShared.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }


                    // A hidden, waiting enemy is only positioned here. No landing states are
                    // applied.
                    if(state == STATES.TRIGGER_WAIT)
                    {
                        // bury guy, get out quick
                    }
                    else if (!groundInfo.OnGround || state == STATES.FALLING || state == STATES.FALLING_DEAD || state == STATES.DIE_FALLING)
                    {
                        if (dir < 0)
                        {
                            NewGround(collShared.generalCollHit.HitObj, collShared.generalCollHit.pos, collShared.generalCollHit.normal, true, collShared.generalCollHit.collNode.HitFlags);

                            if (IsDead())
                            {
                                if (state == STATES.DIE_FALLING)
                                {
                                    if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.DAMAGE_VOLUME)
                                    {
                                        killedByDamageVolume = true;
                                    }
                                    CurrentState = STATES.DIE;
                                }
                            }
                            else
                            {
                                // A long fall plays the recover clip. A short drop resumes running
                                // if there is horizontal speed, otherwise standing.
                                if (groundInfo.GroundTimer > realFallTime)
                                {
                                    CurrentState = STATES.FALL_RECOVER;
                                }
                                else
                                {
                                    if (vel.X != 0)
                                    {
                                        CurrentState = STATES.RUN;
                                    }
                                    else
                                    {
                                        CurrentState = STATES.STAND;
                                    }
                                }
                            }
                            // make some dust
                            if (groundInfo.hitMaterial == CollNode.HitMaterialEnum.DIRT)
                            {
                                DustPuff.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 2, Vector2.UnitY, new Vector2(0.6f, 0.6f), 1f, 0.5f, true, Color.White);
                            }
                        }
                        else
                        {
                            // Upward contact with a damage volume while DIE_FALLING kills the
                            // enemy on the ceiling. This is what later selects DIE_CEILING.
                            if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.DAMAGE_VOLUME)
                            {
                                if (state == STATES.DIE_FALLING)
                                {
                                    killedByDamageVolume = true;
                                    diedOnCeiling = true;
                                    CurrentState = STATES.DIE;
                                }
                            }
                        }
                    }
                    // Remembers the contact point and normal of the surface last stood on.
                    if (groundInfo.OnGround)
                    {
                        groundInfo.lastGroundPos = collShared.generalCollHit.pos;
                        groundInfo.lastGroundNormal = collShared.generalCollHit.normal;
                    }
                }
            }
            // Reached when the probe found nothing that counts as ground. Ground is dropped only
            // after GroundTimer exceeds realFallTime, which gives a grace period. If the ground
            // object is present, not yet Updated and not Deleted, the enemy stays on it until it
            // is farther away than U_D.
            if(groundTestEnd)
            {
                if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
                {
                    if (groundInfo.groundObj != null && !groundInfo.groundObj.Updated && !groundInfo.groundObj.Deleted)
                    {
                        if (Vector2.Distance(groundInfo.groundObj.Pos, Pos) > U_D)
                        {
                            ClearGround();
                            if (!IsDead())
                            {
                                if (state != STATES.FALLING && state != STATES.TRIGGER_WAIT)
                                {
                                    CurrentState = STATES.FALLING;
                                }
                            }
                        }
                    }
                    else
                    {
                        ClearGround();
                        if (!IsDead())
                        {
                            if (state != STATES.FALLING && state != STATES.TRIGGER_WAIT)
                            {
                                CurrentState = STATES.FALLING;
                            }
                        }
                    }
                }
            }

            // do a forward check to see if we go through a wall instead
            if (!IsDead() || state == STATES.DIE_FALLING)
            {
                oldPos = this.oldPos;
                dir = (vel.X > 0) ? 1 : -1;
                if(vel.X == 0)
                {
                    dir = facingDirX;
                }
                if (state == STATES.FALLING || state == STATES.DIE_FALLING)
                {
                    // While airborne and moving against the facing direction, the probe points
                    // backward. A hit there ends CollTest, so the forward probe is skipped for
                    // this update.
                    if ((vel.X > 0 && facingDirX < 0) || (vel.X < 0 && facingDirX > 0))
                    {
                        gndTestPos = Pos - forwardTestLen * facingDirX * UniformScale * Vector2.UnitX;
                        collShared.generalCollHit.Reset();
                        debugDraw.DrawLine(oldPos, gndTestPos, Vector3.UnitY);
                        if (level.LineCollFull(this, envSideCollFlags, oldPos, gndTestPos, collShared.generalCollHit))
                        {
                            if (collShared.generalCollHit.startInside)
                            {
                                Pos = oldPos;
                            }
                            if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                            {
                                collTestTimer = 0;
                                Vector2 dif = collShared.generalCollHit.pos - gndTestPos;
                                Pos = pos + dif;
                                vel.X = 0;
                            }
                            return;
                        }
                    }
                }
                // Forward probe of forwardTestLen * UniformScale, for example 21 units at scale
                // 0.3, in the facing direction.
                gndTestPos = Pos + forwardTestLen * facingDirX * UniformScale * Vector2.UnitX;
                collShared.generalCollHit.Reset();
                debugDraw.DrawLine(oldPos, gndTestPos, Vector3.UnitX);
                if (level.LineCollFull(this, envSideCollFlags, oldPos, gndTestPos, collShared.generalCollHit))
                {
                    if (collShared.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }
                    if (!collShared.generalCollHit.startInside && collShared.generalCollHit.collNode != null && (collShared.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                    {
                        collTestTimer = 0;
                        Vector2 dif = collShared.generalCollHit.pos - gndTestPos;
                        Pos = pos + dif;
                        // Velocity is stopped only when moving into the wall. A running enemy also
                        // turns around and recomputes its walk speed.
                        if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                        {
                            vel.X = 0;
                            if (state == STATES.RUN)
                            {
                                FacingDirX = -FacingDirX;
                                CalcWalkSpeed();
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Called every update while alive, before the state logic. It copies objToAttack into
		/// targetAttackObj.
		/// </summary>
		public virtual void FindAttackTarget()
		{
			targetAttackObj = objToAttack;
		}

        /// <summary>
        /// Makes a movement decision at most once per interval. For example, playSpeed 1.6 gives
        /// one decision every 320. The target needs line of sight, unless attackAwareTimer is still
        /// running after recent damage. If it is clearly higher up, on real ground and within
        /// jumpXRange, the enemy jumps. Otherwise it swipes when close, or else starts running
        /// toward the target.
        /// </summary>
        void CheckAttack(FrameTime frameTime)
        {
            checkAttackTimer -= frameTime.GetStep();
            if (checkAttackTimer <= 0)
            {
                // The timer is rearmed to a fixed value, not by adding to it, so an overrun step
                // does not carry over.
                checkAttackTimer = playSpeed * checkAttackTime;
            
                if (targetAttackObj != null && !targetAttackObj.Deleted && !targetAttackObj.IsDead())
                {
                    if (attackAwareTimer.GreaterThanZero() || LineOfSight(targetAttackObj.Pos))
                    {
                        // The sight sound plays only when sight is first gained.
                        if (!hasSight)
                        {
                            playSightSound();
                        }
                        hasSight = true;
                    }
                    else
                    {
                        hasSight = false;
                        // no sight, don't bother attacking
                        return;
                    }
                    
                    float distToAttack = Math.Abs(targetAttackObj.Pos.X - Pos.X);
                    float distInDir = (targetAttackObj.Pos.Y - Pos.Y);
                    float distVert = Math.Abs(distInDir);
                    
                    // turn to face target
                    if (targetAttackObj.Pos.X < pos.X && facingDirX > 0)
                    {
                        FacingDirX = -1;
                    }
                    else if (targetAttackObj.Pos.X > pos.X && facingDirX < 0)
                    {
                        FacingDirX = 1;
                    }

                    // Y grows upward here, so this tests whether the target stands more than
                    // belowJumpHeight above. jumpPadVel stores the launch velocity that
                    // JUMP_UP_PAD keeps applying horizontally.
                    if (canSwipe && (targetAttackObj.Pos.Y > belowJumpHeight + Pos.Y && targetAttackObj.GetGroundInfo().OnGround && !(targetAttackObj.GetGroundInfo().groundObj is Enemy) && groundInfo.groundObj != null && distToAttack < jumpXRange))
                    {
                        PlaySound("GnaarJump");
                        CurrentState = STATES.JUMP_UP_PAD;
                        ClearGround();
                        CalcJumpSpeed();
                        jumpPadVel = vel;
                    }
                    else
                    {
                        if (distToAttack < swipeOfsX + 0.5f * swipeWidth - 2.0f && distVert < swipeHeight && canSwipe)
                        {
                            // Returning skips the CalcWalkSpeed call below, since SWIPE has just
                            // zeroed horizontal velocity.
                            CurrentState = STATES.SWIPE;
                            return;
                        }
                        else if (state == STATES.RUN)
                        {
                            if (distToAttack < swipeTestDistanceX && distVert < swipeTestDistanceY && canSwipe)
                            {
                                CurrentState = STATES.SWIPE;
                                return;
                            }
                        }
                        else if (state != STATES.RUN)
                        {
                            CurrentState = STATES.RUN;
                        }
                    }
                    // Recalculated after the facing update above, so the run heads toward the
                    // target.
                    if (state == STATES.RUN)
                    {
                        CalcWalkSpeed();
                    }
                }
                else
                {
                    // A missing, deleted or dead target is replaced by the hero. No move is made
                    // until the next interval.
                    objToAttack = GetHero();
                    targetAttackObj = objToAttack;
                }
            }
        }
        /// <summary>
        /// Moves the enemy and updates its logical state, based on key times and events in animation
        /// </summary>
		public override void Update(FrameTime frameTime, int newThreadIndex) {
            // Exploding corpses request pooled blood before the base update runs.
            if (state == STATES.EXPLODE_DEAD)
            {
                BloodSplatRequestPool();
                makeBlood = true;
            }
			base.Update(frameTime, newThreadIndex);

            // Hidden corpses skip movement, collision, state logic and GatherCollExtents.
            if (state == STATES.DEAD_VISIBLE_NO_COLLISION)
            {
                return;
            }

			float deltaTime = frameTime.GetStep();

            if (!IsDead())
            {
				FindAttackTarget();

                // Only airborne states receive gravity. Grounded states rely on CollTest's
                // downward probe to keep them supported.
                if (state == STATES.JUMP_UP_PAD)
                {
                    vel = vel + frameTime.GetStep() * jumpPadGravityVec;
                }
                else if (CurrentState == STATES.JUMP_UP_PAD
                    || CurrentState == STATES.FALLING)
                {
                    vel = vel + frameTime.GetStep() * gravityVec;
                }
            }
            else if (state == STATES.DIE_FALLING)
            {
                vel = vel + frameTime.GetStep() * gravityVec;
            }
            // Caps downward speed: any vel.Y below maxFallSpeedY is raised to it.
            if (vel.Y < maxFallSpeedY)
            {
                vel.Y = maxFallSpeedY;
            }
            // Stored before integrating, so CollTest sweeps from last position to the new one.
            oldPos = Pos;
            Pos = pos + vel * frameTime.GetStep();

            if (!IsDead() || state == STATES.DIE_FALLING)
            {
                // When CollTest hits something it zeroes collTestTimer, so the following update
                // tests again straight away.
                collTestTimer -= deltaTime;
                if (collTestTimer < 0)
                {
                    if (state != STATES.FALLING && state != STATES.JUMP_UP_PAD && state != STATES.DIE_FALLING)
                    {
                        collTestTimer = collTestTime;
                    }
                    CollTest();
                }
            }

            // Advanced after any state change made in CollTest, so a newly entered state already
            // has one step of time.
            stateTime += deltaTime;
            groundInfo.GroundTimer += deltaTime;

            switch (state)
            {
                // Turns the load-time placeholder state into STAND on the first update.
                case STATES.INIT:
                    CurrentState = STATES.STAND;
                    break;
                
                case STATES.STAND:
					// During movies, standing enemies make no attack decisions, and this early
					// return also skips GatherCollExtents.
					if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
					{
						return;
					}

					CheckAttack(frameTime);
                    break;
                case STATES.TRIGGER_WAIT:
                    // PostLoad enters this state only after finding triggerVol. The transition to
                    // FALLING re-enables drawing and collision through the setter.
                    if (triggerVol.isActive())
                    {
                        PlaySpawnEffect();
                        CurrentState = STATES.FALLING;
                    }
                    break;
                case STATES.POST_SWIPE:
                    if (stateTime > postDiveRecoverTime)
                    {
						// Zeroing the timer makes the next CheckAttack decide immediately.
						checkAttackTimer = 0;
                        CurrentState = STATES.STAND;
                    }
                    break;
                case STATES.KNOCK_BACK:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;
                case STATES.FALL_RECOVER:
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;
                case STATES.RUN:
					CheckAttack(frameTime);
                    break;
                case STATES.JUMP_UP_PAD:
                    // Horizontal speed is pinned to the launch value for jumpPadLaunchTime, then
                    // normal FALLING gravity takes over.
                    vel.X = jumpPadVel.X;
                    if (stateTime > Enemy.jumpPadLaunchTime)
                    {
                        CurrentState = STATES.FALLING;
                    }
                    break;
                case STATES.SWIPE:
                    // The damage box is placed ahead in the facing direction. The punch sound
                    // plays only if that box reported damage to a hero.
                    if (JustPastFrame(swipeFrame) || JustPastFrame(swipeFrame2))
                    {
                        Vector2 damagePos = new Vector2(facingDirX * swipeOfsX, swipeOfsY) + pos;
                        AttackDamageFull(damagePos, swipeWidth, swipeHeight, DamageAttackAmount(swipeDamage), CollNode.ALL_HERO, DamageInfo.Style.CONTACT, newThreadIndex);
                        if (didDamage)
                        {
                            playFireSound();
                        }
                    }
                    if (AnimDone())
                    {
                        CurrentState = STATES.STAND;
                    }
                    break;
                case STATES.DEAD_VISIBLE:
                    updateCount++;
                    if (updateCount > updateMax)
                    {
                        CurrentState = STATES.DEAD_VISIBLE_NO_COLLISION;
                    }
                    break;
                case STATES.DIE:
                    // Runs once per death, guarded by deadCollSet. A fading body loses collision,
                    // while a lasting corpse gets its dead hit flags.
                    if (!deadCollSet && JustPastFrame(2.0f))
                    {
                        deadCollSet = true;
                        if (fadesOnDeath)
                        {
                            CollOn = false;
                        }
                        else
                        {
                            SetDeadHitFlags();
                        }
                    }
                    if (AnimDone())
                    {
                        // A fading body sets alpha to 1 minus bodyTimer progress, reaching 0 as
                        // the timer completes, then goes to DEAD. PostLoad turns fading off, so
                        // level-placed bodies stay as DEAD_VISIBLE corpses.
                        if (fadesOnDeath)
                        {
                            bodyTimer.update(frameTime.GetStep());
                            this.Alpha = 1.0f - bodyTimer.percentDone();
                            if (bodyTimer.isReady())
                            {
                                CurrentState = STATES.DEAD;
                            }
                        }
                        else
                        { 
                            CurrentState = STATES.DEAD_VISIBLE;
                        }
                    }
                    break;
                case STATES.DEAD:
                    CurrentState = STATES.DEAD_DELETED;
                    // takes care of case where Damage Volume kills the obj
                    if (!dead)
                    {
                        gnarrLiveCount--;
                    }
                    // Die runs after the state has been set to DEAD_DELETED.
                    Die();
                    break;
                // Lasts a single update. It plays the death sound, launches blood and bone
                // effects, then moves on to DEAD.
                case STATES.EXPLODE_DEAD:
                    playDeathSound();
                    CurrentState = STATES.DEAD;
                    // this should maybe only happen for player shots, not sure how to do that should not be too big a deal
                    BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 0.3f,
                        Vector2.UnitY, Vector2.One, 0);
                    BloodSpew.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, Pos, MathHelper.TwoPi,
                        Vector2.UnitY, new Vector2(2.8f, 2.8f), 1.0f, 0);

                    // A zero velocity is replaced with UnitY. Then the velocity is halved and 1 is
                    // added upward. For example, (2, -1) becomes (1, 0.5), and zero becomes (0,
                    // 1.5).
                    if (vel == Vector2.Zero)
                    {
                        vel = Vector2.UnitY;
                    }

                    vel = new Vector2(vel.X * 0.5f, vel.Y * 0.5f + 1);
                    if (MidGame.allowGoreChunks)
                    {
                        BoneChunks.LaunchGroupSpread(4, this, MidGameAccess, FxSparkLists.thisObj, Pos,
                            3.0f, vel + Vector2.UnitY, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 6, 0.5f, Color.White);
                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos,
                            3.0f, vel, new Vector2(0.8f, 0.8f), 1.0f, 0.5f, 7, 0.3f, Color.White);
                    }
                    break;
            }
			// Refreshes collision extents after all movement and state changes for this update.
			GatherCollExtents(newThreadIndex);
		}
        /// <summary>
        /// Takes damage and reacts to it with blood, knockback or death.
        /// </summary>
		public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage is ignored. The hit direction points from the hit collision
            // node, or else from the body centre, to the hit position.
            if (damage.amount <= 0) return false;
			
            Vector2 dir = Vector2.UnitY;
            if(damage.hitColl != null)
            {
                dir = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
            }
            else
            {
                dir = damage.hitPos - Pos;
            }
            dir.Normalize();
            if (!invincible)
            {
                // Health is checked after base.DamageHit to decide between a death state and a hit
                // reaction.
                base.DamageHit(damage);
                
                if (!MidGame.videoCaptureModeOn)
                {
                    // In video capture mode makeBlood keeps its previous value.
                    makeBlood = DamageReduceBloodCheck(damage.amount);
                }
                
                // Corpses do not react and the method returns false. For a living enemy the death
                // state is chosen in priority order: damage volume, then a close explosion or
                // chainsaw (gibbing), then airborne (falling death), then ground.
                if (!dead)
                {
                    BloodSplatRequestPool();
                    if (health <= 0)
                    {
                        killedByDamageVolume = (damage.damager is DamageVolume);
                        if (killedByDamageVolume)
                        {
                            DamageVolume damageVol = (DamageVolume)damage.damager;
                            BloodSpew.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0.5f, Vector2.UnitY, new Vector2(1.0f), 0.3f, 0);
                            BloodHit.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 0.8f, Vector2.UnitY, Vector2.One, 0);
                            PlaySound("Splat");
                            // The volume's ceiling flag later selects the DIE_CEILING clip and the
                            // ceiling hit flags.
                            diedOnCeiling = damageVol.IsOnCeiling;
                        }
                        Enemy.StandardDamageEffects(this, damage.hitPos, dir, 1.0f);
                        if (killedByDamageVolume)
                        {
                            CurrentState = STATES.DIE;
                        }
                        else if (damage.style == DamageInfo.Style.EXPLOSION && Vector2.Distance(damage.hitPos, this.Pos) < gibExplodeDistance)
                        {
                            CurrentState = STATES.EXPLODE_DEAD;
                        }
                        else if (damage.style == DamageInfo.Style.CHAINSAW)
                        {
                            PlaySound("Saw_Flesh");
                            CurrentState = STATES.EXPLODE_DEAD;
                        }
                        else if (!groundInfo.OnGround)
                        {
                            if (diedOnCeiling) // die on spot
                            {
                                CurrentState = STATES.DIE;
                            }
                            else
                            {
                                CurrentState = STATES.DIE_FALLING;
                            }
                        }
                        else
                        {
                            CurrentState = STATES.DIE;
                        }
                    }
                    else
                    {
                        // On survival the damager becomes the attack target. Resetting
                        // attackAwareTimer lets CheckAttack keep sight without line of sight for a
                        // while. Knockback triggers only when the accumulated damage is ready and
                        // the enemy is on the ground. The layered hit clip plays over whatever is
                        // running.
                        SetObjToAttack(damage.damager);
                        BloodSplatRequestDrips();

                        if (!(damage.damager is Shot) && makeBlood)
                        {
                            Enemy.StandardDamageEffects(this, damage.hitPos, dir, 1.0f);
                        }
                        attackAwareTimer.reset();
                        knockbackTracker.addDamage(damage.amount);
                        if (knockbackTracker.isReady() && groundInfo.OnGround)
                        {
                            CurrentState = STATES.KNOCK_BACK;
                        }
						PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);
                    }

                    // The push goes through AddVelocity, so it only moves a grounded enemy. A
                    // grounded enemy killed by a shotgun is moved from DIE to DIE_FALLING there
                    // when IsDead reports it dead.
                    if (damage.damager is ShotgunShot)
                    {
                        Vector2 dirVel = damage.damager.GetVelocity();
                        if (dirVel != Vector2.Zero)
                        {
                            dirVel.Normalize();
                            AddVelocity(0.7f * dirVel + new Vector2(0, 0.3f));
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each sound override calls the base version and then plays this enemy's own cue.
        /// </summary>
        public override void playDeathSound()
        {
            base.playDeathSound();
            PlaySound("GnaarDeath");
        }

        public override void playWalkSound()
        {
            base.playWalkSound();
        }

        public void playBiteSound()
        {
            PlaySound("GnaarBite");
        }

        public override void playWoundSound()
        {
            base.playWoundSound();
            PlaySound("GnaarWound");
        }

        /// <summary>
        /// Used on entering POST_SWIPE and when a swipe frame deals damage.
        /// </summary>
        public override void playFireSound()
        {
            base.playFireSound();
            PlaySound("GnaarPunch");
        }

        public override void playSightSound()
        {
            base.playSightSound();
            PlaySound("GnaarMumble");
        }

		/// <summary>
		/// Reads the two flags after the base data, in the same order QuickSave writes them. A
		/// hidden corpse is restored as DEAD_VISIBLE, so the setter reapplies its hit flags and
		/// Update hides it again once updateCount exceeds updateMax.
		/// </summary>
		public override void QuickLoad(BinaryReader sr)
		{
            base.QuickLoad(sr);
            diedOnCeiling = AnimNode.ReadBool(sr);
            deadCollSet = AnimNode.ReadBool(sr);
			if (state == STATES.DEAD_VISIBLE_NO_COLLISION)
			{
				CurrentState = STATES.DEAD_VISIBLE;
			}
        }

        /// <summary>
        /// Writes the flags as text lines via bool.ToString. Their order must stay in step with
        /// QuickLoad.
        /// </summary>
        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);
            AnimNode.AddTextLine(fs, diedOnCeiling.ToString());
            AnimNode.AddTextLine(fs, deadCollSet.ToString());
            
        }

        /// <summary>
        /// Delegates entirely to the shared instant-death handling.
        /// </summary>
        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }
    }
}
