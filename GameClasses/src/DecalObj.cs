/*
 * Base for timed, fading decal effects. Setting CurrentState resets the state timer and then
 * either starts the idle animation or marks the object Deleted. LaunchInternal revives an object
 * with an owner, scale, jittered position, angle and random lifetime, then enters IDLE. Update
 * advances the timer and calls IdleUpdate, which kills the decal once its lifetime passes. Draw
 * fades the alpha over the last fadeTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class DecalObj : FxObj
{
    private enum ANIMS
    {
        IDLE, // NOTE: local ANIMS are used to index local anims arrays(0 to MAX)
        MAX
    }

    /// <summary>
    /// Static, so it is shared by every decal type, and subclass constructors replace it.
    /// </summary>
    protected static SpriteAnimShared[] spriteAnimShared = null;
    protected static float playSpeed = 1;
    protected static float lifeTimeAdd = 6000;
    protected static float lifeTimeBase = 2000;

    protected enum STATES
    {
        DEAD,
        IDLE
    }

    protected STATES currentState;
    protected int animFramesPerSecond = 12;
    protected float currentStateTime = 0;
    protected float lifeTime = 0;
    private float fadeTime = 500; // In last X ms start fading.


    /// <summary>
    /// Every assignment resets currentStateTime, including re-entering the same state.
    /// </summary>
    protected STATES CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            currentState = value;
            currentStateTime = 0;

            switch(currentState)
            {
                case STATES.IDLE:
                    PlayIdle();
                    break;
                case STATES.DEAD:
                    // Deleted is what the pooled launchers check when they look for a reusable
                    // slot.
                    Deleted = true;
                    break;
            }
        }
    }

    public DecalObj()
    {
    }

    protected void InitAnim(SpriteSheet ssheet, int newAnimIndex, bool	newLooping, int rowEnd, int columnEnd, Point startFrame, int frames, float animTimePerFrame)
    {
        anims[newAnimIndex] = new SpriteAnim(spriteAnimShared[newAnimIndex], newAnimIndex, newLooping, ssheet, cellWidth, cellHeight, 1, rowEnd, columnEnd,  startFrame,
                                             frames, animTimePerFrame);
    }


    public override void ExitedUpdateRange()
    {
        if(currentState != STATES.DEAD) {
            // Leaving the update range ends a live decal at once, so its slot becomes free again.
            CurrentState = STATES.DEAD;
        }
    }


    public virtual void PlayIdle()
    {
        PlayAnim( (int)ANIMS.IDLE, playSpeed);
    }


    public override bool IsDead()
    {
        return (currentState == STATES.DEAD);
    }

    public virtual void LaunchInternal(GameObj newOwner, Vector2 startPos, float startAngle, Vector2 newScale)
    {
        owner = newOwner;

        this.Scale = newScale;
        // The center of the unscaled cell, used as the pivot for rotation and scale in Draw.
        origin = new Vector2(0.5f * cellWidth, 0.5f * cellHeight);

        this.Pos = startPos + MathHelp.RandVector2(MidGame.Rand, 5.0f);
        angle = startAngle;
        // Cleared before entering IDLE, so the revived decal no longer counts as free.
        Deleted = false;

        // Uniform between lifeTimeBase and lifeTimeBase + lifeTimeAdd. With the current statics
        // that is 2000 up to just under 8000.
        lifeTime = ((float)LevelAccess.Rand.NextDouble() * lifeTimeAdd) + lifeTimeBase;

        CurrentState = STATES.IDLE;
    }

    public virtual void IdleUpdate(FrameTime frameTime)
    {
        // Strictly greater, so the decal lasts until the first frame whose timer passes lifeTime.
        if(currentStateTime > lifeTime) {
            CurrentState = STATES.DEAD;
        }
    }

    //-----------------------------------------------------------------------------
    // Update()
    //-----------------------------------------------------------------------------
	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
        base.Update(frameTime, newThreadIndex);

        // Advanced after base.Update, so IdleUpdate sees this frame's step already added.
        currentStateTime += frameTime.GetStep();

        switch (currentState)
        {
            case STATES.IDLE:
                IdleUpdate(frameTime);
                break;
        }
    }


    public override void Draw(SpriteBatch batch, CamInfo camInfo)
    {
        switch (currentState)
        {
            case STATES.IDLE:
                if (currentAnim != null)
                {
                    // Worked example with lifeTime 5000 and fadeTime 500: the alpha clamps to 1 up
                    // to a timer of 4500, reaches 0.5 at 4750, and is 0 from 5000 on.
                    float alpha = (lifeTime - currentStateTime) / fadeTime;
                    if (alpha < 0)
                        alpha = 0;
                    else if (alpha > 1)
                        alpha = 1;

                    currentAnim.Draw(batch, DrawPos(camInfo), angle, origin, DrawScale, new Color((float)color.R, (float)color.G, (float)color.B, alpha));
                }
                break;
        }
    }
}
