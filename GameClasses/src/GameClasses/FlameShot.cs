/*
 * Pooled flame projectile for gun type 7. SpawnShotList builds one shared ManyList of 40 shots on
 * its first call and kills them all, so they sit dormant until reused. Fire places a shot with
 * random jitter plus a push along the fire direction, sets its velocity and angle, adds the
 * owner's velocity, and enables collision on alternate shots. Update moves and slows the shot and
 * sweeps a line test from the old to the new position. A hit on a FLAME-flagged node sets it
 * burning; any other hit deals fire damage, records gun experience and spawns effects chosen by
 * blood type and material. A shot dies after flyTime in FLY, or when its HIT animation ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    public class FlameShot : HeroShot
    {
        #region Declarations
        /// <summary>
        /// Static and shared by every FlameShot; it stays null until SpawnShotList runs.
        /// </summary>
        static public ManyList shotList = null;
        /// <summary>
        /// Number of shots created and made dormant when the pool is first built.
        /// </summary>
        static int preMakeShotList = 40;

        //To adjust
        static int startRange = 3;
        /// <summary>
        /// Distance the start position is pushed along the fire direction, added on top of the
        /// random jitter.
        /// </summary>
        static float startOffset = 5;
        /// <summary>
        /// Passed to MathHelp.Decel every frame for both components of vel; ownerVel is not slowed
        /// by it.
        /// </summary>
        static float decel = 0.0005f;

        static float flameScale = 0.5f;
        /// <summary>
        /// Static toggle flipped by every Fire call across all shots, so collision is turned on for
        /// every other shot fired.
        /// </summary>
        static bool doColl = false;

        public enum STATES
        {
            FLY,
            HIT
        }
        public enum ANIMS
        {
            FLY,
            HIT
        }
        #endregion

        #region States
        /// <summary>
        /// Setting the state also starts its animation. FLY starts at a random frame from 1 to
        /// FrameEnd-2, because Random.Next excludes its upper bound, so neighbouring flames show
        /// different frames. HIT stops the shot and plays its animation at 1.5 times speed; Update
        /// kills the shot when that animation finishes.
        /// </summary>
        public override int CurrentState
        {
            set
            {
                base.CurrentState = value;
                switch (currentState)
                {
                    case (int)STATES.FLY:
                        PlayAnim((int)ANIMS.FLY, 0, GlobalConstAnimSpeed);
                        currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                        break;
                    case (int)STATES.HIT:
                        vel = Vector2.Zero;
                        PlayAnim((int)ANIMS.HIT, 0, GlobalConstAnimSpeed * 1.5f);
                        break;
                }
            }
        }
        #endregion

        #region Reset, Init
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            //can't put any object initializations here, they are executed after spawning, thus clearing all settings
            base.Initialize(newLevel, startPos, objName);
            gameplayName = "shots\\flameshot";
            // gunType 7 matches the gunExperience[7] slot that Update credits on a damaging hit.
            damageAmount = 2;
            damageStyle = DamageInfo.Style.FIRE;
            flySpeed = 0.8f;
            // Lifetime in FLY, compared with currentStateTime in Update.
            flyTime = 1000;
            gunType = 7;
        }

        //Insures that there is one pool in list
        static public void SpawnShotList(GameObj obj, GameLayer useLayer)
        {
            // Only the first call builds the pool; later calls return at once, whatever obj or
            // layer they pass.
            if (shotList != null)
                return;

            shotList = new ManyList();

            //Spawn X amount, add to manylist
            for (int i = 0; i < preMakeShotList; i++)
            {
                SpawnShot(shotList, obj, useLayer);
            }
            //Then immediately kill, so these are all "dormant"
            shotList.DieAll();
        }
        //Spawns obj, puts it in list of newManyList
        static void SpawnShot(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            // GetNew hands back a dormant pooled shot when one exists. A new object is spawned and
            // registered with the list only when it returns null.
            FlameShot shot = (FlameShot)shotList.GetNew();
            if (shot == null)
            {
                shot = (FlameShot)SpawnObj("GameClasses.FlameShot", obj, obj, obj.Pos,
                                            0, obj.Scale,
                                            1, 1,
                                            obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
                // Stores the node returned by the list so the shot can be found again in the pool.
                shot.ManyNode = shotList.AddNewObj(shot);//inserts new manythread into the many thread's list
                shot.ManyListAccess = newManyList;
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
            }
            // Maker is set on both reused and newly spawned shots.
            shot.Maker = obj;
        }
        #endregion

        #region Update, Fire
        //----Fire()
        public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
        {
            base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
            // Set after base.Fire, so each launch restarts the FLY animation at a fresh random
            // frame.
            CurrentState = (int)STATES.FLY;

            // Random.Next(-3, 3) yields -3 to 2. With newDir (1, 0), the X offset falls in 2..7
            // and the Y offset in -3..2.
            Vector2 randOff = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset * newDir.X, level.Rand.Next(-startRange, startRange) + startOffset * newDir.Y);
            Pos = Pos + randOff;

            // Speed is flySpeed times newDir, so the actual speed scales with the length of
            // newDir.
            vel = flySpeed * newDir;
            FacingDirX = newFaceX;
            Angle = MathHelp.VectorToAng(vel);
            // Left-facing shots take the negated angle turned by pi.
            if (facingDirX < 0)
                Angle = -angle + (float)Math.PI;

            AddOwnerVelocity();
            // The base flameScale of 0.5 passes through CheckGoldenScale before it is applied.
            this.UniformScale = CheckGoldenScale(flameScale);
            RefreshSkel(newThreadIndex);

            // Uses the toggle's current value and then flips it, so consecutive Fire calls
            // alternate CollOn between true and false.
            CollOn = doColl;
            doColl = !doColl;
        }
        //----Update()
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            // The step comes from GetStepHeroMod and is read before base.Update.
            float deltaTime = frameTime.GetStepHeroMod();
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case (int)STATES.FLY:
                    {
                        Vector2 oldPos = Pos;

                        // Movement adds ownerVel to vel, but only vel decays below, so the owner's
                        // share of the motion carries on unchanged.
                        Pos = Pos + (vel + ownerVel) * deltaTime;
                        vel.X = MathHelp.Decel(vel.X, deltaTime, decel);
                        vel.Y = MathHelp.Decel(vel.Y, deltaTime, decel);

                        Vector2 newPos = Pos;

                        // Per-thread collision scratch data, reset before the test so a previous
                        // hit's data is not read as a new one.
                        CollSharedInfo cShared = CollSharedInfo.collShared[updateThreadIndex];
                        cShared.generalCollHit.Reset();

                        if (bulletColl)
                        {
                            // Sweeping from oldPos to newPos catches surfaces the shot would
                            // otherwise pass between two frames.
                            if (level.LineCollFull(this, defaultHitFlags, oldPos, newPos, cShared.generalCollHit))
                            {
                                // A flammable hit spawns fire and ignites the object, which may be
                                // null here and is checked. It deals no damage, records no
                                // experience, and lets the shot run on in HIT.
                                if ((cShared.generalCollHit.collNode.HitFlags & (int)CollNode.HitFlagsEnum.FLAME) != 0)
                                {//hit a flameable object
                                    CurrentState = (int)STATES.HIT;
                                    GameObj obj = (GameObj)cShared.generalCollHit.gameObj;
                                    BurnFire.LaunchGroupSpread(1, obj, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, (float)Math.PI * 2, Vector2.UnitY, Vector2.One, false, 3000);
                                    vel = Vector2.Zero;
                                    ownerVel = Vector2.Zero;
                                    if (obj != null)
                                        obj.StartBurning();
                                }
                                else
                                {
                                    // The base damage of 2 passes through CheckGoldenDamage before
                                    // it is used.
                                    float damAmount = damageAmount;
                                    damAmount = CheckGoldenDamage(damageAmount);
                                    cShared.damageInfo.Setup(damAmount, cShared.generalCollHit.pos,
                                        cShared.generalCollHit.normal, cShared.generalCollHit.collNode,
                                        damageStyle, this);
                                    GameObj obj = (GameObj)cShared.generalCollHit.gameObj;
                                    // Damage and hit count go to gun experience only when
                                    // DamageHit reports a hit.
                                    if (obj.DamageHit(cShared.damageInfo))
                                    {
                                        MidGame.heroPersist.gunExperience[7].DamageAmount += damAmount;
                                        MidGame.heroPersist.gunExperience[7].ShotsHit += 1;
                                    }

                                    CurrentState = (int)STATES.HIT;
                                    bool isBurnGuy = false;
                                    // Any Enemy gets a fire burst and marks isBurnGuy, which
                                    // selects the burning branch below if no earlier effect branch
                                    // matches.
                                    if (cShared.generalCollHit.gameObj is Enemy)
                                    {
                                        BurnFire.LaunchGroupSpread(1, obj, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, (float)Math.PI * 2, Vector2.UnitY, Vector2.One, false, 3000);
                                        isBurnGuy = true;
                                    }


                                    // Do special stuff based on what you hit
                                    //============Effects======================
                                    MidGame.BLOOD_TYPE blood = obj.bloodMakeType;
                                    bool overrode = false;
                                    // Any global blood type other than RED sets overrode, which
                                    // skips the green and white branches; the sparks branch can
                                    // still match.
                                    if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                                    {
                                        blood = MidGame.bloodType;
                                        overrode = true;
                                    }
                                    if (!overrode && obj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                                    { //Green - A2
                                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 1); //Green
                                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 1f, 1); //Green
                                        PlaySound("Splat");
                                    }
                                    else if (!overrode && obj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                                    { //White - A3 -A4
                                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 2); //White
                                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 1f, 2); //White
                                        PlaySound("Splat");
                                    }
                                    else if (obj.bloodMakeType == MidGame.BLOOD_TYPE.SPARKS || cShared.generalCollHit.gameObj is ObbedexHorse)
                                    {
                                        Vector2 colorScale = new Vector2(1.5f, 1.5f);
                                        SparkNormal.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.6f, cShared.generalCollHit.normal, colorScale, true, Color.White);
                                        SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, colorScale, true, Color.White);
                                        PlaySound("Splat");
                                    }
                                    else if (isBurnGuy)
                                    {
                                        if (obj != null)
                                            obj.StartBurning();
                                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 0); //Normal
                                        BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 0.5f, 0); //Normal
                                        BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.5f, -cShared.generalCollHit.normal, Vector2.One, 2f, 0); //Normal's Butt
                                        PlaySound("Splat");
                                    }
                                    else if (cShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.WOOD)
                                    {//wood effects
                                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, new Vector2(0.4f, 0.4f), 0.3f, 0); //Normal
                                        BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 0.3f, cShared.generalCollHit.normal, Vector2.One, 0); //Pow
                                        PlaySound("Splat");
                                    }

                                    // Every non-flammable hit gets a flash, whatever effect branch
                                    // ran.
                                    FlashObj.Launch(MidGameAccess, FxSparkLists.thisObj, cShared.generalCollHit.pos, 2, 3, 300, 0.4f, Color.White);

                                    // A burn decal goes only on environment objects with a nonzero
                                    // normal, rotated from the normal's angle plus a quarter turn.
                                    if (obj.isEnvObj && cShared.generalCollHit.normal != Vector2.Zero)
                                    {
                                        BurnDecal.Launch(MidGameAccess, FxDecalLists.thisObj, cShared.generalCollHit.pos, -MathHelp.VectorToAng(cShared.generalCollHit.normal) + (float)Math.PI / 2, Vector2.One, Color.White);
                                    }
                                    //============Effects======================
                                    break;
                                }
                            }
                        }

                        // Reached only when no damaging hit occurred, since that branch breaks out
                        // of the switch and skips this and the lifetime check for that frame.
                        GatherCollExtents(newThreadIndex);

                        if (currentStateTime > flyTime)
                            Die();
                    }
                    break;
                case (int)STATES.HIT:
                    // In HIT the shot no longer moves and dies once the hit animation finishes.
                    if (AnimDone())
                        Die();
                    break;
            }
        }
        #endregion

        #region Draw
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Expects a sprite batch to be open. It ends it, draws this shot with additive
            // blending, then reopens the default batch through SpriteBatchBegin for the objects
            // drawn after it.
            LowGame.spriteBatch.End();
            LowGame.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            base.Draw(graphics, ddraw, camInfo);
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
        }
        #endregion
    }
}
