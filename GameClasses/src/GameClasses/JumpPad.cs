/*
 * A pooled hero projectile that flies in an arc, sticks to the first ground or wall it hits, and
 * becomes a pad the hero can bounce on. The CurrentState setter is the one place that switches
 * collision and starts each state's animation. Update drives the FLY, DEPLOY, READY, SHUT_DOWN and
 * IN_HERO cycle, calling Die on reaching IN_HERO. SpawnShotList must run during load before pooled
 * pads can be fired. CloseDown ends a live pad on a sword hit, a lost attachment or a
 * sliding-ground hit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class Jumppad : HeroShot
    {
        /// <summary>
        /// IN_HERO is the idle state: the pad has no collision and is not drawn.
        /// </summary>
        public enum STATES
        {
            IN_HERO,
            FLY,
            DEPLOY,
            READY,
            SHUT_DOWN
        }
        public enum ANIMS
        {
            FLY,
            DEPLOY,
            READY,
            BOUNCE,
            CLOSE,
        }
        public static ManyList shotList = null;
        private static int preMakeShotList = 5;
        private AttachInfo attachInfo = new AttachInfo();
        private bool attachValid = false;
        /// <summary>
        /// Hit flag bits. Descending flight also tests the jumpthrough bit 128, so the pad can land
        /// on one-way surfaces only while moving down. Rising flight tests only bit 64.
        /// </summary>
        static int jumpthroughFlags = 128;
        int upHitFlags = 64;             // used to detect when we hit the ground while flying
        int downHitFlags = 64 | jumpthroughFlags;       // use to hit the ground while flying down
        /// <summary>
        /// Velocity change per hero-scaled step. Negative Y pulls the pad down, and maxSpeed caps
        /// the falling speed at 1.5 per step.
        /// </summary>
        static Vector2 gravity = new Vector2(0.0f, -.005f);
        static float jumpPadScale = 0.25f;
        /// <summary>
        /// Distance the pad is set off the hit surface along the normal.
        /// </summary>
        static float wallPushDist = 2;
        static float maxSpeed = -1.5f;
        /// <summary>
        /// Length of the collision probe reaching ahead of the pad along its direction of travel.
        /// </summary>
        static float downTestLen = 20;

        private Vector2 hitSurfaceNormal;

        /// <summary>
        /// Setting a state here also sets collision and the animation, so assign CurrentState
        /// rather than currentState. Only DEPLOY and READY are collidable.
        /// </summary>
        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    case (int)STATES.IN_HERO:
                        CollOn = false;
                        break;
                    case (int)STATES.FLY:
                        CollOn = false;
                        PlayAnim((int)ANIMS.FLY, 0, 1);
                        break;
                    case (int)STATES.DEPLOY:
                        CollOn = true;
                        PlayAnim((int)ANIMS.DEPLOY, AnimBlend.defaultBlendTime, 1);
                        PlaySound("JumppadAttach");
                        break;
                    case (int)STATES.READY:
                        CollOn = true;
                        PlayAnim((int)ANIMS.READY, AnimBlend.defaultBlendTime, 1);
                        break;
                    case (int)STATES.SHUT_DOWN:
                        CollOn = false;
                        // The close animation plays at speed 1.5; Update waits for it to finish
                        // before parking the pad.
                        PlayAnim((int)ANIMS.CLOSE, AnimBlend.defaultBlendTime, 1.5f);
                        break;
                }
            }
        }

        public Vector2 SurfaceNormal
        {
            get { return hitSurfaceNormal; }
            set { hitSurfaceNormal = value; }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            gameplayName = "hero\\jumppad";
            damageAmount = 1;
            damageStyle = DamageInfo.Style.BULLET;
            flySpeed = 1.3f;
            flyTime = 3000;
        }

        public override void PostLoad()
        {
            base.PostLoad();
            A_U = true;
            SetAlwaysUpdateLayers(true);
        }

        public static void SpawnShotList(HeroObj obj, GameLayer useLayer)  // call this during load before creating levels, to spawn the pool of objects
        {
            if (shotList == null)
            {
                shotList = new ManyList();
                for (int i = 0; i < preMakeShotList; i++)
                    SpawnShot(shotList, obj, useLayer);
                // Frees every prebuilt pad so Fire can take them from the list.
                shotList.DieAll();
            }
        }
        private static void SpawnShot(ManyList newManyList, HeroObj obj, GameLayer useLayer)
        {
            // A new pad is spawned only when the list has no free one, and only then is it linked
            // into the list and given its hero owner. Maker is set in both cases.
            Jumppad newShot = (Jumppad)shotList.GetNew();

            if (newShot == null)
            {
                // had to make a new one
                newShot = (Jumppad)GameObj.SpawnObj("GameClasses.Jumppad", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
                newShot.ManyNode = shotList.AddNewObj(newShot);
                newShot.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
                newShot.HeroOwner = obj;
            }
            newShot.Maker = obj;
        }

        public override void ExitedUpdateRange()
        {
        }

        /// <summary>
        /// The guard stops a pad that is already closing or parked from restarting the close
        /// animation.
        /// </summary>
        public void CloseDown()
        {
            if (currentState != (int)STATES.SHUT_DOWN && currentState != (int)STATES.IN_HERO)
                CurrentState = (int)STATES.SHUT_DOWN;
        }

        public void JumpedOn()
        {
            PlayAnim((int)ANIMS.BOUNCE, AnimBlend.defaultBlendTime, 1);
            PlaySound("JumppadJump");
        }

        /// <summary>
        /// When X is greater than zero the angle follows the velocity; otherwise π is added,
        /// turning it half a circle.
        /// </summary>
        private void CalcAngle()
        {
            if ((vel.X) > 0)
                Angle = MathHelp.VectorToAng(vel);
            else
                Angle = MathHelp.VectorToAng(vel) + (float)Math.PI;
        }
        

        /// <summary>
        /// Starts a flight. Velocity is flySpeed along newDir, AddOwnerVelocity adds the owner's
        /// velocity, the scale becomes 0.25, and any previous attachment is dropped.
        /// </summary>
        public void Fire(ManyList newManyList, Vector2 newPos, Vector2 newDir, int newThreadIndex)
        {
            base.Fire(newManyList, newPos, 1, 1, newDir, newThreadIndex);
            CurrentState = (int)STATES.FLY;

            vel = flySpeed * newDir;
            CalcAngle();
            AddOwnerVelocity();

            UniformScale = jumpPadScale;
            RefreshSkel(newThreadIndex);
            attachValid = false;
        }

        /// <summary>
        /// Only a DamageVolume damager closes the pad, and only in READY. The method always returns
        /// false.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            if (damage.damager != null)
                if (damage.damager is DamageVolume)                                    // got hit by a sword
                    if (currentState == (int)STATES.READY)
                    {
                        CloseDown();
                    }
            return false;
        }

        public void SetNewAttach(GameObj newAttachObj)
        {
            // attachValid records whether a joint on the hit object could be picked by distance;
            // Update follows the attachment only when it is true.
            attachValid = attachInfo.NewAttachJointByDistance(pos, newAttachObj, pos);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float stepHeroMod = frameTime.GetStepHeroMod();

            base.Update(frameTime, newThreadIndex);

            // The attachment is updated every frame. Its offset carries the pad along with the
            // object it stuck to, and a READY pad closes once the attachment stops supplying a
            // position.
            Vector2 attachPosOffset = attachInfo.Update(frameTime);
            if (attachValid)
            {
                if (attachInfo.UseAttachPos())
                {
                    Pos = pos + attachPosOffset;
                }
                else if (currentState == (int)STATES.READY)
                {
                    CloseDown();
                }
            }

            switch ((STATES)currentState)
            {
                case STATES.IN_HERO:
                    break;


                case STATES.FLY:
                    {
                        Vector2 oldPos = Pos;

                        // With stepHeroMod 1, a velocity of (1.3, 0) becomes (1.3, -0.005). Once
                        // vel.Y would drop below -1.5 it is held at -1.5.
                        vel += gravity * stepHeroMod;

                        if (vel.Y < maxSpeed)
                        {
                            vel.Y = maxSpeed;
                        }

                        CalcAngle();

                        // The owner's velocity is added to the movement but never to vel, so it
                        // does not affect gravity, the angle or the probe direction.
                        Pos = Pos + (vel + ownerVel) * stepHeroMod;

                        // check for the ground
                        Vector2 newNormal = new Vector2(vel.X, vel.Y);
                        // A zero velocity cannot be normalized, so no ground test is made in that
                        // frame.
                        if (newNormal != Vector2.Zero)
                        {
                            newNormal.Normalize();

                            // The probe runs from the position before this step's move to 20 units
                            // past the new position, so a surface crossed during the move is still
                            // found.
                            Vector2 lookPos = Pos + (newNormal * downTestLen);
                            CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];
                            shared.generalCollHit.Reset();
                            int hitFlags;
                            if (vel.Y > 0)
                            {
                                hitFlags = upHitFlags;
                            }
                            else
                            {
                                hitFlags = downHitFlags;
                            }
                            debugDraw.DrawLine(oldPos, lookPos, Vector3.UnitY);
                            if (level.LineCollFull(this, hitFlags, oldPos, lookPos, shared.generalCollHit))
                            {
                                // A hit on a surface with bit 64 is always accepted. Other hits
                                // matching the down flags count only when the probe did not start
                                // inside the surface.
                                if ((shared.generalCollHit.collNode.HitFlags & upHitFlags) != 0 || ((shared.generalCollHit.collNode.HitFlags & downHitFlags) != 0 && shared.generalCollHit.startInside == false))
                                {
                                    // hit ground of some thing
                                    GameObj hitObj = (GameObj)shared.generalCollHit.gameObj;
                                    if (hitObj != null)
                                    {
                                        if (hitObj is SlidingGround)
                                        {
                                            // Pads never stick to sliding ground and close
                                            // instead. The break leaves the switch, which skips
                                            // this frame's flight timeout check but still gathers
                                            // collision extents.
                                            CloseDown();
                                            break;
                                        }
                                    }
                                    
                                    // not a sliding ground so
                                    shared.damageInfo.Setup(damageAmount, shared.generalCollHit.pos, shared.generalCollHit.normal, shared.generalCollHit.collNode, damageStyle, this);

                                    Vector2 hitPos = shared.generalCollHit.pos;
                                    Vector2 hitNormal = shared.generalCollHit.normal;
                                    CollNode.HitMaterialEnum hitMaterial = shared.generalCollHit.collNode.HitMaterial;

                                   // hit the ground
                                    if (hitObj != null && hitObj.IsDead() == false)
                                    {
                                        hitObj.DamageHit(shared.damageInfo);
                                    }
                                    FacingDirX = 1;
                                    // Sets the pad wallPushDist off the surface: a hit at (100,
                                    // 50) with normal (0, 1) puts the pad at (100, 52).
                                    Pos = hitPos + hitNormal * wallPushDist;       // fly agaist wall
                                    SetNewAttach(shared.generalCollHit.HitObj);
                                    if (shared.generalCollHit.normal != Vector2.Zero)
                                    {
                                        // Turns the pad relative to the surface normal. If the
                                        // normal is zero, the current angle is converted into the
                                        // stored surface normal instead.
                                        Angle = MathHelp.VectorToAng(hitNormal) + 1.5f * (float)Math.PI;
                                        hitSurfaceNormal = hitNormal;
                                    }
                                    else
                                    {
                                        hitSurfaceNormal = MathHelp.AngToVector(angle);
                                    }
                                    CurrentState = (int)STATES.DEPLOY;
                                    // Enemies and Tangerine material get a blood effect,
                                    // GroundSticky gets nothing, and every other surface gets a
                                    // dust puff.
                                    if (hitObj is Enemy ||
                                        hitMaterial == CollNode.HitMaterialEnum.Tangerine)
                                    {
                                        // bounce of enemeis
                                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, shared.generalCollHit.pos, .3f, shared.generalCollHit.normal, Vector2.One, 0);
                                    }
                                    else if (hitMaterial != CollNode.HitMaterialEnum.GroundSticky)
                                    {
                                        DustPuff.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, shared.generalCollHit.pos, 1.5f, shared.generalCollHit.normal, Vector2.One, 1.0f, .5f, true, Color.White);
                                    }
                                    // Returning on the landing frame skips the timeout check and
                                    // GatherCollExtents.
                                    return;
                                }
                            }
                        }

                        // A pad that flies longer than flyTime without landing shuts down.
                        if (currentStateTime > flyTime)
                        {
                            CurrentState = (int)STATES.SHUT_DOWN;
                            return;
                        }
                    }
                    break;

                case STATES.DEPLOY:
                    if (AnimDone())
                    {
                        CurrentState = (int)STATES.READY;
                    }
                    break;

                // READY replays its animation whenever it ends, so the animation loops until
                // something closes the pad.
                case STATES.READY:
                    if (AnimDone())
                    {
                        PlayAnim((int)ANIMS.READY, AnimBlend.defaultBlendTime, 1);
                    }
                    break;

                case STATES.SHUT_DOWN:
                    if (AnimDone())
                    {
                        CurrentState = (int)STATES.IN_HERO;
                        // Once the close animation ends, the pad is left in IN_HERO, so it is
                        // neither drawn nor collidable when Die runs.
                        Die();
                    }
                    break;
            }
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// Pads in IN_HERO are skipped entirely.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            if (currentState != (int)STATES.IN_HERO)
                base.Draw(graphics, ddraw, camInfo);
        }
    }
}
