/*
 * Runs a short-lived sprite effect that moves, spins, scales and fades over a set lifetime, then
 * removes itself. LaunchInternal sets position, velocity, acceleration and per-step rates for
 * scale and alpha, derived from start and end values over the lifetime, then enters IDLE, which
 * starts the idle animation. Each Update adds the frame step to the state timer and, in IDLE,
 * IdleUpdate moves the object and checks whether it has expired. Setting CurrentState always
 * resets the state timer, and entering DEAD sets Deleted, which makes SpriteGameObj.UpdateAll skip
 * the object. The static shared animation data must be filled before InitAnim indexes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

// An FxObj is an object that has a draw method and nothing else.
//  It is best used with particle-like things, since it saves memory.
//  Although it's designed for particles it can be used as regular
//  anim objects

public class ChunksObj : FxObj
{
    protected static SpriteAnimShared[] spriteAnimShared = null;

    protected static float playSpeed = 1.0f;

    protected static float gravityY = -0.002f;
    protected static Vector2 gravity = new Vector2(0, -0.001f);

    protected int animFramesPerSecond = 12;

    enum ANIMS  {IDLE = 0,MAX};

    protected enum STATES { DEAD, IDLE, INIT };
    protected STATES currentState;

    protected float currentStateTime = 0;

    /// <summary>
    /// The setter resets currentStateTime, so IdleUpdate's lifetime and half-life checks measure
    /// from entry into the new state. It then runs that state's entry action: IDLE starts the idle
    /// animation and DEAD sets Deleted. INIT has no entry action.
    /// </summary>
    protected STATES CurrentState
    {
        get { return currentState; }
        set 
        { 
            currentState = value;
            currentStateTime = 0.0f;
            switch (currentState)
            {
                case STATES.IDLE:
                    PlayIdle();
                    break;
                case STATES.DEAD:
                    Deleted = true;
                    break;
            }
        }
    }

    public SpriteEffects SpriteEffectsAccess
    {
        get { return spriteEffects; }
        set { spriteEffects = value; }
    }

    protected SpriteEffects spriteEffects = SpriteEffects.None;

    protected float spinSpeed;
    protected float growSpeed;
    protected float fadeSpeed;

    protected float lifeTime = 0;

    public float LifeTime
    {
        get { return lifeTime; }
        set { lifeTime = value; }
    }

    protected bool isSpark = false;

    protected Vector2 acc = Vector2.Zero;

    protected bool animLocked = false;

    /// <summary>
    /// Builds the SpriteAnim for one slot from the static shared data for that slot, sized by this
    /// object's cell size. anims must already be allocated with room for newAnimIndex.
    /// </summary>
    protected void InitAnim(SpriteSheet ssheet, int newAnimIndex, bool newLooping, int rowEnd, int columnEnd,
        Point startFrame, int frames, float animTimePerFrame )
    {
        anims[newAnimIndex] = new SpriteAnim(spriteAnimShared[newAnimIndex], newAnimIndex, newLooping, ssheet, cellWidth, cellHeight,
            1, rowEnd, columnEnd, startFrame, frames, animTimePerFrame);
    }

    public override void ExitedUpdateRange()
    {
        // The guard keeps repeated out-of-range reports from re-entering DEAD and resetting the
        // state timer again.
        if (currentState != STATES.DEAD)
        {
            CurrentState = STATES.DEAD;
        }
    }

    public virtual void PlayIdle()
    {
        PlayAnim(0, playSpeed);
    }

    public override bool IsDead()
    {
        return currentState == STATES.DEAD;
    }

    /// <summary>
    /// growSpeed and fadeSpeed are rates per unit of frame step. For example, scale 1 to 3 over
    /// lifetime 500 gives growSpeed 0.004. Under float division a lifetime of 0 makes these rates
    /// infinite or NaN. Deleted is cleared and IDLE entered only after every field is set, so a
    /// reused object starts updating and animating with its new values.
    /// </summary>
    public virtual void LaunchInternal(GameObj newOwner, Vector2 startPos, Vector2 startVel, Vector2 useAcc, float newScale, 
        float startAngle,
        float newSpinSpeed, float newStartAlpha, float newEndAlpha, float newEndScale, float newLifetime, bool newIsSpark)
    {
        // the life of a super hero
        lifeTime = newLifetime;
        owner = newOwner;

        ScaleFloat = newScale;

        // Puts the origin at the cell centre so rotation and scaling pivot around the middle of
        // the sprite.
        this.origin = new Vector2(0.5f * this.cellWidth, 0.5f * this.cellHeight);

        this.Pos = startPos;

        this.angle = startAngle;
        isSpark = newIsSpark;

        alpha = newStartAlpha;

        spinSpeed = newSpinSpeed;
        growSpeed = ( newEndScale - newScale) / lifeTime;
        fadeSpeed = (newEndAlpha - newStartAlpha) / lifeTime;

        vel = startVel;
        acc = useAcc;

        Deleted = false;

        CurrentState = STATES.IDLE;
    }

    public virtual void InitUpdate(FrameTime frameTime, int newThreadIndex)
    {
        CurrentState = STATES.IDLE;
    }

    public virtual void IdleUpdate( FrameTime frameTime )
    {
        // handles the nitty gritty of movement at this level, since there's no real collision here

        // Update gravity

        float stepGravity = frameTime.GetStep();

        // Velocity is updated before position, so this step's acceleration already affects this
        // step's movement.
        vel += acc * stepGravity;
        pos += vel*stepGravity;

        if (growSpeed != 0)
        {
            scale.X += growSpeed * stepGravity;
            // Y is copied from X so that growth stays uniform even if the two components differed.
            scale.Y = scale.X;
        }

        if (spinSpeed != 0)
        {
            angle += spinSpeed * stepGravity;
        }

        if (fadeSpeed != 0)
        {
            // Fading starts only after half the lifetime, at twice the rate, so the total change
            // still equals end alpha minus start alpha. For example, start 1, end 0 and lifetime
            // 400 give fadeSpeed -0.0025, and from 200 to 400 alpha drops by 2 × 0.0025 × 200 = 1.
            if (currentStateTime > 0.5f * lifeTime)
            {
                alpha += 2* fadeSpeed * stepGravity;
            }
        }

        // Dies once the lifetime has passed, or earlier when the current animation reports done,
        // unless animLocked holds it alive.
        if (currentStateTime > lifeTime || ( AnimDone() && !animLocked ) )
        {
            CurrentState = STATES.DEAD;
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // base.Update advances the current animation. The timer is then advanced before the state
        // handler runs, so IdleUpdate sees a time that already includes this frame.
        base.Update(frameTime, newThreadIndex);

        currentStateTime += frameTime.GetStep();

        switch (currentState)
        {
            case STATES.INIT:
                InitUpdate(frameTime, newThreadIndex);
                break;
            case STATES.IDLE:
                IdleUpdate(frameTime);
                break;
        }
    }

    public override void Draw(SpriteBatch batch, CamInfo camInfo)
    {
        switch (currentState)
        {
            // IDLE falls through to INIT, so both states draw and DEAD draws nothing.
            // ColorAccessFull applies this object's alpha field.
            case STATES.IDLE:
        
            case STATES.INIT:
                if (currentAnim != null)
                {
                    {
                        currentAnim.Draw(batch, DrawPos(camInfo), angle, origin, DrawScale, ColorAccessFull, spriteEffects);
                    }
                }
                break;
        }
    }
}
