/*
 * A pooled enemy projectile that flies along a direction, bounces off or stops at what it hits,
 * and takes damage itself. Fire resets health, velocity, facing and collision and enters FLY. Each
 * Update in FLY moves the shot, line-tests the path it just covered, and then damages skeleton
 * objects, bounces off most surfaces or hits flat ones. It goes to HIT when struck down, when it
 * damages something, or when its damage kills it. The dead flag, set only when the HIT animation
 * ends or the fly time runs out, is what IsDead reports, so the pool can reuse the shot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// A bullet that is shot by a flyer monster.
    /// </summary>
    public class FlyerShot : EnemyShot
    {

        public enum ANIMS 
        { 
            FLY,
			GETHIT_LAYER,
			HIT,
		};

        public enum STATES
        {
			FLY,
			HIT,
        };
        static float playSpeed = 1.0f;

        static float healthMax = 1.0f;
        float health = 1.0f;
        bool dead = false;

        static float hitAngleRand = 0.8f;
        static float hitScaleAdd = 0.3f;
        static float hitScaleBase = 0.8f;
        
        static int startRange = 10;
        static float startOffset = 25.0f;
        public static float gravity = -0.0f;
        static float bounceDamp = .8f;
        static float wallNormalDot = .5f;

		public override int CurrentState
		{
			set
			{
				base.CurrentState = value;

				switch (currentState)
				{
						case (int)STATES.FLY:
						PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);
                        // Random.Next's upper bound is exclusive, so the shot starts on a random
                        // frame from 1 to FrameEnd - 2, which keeps shots fired together from
                        // animating in lockstep.
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
						break;
					case (int)STATES.HIT:
						// Collision is switched off on entering HIT, so a shot that is already
						// playing its hit animation cannot be hit or collide again.
						CollOn = false;
						PlayAnim((int)ANIMS.HIT, 0.0f, 1.5f);
						break;
				}
			}
		}

		/// <summary>Set members of a object.  May load sprites and animations here</summary>
		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);

			gameplayName = "shots\\flyershot";
			damageAmount = 1.0f;
			damageStyle = DamageInfo.Style.BULLET;
			flySpeed = .7f;
            flyTime = 3000.0f; // 3 seconds then delete.
        }


        public override bool IsDead()
        {
            return dead;
        }

        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {

			// Next(-10, 10) gives -10 to 9 on each axis, plus 25 units along newDir; for newDir
			// (1, 0) the change is 15 to 34 on X and -10 to 9 on Y.
			Vector2 posChange = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
			Pos += posChange;
            
			CurrentState = (int)STATES.FLY;
            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
			vel = newDir;
            health = healthMax;
            dead = false;
            Angle = MathHelp.VectorToAng(vel);
            CollOn = true;
            // The shot takes its size from the object that made it.
            UniformScale = maker.UniformScale;
		}


        /// <summary>Called during pre input phase. </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float dtime = frameTime.GetStep();
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:
                    Vector2 dpos = Pos;
                    // With gravity at zero this line has no effect; a nonzero value would curve
                    // the path downward over the fly time.
                    vel.Y += gravity * frameTime.GetStep();
                    // The owner's velocity is added only to the movement, so Angle on the next
                    // line follows the shot's own velocity.
                    Pos += (vel + ownerVel) * dtime;
                    Angle = MathHelp.VectorToAng(vel);

                    Vector2 newPos = Pos;
                    // The scratch hit data is indexed by the update thread, so shots updated on
                    // different threads do not write into the same record.
                    CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];

                    collShared.generalCollHit.Reset();
                    // Testing the segment from the old to the new position catches thin objects
                    // that one frame's step would otherwise jump over.
                    if (bulletColl && level.LineCollFull(this, attackCollFlags, dpos, newPos, collShared.generalCollHit))
                    {
                        GameObj collHit = collShared.generalCollHit.gameObj;

                        collShared.damageInfo.Setup(damageAmount, collShared.generalCollHit.pos, collShared.generalCollHit.normal, collShared.generalCollHit.collNode, damageStyle, this);

                        Vector2 change = collShared.generalCollHit.pos - newPos;
                        // Moves the shot back to the exact point of contact instead of leaving it
                        // past the surface.
                        Pos = pos + change;

                        if (collHit is SamSkelObj)
                        {
                            collHit.DamageHit(collShared.damageInfo);
                            // The hit effect faces along the surface normal, turned by a random
                            // amount from -0.4 to 0.4, and its scale is 0.8 to 1.1.
                            Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - 0.5 * hitAngleRand);
                            UniformScale = (float)(hitScaleAdd * level.Rand.NextDouble() + hitScaleBase);
                            CurrentState = (int)STATES.HIT;
                        }
                        else  // wall bounce
                        {
                            Vector2 normal = collShared.generalCollHit.normal;
                            if ( normal != Vector2.Zero)
                            {
                                normal.Normalize();
                            }
                            else
                            {
                                normal = MathHelp.RandVector2Norm(level.Rand);
                            }

                            // The shot bounces unless the normal has Y of at least 0.5 and X of at
                            // most 0.5 in size; a normal of (0, 1) damages and ends the shot,
                            // while (1, 0) or (0, -1) bounces it with 80 percent of its speed.
                            if (Math.Abs( normal.X ) > wallNormalDot || normal.Y < wallNormalDot)
                            {
                                vel = bounceDamp * MathHelp.ReflectVector(vel, normal);
                            }
                            else
                            {
                                collHit.DamageHit(collShared.damageInfo);
                                Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - 0.5 * hitAngleRand);
                                UniformScale = (float)(hitScaleAdd * level.Rand.NextDouble() + hitScaleBase);
                                CurrentState = (int)STATES.HIT;
                            }
                        }
                        // Returning here skips GatherCollExtents for the frame of the hit.
                        return;
                    }
                    else if ( currentStateTime > flyTime)
                    {
                        // flyTime is 3000, so a shot that touches nothing is removed after 3000
                        // units of state time.
                        dead = true;
                        Die();
                        return;
                    }

                    break;
                case (int)STATES.HIT:
                    if (AnimDone())
                    {
                        dead = true;
                        Die();
                        return;
                    }
                    break;
            }

            GatherCollExtents(newThreadIndex);
		}

		public override bool DamageHit(DamageInfo damage)
		{
            // Zero or negative damage is refused and returns false before any effect or knockback.
            if (damage.amount <= 0)
                return false;

            Vector2 normal = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                normal = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                normal = damage.hitPos - pos; 
            }
            normal.Normalize();

            base.DamageHit(damage);
			if (MidGame.videoCaptureModeOn)
			{
				// Don't do damage.
			}
			else
				health -= Enemy.DamageMod(damage.amount);

            // The dead check keeps a shot that is already finished from replaying the death
            // effects.
            if (health <= 0 && !dead)
			{
				Enemy.StandardDamageEffects(this, damage.hitPos, normal, 1.0f);
				health = 0f;
				CurrentState = (int)STATES.HIT;
                return true;
			}

			PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

            // The surviving shot is knocked away from whatever damaged it by reflecting its
            // velocity about that direction and keeping 80 percent of the speed.
            Vector2 v = pos - damage.damager.Pos;
            if (v != Vector2.Zero)
            {
                v.Normalize();
            }
            else
            {
                v = MathHelp.RandVector2Norm(level.Rand);
            }
            vel = bounceDamp * MathHelp.ReflectVector(vel, v);
            return true;
		}
    }
}
