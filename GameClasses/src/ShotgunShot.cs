/*
 * A pooled hero shotgun pellet with the same pool and fly-and-collide flow as the other hero
 * shots. It adds a random speed per pellet, a fixed 0.32 base scale, a metal effect for one target
 * type and stone dust. A pellet that hits nothing does not die at flyTime. It slows, enters
 * SHRINK_DIE and shrinks to nothing over shrinkDieTime before it dies. Hits apply golden-adjusted
 * damage, credit the shotgun stats slot, pick effects from blood type and material, then switch to
 * HIT, which dies on the next Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class ShotgunShot : HeroShot
{
    /// <summary>
    /// Pellet pool shared by every ShotgunShot. It is built once, by the first SpawnShotList call.
    /// </summary>
    public static ManyList shotList = null;
    /// <summary>
    /// Number of pellets created up front when the pool is built.
    /// </summary>
    static int preMakeShotList = 20;

    public enum ANIMS
    {
        FLY,    //0
        HIT     //1
    }

    public enum STATES
    {
        FLY,    //0
        HIT,     //1
        SHRINK_DIE //2
    }

    /// <summary>
    /// Hit pose tuning: the angle jitter spans hitAngleRand around the normal's angle, and the
    /// scale is hitScaleBase plus up to hitScaleAdd.
    /// </summary>
    static float hitAngleRand = 0.8f;
    static float hitScaleAdd = 0.3f;
    static float hitScaleBase = 0.8f;
    static int startRange = 10;
    static float startOffset = 25.0f;
    /// <summary>
    /// Upper bound of the random extra speed added in Fire, so pellet speed runs from flySpeed up
    /// to flySpeed + flyAdd.
    /// </summary>
    static float flyAdd = 2.0f;

    /// <summary>
    /// Length of the SHRINK_DIE state, in the same units as currentStateTime.
    /// </summary>
    private float shrinkDieTime = 100.0f;

    /// <summary>
    /// Only FLY has setup on entry. HIT and SHRINK_DIE keep the current clip and pose.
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
                    // The random start frame is kept off frame 0 by the low bound of 1.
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

        // Draws with its own shotgun node but keeps the pistol shot's gameplay name.
        drawNodeName = "shots\\shotgunshot";
        gameplayName = "shots\\pistolshot";
        damageAmount = 4;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = 2.5f;
        // flyTime here marks the start of shrinking, not death.
        flyTime = 400.0f;

        gunType = 1; //shotgun
    }

    /// <summary>
    /// Builds the pool only while shotList is null: it spawns preMakeShotList pellets, then calls
    /// DieAll so all of them start inactive for reuse.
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
        // Reuses a free pooled pellet if GetNew gives one. Otherwise it spawns a new pellet in
        // useLayer and registers it in the list.
        ShotgunShot newShot = (ShotgunShot)shotList.GetNew();

        if (newShot == null)
        {
            newShot = (ShotgunShot)GameObj.SpawnObj("ShotgunShot", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess,
                useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER);

            newShot.ManyNode = shotList.AddNewObj(newShot);
            newShot.ManyListAccess = newManyList;
            // Checks that the maker's DepthFull is zero, since pellets are expected in a
            // zero-depth layer.
            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }

        // Maker is set whether the pellet was reused or new.
        newShot.Maker = obj;
    }

    public override void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // Runs after base.Fire so a reused pellet restarts the fly clip on a random frame.
        CurrentState = 0;

        Vector2 randOffset = new Vector2(level.Rand.Next(-startRange, startRange) + (startOffset * newDir.X),
            level.Rand.Next(-startRange, startRange) + (startOffset * newDir.Y));

        Pos = Pos;
        // Each pellet gets its own speed: with flySpeed 2.5 and flyAdd 2.0, NextDouble 0.5 gives
        // 3.5 times newDir, so pellets from one blast travel at different speeds.
        vel = (flySpeed + ((float)level.Rand.NextDouble() * flyAdd)) * newDir;
        Angle = MathHelp.VectorToAng(vel);

        AddOwnerVelocity();

        // A fixed base of 0.32 goes through the golden check. The shrink in state 2 scales down
        // from this same value.
        UniformScale = CheckGoldenScale(.32f);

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

                // Movement adds ownerVel to the pellet's own velocity, and both are scaled by
                // hitLagMod.
                Pos += (vel + ownerVel) * hitLagMod;
                Vector2 newPos = Pos;

                // This per-thread scratch data is shared with other users on the same update
                // thread, so it is reset before the line test.
                CollSharedInfo collShared = CollSharedInfo.collShared[updateThreadIndex];
                collShared.generalCollHit.Reset();

                // Sweeps the segment travelled this step, so fast pellets cannot pass thin
                // colliders between frames. Nothing is tested while Shot.bulletColl is off.
                if (Shot.bulletColl && level.LineCollFull(this, Shot.defaultHitFlags, lastPos, newPos, collShared.generalCollHit))
                {
                    // Blocking wins over bouncing when both bits are set. In both cases the pellet
                    // keeps flying and the lifetime check below still runs.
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
                        // Golden damage replaces the base 4 before it goes into the shared damage
                        // info.
                        finalDamage = CheckGoldenDamage(damageAmount);

                        collShared.damageInfo.Setup(finalDamage,
                            collShared.generalCollHit.pos,
                            collShared.generalCollHit.normal,
                            collShared.generalCollHit.collNode,
                            damageStyle, this);

                        GameObj obj = collShared.generalCollHit.gameObj as GameObj;
                        // Shotgun stats sit at index 1, which matches gunType, and are credited
                        // only when DamageHit returns true.
                        if (obj.DamageHit(collShared.damageInfo))
                        {
                            MidGame.heroPersist.gunExperience[1].DamageAmount += finalDamage;
                            MidGame.heroPersist.gunExperience[1].ShotsHit += 1;
                        }

                        // The hit pose takes the angle of the surface normal plus a jitter of up
                        // to half of hitAngleRand either way, and a scale between 0.8 and 1.1.
                        FacingDirX = 1;
                        Angle = MathHelp.VectorToAng(collShared.generalCollHit.normal) +
                            (float)((level.Rand.NextDouble() * hitAngleRand) - (0.5f * hitAngleRand));
                        UniformScale = (((float)level.Rand.NextDouble() * hitScaleAdd) + hitScaleBase);
                        // HIT has no entry setup; the next Update kills the pellet.
                        CurrentState = (int)STATES.HIT;

                        MidGame.BLOOD_TYPE bloodType = obj.bloodMakeType;
                        bool specificBloodColorOverwrite = false;
                        // A global blood setting other than RED shuts out the GREEN and WHITE
                        // branches, so those targets fall through to the later checks.
                        if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                        {
                            bloodType = MidGame.bloodType;
                            specificBloodColorOverwrite = true;
                        }

                        if (!specificBloodColorOverwrite && obj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                        {                            
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                            collShared.generalCollHit.normal, Vector2.One, 1);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 1.0f, 1);
                            PlaySound("Splat");
                        }
                        else if (!specificBloodColorOverwrite && obj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                        {                       
                            BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                            collShared.generalCollHit.normal, Vector2.One, 0);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 0.5f, 2);
                            BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.6f,
                                -collShared.generalCollHit.normal, Vector2.One, 1.0f, 4);
                            PlaySound("Splat");
                        }
                        else if (collShared.generalCollHit.gameObj is ObbedexHorse)
                        {
                            //metal object hit - do our implicit metal hit effect                           
                            Vector2 extraScale = new Vector2(1.5f, 1.5f);
                            SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.45f,
                                collShared.generalCollHit.normal, extraScale, true, Color.White);
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, extraScale, true, Color.White);

                            PlaySound("Splat");
                        }
                        else if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.BLOOD)
                        {
                            //an enemy or the hero and blood effect wanted                           
                            if (collShared.generalCollHit.gameObj is Enemy)
                            {
                                BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, Vector2.One, 0.5f, 0);
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.6f,
                                    -collShared.generalCollHit.normal, Vector2.One, 1.0f, 0);
                                PlaySound("Splat");
                            }
                            else
                            {
                                //put thin blood spew from the spot
                                BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, new Vector2(0.4f, 0.4f), 0.3f, 0);
                                BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                    collShared.generalCollHit.normal, Vector2.One, 0);
                                PlaySound("Splat");
                            }
                        }
                        else
                        {
                            // Default surface: a few sparks and shotHit, plus a dust puff when the
                            // material is STONE.
                            SparkNormal.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                                collShared.generalCollHit.normal, Vector2.One, true, Color.White);
                            if (collShared.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.STONE)
                            {                               
                                DustPuff.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.6f,
                                    collShared.generalCollHit.normal, Vector2.One, 1.0f, 1, true, Color.White);
                            }
                            
                            SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, collShared.generalCollHit.pos, 0.3f,
                            collShared.generalCollHit.normal, Vector2.One, true, Color.White);
                            PlaySound("shotHit");
                        }

                        // The bullet hole is chosen by the object's type, EnvObj. It needs a
                        // nonzero normal for its angle and is skipped on DIRT.
                        if (collShared.generalCollHit.gameObj is EnvObj &&
                            collShared.generalCollHit.normal != Vector2.Zero
                            && collShared.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.DIRT)                            
                        {
                            BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj, collShared.generalCollHit.pos,
                                -MathHelp.VectorToAng(collShared.generalCollHit.normal) + ((float)Math.PI / 2.0f),
                                Vector2.One, Color.White);
                        }

                        // Leaves the switch so the lifetime check is skipped on the hit frame.
                        break;
                    }
                }

                // A pellet that hits nothing keeps 20% of its velocity and starts shrinking; for
                // example, vel (3.5,0) becomes (0.7,0).
                if (currentStateTime > flyTime)
                {
                    vel = .2f * vel;
                    CurrentState = 2;
                }
                break;
            // This Update neither moves nor collision-tests the pellet. It only shrinks it and
            // ends it.
            case 2:
                if (currentStateTime > shrinkDieTime)
                {
                    Die();
                }
                else
                    UniformScale = CheckGoldenScale(.32f) * (shrinkDieTime - currentStateTime) / shrinkDieTime;
                break;
            // Entered one Update after a hit.
            case 1: //hit target
                Die();
                break;
        }
    }
}
