/*
 * Defines a pooled bullet for the hero's gun. A static list of 25 shots is built once and killed,
 * so its entries start inactive, and Fire starts one with a jittered start, a velocity and a
 * golden-adjusted scale. Each Update moves the shot by its own plus its owner's velocity and tests
 * the swept segment. Blocked and fence hits go to base-class helpers, while other hits apply
 * damage, credit gun-experience slot 2, spawn effects by blood type and material, and switch to
 * HIT. A HIT shot dies on its next update, and a flying one dies after flyTime.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

public class MgunShot : HeroShot
{
    /// <summary>
    /// Shared by all MgunShots; null until SpawnShotList first runs, and its null check there keeps
    /// later calls from rebuilding it.
    /// </summary>
    public static ManyList shotList = null;
    static int preMakeShotList = 25;

    public enum ANIMS
    {
        FLY,
        HIT
    }
    public enum STATES
    {
        FLY,
        HIT
    }

    public override int CurrentState
    {
        set
        {
            // Entering FLY restarts the fly animation at a random frame; Random.Next excludes its
            // upper bound, so the frame lies between 1 and FrameEnd-2.
            base.CurrentState = value;
            switch (currentState)
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0.0f, 1.0f);
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd-1);
                    break;
                case (int)STATES.HIT:
                    //hit animation not used
                    break;
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\pistolshot";
        // Shot tuning: 1.25 damage per hit, speed 3.0 scaled by dt in Update, and a lifetime of
        // 900 compared against currentStateTime; gunType 2 matches the gunExperience slot credited
        // on hits.
        damageAmount = 1.25f;
        damageStyle = DamageInfo.Style.BULLET;
        flySpeed = 3.0f;
        flyTime = 900;
        gunType = 2;
    }
    
    public static void SpawnShotList(GameObj obj, GameLayer useLayer)
    {
        // Builds the pool only once: 25 SpawnShot calls, then DieAll so every new shot is inactive
        // until fired.
        if (shotList == null)
        {
            shotList = new ManyList();
            for (int x = 0; x < preMakeShotList; x++)
                SpawnShot(shotList, obj, useLayer);
            shotList.DieAll();
        }        
    }

    private static void SpawnShot(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // Takes an entry from the static list when GetNew returns one; otherwise a new shot is
        // spawned in the given layer and registered with the list. Either way its Maker becomes
        // obj.
        MgunShot shot = (MgunShot)shotList.GetNew();
        if (shot == null)
        {
            shot = (MgunShot)GameObj.SpawnObj("MgunShot", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);
            shot.ManyNode = shotList.AddNewObj(shot);
            shot.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        shot.Maker = obj;
    }

    /// <summary>
    /// Hit-pose and start tuning: an angle jitter width of 0.8 (±0.4 around the normal), a hit
    /// scale of 0.8 to 1.1, start jitter of -3 to 2 units, and a 5-unit push along the firing
    /// direction.
    /// </summary>
    static float hitAngleRand = 0.8f;
    static float hitScaleAdd = 0.3f;
    static float hitScaleBase = 0.8f;
    static int startRange = 3;
    static float startOffset = 5.0f;

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Set to FLY before positioning, so each firing restarts the fly animation.
        CurrentState = (int)STATES.FLY;

        // Random.Next(-3, 3) yields -3 to 2, so with newDir (1,0) the start moves 2 to 7 units in
        // x and -3 to 2 in y.
        Vector2 addVal = new Vector2(level.Rand.Next(-startRange, startRange) + startOffset*newDir.X, 
            level.Rand.Next(-startRange, startRange) + startOffset*newDir.Y);
        Pos += addVal;

        vel = flySpeed*newDir;
        // The angle is taken from vel before AddOwnerVelocity runs, and the base scale 0.35 is
        // passed through the golden check.
        Angle = MathHelp.VectorToAng(vel);
        AddOwnerVelocity();
        UniformScale = CheckGoldenScale(0.35f);

        RefreshSkel(newThreadIndex);
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // dt is read before base.Update; the old and new positions form the collision segment, so
        // geometry crossed during the step is still tested.
        float dt = frameTime.GetStepHeroMod();
        base.Update(frameTime, newThreadIndex);
        switch (currentState)
        {
            case (int)STATES.FLY:
                Vector2 startPos = Pos;
                Pos += (vel + ownerVel) * dt;//makes bullets slower on higher difficulties (since they are going slower in world coords)
                Vector2 endPos = Pos;
                CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];
                info.generalCollHit.Reset();
                // With bulletColl off the shot passes through everything until the lifetime check
                // ends it.
                if (bulletColl && level.LineCollFull(this, defaultHitFlags, startPos, endPos, info.generalCollHit))
                {
                    // Nodes with bit 512 set go to BlockedShotEffect, checked before FENCE nodes
                    // go to BounceShot; neither path damages, and both fall through to the
                    // lifetime check.
                    if (((info.generalCollHit.collNode.HitFlags & 512) != 0))
                        BlockedShotEffect(ref info, dt);
                    else if ((info.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                        BounceShot(ref info, dt);
                    else
                    {
                        float damageAdjusted = damageAmount;

                        damageAdjusted = CheckGoldenDamage(damageAmount);

                        info.damageInfo.Setup(damageAdjusted, info.generalCollHit.pos,
                            info.generalCollHit.normal, info.generalCollHit.collNode, damageStyle, this);
                        GameObj shotObj = (GameObj)info.generalCollHit.gameObj;

                        if (shotObj.DamageHit(info.damageInfo))
                        {
                            MidGame.heroPersist.gunExperience[2].DamageAmount += damageAdjusted;
                            MidGame.heroPersist.gunExperience[2].ShotsHit += 1;

                        }
                        // After damage the shot takes its hit pose: facing reset to 1, angle along
                        // the hit normal with up to ±0.4 jitter, and a random scale; a NextDouble
                        // of 0.5 gives scale 0.95.
                        FacingDirX = 1;
                        Angle = MathHelp.VectorToAng(info.generalCollHit.normal) +
                            (float)(level.Rand.NextDouble() * hitAngleRand - 0.5f * hitAngleRand);
                        UniformScale = (float)(hitScaleAdd * level.Rand.NextDouble() + hitScaleBase);

                        // HIT makes the next Update call Die, so the hit pose lasts only until
                        // then.
                        CurrentState = (int)STATES.HIT;

                        GameObj hitObj = (GameObj)info.generalCollHit.gameObj;

                        //Switch on Blood/Spark type of object
                        MidGame.BLOOD_TYPE bloodType = hitObj.bloodMakeType;
                        bool bloodOverridden = false;
                        // Any global blood type other than RED skips the GREEN and WHITE cases but
                        // still allows the SPARKS and material tests.
                        if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                        {
                            bloodType = MidGame.bloodType;
                            bloodOverridden = true;
                        }
                        if (!bloodOverridden && hitObj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 1);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 1.0f, 1);
                            PlaySound("Splat");
                        }
                        else if (!bloodOverridden && hitObj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.5f, info.generalCollHit.normal, Vector2.One, 0.5f, 4);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.5f, -info.generalCollHit.normal, Vector2.One, 1.5f, 2);
                            PlaySound("Splat");
                        }
                        else if (hitObj.bloodMakeType == MidGame.BLOOD_TYPE.SPARKS)
                        {

                            Vector2 strongScale = new Vector2(1.5f, 1.5f);

                            SparkNormal.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.6f, info.generalCollHit.normal, strongScale, true,
                                Color.White);

                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, strongScale, true,
                                Color.White);
                            PlaySound("Splat");
                        }
                        else if (info.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.FLESH)
                        {
                            // Flesh hits on an Enemy get the full splash; any other flesh object
                            // gets the small spew and hit.
                            if (info.generalCollHit.gameObj is Enemy)
                            {
                                BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                                    info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                    info.generalCollHit.pos, 0.5f, info.generalCollHit.normal, Vector2.One, 0.5f, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                    info.generalCollHit.pos, 0.5f, -info.generalCollHit.normal, Vector2.One, 1.5f, 0);
                                PlaySound("Splat");
                            }
                            else
                            {
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                    info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, new Vector2(.4f,.4f), 0.3f, 0);
                                BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                    info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                                PlaySound("Splat");
                            }
                        }
                        //Hero Bullet Sounds (used on wood, metal, etc.)
                        else
                        {
                            SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, true,
                                Color.White);

                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                                info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, true,
                                Color.White);
                            PlaySound("shotHit");
                        }

                        // The decal appears only on environment objects with a nonzero normal and
                        // never on window material.
                        if (hitObj.isEnvObj && info.generalCollHit.normal != Vector2.Zero
                            && info.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.WINDOW)
                        {
                            BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj,
                                info.generalCollHit.pos, -MathHelp.VectorToAng(info.generalCollHit.normal) + ((float)Math.PI / 2.0f),
                                Vector2.One, Color.White);
                        }
                        // Leaves the switch after a damaging hit and skips the lifetime check,
                        // since HIT already ends the shot.
                        break;
                    }
                }

                // Blocked, bounced and missed shots reach this check; once currentStateTime passes
                // 900 the shot dies.
                if (currentStateTime > flyTime)
                    Die();
                break;
            case (int)STATES.HIT:
                Die();
                break;
        }
    }

}
