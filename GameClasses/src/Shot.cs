/*
 * Base for pooled projectiles. A shot taken from a ManyList pool is launched with Fire, which
 * places it, refreshes its skeleton, sets velocity from flySpeed times the direction and resets
 * it. Die returns it to its pool node, or deletes it outright when it has none, and leaving the
 * update range counts as dying. BounceShot and BlockedShotEffect cover the two collision outcomes:
 * rebounding off a surface or jump pad, or stopping with sparks and, on dirt, dust.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class Shot : GameObj
{
    protected static float bulletScale = .28f;
    public static bool bulletColl = true;

    public static int defaultHitFlags = 10832;

    protected int currentState;
    public float CurrentStateTime { get { return currentStateTime; } }
    protected float currentStateTime = 0;
    /// <summary>
    /// Setting the state also restarts currentStateTime, which subclasses advance each update.
    /// </summary>
    public virtual int CurrentState
    {
        get { return currentState; }
        set
        {
            currentState = value;
            currentStateTime = 0;
        }
    }

    protected Vector2 ownerVel = Vector2.Zero;

    protected float flySpeed = 1.0f;
    protected float flyTime = 1000.0f;
    public virtual float FlyTime
    {
        get { return flyTime; }
        set { flyTime = value; }
    }

    protected Vector2 vel = Vector2.Zero;
    public float damageAmount;
    public DamageInfo.Style damageStyle;

    protected ManyList manyList = null;
    public ManyList ManyListAccess { get { return manyList; } set { manyList = value; } }
    protected GameObjLinkNode manyNode = null;
    public GameObjLinkNode ManyNode { get { return manyNode; } set { manyNode = value; } }
    protected GameObj maker = null;
    public override GameObj Maker
    {
        get { return maker; }
        set { maker = value; }
    }

    protected bool usesJumpPad = false;

    protected static float jumpPadSpeed = 0.8f;

    protected float lastBounceTime = 0;
    protected static float bounceTimeDiff = 2;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = String.Empty;
    }

    public override void PostLoad()
    {
        base.PostLoad();

        // Shots start dormant until launched. GrenadeLauncher.FireShot clears this flag when it
        // takes one from the pool.
        this.UpdateDead = true;
    }

    public override void Reset()
    {
        lastBounceTime = 0;

        base.Reset();
    }

    public override void Die()
    {
        // Collision is switched off first, so a dying shot hits nothing more.
        CollOn = false;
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

    public override Vector2 GetVelocity()
    {
        return vel;
    }

    public override void ExitedUpdateRange()
    {
        Die();
    }

    /// <summary>
    /// Returns a shot's node to the pool without the collision and base Die steps.
    /// </summary>
    public static void Dead(ManyList manyList, Shot deadShot)
    {
        // standard procedure
        if (deadShot.manyNode != null)
        {
            manyList.Die(deadShot.manyNode);
        }
    }

    protected void AddOwnerVelocity()
    {
        if (maker != null)
        {
            Vector2 v = maker.GetVelocity();
        }
    }

    public virtual void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY, Vector2 newDir, int newThreadIndex)
    {
        manyList = newManyList;
        Pos = newPos;
        RefreshSkel(newThreadIndex);
        // Speed is flySpeed times the length of newDir, so a unit direction with flySpeed 1 gives
        // speed 1.
        vel = flySpeed * newDir;

        // Reset runs after placement, which also clears lastBounceTime for a reused shot.
        Reset();
    }

    protected void BlockedShotEffect(ref CollSharedInfo cInfo, float timeStep)
    {
#region SPARKHIT
        SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cInfo.generalCollHit.pos, .3f, cInfo.generalCollHit.normal, Vector2.One, true, Color.White);
#endregion
        PlaySound("shotHit");
        // Dust is added only for dirt; every blocked hit gets one spark and the hit sound.
        if (cInfo.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.DIRT)
        {
#region DUSTPUFF
            DustPuff.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, cInfo.generalCollHit.pos, .6f, cInfo.generalCollHit.normal, Vector2.One, 1, 1, true, Color.White);
#endregion
        }
    }

	protected void BounceShot(ref CollSharedInfo cInfo, float timeStep)
	{
		// Hits that began inside geometry are ignored.
		if (!cInfo.generalCollHit.startInside)
		{
            if (usesJumpPad && cInfo.generalCollHit.HitObj is Jumppad)
            {
                // A pad bounce is allowed only once bounceTimeDiff seconds have passed since the
                // last one.
                if (lastBounceTime + bounceTimeDiff < MidGameAccess.FrameTimeAccess.totalSeconds)
                {
                    Jumppad jumppad = (Jumppad)cInfo.generalCollHit.HitObj;

                    jumppad.JumpedOn();

                    // The push direction is perpendicular to the pad and mirrored when the pad
                    // faces left.
                    float jumpAngle = jumppad.Angle + MathHelper.PiOver2;
                    if (jumppad.FacingDirX < 0)
                    {
                        jumpAngle = -jumppad.Angle + MathHelper.PiOver2;
                    }

                    Vector2 jumpVector = MathHelp.AngToVector(jumpAngle);

                    // this logic only works with a single speed
                    vel = jumpPadSpeed * jumpVector + vel;

                    // The shot is moved one normal length off the surface, plus the hit object's
                    // motion, so the next step does not start inside it.
                    Pos = cInfo.generalCollHit.pos + cInfo.generalCollHit.normal + cInfo.generalCollHit.HitObj.GetVelocity();

                    ownerVel = Vector2.Zero;

                    lastBounceTime = MidGameAccess.FrameTimeAccess.totalSeconds;
                }
            }
            else
            {
                // A zero normal is replaced with UnitY so the offset and reflection below still
                // have a direction.
                if (cInfo.generalCollHit.normal == Vector2.Zero)
                {
                    cInfo.generalCollHit.normal = Vector2.UnitY;
                }

                Pos = cInfo.generalCollHit.pos + cInfo.generalCollHit.normal + cInfo.generalCollHit.HitObj.GetVelocity();

                ownerVel = Vector2.Zero;

                // The angle follows the reflected velocity so the sprite points along the new
                // path.
                vel = MathHelp.ReflectVector(vel, cInfo.generalCollHit.normal);
                Angle = MathHelp.VectorToAng(vel);

                #region SAMUSHIT
                SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, cInfo.generalCollHit.pos, .3f, cInfo.generalCollHit.normal, Vector2.One, true, Color.White);
                #endregion
                PlaySound("Ricochet");
            }
		}
	}
}
