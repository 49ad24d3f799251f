/*
 * Runs a pooled boss projectile. A static list of shots is built once, killed at once so the shots
 * sit idle, and handed out again by GetNew. Fire resets each shot's start offset, velocity, health
 * and collision flags. Update then moves it each frame and tests the travelled segment for hits:
 * fence hits bounce the shot, and other hits damage the struck object, play effects and switch to
 * HIT, which kills the shot on the next update. LevelDestroyStatic must clear the list so the next
 * level builds a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CloudberryKingdom
{
    public class FinalBossBootShot : EnemyShot
    {
        /// <summary>
        /// All three animation names map to clip 0, so flying, the hit layer and dying share one
        /// animation.
        /// </summary>
        public enum ANIMS { FLY = 0, GETHIT_LAYER = FLY, DIE = FLY }
        public enum STATES { FLY, HIT }

        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0, 1.5f);
                        // Starts the fly loop on a random frame from 1 to FrameEnd-2, because
                        // Next's upper bound is exclusive, so shots fired together don't animate
                        // in step.
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                        break;
                    case (int)STATES.HIT:
                        // Collision stays off in HIT, and Fire switches it back on when the pooled
                        // shot is reused.
                        CollOn = false;
                        
                        // Next(3) yields 0, 1 or 2, which picks one of the three flash colours.
                        int randNum = MidGame.Rand.Next(3);
                        Color[] Colors = { Color.Purple, Color.White, Color.DeepPink };
                        FlashObj.Launch(MidGameAccess, this, Pos, 2, 4, 400, 1f, Colors[randNum]);
                        PlayAnim((int)ANIMS.DIE, 0, 1.5f);
                        break;
                }
            }
        }

        static float playSpeed = 1.6f;
        /// <summary>
        /// Fire restores health to this value, so the initializer on the next line is overwritten
        /// each time a shot is fired.
        /// </summary>
        static float healthMax = 10;
        float health = 3;
        static float hitAngleRand = .8f;
        static int startRange = 10;
        static float startOffset = 25;
        public static float gravity = -0.001f;
        static float damageDamp = .8f;

        /// <summary>
        /// This is static, so the 0.5 set in Initialize applies to every shot's later Fire, and .2
        /// only holds until the first Initialize runs.
        /// </summary>
        static float flyVel = .2f;
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            this.gameplayName = @"shots\catshot_laser";
            this.drawNodeName = @"shots\catshot_laser";

            damageAmount = 5;
            damageStyle = DamageInfo.Style.BULLET;
            this.flySpeed = 3;
            this.flyTime = 3000;
            flyVel = 0.5f;
        }

        public override void PostLoad()
        {
            base.PostLoad();
            this.UniformScale = BiomechBase.biomechScale;

            Tint = new Vector3(1,.9f,.9f);
        }

        static ManyList objList = null;
        public static ManyList ObjListAccess { get { return objList; } }
        /// <summary>
        /// This many shots are built up front the first time the pool is created.
        /// </summary>
        static int preMakeObjList = 20;
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            // Add a bunch of new Shot objects to objList.
            if (objList == null)
            {
                objList = new ManyList();
                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                // Killing the new shots right away leaves them idle in the pool until GetNew hands
                // them out.
                objList.DieAll();
            }
        }

        static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // Spawn a new Shot object and add it to objList.
            FinalBossBootShot baseShot = (FinalBossBootShot)FinalBossBootShot.objList.GetNew();
            string assembly = GameObj.GetGameClassAssembly().FullName;
            if (baseShot == null)
            {
                baseShot = (FinalBossBootShot)FinalBossBootShot.SpawnObj("CloudberryKingdom.FinalBossBootShot", obj,
                    obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.AFTER_OBJ);
                baseShot.ManyNode = objList.AddNewObj(baseShot);
                baseShot.ManyListAccess = newManyList;

                // assert that this shot is only add to the correct layer. Otherwise its scale could be wrong.
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            // Maker is set on reused shots as well as new ones.
            baseShot.Maker = obj;
        }

        /// <summary>
        /// Kills every pooled shot and drops the list, so the next SpawnObjList builds a new pool.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }

        int attackCollFlagsUse = EnemyShot.attackCollFlags;
        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            // Each axis gets a random integer in [-10, 9] plus 25 times that direction component.
            // For a direction of (1,0), x lands in [15, 34] and y in [-10, 9]. The direction is
            // not yet normalised here, so a longer vector pushes the start further out.
            Vector2 offset = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
            Pos = Pos + offset;

            CurrentState = (int)STATES.FLY;

            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

            // The direction is normalised only after base.Fire has received it as passed. Velocity
            // is then the unit direction times flyVel, for example 0.5 along the direction.
            newDir.Normalize();

            vel = newDir * flyVel;
            
            health = healthMax;

            Angle = MathHelp.VectorToAng(vel);
            CollOn = true;
            // Resetting to the default flags means a shot made friendly by FriendWithPlayer
            // doesn't stay friendly when it is reused.
            attackCollFlagsUse = EnemyShot.attackCollFlags;
        }

        public void FriendWithPlayer()
        {
            // XOR toggles bit 1, so a second call flips it back, while the OR keeps bit 16 set
            // after any call.
            attackCollFlagsUse ^= 1;
            attackCollFlagsUse |= 16;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            float step = frameTime.GetStep();
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:
                    Vector2 oldPos = Pos;
                    Pos = Pos + vel * step;
                    Angle = MathHelp.VectorToAng(vel);

                    Vector2 PosAfterMove = Pos;

                    CollSharedInfo sharedInfo = CollSharedInfo.collShared[updateThreadIndex];
                    // The hit record is shared per update thread, so it must be cleared before
                    // this shot's test.
                    sharedInfo.generalCollHit.Reset();
                    // Testing the segment from old to new position catches surfaces the shot
                    // passed through during this step, and the test only runs while
                    // Shot.bulletColl is on.
                    if (Shot.bulletColl && level.LineCollFull(this, attackCollFlagsUse, oldPos, PosAfterMove, sharedInfo.generalCollHit))
                    {
                        if ((sharedInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        {
                            // Bounce off bouncy walls
                            BounceShot(ref sharedInfo, step);
                        }
                        else
                        {
                            // Hit some other surface
                            sharedInfo.damageInfo.Setup(damageAmount, sharedInfo.generalCollHit.pos, sharedInfo.generalCollHit.normal, sharedInfo.generalCollHit.collNode, damageStyle, this);

                            // Shifting by the gap between the hit point and the moved-to position
                            // leaves the shot at the contact point.
                            Vector2 movement = sharedInfo.generalCollHit.pos - PosAfterMove;
                            Pos = pos + movement;

                            GameObj collObj = sharedInfo.generalCollHit.gameObj;

                            // A hit on a SamSkelObj only deals damage and enters HIT, with no
                            // sparks, decal or sound.
                            if (collObj is SamSkelObj)
                            {
                                collObj.DamageHit(sharedInfo.damageInfo);
                                CurrentState = (int)STATES.HIT;
                                return;
                            }

                            Vector2 dir = sharedInfo.generalCollHit.normal;
                            if (dir != Vector2.Zero) dir.Normalize();
                            else dir = MathHelp.RandVector2Norm(level.Rand);

                            collObj.DamageHit(sharedInfo.damageInfo);
                            
                            // Adds a random offset in [-0.4, 0.4) radians to the surface normal's
                            // angle, because hitAngleRand is 0.8.
                            Angle = MathHelp.VectorToAng(sharedInfo.generalCollHit.normal) + (float)(level.Rand.NextDouble() * hitAngleRand - 0.5f * hitAngleRand);

                            CurrentState = (int)STATES.HIT;

                            // Effects
                            SparkNormal.LaunchGroupSpread(4, this.MidGameAccess, FxSparkLists.thisObj, sharedInfo.generalCollHit.pos, .5f, sharedInfo.generalCollHit.normal, Vector2.One, true, Color.White);
                            SparkHit.LaunchGroupSpread(1, this.MidGameAccess, FxSparkLists.thisObj, sharedInfo.generalCollHit.pos, .3f, sharedInfo.generalCollHit.normal, Vector2.One, true, Color.White);

                            //Bullethole
                            if (sharedInfo.generalCollHit.gameObj is EnvObj && sharedInfo.generalCollHit.normal != Vector2.Zero && sharedInfo.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.Lava)
                            {
                                BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, sharedInfo.generalCollHit.pos, -MathHelp.VectorToAng(sharedInfo.generalCollHit.normal) + MathHelper.PiOver2, new Vector2(1.5f, 1.5f), Color.White);
                            }

                            // Sfx
                            PlaySound("shotHit");
                            
                            return;
                        }
                    }

                    // Die if out of range
                    if (currentStateTime > flyTime)
                    {
                        Die();
                        return;
                    }
                    break;
                // HIT lasts a single update: the next update after entering it ends the animation
                // and kills the shot.
                case (int)STATES.HIT:
                    AnimDone();
                    Die();
                    return;
            }// switch

            // Reached only while flying with no hit or with a fence bounce, because every other
            // path returns first.
            GatherCollExtents(newThreadIndex);
        }
        #region DamageHit
        public override bool DamageHit(DamageInfo damage)
        {
            // Damage of zero or less is ignored and reported as no hit.
            if (damage.amount <= 0) return false;

            Vector2 facing = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                // Facing points from the hit collision node to the hit point, and the cast expects
                // hitColl to be an AnimNode.
                facing = damage.hitPos - ((AnimNode)damage.hitColl).Pos;
            }
            else
            {
                facing = damage.hitPos - Pos;
            }
            facing.Normalize();

            // I'm getting hit
            base.DamageHit(damage);

            // Reduce health
            if (MidGame.videoCaptureModeOn)
            { }
            else
                health -= Enemy.DamageMod(damage.amount);

            // Die if out of useful health
            if (health <= 0)
            {
                // For example, with health at 10 and three hits of 4 after DamageMod, the third
                // hit leaves -2, which is clamped to 0 before the shot enters HIT.
                Enemy.StandardDamageEffects(this, damage.hitPos, facing, 1f);

                health = 0;
                CurrentState = (int)STATES.HIT;
                return true;
            }
            else
            {// Played hit getting hurt animation layered on top

                PlayLayeredAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed);

                // Damp shot's velocity
                vel = damageDamp * vel;

                // Successful hit
                return true;
            }
        }
        #endregion
    }// class FinalBossBootShot
}// namespace CloudberryKingdom
