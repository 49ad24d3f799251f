/*
 * Runs an enemy projectile drawn from a static pool shared by every FireCrackerShot. SpawnObjList
 * fills the pool once. Fire resets a pooled shot and sets its velocity, angle and a zoom-dependent
 * scale. Update moves it in a straight line and line-tests the path it covered this frame. Fence
 * hits go to BounceShot, ordinary hits reflect it up to bounceMax times, and SamSkelObj hits or
 * the final ordinary hit deal damage and switch to HIT, which ends the shot on its next Update.
 * LevelDestroyStatic empties the pool so the next SpawnObjList rebuilds it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    //! Firecracker shot.  Flies straight, bounces off surfaces a few times.  Can do physical impact damage.
    public class FireCrackerShot : EnemyShot
    {
        /// <summary>
        /// FLY moves and collision-tests every frame; HIT is a one-frame state whose Update branch
        /// kills the shot.
        /// </summary>
        public enum STATES
        {
            FLY,
            HIT,
        }

        /// <summary>
        /// All three values map to clip index 0, so flight, hit-layer and death animations share
        /// one clip.
        /// </summary>
        public enum ANIMS
        {
            FLY = 0,
            GETHIT_LAYER = 0,
  

            DIE = 0,
        }

        /// <summary>
        /// The base setter runs first so currentState already holds the new value for the switch.
        /// </summary>
        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0f, 1f);

                        // Random.Next excludes its upper bound, so the start frame lies in
                        // 1..FrameEnd-2; with FrameEnd 10, Next(1, 9) gives a frame from 1 to 8,
                        // so pooled shots don't animate in step.
                        currentClipData.frameNum = level.Rand.Next(1,
                            currentClipData.animClip.FrameEnd - 1);
                        break;

                    case (int)STATES.HIT:
                        // Entering HIT turns collision off before the death clip plays at 1.5
                        // speed.
                        CollOn = false;
                        PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                        break;
                }
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            gameplayName = "shots\\Rocketer_shot";
            drawNodeName = "shots\\Rocketer_shot";

            damageAmount = 5;
            damageStyle = DamageInfo.Style.BULLET;

            // flyTime is compared with currentStateTime in Update; a FLY shot older than 10000
            // dies without hitting anything.
            flyTime = 10000;

            flySpeed = .4f;   
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }



        public override bool IsDead()
        {
            return dead;
        }

        public static ManyList ObjListAccess
        {
            get
            { return objList; }
        }

        /// <summary>
        /// The pool is built only while objList is null: 20 shots are spawned, then DieAll frees
        /// them all for GetNew. Later calls do nothing until LevelDestroyStatic clears the list.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i <= preMakeObjList - 1; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
        }


        static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // GetNew and AddNewObj work on the static objList, while newManyList only becomes the
            // shot's ManyListAccess, so callers pass objList itself.
            FireCrackerShot newObj = (FireCrackerShot)objList.GetNew();

            if (newObj == null)
            {

                newObj = (FireCrackerShot)GameObj.SpawnObj("GameClasses.FireCrackerShot", obj, obj, obj.Pos, 0f,
                    obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
             
                newObj.UniformScale = SoldierBase.bomberScale*2;

                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;

                // The assert checks the maker object's DepthFull, not the new shot's.
                obj.ASSERT(obj.DepthFull == 0,
                    "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }

            // Maker is assigned on both the reused and the freshly spawned path.
            newObj.Maker = obj;
        }

        public static void LevelDestroyStatic()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }


        //! Virtual method called when shots created.  Set position and angle of shot here.
        public override void Fire(
            ManyList newManyList, 
            Vector2 newPos,
            int newFaceX, 
            int newFaceY, 
            Vector2 newDir,
            int newThreadIndex)
        {
            Vector2 offsetAmount = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
            Pos = Pos;


            // Entering FLY re-randomizes the animation frame. Clearing bounceCount gives each
            // reuse from the pool a full bounceMax of 3 bounces.
            CurrentState = (int)STATES.FLY;
            bounceCount = 0;
 	        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
            //Facing direction in 2d (left or right?)
            FacingDirX = newFaceX;

            // After normalizing, the speed equals flySpeed (0.4) whatever the length of newDir.
            newDir.Normalize();
            vel = newDir * flySpeed ;



            // Pooled shots keep health and dead from their previous flight, so both are reset
            // here.
            health = healthMax;
            dead = false;

            Angle = MathHelp.VectorToAng(vel);

            // Below zoom 1.30 the scale grows linearly as zoom falls: zoom 0.9 gives 0.4 + 0.5 ×
            // 0.4 = 0.6; at 1.30 and above it stays 0.4.
            float zoom = MidGameAccess.camInfo.Zoom;
            float bigZoom = 1.30f;
            float smallScale = .4f;
            if (zoom < bigZoom)
            {
                UniformScale = smallScale + .5f * (bigZoom - zoom);
            }
            else
            {
                UniformScale = smallScale;
            }



            // Left-facing shots use the mirrored angle -angle + π. Update repeats this after every
            // angle recompute.
            if (facingDirX < 0)
            {
                Angle = -angle + MathHelper.Pi;
            }

            // The shot's own collision stays off; its hits come from the line test in Update.
            CollOn = false;
        }

 

        //! Perform update in which the shot flies straight.
        //! It bounces off surfaces until the bounce limit is reached, then hits.
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float moveAmount = frameTime.GetStep();

            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:
                    // startPos is the start of this frame's test segment, and lastPos is where a
                    // bounced shot is put back.
                    Vector2 startPos = Pos;

                    lastPos = Pos;
                    Pos += vel * moveAmount;
                    // The angle is recomputed from vel every frame, so it follows reflections.
                    Angle = MathHelp.VectorToAng(vel);

                    if (facingDirX < 0)
                    {
                        Angle = -angle + MathHelper.Pi;
                    }


                    Vector2 endPos = Pos;
                    // This is per-thread scratch collision data indexed by updateThreadIndex;
                    // Reset clears the previous frame's hit.
                    CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];
                    shared.generalCollHit.Reset();

                    // Only runs when Shot.bulletColl is set; it tests the segment moved this frame
                    // against attackCollFlags.
                    if (Shot.bulletColl && level.LineCollFull(this, attackCollFlags, startPos, endPos,
                        shared.generalCollHit))
                    {
                        if ((shared.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        {
                            // Fence nodes skip damage setup, sparks and sound here; the step
                            // continues into the flyTime check.
                            BounceShot(ref shared, moveAmount);
                        }
                        else
                        {


                            //Setup damage info
                            shared.damageInfo.Setup(damageAmount, shared.generalCollHit.pos,
                                shared.generalCollHit.normal,
                                shared.generalCollHit.collNode, damageStyle, this);

                            //Correct the position.
                            Vector2 dif = shared.generalCollHit.pos - endPos;
                            // Adding hit.pos - endPos to the current position places the shot
                            // exactly on the hit point.
                            Pos = pos + dif;
                            GameObj hitObj = shared.generalCollHit.gameObj;
                            // A SamSkelObj takes damage at once whatever the bounce count, and the
                            // return skips sparks, decal and sound.
                            if (hitObj is SamSkelObj)
                            {
                                hitObj.DamageHit(shared.damageInfo);

                                CurrentState = (int)STATES.HIT;

                                return;
                            }


                            Vector2 normal = shared.generalCollHit.normal;
                            if (normal != Vector2.Zero)
                            {
                                normal.Normalize();
                            }
                            else
                            {
                                // A zero normal is replaced with a random unit vector so the
                                // reflection stays defined.
                                normal = MathHelp.RandVector2Norm(level.Rand);
                            }

                            // bounceCount goes 0→1→2→3 on the first three ordinary hits; the
                            // fourth finds 3 < 3 false and damages instead.
                            if (bounceCount < bounceMax)
                            {
                                bounceCount++;
                                vel = ReflectVector(vel, normal);
                                // Going back to lastPos keeps the reflected shot on the near side
                                // of the surface.
                                Pos = lastPos;
                            }
                            else
                            {
                                hitObj.DamageHit(shared.damageInfo);

                                // The angle comes from the raw hit normal plus a random offset in
                                // [-0.4, 0.4), half of hitAngleRand on each side.
                                Angle = MathHelp.VectorToAng(shared.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - .5f * hitAngleRand);
                                CurrentState = (int)STATES.HIT;
                            }

                            // Sparks launch on every ordinary hit, whether it is a bounce or the
                            // final hit.
                            SparkNormal.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, 
            shared.generalCollHit.pos,
                0.5f, shared.generalCollHit.normal, Vector2.One, true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, shared.generalCollHit.pos,
            0.3f, shared.generalCollHit.normal, Vector2.One, true, Color.White);

                            // bounceCount is read after the increment, so a third bounce (2→3)
                            // also leaves a hole. The hole is placed only on EnvObj hits with a
                            // nonzero normal and a material other than Concrete.
                            if (shared.generalCollHit.gameObj is EnvObj && bounceCount >= bounceMax && 
                                shared.generalCollHit.normal != Vector2.Zero &&
                                shared.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.Concrete)
                            {
                                BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, 
            shared.generalCollHit.pos,
            -MathHelp.VectorToAng(shared.generalCollHit.normal) + (float)Math.PI / 2,
            new Vector2(1.5f, 1.5f), Color.White);

                            }

                            PlaySound("shotHit");

                            return;
                        }
                    }

                    // The timeout is checked only on frames without an ordinary hit, since those
                    // return early.
                    if (currentStateTime > flyTime)
                    {
                        dead = true;
                        Die();
                        return;
                    }


                    break;

                // Any Update that finds the shot in HIT marks it dead and calls Die, returning
                // before GatherCollExtents.
                case (int)STATES.HIT:
                    AnimDone();
                    {
                        dead = true;
                        Die();
                        return;
                    }
            }

            // Collision extents are gathered only on paths that don't return earlier.
            GatherCollExtents(newThreadIndex);
        }

        //! Reflects a vector about a surface normal.
        public static Vector2 ReflectVector(Vector2 incident, Vector2 normal)
        {
            // Computes r = i − 2n(i·n), which mirrors i only when n is unit length. With i =
            // (1,−1) and n = (0,1): i·n = −1, so r = (1,−1) + (0,2) = (1,1).
            Vector2 reflected = incident - 2f * normal * Vector2.Dot(incident, normal);
            return reflected;
        }

        #region Damage related methods

        //! Virtual method for doing damage.  Sets various variables, and kills if necessary.
        //! (version is a bit different from parent class).
        public override bool DamageHit(DamageInfo damage)
        {
            // Zero or negative damage changes nothing and reports false.
            if (damage.amount <= 0)
            {
                return false;
            }

            // vel2D points from the hit collider's position, or the shot's own position, to the
            // hit point; it aims the death effects.
            Vector2 vel2D = Vector2.UnitY;

            if (damage.hitColl != null)
            {
                vel2D = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                vel2D = damage.hitPos - Pos;
            }

            vel2D.Normalize();

            base.DamageHit(damage);

            // In video capture mode, health is never reduced.
            if (MidGame.videoCaptureModeOn)
            {
            }
            else
                health -= Enemy.DamageMod(damage.amount);

            // The !dead check keeps an already-dead shot from re-entering HIT.
            if (health <= 0 && !dead)
            {
                Enemy.StandardDamageEffects(this, damage.hitPos, vel2D, 1f);
                health = 0;

                CurrentState = (int)STATES.HIT;
                return true;
            }
            else
            {
                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER,
                    AnimBlend.defaultBlendTime,
                    playSpeed);

                // Each non-fatal hit multiplies speed by 0.8: 0.4 → 0.32 → 0.256.
                vel = damageDamp * vel;

                return true;
            }
        }

        #endregion

        #region General Fields

        /// <summary>
        /// Fire resets health to healthMax (10), so this initial 3 only matters before the first
        /// Fire.
        /// </summary>
        private float health = 3;
        private bool dead = false;

        protected int bounceCount = 0;
        Vector2 lastPos = Vector2.Zero;
        #endregion

        #region Constants

        const float playSpeed = 2f;

        const float healthMax = 10f;
        const float hitAngleRand = .8f;
        const int startRange = 10;
        const float startOffset = 25f;
        

        public static float gravity = -.001f;

        const float damageDamp = 0.8f;
        const int bounceMax = 3;


        #endregion

        #region Static Fields

        /// <summary>
        /// One pool is shared by every FireCrackerShot and is rebuilt per level through
        /// SpawnObjList and LevelDestroyStatic.
        /// </summary>
        static ManyList objList = null;

        /// <summary>
        /// Number of shots built into the pool on first SpawnObjList.
        /// </summary>
        const int preMakeObjList = 20;

        #endregion


    }
}
