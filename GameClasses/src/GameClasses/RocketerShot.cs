/*
 * Implements a pooled enemy rocket with two states, FLY and HIT. Fire places a pooled shot at a
 * jittered start point, aims it along the given direction, resets health and the dead flag, and
 * sets its scale from the camera zoom. Update moves the shot each frame and line-tests its path.
 * On a hit it bounces, or it damages what it hit and switches to HIT; with no hit it expires after
 * flyTime. HIT removes the shot on its next update, and DamageHit lets other attacks slow it or
 * destroy it. SpawnObjList fills the static pool that RocketerSoldier.fireGun draws from.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    public class RocketerShot : EnemyShot
    {

        #region ANIMS

        /// <summary>
        /// All three names share the value 0, so one clip serves flying, the hit layer and dying.
        /// </summary>
        public enum ANIMS
        {
            FLY,
            GETHIT_LAYER = FLY,
            DIE = FLY,
        }

        #endregion

        #region STATES

        public enum STATES
        {
            FLY,
            HIT,
        }

        #endregion

        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;

                switch( currentState )
                {
                    case (int)STATES.FLY:
                    {
                        PlayAnim( (int)ANIMS.FLY, 0.0f, 1.0f );
                        // Starts the fly loop on a random frame between 1 and FrameEnd - 1, so
                        // rockets fired together do not animate in step.
                        currentClipData.frameNum = level.Rand.Next( 1, currentClipData.animClip.FrameEnd - 1 );
                    }
                    break;
                    case (int)STATES.HIT:
                    {
                        CollOn = false;
                        // DIE is the same clip as FLY, played at 1.5 speed.
                        PlayAnim( (int)ANIMS.DIE, 0.0f, 1.5f );
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Overwritten with healthMax on every Fire, so this initial 3 matters only before the
        /// first Fire.
        /// </summary>
        float health = 3.0f;
        /// <summary>
        /// Kept separate from health so that IsDead reports true only after Update has expired or
        /// finished the shot, not merely when health reaches zero.
        /// </summary>
        bool dead = false;

        static float playSpeed = 2.0f;

        static float healthMax = 10.0f;
        static float hitAngleRand = 0.8f;

        static int startRange = 10;
        static float startOffset = 25.0f;

        public static float gravity = -0.001f;
        /// <summary>
        /// Velocity scale applied on each non-lethal hit; two hits leave 0.8 × 0.8 = 0.64 of the
        /// speed.
        /// </summary>
        static float damageDamp = 0.8f;

        static ManyList objList = null;
        /// <summary>
        /// Size of the pool built by SpawnObjList; RocketerSoldier.fireGun takes shots only from
        /// this pool.
        /// </summary>
        static int preMakeObjList = 20;

        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            base.Initialize( newLevel, startPos, objName );

            gameplayName = "shots\\Rocketer_shot";
            drawNodeName = "shots\\Rocketer_shot";

            damageAmount = 5;
            damageStyle = DamageInfo.Style.BULLET;

            flySpeed = 0.4f;
            flyTime = 3000;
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
            get { return objList; }
        }

        public static void SpawnObjList( GameObj obj, GameLayer useLayer )
        {
            if( objList == null )
            {
                objList = new ManyList();

                for( int i = 0; i < preMakeObjList; i++ )
                {
                    SpawnObjForList( objList, obj, useLayer );
                }

                objList.DieAll();
            }
        }

        static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
        {
            RocketerShot shot = (RocketerShot)objList.GetNew();

            if( shot == null )
            {
                shot = (RocketerShot)SpawnObj( "GameClasses.RocketerShot", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER );

                // Scale set once at creation; Fire later replaces it with a value derived from the
                // camera zoom.
                shot.UniformScale = SoldierBase.bomberScale * 2.0f;

                shot.ManyNode = objList.AddNewObj( shot );
                shot.ManyListAccess = newManyList;

                obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
            }
            shot.Maker = obj;
        }

        public static void LevelDestroyStatic()
        {
            if( objList != null )
            {
                objList.DieAll();
                objList = null;
            }
        }

        public override void Fire( ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex )
        {
            // Each axis gets a random integer jitter within ±startRange, plus startOffset along
            // newDir. Example: with newDir (1,0) and rolls 3 and -2, the offset is (28, -2).
            // newDir is normalized only after this line, so its length multiplies startOffset.
            Vector2 randOffset = new Vector2( level.Rand.Next( -startRange, startRange ) + startOffset * newDir.X, level.Rand.Next( -startRange, startRange ) + startOffset * newDir.Y );
            Pos += randOffset;
            CurrentState = (int)STATES.FLY;

            base.Fire( newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex );
            // Normalizing makes the speed exactly flySpeed (0.4) whatever the distance to the
            // target.
            newDir.Normalize();
            vel = newDir * flySpeed;
            health = healthMax;
            dead = false;

            FacingDirX = newFaceX;
            // For a left-facing shot the angle is mirrored to π − angle; Update repeats this every
            // frame.
            Angle = MathHelp.VectorToAng( vel );
            if( facingDirX < 0 )
            {
                Angle = -angle + (float)Math.PI;
            }

            float zoom = MidGameAccess.camInfo.Zoom;
            float cutOffZoom = 1.3f;
            float scaleMin = 0.4f;

            // Example: at zoom 0.9 the scale is 0.4 + 0.5 × 0.4 = 0.6. At 1.3 or above it stays at
            // the 0.4 floor, so rockets grow as zoom drops below 1.3.
            if( zoom < cutOffZoom )
            {
                UniformScale = scaleMin + 0.5f * ( cutOffZoom - zoom );
            }
            else
            {
                UniformScale = scaleMin;
            }

            CollOn = false;
        }

        public override void Update( FrameTime frameTime, int newThreadIndex )
        {
            float step = frameTime.GetStep();
            base.Update( frameTime, newThreadIndex );

            switch( currentState )
            {
                case (int)STATES.FLY:
                {
                    Vector2 oldPos = Pos;
                    // Moves by vel times the frame step. The old and new positions bracket the
                    // segment tested below.
                    Pos = Pos + vel * step;
                    Angle = MathHelp.VectorToAng( vel );
                    if( facingDirX < 0 )
                    {
                        Angle = -angle + (float)Math.PI;
                    }

                    Vector2 newPos = Pos;

                    CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];

                    // The collision record is shared per thread, so it is reset before each test
                    // to drop any previous hit.
                    info.generalCollHit.Reset( );

                    // The line test from oldPos to newPos uses the enemy-shot attack flags and
                    // runs only while bulletColl is set.
                    if( bulletColl && level.LineCollFull( this, EnemyShot.attackCollFlags, oldPos, newPos, info.generalCollHit ) )
                    {
                        // Handle none material bounces
                        if( ( info.generalCollHit.collNode.HitFlags & (int)CollNode.FlagEnum.BOUNCE ) != 0 )
                        {
                            // Surfaces flagged BOUNCE deflect the shot through BounceShot and skip
                            // damage. Flying then continues to the timeout check below.
                            BounceShot( ref info, step );
                        }                            
                        else
                        {
                            info.damageInfo.Setup( damageAmount, info.generalCollHit.pos, info.generalCollHit.normal, info.generalCollHit.collNode, damageStyle, this );
                            // Shifts the shot by the gap between the contact point and newPos,
                            // placing it at the contact point.
                            Vector2 moveOff = info.generalCollHit.pos - newPos;
                            Pos = pos + moveOff;

                            GameObj hitGameObj = info.generalCollHit.gameObj;

                            // A SamSkelObj target only takes damage and ends the shot, with no
                            // sparks, decal or hit sound.
                            if( hitGameObj is SamSkelObj )
                            {
                                hitGameObj.DamageHit( info.damageInfo );
                                CurrentState = (int)STATES.HIT;
                                return;
                            }
                            else
                            {
                                Vector2 normal = info.generalCollHit.normal;
                                if( normal != Vector2.Zero )
                                {
                                    normal.Normalize( );
                                }
                                else
                                {
                                    normal = MathHelp.RandVector2Norm( level.Rand );
                                }
                                hitGameObj.DamageHit( info.damageInfo );
                                // Points the dying shot along the surface normal plus a random
                                // tilt in [-0.4, 0.4) radians, which is hitAngleRand 0.8 centred
                                // on zero.
                                Angle = MathHelp.VectorToAng( info.generalCollHit.normal ) + (float)( level.Rand.NextDouble( ) * hitAngleRand - 0.5f * hitAngleRand );
                                CurrentState = (int)STATES.HIT;

                                // Launches four normal sparks and one hit spark, spread along the
                                // surface normal at the contact point.
                                SparkNormal.LaunchGroupSpread( 4, MidGameAccess, FxSparkLists.thisObj, info.generalCollHit.pos, 0.5f, info.generalCollHit.normal, Vector2.One, true, Color.White );
                                SparkHit.LaunchGroupSpread( 1, MidGameAccess, FxSparkLists.thisObj, info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, true, Color.White );

                                // Bullet holes are placed only on environment objects that have a
                                // nonzero normal and are not chain material. The decal's angle is
                                // the normal's angle negated and turned by π/2.
                                if( info.generalCollHit.gameObj is EnvObj && info.generalCollHit.normal != Vector2.Zero &&
                                    info.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.CHAIN )
                                {
                                    BulletHole.Launch( MidGameAccess, FxDecalLists.thisObj, info.generalCollHit.pos,
                                        -MathHelp.VectorToAng( info.generalCollHit.normal ) + (float)Math.PI * 0.5f, new Vector2( 1.5f, 1.5f ), Color.White );
                                }
                            }
                            PlaySound( "shotHit" );
                            // Returning here skips GatherCollExtents for this frame.
                            return;
                        }
                    }

                    // A shot that hits nothing expires once its time in FLY passes flyTime (3000,
                    // in the units of currentStateTime).
                    if( currentStateTime > flyTime )
                    {
                        dead = true;
                        Die();
                        return;
                    }
                }
                break;

                case (int)STATES.HIT:
                {
                    // The shot is removed on its first update in HIT, whatever AnimDone returns.
                    AnimDone();
                    dead = true;
                    Die();
                    return;
                }
            }

            GatherCollExtents( newThreadIndex );
        }


        public override bool DamageHit( DamageInfo damage )
        {
            // Zero or negative damage is ignored and reported as not handled.
            if( damage.amount <= 0.0f ) return false;

            Vector2 dir = Vector2.UnitY;
            // The direction runs to the hit point from the struck collision shape's position, or
            // from the shot itself when no shape is given.
            if( damage.hitColl != null )
            {
                dir = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                dir = damage.hitPos - Pos;
            }
            dir.Normalize();

            base.DamageHit( damage );

            if( !MidGame.videoCaptureModeOn )
            {
                // Health is not reduced while video capture mode is on, so the shot cannot be
                // destroyed then.
                health -= Enemy.DamageMod( damage.amount );
            }

            // The dead check stops an already finished shot from re-entering HIT and replaying
            // death effects; such a shot falls through to the hit-react branch instead.
            if( health <= 0.0f && !dead )
            {
                Enemy.StandardDamageEffects( this, damage.hitPos, dir, 1.0f );

                health = 0.0f;
                CurrentState = (int)STATES.HIT;
                return true;
            }
            else
            {
                PlayLayeredAnim( (int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, playSpeed );
                // Example: a speed of 0.4 drops to 0.32 after one survived hit.
                vel = damageDamp * vel;

                return true;
            }
        }
    }
}
