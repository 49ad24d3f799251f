/*
 * A pooled hero laser bullet. SpawnShotList fills a shared ManyList once with inactive LaserShots,
 * and Fire readies one by setting its fly state, velocity, angle and scale. In the fly state each
 * Update sweeps a line from the old position to the new one against level collision. Blocking and
 * bouncing colliders go to the base effects. Any other hit applies damage, records laser gun
 * stats, picks blood, spark or splat effects from the target's blood type and material, and may
 * leave a bullet hole. A hit switches to HIT, which dies on the next Update; otherwise the shot
 * dies once its state time passes flyTime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class LaserShot : HeroShot
{
    /// <summary>
    /// Pool shared by all laser shots. It stays null until SpawnShotList first runs, and that call
    /// builds it only once.
    /// </summary>
    public static ManyList shotList = null;
    /// <summary>
    /// Number of shots created up front when the pool is built.
    /// </summary>
    static int preMakeShotList = 36;

    /// <summary>
    /// Hit pose tuning: hitAngleRand is the full width of the random angle jitter around the
    /// normal, and the hit scale is hitScaleBase plus up to hitScaleAdd.
    /// </summary>
    static float hitAngleRand = 0.8f;
    static float hitScaleAdd = 0.3f;
    static float hitScaleBase = 0.8f;
    static int startRange = 10;
    static float startOffset = 25.0f;

    public enum ANIMS
    {
        FLY,    //0
        HIT     //1
    }

    public enum STATES
    {
        FLY,    //0
        HIT     //1
    }

    /// <summary>
    /// Setting the state also sets up its visuals: FLY restarts the fly clip, and HIT leaves the
    /// pose as Update set it.
    /// </summary>
    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;

            switch (currentState)
            {
                case 0: //fly
                    PlayAnim((int)ANIMS.FLY, 0f, 1f);
                    // The start frame is random within the clip, and the low bound of 1 keeps it
                    // off frame 0.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1); //use not important frames
                    break;
                case 1: //hit
                    break;
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        gameplayName = "shots\\lasershot";
        // damageAmount is the base damage before CheckGoldenDamage; flySpeed multiplies the fire
        // direction, and flyTime is the state time after which a shot that hits nothing dies.
        damageAmount = 5;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = 3.0f;
        flyTime = 1100.0f;

        gunType = 3; //laser
    }

    /// <summary>
    /// Builds the pool on the first call only: it spawns preMakeShotList shots into a new list,
    /// then calls DieAll so every shot starts inactive and ready to reuse. Later calls do nothing,
    /// so the layer passed on the first call is the layer all pooled shots live in.
    /// </summary>
    public static void SpawnShotList(GameObj obj, GameLayer useLayer)
    {
        if (shotList == null)
        {
            shotList = new ManyList();

            for (int x = 0; x < preMakeShotList; x++)
            {
                SpawnShot(shotList, obj, useLayer);
            }

            shotList.DieAll();
        }
    }

    static void SpawnShot(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        // Takes a free shot from the pool when there is one. Only when GetNew gives null is a new
        // LaserShot spawned in useLayer at the maker's position.
        LaserShot newShot = (LaserShot)shotList.GetNew();

        if (newShot == null)
        {
            newShot = (LaserShot)GameObj.SpawnObj("LaserShot", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess,
                useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);

            // Stores the pool node on the new shot, tying the object to its slot in the list.
            newShot.ManyNode = shotList.AddNewObj(newShot);
            newShot.ManyListAccess = newManyList;
            // Checks that the maker's DepthFull is zero, since shots are expected in a zero-depth
            // layer.
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // Set on reused and newly spawned shots alike.
        newShot.Maker = obj;
    }

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Runs after base.Fire so the fly clip and its random frame restart on every firing of a
        // reused shot.
        CurrentState = 0;

        Vector2 randOffset = new Vector2(level.Rand.Next(-startRange, startRange) + (startOffset * newDir.X),
            level.Rand.Next(-startRange, startRange) + (startOffset * newDir.Y));

        Pos = Pos;
        // A unit newDir gives speed 3.0 before hitLagMod. Angle is taken from this velocity so the
        // sprite faces the way it travels.
        vel = flySpeed * newDir;
        Angle = MathHelp.VectorToAng(vel);

        AddOwnerVelocity();

        // Scale comes from the shared Shot.bulletScale after the golden adjustment.
        UniformScale = CheckGoldenScale(Shot.bulletScale);

        // Done last, after state, angle and scale are set.
        RefreshSkel(newThreadIndex);
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Read before base.Update; it scales this frame's movement.
        float hitLagMod = frameTime.GetStepHeroMod();

        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case 0: //bullet flys forward with collision detection
                Vector2 lastPos = Pos;

                // Moves by the shot's own velocity plus ownerVel, both scaled by hitLagMod. For
                // example, vel (3,0), ownerVel (1,0) and hitLagMod 0.5 move the shot 2 units along
                // x.
                Pos += (vel + ownerVel) * hitLagMod;
                Vector2 newPos = Pos;

                // The scratch collision data is per update thread, so it is reset before each line
                // test to clear the previous result.
                CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                collShared.generalCollHit.Reset();

                // Tests the whole segment from lastPos to newPos, so a shot moving several units
                // per step still meets thin colliders between frames. Nothing is tested while
                // Shot.bulletColl is off.
                if (Shot.bulletColl && level.LineCollFull(this, Shot.defaultHitFlags, lastPos, newPos, collShared.generalCollHit))
                {
                    // A blocking collider wins over a bouncing one when both bits are set. In
                    // either case the shot stays in the fly state and the lifetime check below
                    // still runs.
                    if ((collShared.generalCollHit.collNode.HitFlags & (uint)CollNode.HitFlagEnum.BLOCKED_SHOT_BIT) != 0)
                    {
                        BlockedShotEffect(ref collShared, hitLagMod);
                    }
                    else if ((collShared.generalCollHit.collNode.HitFlags & (uint)CollNode.HitFlagEnum.BOUNCE_SHOT_BIT) != 0)
                    {
                        BounceShot(ref collShared, hitLagMod);
                    }
                    else
                    {
                        float finalDamage = damageAmount;
                        // The golden adjustment replaces the base damage before it goes into the
                        // shared damage info.
                        finalDamage = CheckGoldenDamage(damageAmount);

                        collShared.damageInfo.Setup(finalDamage,
                            collShared.generalCollHit.pos,
                            collShared.generalCollHit.normal,
                            collShared.generalCollHit.collNode,
                            damageStyle, this);

                        GameObj obj = collShared.generalCollHit.gameObj as GameObj;
                        // Laser stats sit at index 3, which matches gunType, and grow only when
                        // DamageHit returns true.
                        if (obj.DamageHit(collShared.damageInfo))
                        {
                            MidGame.heroPersist.gunExperience[3].DamageAmount += finalDamage;
                            MidGame.heroPersist.gunExperience[3].ShotsHit += 1;
                        }

                        // For NextDouble between 0 and 1, the hit angle is the normal's angle plus
                        // a jitter from -0.4 to 0.4, and the scale runs from 0.8 to 1.1;
                        // NextDouble 0.25 gives a jitter of 0.2 - 0.4 = -0.2.
                        FacingDirX = 1;
                        Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) +
                            (float)((level.Rand.NextDouble() * hitAngleRand) - (0.5f * hitAngleRand));
                        UniformScale = (((float)level.Rand.NextDouble() * hitScaleAdd) + hitScaleBase);
                        // HIT does nothing on entry; the next Update sees it and kills the shot,
                        // so the hit pose is left for one Update.
                        CurrentState = (int)STATES.HIT;

                        MidGame.BLOOD_TYPE bloodType = obj.bloodMakeType;
                        bool specificBloodColorOverwrite = false;
                        // Any global blood setting other than RED sets the override flag. That
                        // shuts out the GREEN and WHITE branches below, so the hit falls through
                        // to the later checks.
                        if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                        {
                            bloodType = MidGame.bloodType;
                            specificBloodColorOverwrite = true;
                        }

                        //make the distance particle
                        FlashObj.LaunchGroupSpread(1, MidGameAccess, this, collShared.generalCollHit.pos, 1.0f, 2.0f,
                            300, Color.Green);

                        //make the shot particle
                        if (!specificBloodColorOverwrite && obj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.5f,
                            collShared.generalCollHit.normal, Vector2.One, 1);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 1.0f, 1);
                            PlaySound("Splat");
                        }
                        else if (!specificBloodColorOverwrite && obj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                        {
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.5f,
                            collShared.generalCollHit.normal, Vector2.One, 0);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 1.0f, 2);
                            PlaySound("Splat");
                        }
                        else if (obj.bloodMakeType == MidGame.BLOOD_TYPE.SPARKS)
                        {
                            Vector2 extraScale = new Vector2(1.5f, 1.5f);
                            SparkNormal.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 1.0f,
                                collShared.generalCollHit.normal, new Vector2(1f, 1f), true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.4f,
                            collShared.generalCollHit.normal, new Vector2(1f, 1f), true, Color.White);
                            PlaySound("Splat");
                        }
                        else if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.BLOOD)
                        {
                            //an enemy or the hero and blood effect wanted                           
                            if (collShared.generalCollHit.gameObj is Enemy)
                            {
                                BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.5f,
                                    collShared.generalCollHit.normal, Vector2.One, 0.5f, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.5f,
                                    -collShared.generalCollHit.normal, Vector2.One, 1.5f, 0);
                                PlaySound("Splat");
                            }
                            else
                            {
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, new Vector2(0.4f, 0.4f), 0.3f, 0);
                                BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, Vector2.One, 0);
                                PlaySound("Splat");
                            }
                        }
                        else
                        {
                            // Default for any other surface: sparks and the shotHit sound instead
                            // of Splat.
                            SparkNormal.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 1.0f,
                                collShared.generalCollHit.normal, new Vector2(1f, 1f), true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.4f,
                            collShared.generalCollHit.normal, new Vector2(1f, 1f), true, Color.White);
                            PlaySound("shotHit");
                        }

                        // Bullet holes appear only on environment objects with a nonzero normal to
                        // take their angle from, and never on DIRT.
                        if (obj.isEnvObj && collShared.generalCollHit.normal != Vector2.Zero
                            && collShared.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.DIRT)
                        {
                            BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, collShared.generalCollHit.pos,
                                -MathHelp.VectorToAng(collShared.generalCollHit.normal) + ((float)Math.PI / 2.0f),
                                Vector2.One, Color.White);
                        }
                        // Leaves the switch at once. The lifetime check is skipped this frame
                        // because the shot is already in HIT.
                        break;
                    }
                }

                // Reached when nothing was hit or when the shot was blocked or bounced. Past
                // flyTime the shot dies.
                if (currentStateTime > flyTime)
                {
                    Die();
                }
                break;
            // Entered one Update after a hit.
            case 1: //hit target
                Die();
                break;
        }
    }
}
