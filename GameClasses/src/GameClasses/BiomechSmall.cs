/*
 * A small biomech enemy that sets its own stats, can run an intro, and fires bursts of
 * BiomechLaser shots aimed at the hero. In the intro it walks left into a standing soldier and
 * crushes it with sound, camera shake, blood and bone chunks. The first PostLoad copies the draw
 * node into a static ObjScene. Each SpawnInGameplay then restores collision nodes from that copy,
 * so PostLoad must run before any spawn. squishSoldier must be assigned before a spawn that
 * requests the intro. A static ManyList pool of these enemies is built by SpawnObjList, and
 * LevelDestroy clears the shared static state.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class BiomechSmall : BiomechBase
    {
        // so I don't need to reload things
        private static ObjScene staticDrawNodeReference = null;

        /// <summary>
        /// Must be assigned from outside before SpawnInGameplay is called with the intro on,
        /// because the intro moves, scales and updates it.
        /// </summary>
        public RocketerSoldier squishSoldier = null;
        /// <summary>
        /// Offset of the soldier from this enemy at intro start. It leaves a horizontal gap of 580
        /// that the enemy closes by walking left.
        /// </summary>
        Vector2 squishSoldierOff = new Vector2(-580, -20);

        /// <summary>
        /// Index of the joint whose draw position fireGun uses as the muzzle.
        /// </summary>
        public static int laserLimb = 24;

        /// <summary>
        /// True while the intro soldier is still updated and drawn. Clearing it at the crush stops
        /// both and makes the crush effects run only once.
        /// </summary>
        protected bool drawSoldier;

        private static ManyList objList = null;
        /// <summary>
        /// Number of objects SpawnObjList creates up front for the pool.
        /// </summary>
        private static int preMakeObjList = 10;

        public BiomechSmall()
            : base()
        { }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);


            drawNodeName = "";
            gameplayName = "monsters\\biomechsmall";

            healthMax = 120;
            health = healthMax;  // must init health here so layer-sorting uses it
            // Animation frame at which shootState fires a shot.
            gunShootFrame = 4;
        }
        public override void PostLoad()
        {
            base.PostLoad();


            // Makes sure the laser pool exists before fireGun asks it for shots.
            BiomechLaser.SpawnObjList(this, layer);
            
            UniformScale = BiomechBase.biomechScale; 

            // With healthMax at 120, the first argument works out to 40.
            knockbackTracker = new DamageTimeTracker(healthMax / 3, 1.0f);

            // Burst length. fireGun also uses it to centre the angular spread of the shots.
            shotsToShoot = 6;

            // Only the first instance to load pays for the copy. Later instances reuse it until
            // LevelDestroy clears it.
            if (staticDrawNodeReference == null)
            {
                staticDrawNodeReference = new ObjScene((LowGame)MidGameAccess, "drawNode");
                staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
            }

        }

        override public void SpawnInGameplay(ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex, bool newUseAttachInfo, bool newDoIntro)
        {
            base.SpawnInGameplay(newManyList, newPos, startVel, newThreadIndex, newUseAttachInfo, newDoIntro);

            // Relies on staticDrawNodeReference having been built by an earlier PostLoad; a null
            // reference here would fail.
            drawNode.CopyCollNodes(staticDrawNodeReference);

            doIntro = newDoIntro;


            if (doIntro)
            {
                drawSoldier = true;
                CurrentState = STATES.INIT;
                // Animation 1 plays at 15% of playSpeed for the intro.
                PlayAnim(1, AnimBlend.defaultBlendTime, playSpeed * 0.15f);
                vel = new Vector2(0.001f, 0);


                squishSoldier.Pos = Pos + squishSoldierOff;
                squishSoldier.gotoStandByState();

                // The soldier is scaled to 80% of its current scale and turned to face left.
                squishSoldier.UniformScale *= 0.8f;
                squishSoldier.FacingDirX = -1;

                squishSoldier.PlaySpawnEffect();

            }

        }


        /// <summary>
        /// Fires once per animation loop, when playback passes gunShootFrame. When a loop ends, it
        /// replays animation 2 at four times the default speed for the next shot, or returns to
        /// STAND once shotsLeft reaches zero.
        /// </summary>
        protected override void shootState(int newThreadIndex)
        {
            if (JustPastFrame(gunShootFrame))
            {

                fireGun(newThreadIndex);

                playFireSound();
                shotsLeft--;

            }
            if (AnimDone())
            {
                if (shotsLeft > 0)
                {
                    // The enemy stays still between shots of a burst.
                    vel = Vector2.Zero;
                    PlayAnim(2, AnimBlend.defaultBlendTime, playSpeedDef * 4.0f); 
                }
                else
                {
                    CurrentState = STATES.STAND;
                }

            }
        }


        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // The intro logic runs only while the enemy is still in INIT with the intro enabled.
            if (CurrentState == STATES.INIT && doIntro)
            {
                // The gap starts at 580. The enemy walks left at 0.2 until the gap is under 100,
                // then waits for animation frame 14 to crush the soldier.
                if (Pos.X - squishSoldier.Pos.X < 100)
                {
                    if (JustPastFrame(14) && drawSoldier)
                    {
                       
                        playWalkSound();
                        PlaySound("ExplosionKamikaze");

                        drawSoldier = false;

                        // Effects spawn at the soldier's position shifted by -50 in Y.
                        Vector2 cenP = squishSoldier.Pos - new Vector2(0, 50); ;


                        MidGameAccess.CamShakeAndControllerVibration(
                          LevelAccess.Rand, 1.0f, 4, 400, 10, 10, 1000);


                        BloodSpew.LaunchGroupSpread(6, MidGameAccess,
                             FxSparkLists.thisObj, cenP, (float)Math.PI * 0.25f,
                             Vector2.UnitY * 3, new Vector2(3), 1, 0);


                        // Blood always spawns; bone chunks spawn only when gore chunks are
                        // allowed.
                        if (MidGame.allowGoreChunks)
                        { 

                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, cenP, 3f,
                                                      -Vector2.UnitX, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 2, 0.5f, Color.White);
                       

                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, cenP, 3f,
                                                      -Vector2.UnitX, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 3, 0.3f, Color.White);
                       

                        BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, cenP, 3f,
                                                      -Vector2.UnitY, new Vector2(0.6f, 0.6f), 1.0f, 0.5f, 4, 0.4f, Color.White);
                        }

                        // Ends the intro, so this block is not entered again.
                        CurrentState = STATES.STAND;
                        vel = Vector2.Zero;

                    }
                    else if (drawSoldier)
                        vel = new Vector2(-0.2f, 0);
                }
                else
                {
                    if (drawSoldier)
                        vel = new Vector2(-0.2f, 0);
                }

                // The soldier gets no updates once it has been crushed.
                if (drawSoldier)
                    squishSoldier.Update(frameTime, newThreadIndex);

            }
        }




        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // The soldier is drawn before the enemy, so the enemy appears over it.
            if (doIntro && drawSoldier)
                squishSoldier.Draw(graphics, ddraw, camInfo);

            base.Draw(graphics, ddraw, camInfo);
        }



        public override void fireGun(int newThreadIndex)
        {
            base.fireGun(newThreadIndex);

            ManyList tempObjList = BiomechLaser.ObjListAccess;
            BiomechLaser shot = null;

            // Takes a laser from the shared pool. When the pool has no free shot, GetNew gives
            // null and this call fires nothing.
            shot = (BiomechLaser)tempObjList.GetNew();

            if (shot != null)
            {
                shot.Maker = this;
                                
                
                shot.UpdateDead = false;

                Vector3 burstChannelMask = Vector3.One;

                Joint tempJoint;
                tempJoint = GetJoint(laserLimb);

                Vector2 muzzlePos = tempJoint.DrawPos;

                Vector2 tempVec = Vector2.UnitX * facingDirX;

                // Aims from the muzzle joint at the hero's PosSam.
                tempVec = GetHero().PosSam - muzzlePos;

                float newAng = MathHelp.VectorToAng(tempVec);
                // Adds spread of 0.09817477 radians per step of (shotsLeft - shotsToShoot/2),
                // where shotsToShoot/2 is integer 3. For example, shotsLeft 6 adds 3 steps (about
                // 0.295 rad), and shotsLeft 1 subtracts 2 steps. shootState decrements shotsLeft
                // after each fireGun, so successive shots sweep across the hero.
                newAng += 0.09817477f * (shotsLeft - shotsToShoot / 2);

                // Keeps the final aim direction in lastShotVec.
                lastShotVec = MathHelp.AngToVector(newAng);


               

                shot.Fire(tempObjList, muzzlePos, facingDirX, 1, lastShotVec, newThreadIndex);
            }
        }


        public override void LevelDestroy()
        {
            base.LevelDestroy();

            // Clears the laser pool statics together with the shared draw node, so the next level
            // builds both again.
            LevelDestroyStatic();
            if (staticDrawNodeReference != null)
                staticDrawNodeReference = null;

        }


        public static void LevelDestroyStatic()
        {
            BiomechLaser.LevelDestroyStatic();
        }






        public static ManyList ObjListAccess
        {
            get { return objList; }
        }


        /// <summary>
        /// Builds the pool only once. Ten objects are created and then all killed, so they start
        /// out dead and are handed out by GetNew.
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
            // Reuses a free pooled object when one exists, and spawns a new one only when GetNew
            // returns null.
            BiomechSmall newObj = (BiomechSmall)objList.GetNew();

            if (newObj == null)
            {

                newObj = (BiomechSmall)SpawnObj("GameClasses.BiomechSmall",
                                                   obj, obj,
                                                   obj.Pos, 0.0f,
                                                   obj.Scale, 1, 1,
                                                   obj.LevelAccess,
                                                   useLayer,
                                                   AddStyle.IN_SPECIFIC_LAYER);


                newObj.ManyNode = objList.AddNewObj(newObj);
                newObj.ManyListAccess = newManyList;

                // Asserts that the maker's DepthFull is zero.
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            newObj.Maker = obj;
        }


        /// <summary>
        /// Kills and drops the pool, then clears the laser statics. A second call does nothing,
        /// because objList is already null.
        /// </summary>
        public static void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;

                LevelDestroyStatic();
            }
        }


        /// <summary>
        /// Each sound override calls its base and then plays a named sound. Walk and death use the
        /// BiomechBig sound names, and the wound override adds no sound.
        /// </summary>
        public override void playWalkSound()
        {
            base.playWalkSound();
            PlaySound("BiomechBigWalk");
        }
        public override void playDeathSound()
        {
            base.playDeathSound();
            PlaySound("BiomechBigDeath");
        }
        public override void playSightSound()
        {
            base.playSightSound();
            PlaySound("BiomechSmallSight");
        }
        public override void playWoundSound()
        {
            base.playWoundSound();
        }

        public override void playFireSound()
        {
            base.playFireSound();
            PlaySound("BiomechSmallFire");


        }




    }
}
