/*
 * Scripted giant flea. It idles until a linked trigger volume becomes active, then walks sideways
 * toward a linked target volume with footstep shakes, and stops and activates itself once within
 * reachBuffer of the target. The links come from editor ids, resolved by ConnectObj in PostLoad
 * and QuickLoad, or are set directly through setVolumes. The CurrentState setter applies each
 * state's velocity and animation, while Update drives the transitions each frame and, on death,
 * times gore bursts to animation frames. Statics hold a shared draw node, copied once, and a pool
 * of pre-made fleas that LevelDestroyStatic releases.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.IO;

namespace GameClasses
{
    [LevEditClass]
    public class Flea : Enemy
    {
        /// <summary>
        /// Indices passed to PlayAnim; only STAND, WALK and DIE are played here.
        /// </summary>
        enum ANIMS
        {
            STAND,
            WALK,
            GET_HIT,
            DIE,
            KNOCK_BACK
        }

        float walkAnimSpeed = 0.25f;
        float standAnimPlaySpeed = 0.3f;

        /// <summary>
        /// Paces the small gore bursts while the death animation is between frames 1 and 10.
        /// </summary>
        DelayTimer goreTimer = new DelayTimer(20);
        /// <summary>
        /// Held only long enough to set the volume of each stretch sound.
        /// </summary>
        Microsoft.Xna.Framework.Audio.Cue walkSound = null;

        /// <summary>
        /// The resolved trigger object and its editor id; ConnectObj turns the id into the object.
        /// </summary>
        GameObj triggerVol = null;
        protected int triggerLink = -1;
        GameObj targetVol = null;
        protected int targetLink = -1;
        /// <summary>
        /// Horizontal distance from the target volume at which the walk ends.
        /// </summary>
        protected float reachBuffer = 100f;

        /// <summary>
        /// Blend time used by every PlayAnim call in the state setter.
        /// </summary>
        static float blendTime = 1000f;

        public override STATES CurrentState
        {
            get { return base.CurrentState; }
            set
            {
                // The entry effects below run on every assignment, even when the value does not
                // change.
                base.CurrentState = value;
                switch (value)
                {
                    case STATES.INIT:
                        vel = Vector2.Zero;
                        break;
                    case STATES.RUN:
                        PlayAnim((int)ANIMS.WALK, blendTime, walkAnimSpeed);
                        // The walk is horizontal and signed by the current facing, which
                        // setVolumes points toward the target.
                        vel.X = facingDirX * walkSpeed;
                        break;
                    case STATES.STAND:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.STAND, blendTime, standAnimPlaySpeed);
                        break;
                    case STATES.STAND_NEW:
                        break;
                    case STATES.IDLE:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.STAND, blendTime, standAnimPlaySpeed);
                        break;
                    case STATES.DEAD:
                        vel = Vector2.Zero;
                        break;
                    case STATES.DIE:
                        PlayAnim((int)ANIMS.DIE, blendTime, standAnimPlaySpeed);
                        vel = Vector2.Zero;

                        // Unlocks the achievement each time DIE is entered.
                        MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_EXTERMINATOR_SAM);
                        break;
                    case STATES.DIE_FALLING:
                        break;
                    default:
                        break;
                }
            }
        }

        [LevEditGameObjLink()]
        public int TriggerLink
        {
            set
            {
                triggerLink = (int)value;
            }
            get { return triggerLink; }
        }

        /// <summary>
        /// The editor property TargetVol stores an id in targetLink, not an object in targetVol.
        /// </summary>
        [LevEditGameObjLink()]
        public int TargetVol
        {
            set
            {
                targetLink = (int)value;
            }
            get { return targetLink; }
        }

        [LevEditFloat()]
        public float ReachBuffer
        {
            set
            {
                reachBuffer = value;
            }
            get { return reachBuffer; }
        }

        
        /// <summary>
        /// Sets both links directly and faces the flea toward the target. targetVol must not be
        /// null, since its position is read. Equal X positions make it face left.
        /// </summary>
        public void setVolumes(GameObj newTrigger, GameObj newTargetVolume)
        {
            targetVol = newTargetVolume;
            triggerVol = newTrigger;

            if ((targetVol.Pos - Pos).X > 0)
            {
                FacingDirX = 1;
            }
            else
            {
                FacingDirX = -1;
            }
        }


        public override void  Initialize(Level newLevel, Vector2 startPos, string objName)
        {
 	        base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "monsters\\giantflea";
            // Health starts at 2500, and hits make green blood.
            healthMax = 2500;
            health = healthMax;
            bloodMakeType = MidGame.BLOOD_TYPE.GREEN;
        }

        /// <summary>
        /// Exposes the static pool that SpawnObjList builds.
        /// </summary>
        public static ManyList ObjListAccess
        {
            get
            {
                return objList;
            }
        }

        /// <summary>
        /// Joint whose quad PostLoad finds and both draw methods pass to the mesh draw.
        /// </summary>
        static protected int redrawJointId = 494;
        AnimNode redrawNode;

        public override void PostLoad()
        {
            base.PostLoad();

            //point for static drawNode that gets copied by all new objects
            //after their own drawNode is loaded in content thread (not level thread)
            //one less object for all draws
            if (staticDrawNodeReference == null)
            {
                if (staticDrawNodeReference == null)
                {
                    staticDrawNodeReference = new ObjScene((LowGame)MidGameAccess, "drawNode");
                }
                // The first flea to load copies its drawNode into the shared reference on the
                // loading thread; SpawnInGameplay later copies collision nodes from it.
                staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
            }

            // Turns the editor ids into objects. Update's IDLE and RUN states read both objects,
            // so both links need to resolve.
            targetVol = ConnectObj(targetLink);
            triggerVol = ConnectObj(triggerLink);

            // INIT zeroes velocity, and Update moves to IDLE on the next frame.
            CurrentState = STATES.INIT;

            //we need to record joints in instance drawNode. not link to staticFromContent version --bah
            AnimNode.RecurseFindQuadByJointId(DrawNode.QuadMesh, redrawJointId, ref redrawNode);

            // Set after the state change. RUN is entered later in Update, so its velocity uses
            // this 0.05.
            walkSpeed = 0.05f;

            // Spawns the explosion list into the level's spark layer; LevelDestroyStatic releases
            // it.
            MarshExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // Vertical velocity is cleared every frame, so movement stays horizontal.
            vel.Y = 0;

            switch (CurrentState)
            {
                case STATES.INIT:
                    CurrentState = STATES.IDLE;
                    break;
                case STATES.IDLE:
                    if (triggerVol.isActive())
                    {
                        CurrentState = STATES.RUN;
                    }
                    break;
                case STATES.RUN:
                    // Stretch sound on walk frame 2; the cue reference is dropped after its volume
                    // is set.
                    if (JustPastFrame(2))
                    {
                        walkSound = PlaySoundFull("FleaStretch");
                        SetVolume(ref walkSound);
                        walkSound = null;
                    }

                    // Position advances by the frame step times velocity, only while in RUN.
                    Pos += frameTime.GetStep() * vel;
                    // Stops when the horizontal gap drops below reachBuffer. With the target at X
                    // 1000, a buffer of 100 and the flea walking right, it stops once X passes
                    // 900, then activates itself.
                    if (Math.Abs(targetVol.Pos.X - Pos.X) < reachBuffer)
                    {
                        CurrentState = STATES.STAND;
                        activate();
                    }
                    else
                    {
                        // Camera shake and footstep on walk frames 1, 10 and 28, only while still
                        // out of reach.
                        if (JustPastFrame(10) || JustPastFrame(28) || JustPastFrame(1))
                        {
                            CamShakeAndControllerVibration( LevelAccess.Rand, 1, 4, 500, 10, 10, 100);
                            PlaySound("TherizFootstep");
                        }
                    }
                    break;
                case STATES.STAND:
                    break;
                case STATES.STAND_NEW:
                    break;
                case STATES.DIE:
                    // Small bursts on each goreTimer tick while the death frame is strictly
                    // between 1 and 10.
                    float frame = GetAnimFrame();
                    if (frame > 1 && frame < 10)
                    {
                        goreTimer.update(frameTime);
                        if (goreTimer.isReady())
                        {
                            goreTimer.reset();
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos, 6, Vector2.UnitY, new Vector2(5f), 1);
                            BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, Pos, 6, Vector2.UnitY, new Vector2(5f), 1, 1);
                        }
                    }
                    // The death animation slows at frame 11 and returns to speed 1 at frame 16,
                    // the explosion frame.
                    if (JustPastFrame(11))
                    {
                        SetAnimSpeed(0.15f);
                    }

                    if (JustPastFrame(16))
                    {
                        PlaySound("ExplosionKamikaze");
                        // Joint ids where the big bursts are placed.
                        int[] spots = new int[5]{ 2, 4, 5, 14, 9 };
                        SetAnimSpeed(1);

                        // Collision switches off at the explosion frame.
                        CollOn = false;

                        for (int i = 0; i < spots.Length; i++)
                        {
                            Vector2 pos = GetJoint(spots[i]).DrawPos;
                            BloodHit.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, pos, 6, Vector2.UnitY, new Vector2(6f), 1);
                            BloodSpew.LaunchGroupSpread(10, MidGameAccess, FxSparkLists.thisObj, pos, 6, Vector2.UnitY, new Vector2(5f), 1, 1);
                        }
                        // Trailing bursts behind the flea. Blood hits sit at 0, -120 and -240
                        // times facing, with a random vertical offset of up to ±50; spew sits at
                        // 0, -100 and -200 times facing.
                        for (int i = 0; i < 3; i++)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, Pos + new Vector2(FacingDirX * -120 * i, ((float)MidGame.Rand.NextDouble() - 0.5f) * 100f), 6, Vector2.UnitY, new Vector2(5f), 1);
                            BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, Pos + new Vector2(FacingDirX * -100f * i, 0f), 6, Vector2.UnitY, new Vector2(5f), 1, 1);
                        }
                    }
                    break;
                case STATES.DIE_FALLING:
                    break;
                case STATES.DEAD:
                    break;
                default:
                    break;
            }

            // Collision extents are gathered after this frame's movement.
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// Readies a pooled flea for reuse: full health, alive, collision on, a refreshed skeleton
        /// and the hero as target. Collision nodes come from the shared draw node, so a flea must
        /// have run PostLoad first.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex)
        {
            manyList = newManyList;
            Reset();

            CurrentState = STATES.INIT;

            Pos = newPos;
            vel = Vector2.Zero;

            health = healthMax;

            dead = false;
            Angle = 0;

            CollOn = true;

            RefreshSkel(newThreadIndex);

            objToAttack = GetHero();

            drawNode.CopyCollNodes(staticDrawNodeReference);
        }

        public override void PlaySpawnEffect()
        {
            ElectricSpawnSparks.LaunchGroupSpread(8, MidGameAccess, FxSparkLists.thisObj, Pos, 400f, (float)(Math.PI * 2), Vector2.UnitY, new Vector2(3f), Color.White);
            FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 8, 12, 400f, Color.White);
            PlaySound("SpawnEffect");
        }

        public override void LevelDestroy()
        {
            // The static pool and shared node are cleared before the base teardown.
            LevelDestroyStatic();
            base.LevelDestroy();
        }

        public static void LevelDestroyStatic()
        {
            if (staticDrawNodeReference != null)
            {
                staticDrawNodeReference = null;
            }
            destroyObjList();
            MarshExplosion.LevelDestroyStatic();
        }


        static ObjScene staticDrawNodeReference = null;
        static ManyList objList = null;
        static int preMakeObjList = 12;
        /// <summary>
        /// Builds the pool once: spawns preMakeObjList fleas into the given layer, then marks them
        /// all dead so GetNew can hand them out.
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

        static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // GetNew gives back a free pooled flea or null; on null, a new flea is spawned and
            // added to the pool.
            Flea nextShot = (Flea)objList.GetNew();

            if (nextShot == null)
            {
                nextShot = (Flea)SpawnObj("GameClasses.Flea", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
                nextShot.ManyNode = objList.AddNewObj(nextShot);
                nextShot.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            nextShot.Maker = obj;
        }

        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }

        /// <summary>
        /// Kills every pooled flea but keeps the pool, unlike destroyObjList.
        /// </summary>
        public static void DieAll()
        {
            if (objList != null)
            {
                objList.DieAll();
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Depth is set globally for the mesh draw, then reset to 1 so later draws are not
            // affected.
            Quad.staticDepth = Depth;
            Quad.staticDepthY = DepthY;
            // Draws from the mesh's start quad with the redraw joint's quad as the second bound.
            DrawNode.QuadMesh.Draw(DrawNode.QuadMesh.QuadStart, (Quad)redrawNode, graphics, camInfo);
            Quad.staticDepth = 1f;
            Quad.staticDepthY = 1f;
        }

        /// <summary>
        /// Same depth handling as Draw, but passes only the redraw quad to the mesh draw.
        /// </summary>
        public void DrawTop(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            Quad.staticDepth = Depth;
            Quad.staticDepthY = DepthY;
            DrawNode.QuadMesh.Draw((Quad)redrawNode, graphics, camInfo);
            Quad.staticDepth = 1f;
            Quad.staticDepthY = 1f;
        }

        public override bool DamageHit(DamageInfo damage)
        {
            //reject hit if it's a friendly explosion
            if ((damage.damager is FireBall) ||
                (damage.damager.Maker is FireBall)  || (damage.damager.Maker is BomberExplosion) || (damage.damager is BomberExplosion))
            {
                return false;
            }

            //or if we aren't taking damage or are already dead
            if (damage.amount <= 0 || IsDead())
            {
                return false;
            }

            Vector2 hitNormal = Vector2.UnitY;
            if (damage.hitColl != null)
            {
                hitNormal = damage.hitPos - damage.hitColl.Pos;
            }
            else
            {
                hitNormal = damage.hitPos - Pos;
            }
            hitNormal.Normalize();

            // A fatal hit clamps health to 0, enters DIE and returns true without the base
            // handler. Health 100 and damage 150 give health 0 and DIE. A non-fatal hit goes to
            // the base after health is lowered.
            health -= damage.amount;
            if (health <= 0)
            {
                health = 0;
                CurrentState = STATES.DIE;
                PlaySound("FleaDying");
                return true;
            }
            else
            {
                return base.DamageHit(damage);
            }
        }

        /// <summary>
        /// Writes the target id and then the trigger id, with -1 for a missing link; QuickLoad
        /// reads them in the same order.
        /// </summary>
        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);

            if (targetVol != null)
            {
                write(fs, targetVol.id);
            }
            else
            {
                write(fs, -1);
            }

            if (triggerVol != null)
            {
                write(fs, triggerVol.id);
            }
            else
            {
                write(fs, -1);
            }
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);
            read(sr, ref targetLink);
            read(sr, ref triggerLink);

            // Reconnects the links from the ids just read.
            targetVol = ConnectObj(targetLink);
            triggerVol = ConnectObj(triggerLink);
        }

    }
}
