/*
 * Makes a GameObj apply radius-based damage to whatever it overlaps, at most once per target.
 * ExplodeFull, which the three Explode overloads call, positions and configures the explosion,
 * restarts its animation and clears its hit list. Each Update inside the damage window runs a
 * circle query against the level and passes a newly hit object to HitEvent, which scales damage by
 * distance and can push the target away. hitList records each object already handled, so later
 * frames and collision callbacks skip it; the caller is recorded there without receiving a
 * HitEvent. When the animation ends, or, with no clip, once the damage end time is reached, Die
 * returns the explosion to its ManyList pool or deletes it if unpooled.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

// The explosion class makes an explosion from any GameObj.

public class Explosion : GameObj
{
    // Explosion stuff
    public float damageStartTime = 0.0f;
    /// <summary>
    /// Damage window in state-timer units. A damageEndTime of 0 makes the window uncapped, and
    /// Update then uses the full radius.
    /// </summary>
    public float damageEndTime = 0.0f;
    protected bool damageOccured = false;

    public int collFlags = 0;// the flags it uses to detect what can collide with it

    /// <summary>
    /// Set true last in ExplodeFull and cleared on the first Update, which refreshes the skeleton
    /// at that point.
    /// </summary>
    private bool justStarted = false; // so we can have 1 update before we deem anything to have hit us

    protected float playSpeed = 1.0f;// how fast things should play


    /// <summary>
    /// Knockback strength. At 0, the default here, HitEvent and DamageDirectlyObj push nothing.
    /// </summary>
    protected float speedAddMag = 0f;

    // NEW! Radius grows with time if there's an end time listed
    public float explosionRadius;
    /// <summary>
    /// Floor applied to HitEvent damage, so any hit deals at least 5.
    /// </summary>
    private static float minDamage = 5.0f;
    /// <summary>
    /// Distance from the centre within which HitEvent deals full damage.
    /// </summary>
    private static float fullDamageRadius = 65.0f;
    /// <summary>
    /// Radius the growing damage circle starts from in Update.
    /// </summary>
    private static float startRadius = 0.0f;
    public float explosionDamage;

    protected ManyList manyList = null;
    protected GameObjLinkNode manyNode = null;
    public float stateTimer;

    public ManyList ManyListAccess
    {
        get { return manyList; }
        set { manyList = value; }
    }

    public GameObjLinkNode ManyNode
    {
        get { return manyNode; }
        set { manyNode = value; }
    }

    protected GameObj maker = null;
    /// <summary>
    /// Objects already damaged or skipped during the current explosion. PostLoad creates it and
    /// ExplodeFull clears it.
    /// </summary>
    GameObjLinkList hitList = null;
    int hitNum = 0;
    protected GameObj instigator = null;
    protected GameObj caller = null; // the object pushing the explosion creation
    private DamageInfo.Style damageStyle = DamageInfo.Style.EXPLOSION;

    // who is responsible for this thing existing
    public override GameObj Maker
    {
        get { return maker; }
        set
        {
            maker = value;
            level = maker.LevelAccess;
        }
    }

    public override GameObj Instigator
    {
        get { return instigator; }
        set { instigator = value; }
    }

    public void SetToHeavyDamage()
    {
        damageStyle = DamageInfo.Style.HEAVY_EXPLOSION;
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "rectVol";
    }

    public override void PostLoad()
    {
        base.PostLoad();

        hitList = new GameObjLinkList();

        justStarted = false;
    }

    public virtual void Explode(Vector2 explodePos, float newAngle, float newRad, float newDamage, float newPlaySpeed, int newCollFlags,
        int useThreadIndex)
    {
        // Uses the maker as both caller and instigator and keeps the damage times already stored
        // on this object.
        ExplodeFull(null, maker, maker, explodePos, newAngle, 1.0f, this.damageStartTime, this.damageEndTime, newRad, newDamage, newPlaySpeed, newCollFlags, 
            useThreadIndex);
    }

    public virtual void Explode(ManyList newList, GameObj newInstigator, Vector2 explodePos, float newAngle, float newRad, float newDamage, int newCollFlags,
        float newPlaySpeed, int useThreadIndex)
    {
        ExplodeFull(newList, maker, newInstigator, explodePos, newAngle, 1.0f, this.damageStartTime, this.damageEndTime, newRad, newDamage, newPlaySpeed, newCollFlags, 
            useThreadIndex);
    }

    public virtual void Explode(ManyList newList, GameObj newCaller, GameObj newInstigator, Vector2 explodePos, float newAngle, float newRad, float useScale, 
        float newStartTime, float newEndTime,
        float newDamage, float newPlaySpeed, int newCollFlags, int useThreadIndex)
    {
        ExplodeFull(newList, newCaller, newInstigator, explodePos, newAngle, useScale, newStartTime, newEndTime, newRad, newDamage, newPlaySpeed, newCollFlags, 
            useThreadIndex);
    }

    /// <summary>
    /// Order matters here. Reset calls PostLoad, which replaces hitList with a new list and clears
    /// justStarted, so justStarted must be set after Reset. damageStyle is reset to EXPLOSION, so
    /// SetToHeavyDamage has effect only if it is called after this.
    /// </summary>
    public virtual void ExplodeFull(ManyList newList, GameObj newCaller, GameObj newInstigator, Vector2 explodePos, float newAngle, float useScale, 
        float newDamageStartTime, float newDamageEndTime,
        float newRad, float newDamage, float newPlaySpeed, int newCollFlags, int useThreadIndex)
    {
        damageStyle = DamageInfo.Style.EXPLOSION;

        manyList = newList;
        caller = newCaller;
        Instigator = newInstigator;
        this.Pos = explodePos;

        this.Angle = newAngle;
        this.UniformScale = useScale;

        explosionRadius = newRad;
        explosionDamage = newDamage;
        collFlags = newCollFlags;

        damageOccured = false;
        damageStartTime = newDamageStartTime;
        damageEndTime = newDamageEndTime;
        stateTimer = 0.0f;

        this.RefreshSkel(useThreadIndex);

        this.playSpeed = newPlaySpeed;
        this.Reset();

        if (hitList != null)
        {
            hitList.RemoveAll();
        }

        hitNum = 0;

        justStarted = true;
    }

    /// <summary>
    /// Re-runs PostLoad, which gives a fresh hitList and clears justStarted, then restarts
    /// animation 0 at the current playSpeed.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        this.PostLoad();

        this.PlayAnim(0, 0.0f, playSpeed);
    }

    /// <summary>
    /// A pooled explosion (manyNode set) runs the base Die and is then handed back to its list. An
    /// unpooled one is deleted outright.
    /// </summary>
    public override void Die()
    {
        if (manyNode == null)
        {
            Delete();
        }
        else
        {
            base.Die();
            if (manyList != null)
            {
                manyList.Die(manyNode);
            }
        }
    }

    public override void ExitedUpdateRange()
    {
        Die();
    }

    public override void DebugDraw(DebugDraw ddraw)
    {
        base.DebugDraw(ddraw);
    }

    /// <summary>
    /// Deals the full explosionDamage with no distance falloff and credits the instigator. Objects
    /// already in hitList are skipped. Knockback, if enabled, points away from the centre with 0.5
    /// added to Y after normalising.
    /// </summary>
    public void DamageDirectlyObj(GameObj newObj, CollSharedInfo cInfo)
    {
        // damage it
        if (newObj != null && !hitList.ObjInList(newObj))
        {
            float finalDamage = explosionDamage;
            cInfo.damageInfo.Setup(finalDamage,
                cInfo.generalCollHit.pos,
                cInfo.generalCollHit.normal,
                cInfo.generalCollHit.collNode,
                damageStyle, instigator);
            cInfo.damageInfo.hitPos = Pos;

            newObj.DamageHit(cInfo.damageInfo);

            if (speedAddMag > 0.0f)
            {
                // kick it away from us
                Vector2 dirPos = newObj.Pos - Pos;
                if (dirPos != Vector2.Zero)
                {
                    dirPos.Normalize();
                    dirPos.Y += 0.5f;
                    if (!newObj.IsDead())
                    {
                        newObj.AddVelocity(speedAddMag * dirPos);
                    }
                }
            }

            hitList.AddNewObj(newObj, hitNum);
            hitNum++;
        }
    }

    /// <summary>
    /// Worked example: radius 120 and damage 30 with a target 125 away give distLength 125 − 65 =
    /// 60, scaler (120 − 60) / 120 = 0.5, and damage 15. At 200 away the scaler is −0.125, so the
    /// damage is −3.75 and is raised to 5. Anything within 65 takes full damage. The damage is
    /// credited to this explosion, not the instigator.
    /// </summary>
    public virtual void HitEvent(CollSharedInfo cInfo)
    {
        // Linear rampdown of damage
        Vector2 distObj = cInfo.generalCollHit.HitObj.Pos - this.Pos;
        float distLength = distObj.Length();
        distLength -= fullDamageRadius;
        if (distLength < 0.0f) distLength = 0.0f;

        float damageScaler = (explosionRadius - distLength) / explosionRadius;

        float finalDamage = explosionDamage * damageScaler;
        
        if (finalDamage < minDamage)
        {
            finalDamage = minDamage;
        }

        cInfo.damageInfo.Setup(finalDamage,
            cInfo.generalCollHit.pos,
            cInfo.generalCollHit.normal,
            cInfo.generalCollHit.collNode,
            damageStyle, this);
        cInfo.damageInfo.hitPos = Pos;

        cInfo.generalCollHit.HitObj.DamageHit(cInfo.damageInfo);

        if (speedAddMag > 0.0f)
        {
            // kick it away from us
            if (distObj != Vector2.Zero)
            {
                distObj.Normalize();
                // distLength has already been reduced by fullDamageRadius, so the upward lift
                // applies when the target's centre is less than 65 + 65 = 130 from the explosion.
                if (distLength < fullDamageRadius)
                {
                    distObj.Y += 0.5f;
                }

                // kick it!
                // no more kicking dead friends
                if (!cInfo.generalCollHit.HitObj.IsDead())
                {
                    cInfo.generalCollHit.HitObj.AddVelocity(damageScaler * speedAddMag * distObj);
                }
            }
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Keeps the timer from before this frame's step so the check below can spot the frame that
        // crosses damageEndTime.
        float localStateTimer = stateTimer;

        base.Update(frameTime, newThreadIndex);
        stateTimer += frameTime.GetStep();

        if (justStarted)
        {
            justStarted = false;
            this.drawNode.Skel.RefreshSkel(newThreadIndex);
        }

        // Worked example: with end 300, a frame moving the timer from 290 to 310 counts as
        // uncapped and queries once at full radius. With start 100 and end 300, a timer of 200
        // gives growAmt 0.5, so the radius is half of explosionRadius.
        bool isUncapped = damageEndTime == 0.0f || ( localStateTimer < damageEndTime && stateTimer > damageEndTime);
        
        if (stateTimer >= damageStartTime && (stateTimer <= damageEndTime || isUncapped))
        {
            // grow the circle area...
            float localExpRadius = explosionRadius;
            if (!isUncapped)
            {

                float growAmt = (this.stateTimer - damageStartTime) / ( this.damageEndTime - this.damageStartTime );
                localExpRadius = MathHelper.Lerp(startRadius, this.explosionRadius, growAmt);
            }
            
            debugDraw.DrawCircle(Pos, localExpRadius, Vector3.UnitX);

            // Per-thread shared collision data. It is reset before the query so that a stale hit
            // from earlier use is not read.
            CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];
            cInfo.generalCollHit.Reset();
            
            if (level.CircleColl(this, collFlags, Pos, localExpRadius, cInfo.generalCollHit, 0))
            {
                // Each Update handles at most the one object reported in generalCollHit.
                if ( cInfo.generalCollHit.gameObj != null && !hitList.ObjInList(cInfo.generalCollHit.HitObj))
                {
                    if (caller != cInfo.generalCollHit.HitObj )
                    {
                        HitEvent(cInfo);
                    }
                
                    
                    {
                        hitList.AddNewObj(cInfo.generalCollHit.HitObj, hitNum);
                        hitNum++;
                    }
                }
            }
        }

        // Without an animation clip, damageEndTime alone ends the explosion; with an end time of 0
        // it dies on its first Update.
        if (currentClipData == null)
        {
            if (stateTimer >= damageEndTime)
            {
                Die();
            }
        }
        // Are we done?
        else if (AnimDone())
        {
            Die();
        }
    }

    /// <summary>
    /// Collision-callback path. It applies the same once-per-object and skip-the-caller rules as
    /// Update, reading the shared per-thread hit data.
    /// </summary>
    public override void HasCollHitAnotherObj(CollInfo collInfo, CollHit collHit)
    {
        CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];

        {
            if (cInfo.generalCollHit.gameObj != null && !hitList.ObjInList(cInfo.generalCollHit.HitObj))
            {
                {
                    if (caller != cInfo.generalCollHit.HitObj)
                    {
                        HitEvent(cInfo);
                    }
                    hitList.AddNewObj(cInfo.generalCollHit.HitObj, hitNum);
                    hitNum++;
                }
            }
        }
    }

    /// <summary>
    /// Returns the explosion's node to the given list without running Die.
    /// </summary>
    public static void Dead(ManyList manyList, Explosion deadExplosion)
    {
        manyList.Die(deadExplosion.manyNode);
    }
}
