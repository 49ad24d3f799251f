/*
 * Base class for screen-space HUD sprites. It runs a small state machine: INIT moves to IDLE on
 * the first update, IDLE plays the idle animation and is drawn, and DEAD marks the object deleted.
 * Subclasses allocate the anims and spriteAnimShared arrays and call InitAnim. LaunchInternal
 * revives an object at a position, and AdjustForCamera keeps it fixed on screen by subtracting the
 * camera position from its offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    public class HudSpriteObj : SpriteGameObj
    {
        public enum ANIMS { IDLE = 0, MAX = 1 };
        protected enum STATES { INIT = 0, IDLE = 1, DEAD = 2 };

        public Vector2 offset;
        protected STATES currentState;

        /// <summary>
        /// Each assignment resets currentStateTime and runs the entry action for the new state;
        /// INIT has none.
        /// </summary>
        protected STATES CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                currentStateTime = 0f;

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

        protected int animFramesPerSecond = 12;
        protected float currentStateTime = 0f;
        protected bool animLocked = true;
        /// <summary>
        /// Static and shared by all HUD sprites; a subclass must allocate it before InitAnim
        /// indexes it.
        /// </summary>
        protected static SpriteAnimShared[] spriteAnimShared = null;
        protected static float playSpeed = 1f;

        /// <summary>
        /// Uses the object's current cellWidth and cellHeight, so those must be set before this is
        /// called.
        /// </summary>
        protected void InitAnim(SpriteSheet ssheet, int newAnimIndex, bool newLooping, int rowEnd, int columnEnd, Point startFrame, int frames, float animTimePerFrame)
        {
            anims[newAnimIndex] = new SpriteAnim(spriteAnimShared[newAnimIndex], newAnimIndex, newLooping, ssheet, cellWidth, cellHeight, 1, rowEnd, columnEnd, startFrame, frames, animTimePerFrame);
        }

        public virtual void PlayIdle()
        {
            PlayAnim((int)ANIMS.IDLE, playSpeed);
        }

        public override bool IsDead()
        {
            return currentState == STATES.DEAD;
        }

        /// <summary>
        /// Centres the origin on the cell, for example 31.5 for a 63-pixel cell before rounding to
        /// whole pixels. It then clears Deleted and enters IDLE, which starts the idle animation.
        /// </summary>
        public virtual void LaunchInternal(GameObj newOwner, Vector2 startPos)
        {
            owner = newOwner;
            origin = new Vector2(0.5f * cellWidth, 0.5f * cellHeight);
            origin = MathHelp.RoundVector2(origin);
            Pos = startPos;
            Deleted = false;
            CurrentState = STATES.IDLE;
        }

        /// <summary>
        /// Runs on the first update while in INIT and moves straight to IDLE.
        /// </summary>
        public virtual void InitUpdate(FrameTime frameTime, int newThreadIndex)
        {
            CurrentState = STATES.IDLE;
        }

        public virtual void IdleUpdate(FrameTime frameTime)
        {
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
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

        /// <summary>
        /// DEAD objects are skipped, and nothing is drawn until an animation has been set.
        /// </summary>
        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            switch (currentState)
            {
                case STATES.INIT:
                case STATES.IDLE:
                    if (currentAnim != null)
                    {
                        currentAnim.Draw(batch, pos, angle, origin, DrawScale, ColorAccessFull);
                    }
                    break;
            }
        }

        /// <summary>
        /// menuScale is not used; the position becomes the offset minus the camera position, which
        /// cancels camera movement.
        /// </summary>
        public void AdjustForCamera(float menuScale, CamInfo camInfo)
        {
            Pos = offset - camInfo.Pos;
        }
    }
}
