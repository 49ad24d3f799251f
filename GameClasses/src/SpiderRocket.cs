/*
 * Pooled homing rocket that steers its velocity toward a target point, leaves a smoke trail, and
 * explodes on impact, on a timeout or when its health runs out. SpawnObjList pre-makes 40 rockets.
 * Fire claims one and sets its path type, target, speed and a random depth look. Update runs the
 * movement, a swept line collision test and the state changes. DROPPING and FLY share the homing
 * code, DAMAGED spins the rocket under growing torque, and HIT makes the explosion and removes the
 * rocket in the same update. Fence hits bounce instead of exploding, and enemies are passed
 * through.
 */
using System;
using Microsoft.Xna.Framework;

public class SpiderRocket : EnemyShot
{
    public enum ANIMS : int
    {
        FLY = 0,
        GETHIT_LAYER = 0,
        DIE = 0,
    }

    public enum FLIGHT_TYPE : int
    {
        DIRECT_FLIGHT = 0,
        TALL_ARCH = 1,
    }

    public enum STATES : int
    {
        DROPPING = 0,
        FLY = 1,
        DAMAGED = 2,
        HIT = 3,
    }

    private float destinationHeight;
    private float damageFlyTime;
    /// <summary>
    /// Set once the rocket comes within 100 units of targetPos; homing then stops and the rocket
    /// keeps its last velocity.
    /// </summary>
    private bool destinationReached = false;
    /// <summary>
    /// Spin rate in the DAMAGED state; Fire resets it to 0, and it grows by 0.05 per ms while the
    /// rocket is damaged.
    /// </summary>
    private float torque = 0f;
    /// <summary>
    /// Random depth factor between 0.7 and 1, chosen in Fire, that darkens the tint and shrinks the
    /// scale.
    /// </summary>
    private float depthFloat = 0f;
    private Vector2 targetPos = Vector2.Zero;
    /// <summary>
    /// Fire resets this to healthMax (10), so the initial 3 applies only before the first Fire.
    /// </summary>
    private float health = 3f;
    private bool dead = false;
    protected DelayTimer smokeTimer = new DelayTimer(60f);
    private FLIGHT_TYPE flightType = FLIGHT_TYPE.DIRECT_FLIGHT;
    /// <summary>
    /// Either 1 or -1, picked in PostLoad, giving each rocket its own turn direction when damaged.
    /// </summary>
    private float rotDir = 1f;

    private static float maxSpinVel = 3f;
    private static float spinAccel = 0.0001f;
    private static float maxFlyVel = 1f;
    private static int fireLimb = 4;
    private static float healthMax = 10f;
    private static float rocketSize = 30f;
    public static float gravity = -0.001f;
    private static ManyList objList = null;
    private static int preMakeObjList = 40;

    public SpiderRocket()
    {
    }

    public Vector2 TargetPos
    {
        get { return targetPos; }
        set { targetPos = value; }
    }

    public override int CurrentState
    {
        set
        {
            base.CurrentState = value;
            switch (currentState)
            {
                case (int)STATES.DROPPING:
                    PlayAnim((int)ANIMS.FLY, 0f, 1f);
                    break;
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0f, 1f);
                    // Starts the fly clip on a random frame from 1 to FrameEnd - 2, so rockets
                    // launched together do not animate in step.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    vel.Y = 0f;
                    Joint fireJoint = GetJoint(fireLimb);
                    fireJoint.Alpha = 1f;
                    // Aims at the hero by default, but Fire sets FLY first and then overwrites
                    // targetPos with newTarget.
                    TargetPos = GetHero().PosSam;
                    break;
                case (int)STATES.HIT:
                    CollOn = false;
                    PlayAnim((int)ANIMS.DIE, 0f, 1.5f);
                    break;
                case (int)STATES.DAMAGED:
                    // Reverses the velocity and cuts it to a tenth: (1, 0) becomes (-0.1, 0).
                    vel *= -0.1f;
                    break;
            }
        }
    }

    public float DestinationHeight
    {
        get { return destinationHeight; }
        set { destinationHeight = value; }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "shots\\spider_rocket";
        drawNodeName = "shots\\spider_rocket";
        damageAmount = 1f;
        damageStyle = DamageInfo.Style.BULLET;
        flyTime = 5000f;
        damageFlyTime = 10000f;
    }

    public override void PostLoad()
    {
        base.PostLoad();
        Tint = new Vector3(1f, 0.9f, 1f);
        BomberExplosion.SpawnExplodeList(this, level.fxSparkListsLayer);
        // Next(2) returns 0 or 1, so rotDir becomes 1 or -1.
        rotDir = 1 - MidGame.Rand.Next(2) * 2;
        UniformScale = 0.25f;
        A_U = true;
        SetAlwaysUpdateLayers(true);
        CollOn = false;
    }

    public override bool IsDead()
    {
        return dead;
    }

    public static ManyList ObjListAccess
    {
        get { return objList; }
    }

    /// <summary>
    /// Builds the 40-rocket pool once per level and marks every rocket inactive with DieAll so Fire
    /// can claim them. Repeat calls do nothing while objList exists.
    /// </summary>
    public static void SpawnObjList(GameObj obj, GameLayer useLayer)
    {
        if (objList == null)
        {
            objList = new ManyList();
            for (int index = 0; index < preMakeObjList; index++)
            {
                SpawnObjForList(objList, obj, useLayer);
            }
            objList.DieAll();
        }
    }

    /// <summary>
    /// Reuses a free pooled rocket, or spawns a new one next to obj and links it to the pool. obj
    /// becomes the Maker credited with the rocket's explosion.
    /// </summary>
    private static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
    {
        SpiderRocket rocket = (SpiderRocket)objList.GetNew();
        if (rocket == null)
        {
            rocket = (SpiderRocket)GameObj.SpawnObj("SpiderRocket", obj, obj, obj.Pos, 0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, GameObj.AddStyle.AFTER_OBJ);
            rocket.ManyNode = objList.AddNewObj(rocket);
            rocket.ManyListAccess = newManyList;
            obj.ASSERT(obj.DepthFull == 0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }
        rocket.Maker = obj;
    }

    /// <summary>
    /// Drops the pool and the shared explosion pool, so the next level rebuilds both.
    /// </summary>
    public static void LevelDestroyStatic()
    {
        if (objList != null)
        {
            objList.DieAll();
            objList = null;
            BomberExplosion.LevelDestroyStatic();
        }
    }

    public void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex, FLIGHT_TYPE newFlightType, Vector2 newTarget)
    {
        CurrentState = (int)STATES.FLY;
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        // newDir is normalized and then scaled by maxFlyVel, so the launch speed is 1 whatever
        // length newDir had.
        newDir.Normalize();
        FacingDirX = 1;
        destinationReached = false;
        vel = newDir * maxFlyVel;
        health = healthMax;
        dead = false;
        CollOn = false;
        UniformScale = 0.5f;
        // A single launch puff placed rocketSize times scale.X behind the nose: with a velocity of
        // length 1 and scale 0.5, that is 15 units back.
        SmokeTrail.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, pos - vel * rocketSize * scale.X, 0f, vel, new Vector2(0.6f, 0.6f), 4f, 0.5f, true, Color.White);
        flightType = newFlightType;
        targetPos = newTarget;
        torque = 0f;
        // depthFloat is clamped up to 0.7, so it lies between 0.7 and 1. Example: a roll of 0.3
        // gives a tint of 0.7 and scales the size by sqrt(0.7), about 0.84.
        depthFloat = (float)MidGame.Rand.NextDouble();
        if (depthFloat < 0.7f) depthFloat = 0.7f;
        Tint = Vector3.One * depthFloat;
        Scale *= (float)Math.Sqrt(depthFloat);
    }

    public void MakeExplosion(int newThreadIndex)
    {
        // The explosion goes at a random offset from RandVector2 with range 1, owned by Maker, or
        // by the rocket itself when no maker is set.
        Vector2 offset = MathHelp.RandVector2(level.Rand, 1f);
        Vector2 explodeVel = MathHelp.RandVector2(level.Rand, 1f);
        explodeVel = Vector2.Zero;
        GameObj owner = Maker;
        if (owner == null)
        {
            owner = this;
        }
        BomberExplosion.MakeBomberExplosionDuringGame(pos + offset, owner, explodeVel, newThreadIndex);
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float step = frameTime.GetStep();
        // Steering factors are per second, while movement uses the millisecond step.
        float stepSeconds = step / 1000f;
        base.Update(frameTime, newThreadIndex);
        Vector2 startPos, smokeDir, toTarget;
        float steerAmount;
        Vector2 prevPos, endPos;
        CollSharedInfo collInfo;
        Vector2 posAdjust;
        GameObj hitObj;
        Vector2 hitNormal;
        switch (currentState)
        {
            case (int)STATES.DROPPING:
            case (int)STATES.FLY:
                // Start of this frame's collision segment, taken before any movement.
                startPos = Pos;
                // Every 60 ms, a smoke puff is emitted behind the rocket along its current
                // heading.
                smokeTimer.update(frameTime);
                if (smokeTimer.isReady())
                {
                    smokeTimer.reset();
                    smokeDir = vel;
                    smokeDir.Normalize();
                    SmokeTrail.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, pos - smokeDir * rocketSize * scale.X, 0f, smokeDir, new Vector2(0.6f, 0.6f), 1f, 0.5f, true, Color.White);
                }
                switch (flightType)
                {
                    case FLIGHT_TYPE.DIRECT_FLIGHT:
                        if (!destinationReached)
                        {
                            debugDraw.DrawCircle(targetPos, 3f, Vector3.One);
                            toTarget = targetPos - Pos;
                            toTarget.Normalize();
                            toTarget *= maxFlyVel;
                            steerAmount = 0.95f * stepSeconds;
                            // Blends the current velocity toward a maxFlyVel-length vector
                            // pointing at the target. With a 16 ms step, the factor is 0.95 *
                            // 0.016 = 0.0152, so each frame keeps 98.48 percent of the old
                            // velocity and adds 1.52 percent of the target direction.
                            vel = vel * (1f - steerAmount) + toTarget * steerAmount;
                            if ((targetPos - Pos).Length() < 100f)
                            {
                                destinationReached = true;
                            }
                        }
                        break;
                    case FLIGHT_TYPE.TALL_ARCH:
                        if (!destinationReached)
                        {
                            // TALL_ARCH keeps its launch direction for the first 1000 ms of the
                            // state, then homes with a weaker factor of 0.8.
                            if (currentStateTime > 1000f)
                            {
                                debugDraw.DrawCircle(targetPos, 3f, Vector3.One);
                                toTarget = targetPos - Pos;
                                toTarget.Normalize();
                                toTarget *= maxFlyVel;
                                steerAmount = 0.8f * stepSeconds;
                                vel = vel * (1f - steerAmount) + toTarget * steerAmount;
                                if ((targetPos - Pos).Length() < 100f)
                                {
                                    destinationReached = true;
                                }
                            }
                        }
                        break;
                }
                prevPos = Pos;
                Pos = Pos + vel * step;
                // The angle follows the actual movement made this frame.
                Angle = MathHelp.VectorToAng(Pos - prevPos);
                endPos = Pos;
                collInfo = CollSharedInfo.collShared[updateThreadIndex];
                collInfo.generalCollHit.Reset();
                if (Shot.bulletColl && level.LineCollFull(this, EnemyShot.attackCollFlags, startPos, endPos, collInfo.generalCollHit))
                {
                    // A rocket that strikes a fence bounces through BounceShot and keeps flying.
                    if ((collInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                    {
                        BounceShot(ref collInfo, step);
                    }
                    else
                    {
                        // Enemies are passed through: the update ends here with no damage, no
                        // state change and no GatherCollExtents for this frame.
                        if (collInfo.generalCollHit.HitObj is Enemy) return;
                        collInfo.damageInfo.Setup(damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal, collInfo.generalCollHit.collNode, damageStyle, this);
                        // Snaps the rocket back to the contact point before damaging what it hit.
                        posAdjust = collInfo.generalCollHit.pos - endPos;
                        Pos = pos + posAdjust;
                        hitObj = (GameObj)collInfo.generalCollHit.gameObj;
                        // Both branches damage the hit object and switch to HIT; the explosion
                        // follows on the next update.
                        if (hitObj is SamSkelObj)
                        {
                            hitObj.DamageHit(collInfo.damageInfo);
                            CurrentState = (int)STATES.HIT;
                            return;
                        }
                        hitNormal = collInfo.generalCollHit.normal;
                        if (hitNormal != Vector2.Zero)
                        {
                            hitNormal.Normalize();
                        }
                        else
                        {
                            hitNormal = MathHelp.RandVector2Norm(level.Rand);
                        }
                        hitObj.DamageHit(collInfo.damageInfo);
                        CurrentState = (int)STATES.HIT;
                        return;
                    }
                }
                if (currentStateTime > flyTime)
                {
                    CurrentState = (int)STATES.HIT;
                    return;
                }
                break;
            case (int)STATES.DAMAGED:
                startPos = Pos;
                // Torque rises by 0.05 per ms for as long as the rocket stays damaged, so the spin
                // keeps speeding up; rotDir sets the turn direction.
                Angle += torque * frameTime.GetStep() / 1000f * rotDir;
                torque += 0.05f * frameTime.GetStep();
                // Thrust of spinAccel per ms pushes along the current angle, so the thrust
                // direction turns with the spin. Speed is then capped at maxSpinVel (3).
                vel += spinAccel * MathHelp.AngToVector(angle) * frameTime.GetStep() * (float)FacingDirX;
                if (vel.Length() > maxSpinVel)
                {
                    vel.Normalize();
                    vel *= maxSpinVel;
                }
                Pos = Pos + vel * step;
                endPos = Pos;
                collInfo = CollSharedInfo.collShared[updateThreadIndex];
                collInfo.generalCollHit.Reset();
                if (Shot.bulletColl && level.LineCollFull(this, EnemyShot.attackCollFlags, startPos, endPos, collInfo.generalCollHit))
                {
                    if ((collInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE) != 0)
                    {
                        BounceShot(ref collInfo, step);
                    }
                    else
                    {
                        collInfo.damageInfo.Setup(damageAmount, collInfo.generalCollHit.pos, collInfo.generalCollHit.normal, collInfo.generalCollHit.collNode, damageStyle, this);
                        posAdjust = collInfo.generalCollHit.pos - endPos;
                        Pos = pos + posAdjust;
                        hitObj = (GameObj)collInfo.generalCollHit.gameObj;
                        if (hitObj is SamSkelObj)
                        {
                            hitObj.DamageHit(collInfo.damageInfo);
                            CurrentState = (int)STATES.HIT;
                            return;
                        }
                        hitNormal = collInfo.generalCollHit.normal;
                        if (hitNormal != Vector2.Zero)
                        {
                            hitNormal.Normalize();
                        }
                        else
                        {
                            hitNormal = MathHelp.RandVector2Norm(level.Rand);
                        }
                        hitObj.DamageHit(collInfo.damageInfo);
                        CurrentState = (int)STATES.HIT;
                        return;
                    }
                }
                // A damaged rocket explodes after damageFlyTime, which is 10000 ms.
                if (currentStateTime > damageFlyTime)
                {
                    CurrentState = (int)STATES.HIT;
                    return;
                }
                break;
            case (int)STATES.HIT:
                // The explosion is made, and the rocket removed, in the same update that finds it
                // in HIT.
                AnimDone();
                MakeExplosion(updateThreadIndex);
                Die();
                return;
        }
        GatherCollExtents(newThreadIndex);
    }

    public override void Die()
    {
        // dead is set before base.Die, so IsDead returns true from this point on.
        dead = true;
        base.Die();
    }

    public override bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0f)
        {
            return false;
        }
        // hitDir points to the hit point from the struck collider, or from the rocket's own
        // position when there is no collider.
        Vector2 hitDir = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            hitDir = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            hitDir = damage.hitPos - Pos;
        }
        hitDir.Normalize();
        base.DamageHit(damage);
        if (!MidGame.videoCaptureModeOn)
        {
            // Each hit shifts the homing target 5 units away from the struck side: a hit to the
            // right of center (hitDir.X > 0) moves targetPos left.
            if (hitDir.X > 0f)
            {
                targetPos.X -= 5f;
            }
            else
            {
                targetPos.X += 5f;
            }
            // Health drops by the damage amount of each hit.
            health -= Enemy.DamageMod(damage.amount);
        }
        // The dead check keeps a finished rocket from replaying the damage effects and entering
        // HIT again.
        if (health <= 0f && !dead)
        {
            Enemy.StandardDamageEffects(this, damage.hitPos, hitDir, 1f);
            health = 0f;
            CurrentState = (int)STATES.HIT;
        }
        return true;
    }
}
