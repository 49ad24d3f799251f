/*
 * The head segment of a Caterfighter. It passes damage to its owning Caterfighter, copies the
 * owner's health every update, and plays a hit animation when the owner is hit and survives. While
 * exploding, it grows and fades over a 250 timer. Instances come from a static pool of ten built
 * by SpawnObjList and are restarted with SpawnInGameplay. Die and LevelDestroy drop the owner
 * link. QuickSave and QuickLoad store explosion state, timer, visibility, alpha and angle in the
 * same order.
 */
using Microsoft.Xna.Framework;


namespace GameClasses
{ 
    public class CaterfighterHead : Enemy
    {
       
        private enum ANIMS
        {
            STAND,
            KNOCKBACK,
            GETHIT,
            DIE
        }

        /// <summary>
        /// Playback speed for every animation this class starts.
        /// </summary>
        private static float playSpeed = 1.0f;
        private static ManyList objList = null;
        private static int preMakeObjList = 10;
    
        
        /// <summary>
        /// While true, Update advances the explode timer and grows and fades the head; it clears
        /// itself when the timer is ready.
        /// </summary>
        protected bool exploding = false;
        protected bool exploded = false;
        protected DelayTimer explodeTimer = new DelayTimer(250);

        /// <summary>
        /// Source of health and target of damage. While it is null, damage does nothing and health
        /// is not copied.
        /// </summary>
        private Caterfighter caterOwner = null;

        public CaterfighterHead() : base() { }

        public bool Exploding 
        {
            get { return exploding; }
            set { exploding = value; }
        }

        public Caterfighter CaterOwner 
        {
            set { caterOwner = value; } 
        }


        /// <summary>
        /// Setting STAND also starts the STAND animation; other states only change the base state.
        /// </summary>
        public override STATES CurrentState
        {
            get
            {
                return base.CurrentState;
            }
            set
            {
                base.CurrentState = value;

                switch (value)
                {
                    case STATES.STAND:
                        PlayAnim((int)ANIMS.STAND, AnimBlend.defaultBlendTime, playSpeed);
                        break;

                }
            }
        }



        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = string.Empty;
            gameplayName = "monsters\\caterpillarhead";
          
        }

        public override void PostLoad()
        {
            base.PostLoad();

            PlayAnim((int)ANIMS.STAND, 0, playSpeed); // set the collision for the first call of triggered

            // Collision extents are gathered after the STAND pose is set, so they match it.
            GatherCollExtents(LowGame.loadingThreadIndex);
            explodeTimer.reset();
        }


        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // Health is copied from the owner every frame, so the head always reports the owner's
            // values.
            if (caterOwner != null)
            {
                healthMax = caterOwner.HealthMax;
                health = caterOwner.Health;
            }

           

            if (exploding)
            {
                explodeTimer.update(frameTime);


                // Halfway through the timer, scale is caterpillarScale + 0.25 and alpha is 0.5; at
                // the end, scale is +0.5 and alpha is 0.
                Scale = Vector2.One * (Caterfighter.caterpillarScale + explodeTimer.percentDone() * 0.5f);
                Alpha = 1.0f - explodeTimer.percentDone();

                if (explodeTimer.isReady())
                    exploding = false;
            }

            // Extents are recomputed every frame, after any movement or scale change.
            GatherCollExtents(newThreadIndex);
        }


       

        public static ManyList ObjListAccess
        {
            get { return objList; }
        }


        /// <summary>
        /// Owner set here is the base-class owner. caterOwner, which drives health and damage, is
        /// set separately through CaterOwner.
        /// </summary>
        public void SpawnInGameplay(ManyList newManyList,
                                    Vector2 newPos, Vector2 startVel,
                                    int newThreadIndex,
                                    Caterfighter newOwner)
        {
            manyList = newManyList;
            Reset();
            Alpha = 1;
            CurrentState = STATES.STAND;


            Pos = newPos;
            // oldPos matches the new position, so no previous position carries over from the
            // object's last use.
            oldPos = Pos;
            vel = Vector2.Zero;


            health = healthMax;
            dead = false;
            Angle = 0;
            CollOn = true;

            RefreshSkel(newThreadIndex);


            objToAttack = GetHero();
            Owner = newOwner;
        }


        /// <summary>
        /// Builds the pool only once. Ten heads are created and then killed so they start free for
        /// GetNew.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i < preMakeObjList; ++i)
                    SpawnObjForList(objList, obj, useLayer);

                objList.DieAll();
            }
        }


        private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            CaterfighterHead newObj = (CaterfighterHead)objList.GetNew();

            if (newObj == null)
            {

                // Spawned with DONT_ADD, so pooled heads are created without being added to a
                // layer here.
                newObj = (CaterfighterHead)SpawnObj("GameClasses.CaterfighterHead",
                                                   obj, obj,
                                                   obj.Pos, 0.0f,
                                                   obj.Scale, 1, 1,
                                                   obj.LevelAccess,
                                                   useLayer,
                                                   AddStyle.DONT_ADD);

                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;

                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            newObj.Maker = obj;
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            caterOwner = null;
        }

        /// <summary>
        /// The owner link is dropped before base.Die, so a dead head no longer copies health or
        /// passes on damage.
        /// </summary>
        public override void Die()
        {
            caterOwner = null;
            base.Die();
        }

        public static void LevelDestroyStatic()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }


        /// <summary>
        /// Damage always goes to the owner, and this method returns false in every case. The
        /// layered hit animation plays only when the owner registers the hit and is still alive.
        /// </summary>
        override public bool DamageHit(DamageInfo damage)
        {
  
            if (caterOwner != null)
            { 
                bool hit = caterOwner.DamageHit(damage);
                if (hit)
                {
                    if (!caterOwner.IsDead())
                    {
                        PlayLayeredAnim((int)ANIMS.GETHIT, 0, 1.0f);
                    }
                }
            }

            return false;
        }
      
      
        /// <summary>
        /// The field order here must match QuickLoad: exploding, timer, drawOn, alpha, then angle.
        /// </summary>
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            write(fs, Exploding);
            explodeTimer.saveState(fs);

            write(fs, drawOn);
            write(fs, alpha);

            write(fs, angle);
   
        }



        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            read(sr, ref exploding);
            explodeTimer.loadState(sr);

            bool drawOnTemp = false;
            read(sr, ref drawOnTemp);
            DrawOn = drawOnTemp;
            // One temporary float is reused for both alpha and angle.
            float bTemp = 0.0f;

            read(sr, ref bTemp);
            Alpha = bTemp;

            read(sr, ref bTemp);
            Angle = bTemp;
        }


    }
}
