using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game
{
    /// <summary>
    /// Projectile fired. Projectiles spawn, fly through the air.
    /// </summary>
    /// 
    public class BiomechRocket : EnemyShot
    {
        

        static float healthMax = 10f;

        static float hitAngleRand = .8f;

        static int startRange = 10;
        static float startOffset = 25f;

        static public float gravity = -.001f;

        static float flyVel = .2f;

        float health = 3f;
        bool dead = false;

        public enum STATES
        {
            FLY,
            HIT
        }

        /// <summary>
        /// Projectile animations
        /// </summary>
        public enum ANIMS
        {
            FLY,

            GETHIT_LAYER = FLY,
            DIE = FLY
        }

        /// <summary>
        /// The current discrete states of this object; must be a value that
        /// can be cast as an int or an overriden set and get.
        /// </summary>
        public override int CurrentState
        {
            get { return base.CurrentState; }
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0, 1f);
                        //Randomize frame
                        currentClipData.frameNum = level.Rand.Next(1,
                            currentClipData.animClip.FrameEnd - 1);
                        break;

                    case (int)STATES.HIT:
                        CollOn = false;
                        PlayAnim((int)ANIMS.FLY, 0, 1.5f);
                        break;

                }
            }
        }

        #region Initialize
        /// <summary>
        /// The initialize method is run when the game first starts.  All varaiable
        /// should get initialized but content cannot be loaded.  This is the place
        /// to specify a drawNodeName, gameplayName, damge amount and style.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
           
            gameplayName = "shots\\mech_rocket";
            drawNodeName = "shots\\mech_rocket";
            damageAmount = 1f;
            damageStyle = DamageInfo.Style.BULLET;
            // Overrides the static default, so every instance and later Fire uses 1.4 from the
            // first Initialize onward.
            flyVel = 1.4f;
            flyTime = 3000;            

            UniformScale = BiomechBase.biomechScale * .5f;
        }

        /// <summary>
        /// Adds the object to the level after everything has been loaded and initialized
        /// SPECIFIC TO EACH ENEMY
        /// </summary>
        public override void PostLoad()
        {
            // This call is necessary to add the object to a level after the level has been loaded:
            base.PostLoad();
            BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        }
        #endregion

        public override bool IsDead()
        {
            return dead;
        }

        #region Memory Managment & Initialization

        /// <summary>
        /// Returns the object list to the caller.  The object list is the multi-linked
        /// triple layer list that contains all the enemies. PROBABLY DON'T NEED
        /// TO OVERRIDE THIS.  JUST CHANGE LAYER TO FX_SPARKS
        /// </summary>
        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        /// <summary>
        /// Creates a list of Projctiles of the specified
        /// length and stores them in a list. 
        /// PROBABLY DON'T NEED TO CHANGE, JUST CHANGE
        /// LAYER TO FX_SPARKS, OR TO THE RIGHT SHOOTING LAYER.
        /// </summary>
        /// <param name="length">number of objects to create</param>
        /// <param name="obj">parent object</param>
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
        private static int preMakeObjList = 20;

        /// <summary>
        /// Helper to make an object for the list.  Called by SpawnObjList();
        /// </summary>
        private static void SpawnObjForList(ManyList newManyList,
            GameObj obj, GameLayer useLayer)
        {
            BiomechRocket o = (BiomechRocket)objList.GetNew();

            // Create a new base on Make.  Change in all three places
            if (o == null)
            {
                o = (BiomechRocket)GameObj.SpawnObj("Game.BiomechRocket", obj,
                    obj, obj.Pos, 0f, obj.Scale, 1, 1,
                    obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                o.ManyNode = objList.AddNewObj(o);
                o.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0.0f,
                    "DepthFull is not zero for this shot--" +
                    "probably an object in the wrong layer.");
            }

            o.Maker = obj;
        }

        private static ManyList objList = null;

        public static void LevelDestroyStatic()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;

                BomberExplosion.LevelDestroyStatic();
            }
        }
        
        #endregion

        /// <summary>
        /// Adds this projectile to the level.  should be called from the shooting enemy
        /// </summary>
        /// <param name="list">the list to add the projectile to</param>
        /// <param name="startPos">the projectiles starting position</param>
        /// <param name="threadIndex">the thread index</param>
        public override void Fire(ManyList newManyList,
            Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            // Applied before base.Fire sets the position, exactly as in ShemechRocket. The jitter
            // range is -10 to 9 plus 25 along newDir.
            Vector2 randomAdd = new Vector2(
                level.Rand.Next(-startRange, startRange) + (startOffset * newDir.X), 
                level.Rand.Next(-startRange, startRange) + (startOffset * newDir.Y)
                );                 
            Pos = Pos + randomAdd;
            CurrentState = (int)STATES.FLY;
            //Call reset in the subclass

            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);

            // newDir must be non-zero; a zero direction cannot be normalised into a velocity.
            newDir.Normalize();

            vel = newDir * flyVel;
            FacingDirX = newFaceX;
            Angle = MathHelp.VectorToAng(vel);

            // Left-facing rockets mirror the angle so the sprite, flipped by FacingDirX, still
            // points along its velocity.
            if (facingDirX < 0)
            {
                Angle = -angle + MathHelper.Pi;
            }
            health = healthMax;
            dead = false;
            CollOn = true;

        }

        public void MakeExplosion(int newThreadIndex)
        {
            Vector2 randomAdd = MathHelp.RandVector2(level.Rand, 1);
            Vector2 randomVel = MathHelp.RandVector2(level.Rand, 1);
            randomVel = Vector2.Zero;

            GameObj creator = Maker;
            if (creator == null)
            {
                creator = this;
            }

            BomberExplosion.MakeBomberExplosionDuringGame(pos + randomAdd, creator, randomVel, newThreadIndex);

        }
    
        /// <summary>
        /// Run every frame to update sprite data and handle collision.
        /// </summary>
        /// <param name="frameTime">the time between frames</param>
        /// <param name="threadIndex">the thread index</param>
        public override void Update(
            FrameTime frameTime,
            int newThreadIndex)
        {
            float checkStep = frameTime.GetStep();

            // Handle default updating (highlight code and the Barrier Logic).  Don't remove:
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:

                    Vector2 from = Pos;

                    //Physics
                    Pos = Pos + vel * checkStep;

                    Vector2 to = Pos;

                    CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                    collShared.generalCollHit.Reset();
                    if (bulletColl)
                    {
                        if (level.LineCollFull(this,
                            attackCollFlags, from, to, collShared.generalCollHit) == true)
                        {
                            if ((collShared.generalCollHit.collNode.HitFlags &
                                (int)CollNode.FlagEnum.BOUNCE) != 0)
                            {
                                // Use generalized bounce code in Shot.cs.
                                BounceShot(ref collShared, checkStep);
                            }
                            else
                            {
                                collShared.damageInfo.Setup(damageAmount,
                                    collShared.generalCollHit.pos,
                                    collShared.generalCollHit.normal,
                                    collShared.generalCollHit.collNode,
                                    damageStyle, this /* inflictor */);
                                Vector2 diff = collShared.generalCollHit.pos - to;
                                Pos = pos + diff;

                                GameObj hitObj = (GameObj)collShared.generalCollHit.gameObj;

                                // The hero is damaged after the explosion is spawned, with no
                                // angle adjustment.
                                if (hitObj is SamSkelObj)
                                {
                                    MakeExplosion(newThreadIndex);
                                    hitObj.DamageHit(collShared.damageInfo);
                                    CurrentState = (int)STATES.HIT;
                                    return;
                                    
                                }

                                Vector2 normal = collShared.generalCollHit.normal;
                                if (normal != Vector2.Zero)
                                {
                                    normal.Normalize();
                                }
                                else
                                {
                                    normal = MathHelp.RandVector2Norm(level.Rand);
                                }

                                hitObj.DamageHit(collShared.damageInfo);

                                Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal)
                                    + (float)(level.Rand.NextDouble() * hitAngleRand -
                                    .5f * hitAngleRand);

                                MakeExplosion(newThreadIndex);  

                                CurrentState = (int)STATES.HIT;
                                return;
                            }
                        }
                    }

                    //Update helper to check if time is greater than flytime and kill
                    if (currentStateTime > flyTime)
                    {
                        dead = true;
                        Die();
                        return;
                    }
                    break;

                case (int)STATES.HIT:

                    //Remain in state until anim is complete
                    AnimDone();

                    dead = true;
                    Die();
                    return;

            } /* switch */

            //Part of the main update call.  Don't remove:
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// Ignores all damage; this projectile cannot be shot down.
        /// </summary>
        public override bool DamageHit(DamageInfo damage)
        {
            return false;
        }        
    }
}
