/*
 * Runs a reusable effect object through a small state machine: a fixed flash, flight with gravity
 * and spin, optional bouncing off collision, then an on-ground wait and shrink. DoManyEffect and
 * DoManyEffectFly reset the per-use fields and pick the starting state. Update moves the object,
 * counts state time and dies on lifetime or animation end. Die hands the object back to the
 * ManyList that owns it, or deletes it if it has no list node. While the object is out of update
 * range, its time is saved on exit and added back on entry, so timers still run out.
 */
#region Using Statements

using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

public class ManyEffect : GameObj
{
    private static int hitFlags = 192;

    protected static float alphaAdd = 0.3f;

    protected static float playSpeedBase = 2;
    protected static float playSpeedAdd = 0.4f;

    protected static float angleBase = -0.3f;
    /// <summary>
    /// Static initializers run in textual order, so these derived values must stay below the fields
    /// they use; angleAdd works out to 0.6, scaleRangeAddHalf to 0.025 and posAddRangeHalf to 5.
    /// </summary>
    protected static float angleAdd = -2 * angleBase;

    protected static float scaleBase = 0.8f;
    protected static float scaleRangeAdd = 0.05f;
    protected static float scaleRangeAddHalf = 0.5f * scaleRangeAdd;

    protected static float posAddRange = 10;

    protected static float posAddRangeHalf = 0.5f * posAddRange;

    // **** CurrentState ****
    enum STATES
    {
        NONE,
        OTHER_FLASH,
        FLY,
        FLY_FOLLOW_VEL,
        HIT_GROUND_SELF_DIE,
        HIT_GROUND,
        HIT_GROUND_SHRINK
    }
    /// <summary>
    /// currentStateTime counts in the same units as frame steps and the millisecond-style limits
    /// below, and is reset whenever CurrentState is assigned.
    /// </summary>
    private STATES currentState = STATES.NONE;
    private float currentStateTime = 0;

    // **** EffectType ****
    public enum TYPES
    {
        FRUIT_CHUNK,
        DIRT_PILE,
        ELECTRIC_POP,
        VALD_DRIP_CURVE,
        VALD_DROP,
        FLASH_POP,
        SHINE,
        GIBS,
        GUTS,
        SPARKLE,
        RINGTRAIL
    }

    enum ANIMS
    {
        FLASH1,
        FLASH_MAX
    }

    private TYPES effectType;
    public TYPES EffectType
    {
        get { return effectType; }
        set { effectType = value; }
    }

    // **** CurrentState ****
    private STATES CurrentState
    {
        get { return currentState; }
        set
        {
            currentState = value;
            // Every state change, even to the same state, restarts the state timer that the
            // lifetime, ground and shrink checks read.
            currentStateTime = 0;

            switch (currentState)
            {
                case STATES.OTHER_FLASH:
                    break;

                case STATES.HIT_GROUND:
                    // Once on the ground, periodic collision tests stop, so no further bounces
                    // happen.
                    doGroundTest = false;
                    break;

                case STATES.HIT_GROUND_SELF_DIE:
                    doGroundTest = false;
                    break;
            }
        }
    }

    // **** ManyList ****
    protected ManyList manyList = null;
    public ManyList ManyListAccess
    {
        get { return manyList; }
        set { manyList = value; }
    }

    // **** ManyNode ****
    protected GameObjLinkNode manyNode = null;
    public GameObjLinkNode ManyNode
    {
        get { return manyNode; }
        set { manyNode = value; }
    }

    // **** Maker ****
    protected GameObj maker = null;
    public override GameObj Maker
    {
        get { return maker; }

        set
        {
            maker = value;
            // Assigning a maker also sets the level from it, so the value must not be null.
            level = maker.LevelAccess;
        }
    }

    private Vector2 lastTestPos = Vector2.Zero;

    private Vector2 vel = Vector2.Zero;
    private float angSpeed = 0;

    private float gravY = 0;

    private float lifeTime = 0;
    private float collTestTimer = 0;

    /// <summary>
    /// Period between collision tests while doGroundTest is on; each test covers the whole path
    /// since the last one.
    /// </summary>
    private static float collTestTime = 80;

    private static float bounceBackXMult = 2;
    private static float bounceBackYMult = 0.5f;
    private static int defaultBounceBackCount = 3;
    /// <summary>
    /// Bounces left before the effect counts as landed; reset to 3 at the start of each use.
    /// </summary>
    private int bounceBackCount = defaultBounceBackCount;

    private static float defaultPushDist = 10;
    private float pushDist = defaultPushDist;

    private static float defaultHitGroundTime = 2000;
    private float hitGroundTime = defaultHitGroundTime;

    private static float defaultShrinkTime = 2000;
    private float shrinkTime = defaultShrinkTime;

    private float startScale = 1.0f;

    /// <summary>
    /// Stored in seconds, unlike the state timer; EnteredUpdateRange converts the difference to
    /// thousandths.
    /// </summary>
    protected float exitRangeTime = 0;

    /// <summary>
    /// Public damping applied on every bounce: velocity is halved and spin speed cut to 90 percent
    /// by default.
    /// </summary>
    public float velDamp = 0.5f;
    public float angDamp = 0.9f;

    // **** DoGroundTest ****
    private bool doGroundTest = false;
    public bool DoGroundTest
    {
        set
        {
            doGroundTest = value;
            lastTestPos = Pos;
            // A random start time from 0 to 80 staggers the first test, and lastTestPos makes the
            // first tested segment start at the current position.
            collTestTimer = (float)level.Rand.NextDouble() * collTestTime;
        }
    }

    // **** METHODS ****

    // **** Initialize ****
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = string.Empty;
        gameplayName = "EFFECTS\\flashpop";
    }

    // **** PostLoad ****
    public override void PostLoad()
    {
        base.PostLoad();

        U_D = defaultUpdateDistBig;
    }

    // **** Die ****
    public override void Die()
    {
        // Setting NONE first stops Draw from drawing the object while it waits in the pool.
        CurrentState = STATES.NONE;
        // Objects not linked into a ManyList cannot be returned to one, so they are deleted.
        if (manyNode == null)
        {
            Delete();
            return;
        }

        base.Die();

        manyList.Die(manyNode);
    }

    // **** Draw ****
    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        // Only the listed states draw; NONE and HIT_GROUND_SELF_DIE draw nothing.
        switch (currentState)
        {
			case STATES.OTHER_FLASH:
			case STATES.FLY:
			case STATES.FLY_FOLLOW_VEL:
			case STATES.HIT_GROUND:
			case STATES.HIT_GROUND_SHRINK:
				{
					base.Draw(graphics, ddraw, camInfo);
					break;
				}
        }
    }

    #region Fly
    // **** DirectionCollTest ****
    private void DirectionCollTest(Vector2 startPos)
    {
        CollSharedInfo cs = CollSharedInfo.collShared[updateThreadIndex];
        // The shared per-thread hit record is cleared first so no earlier hit is read.
        cs.generalCollHit.Reset();

        // A non-moving effect has no path to test.
        if (vel == Vector2.Zero)
        {
            return;
        }

        Vector2 destPos = Pos;

        if (level.LineCollFull(this, hitFlags, startPos, destPos, cs.generalCollHit))
        {
            GameObj hit = (GameObj)cs.generalCollHit.gameObj;

            if (!cs.generalCollHit.startInside)
            {
                vel = MathHelp.ReflectVector(vel, cs.generalCollHit.normal);
                bounceBackCount--;

                Vector2 hitVel = hit.GetVelocity();
                // The hit object's motion is added: its X doubled, and its Y plus half of abs(X);
                // for a hit object moving at (4, 0) this adds (8, 2) before the damping.
                vel += new Vector2(bounceBackXMult * hitVel.X, hitVel.Y +
                    bounceBackYMult * Math.Abs(hitVel.X));

                vel = velDamp * vel;
                AdjustFacingDirX();

                angSpeed *= angDamp;

                // Pushing out along the normal by pushDist keeps the next test from starting
                // inside the same surface.
                Pos = cs.generalCollHit.pos + pushDist * cs.generalCollHit.normal;

                // On the last bounce, an effect with a set lifetime waits out that lifetime or its
                // animation; one with lifetime -1 stays on the ground and later shrinks.
                if (bounceBackCount <= 0)
                {
                    if (lifeTime != -1)
                    {
                        CurrentState = STATES.HIT_GROUND_SELF_DIE;
                    }
                    else
                    {
                        CurrentState = STATES.HIT_GROUND;
                    }
                }
            }
        }
    }

    // **** MatchAngleToVelocity ****
    private void MatchAngleToVelocity()
    {
        // Called each FLY_FOLLOW_VEL update; when facing left, the angle is mirrored as π minus
        // the velocity angle, so 0.5 becomes about 2.64.
        if (facingDirX < 0)
        {
            Angle = MathHelper.Pi - MathHelp.VectorToAng(vel);
        }
        else
        {
            Angle = MathHelp.VectorToAng(vel);
        }
    }
    #endregion

    // **** EnteredUpdateRange ****
    public override void EnteredUpdateRange()
    {
        base.EnteredUpdateRange();

        // Time away is added in one go: leaving at 10.0 s and returning at 12.5 s adds 2500, which
        // ends a 2000 HIT_GROUND wait.
        float newTime = (MidGameAccess.FrameTimeAccess.totalSeconds - exitRangeTime) * 1000;
        currentStateTime += newTime;

        if (currentState == STATES.HIT_GROUND)
        {
            if (currentStateTime > hitGroundTime)
            {
                // The setter resets the state timer, so the rest of the time away does not count
                // toward shrinking.
                CurrentState = STATES.HIT_GROUND_SHRINK;
            }
        }
        else if (currentState == STATES.HIT_GROUND_SHRINK)
        {
            if (currentStateTime > shrinkTime)
            {
                Die();
            }
        }
        else if (lifeTime < 0)
        {
            // With a negative lifetime, only the time away is compared, against twice the
            // animation finish time.
            if (2 * GetAnimFinishTime() < newTime)
            {
                Die();
                return;
            }
        }
        else
        {
            if (currentStateTime >= lifeTime)
            {
                Die();
                return;
            }
        }
    }

    // **** ExitedUpdateRange() ****
    public override void ExitedUpdateRange()
    {
        exitRangeTime = MidGameAccess.FrameTimeAccess.totalSeconds;
    }

    // **** Update ****
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        float step = frameTime.GetStep();
        // Every state, and the ground test below, reads the state timer after this step has been
        // added.
        currentStateTime += step;

        switch (currentState)
        {
            case STATES.OTHER_FLASH:
                {
                    // A lifetime of -1 turns off the time limit, so only the animation end kills
                    // the effect.
                    if (((lifeTime > -1) && (currentStateTime > lifeTime)) || AnimDone())
                    {
                        Die();
                    }

                    break;
                }

            case STATES.FLY:
                {
                    Angle = angle + angSpeed * step;
                    // Velocity is updated before position, so gravity already moves the effect in
                    // the step it is applied.
                    vel.Y += gravY * step;
                    Pos = pos + vel * step;

                    if (((lifeTime > -1) && (currentStateTime > lifeTime)) || AnimDone())
                    {
                        Die();
                    }

                    break;
                }

            case STATES.FLY_FOLLOW_VEL:
                {
                    vel.Y += gravY * step;
                    Pos = pos + vel * step;

                    MatchAngleToVelocity();

                    if (((lifeTime > -1) && (currentStateTime > lifeTime)) || AnimDone())
                    {
                        Die();
                    }

                    break;
                }

            case STATES.HIT_GROUND_SELF_DIE:
                {
                    if (((lifeTime > -1) && (currentStateTime > lifeTime)) || AnimDone())
                    {
                        Die();
                    }

                    break;
                }

            case STATES.HIT_GROUND:

                if (currentStateTime > hitGroundTime)
                {
                    CurrentState = STATES.HIT_GROUND_SHRINK;
                }

                break;

            case STATES.HIT_GROUND_SHRINK:

                // Scale falls linearly from startScale to zero; with shrinkTime 2000, at 500 it is
                // 0.75 of startScale.
                UniformScale = (1 - currentStateTime / shrinkTime) * startScale;

                if (currentStateTime > shrinkTime)
                {
                    Die();
                }

                break;
        }

        if (doGroundTest)
        {
            collTestTimer += step;

            // The timer restarts at zero instead of carrying the overshoot, so tests come at least
            // 80 apart.
            if (collTestTimer > collTestTime)
            {
                collTestTimer = 0;

                DirectionCollTest(lastTestPos);
                lastTestPos = Pos;
            }
        }
    }

    // **** DoManyEffect ****
    public void DoManyEffect(ManyList newManyList, Vector2 hitPos, float newAngle, float newLifetime, Vector2 newScale, Vector3 useTint, float useAlpha, bool makeAdditive, float newPlaySpeedBase, float newPlaySpeedAdd)
    {
        // The animation index is chosen at random below FLASH_MAX.
        DoManyEffect(newManyList, hitPos, newAngle, newLifetime, newScale, useTint, useAlpha, makeAdditive, newPlaySpeedBase, newPlaySpeedAdd,
            level.Rand.Next((int)ANIMS.FLASH_MAX));
    }

    // **** DoManyEffect ****
    public void DoManyEffect(ManyList newManyList, Vector2 hitPos, Vector2 hitNormal, float newLifetime, Vector2 newScale, Vector3 useTint, float useAlpha, bool makeAdditive,
        float newPlaySpeedBase, float newPlaySpeedAdd)
    {
        // Turns the surface normal into the effect's angle.
        DoManyEffect(newManyList, hitPos, MathHelp.VectorToAng(hitNormal), newLifetime, newScale, useTint, useAlpha, makeAdditive, newPlaySpeedBase, newPlaySpeedAdd,
            level.Rand.Next((int)ANIMS.FLASH_MAX));
    }

    // **** DoManyEffect ****
    public void DoManyEffect(ManyList newManyList, Vector2 hitPos, float newAngle, float newLifetime, Vector2 newScale, Vector3 useTint, float useAlpha, bool makeAdditive,
        float newPlaySpeed, float newPlaySpeedAdd, int animIndex)
    {
        // Pooled objects keep old values, so each field that a use depends on is set again here;
        // hitGroundTime and shrinkTime are not, and keep their last values.
        doGroundTest = false;

        pushDist = defaultPushDist;

        bounceBackCount = defaultBounceBackCount;

        FacingDirX = 1;

        manyList = newManyList;
        lifeTime = newLifetime;

        Tint = useTint;
        Alpha = useAlpha;

        Pos = hitPos;
        Scale = newScale;
        // Taken after Scale is set, so a later shrink starts from this use's scale.
        startScale = UniformScale;
        Angle = newAngle;

        // The play speed is random from newPlaySpeed up to newPlaySpeed plus newPlaySpeedAdd.
        PlayAnim(animIndex, 0, newPlaySpeed + (float)level.Rand.NextDouble() * newPlaySpeedAdd);
        Reset();

        if (makeAdditive)
        {
            DrawNode.BlendMode = Blend.One;
        }
        else
        {
            DrawNode.BlendMode = Blend.InverseSourceAlpha;
        }

        CurrentState = STATES.OTHER_FLASH;

        lastTestPos = Pos;
    }

    // **** AdjustFacingDirX ****
    private void AdjustFacingDirX()
    {
        if (vel.X < 0)
        {
            FacingDirX = -1;
        }
        else
        {
            FacingDirX = 1;
        }
    }

    // **** DoManyEffectFly ****
    public void DoManyEffectFly(ManyList newManyList, Vector2 hitPos,
        Vector2 flyDir, float newFlySpeedBase, float newFlySpeedAdd, float newGrav, float newLifetime, Vector2 newScale, Vector3 useTint, float useAlpha, bool makeAdditive,
        float newPlaySpeed, float newPlaySpeedAdd, int animIndex, bool followVelocity, float spinSpeed)
    {
        doGroundTest = false;

        pushDist = defaultPushDist;

        bounceBackCount = defaultBounceBackCount;

        manyList = newManyList;
        lifeTime = newLifetime;

        Tint = useTint;
        Alpha = useAlpha;

        Pos = hitPos;
        Scale = newScale;
        startScale = UniformScale;

        gravY = newGrav;

        // A zero direction falls back to UnitY, which also avoids normalizing a zero vector.
        if (flyDir == Vector2.Zero)
        {
            vel = Vector2.UnitY;
        }
        else
        {
            vel = flyDir;
            vel.Normalize();
        }

        // Speed is random from base up to base plus add; base 0.3 and add 0.2 give a length
        // between 0.3 and 0.5.
        float speed = newFlySpeedBase + (float)(level.Rand.NextDouble() * newFlySpeedAdd);
        vel = speed * vel;

        AdjustFacingDirX();

        // Spin size is random up to spinSpeed, with a random sign.
        angSpeed = ((float)level.Rand.NextDouble() * spinSpeed);
        if (level.Rand.Next(2) == 0)
        {
            angSpeed = -angSpeed;
        }

        PlayAnim(animIndex, 0, newPlaySpeed + (float)level.Rand.NextDouble() * newPlaySpeedAdd);
        Reset();

        if (makeAdditive)
        {
            DrawNode.BlendMode = Blend.One;
        }
        else
        {
            DrawNode.BlendMode = Blend.InverseSourceAlpha;
        }

        // FLY_FOLLOW_VEL turns the effect to face its velocity each update and ignores the spin;
        // FLY applies the spin.
        if (followVelocity)
        {
            CurrentState = STATES.FLY_FOLLOW_VEL;
        }
        else
        {
            CurrentState = STATES.FLY;
        }

        lastTestPos = Pos;
    }

    public void DoManyEffectFly(ManyList newManyList, Vector2 hitPos, Vector2 flyDir,
        float newFlySpeedBase, float newFlySpeedAdd, float newGrav, float newLifetime, Vector2 newScale, Vector3 useTint, float useAlpha, bool makeAdditive,
        float newPlaySpeed, float newPlaySpeedAdd, int animIndex, bool followVelocity, float spinSpeed, float onGroundTime)
    {
        DoManyEffectFly(newManyList, hitPos, flyDir, newFlySpeedBase, newFlySpeedAdd,
            newGrav, newLifetime, newScale, useTint, useAlpha, makeAdditive,
            newPlaySpeed, newPlaySpeedAdd, animIndex, followVelocity, spinSpeed);

        // Set after the base call, so this use's on-ground time replaces whatever the object kept
        // from before.
        hitGroundTime = onGroundTime;
    }
}
