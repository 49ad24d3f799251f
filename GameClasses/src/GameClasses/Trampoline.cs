/*
 * A level object with two animation states whose collision is switched on after loading. JumpedOn
 * puts it into the jump state, which plays its jump animation, and Update returns it to idle once
 * that animation finishes. Every state change goes through the private CurrentState setter, which
 * resets the state timer and starts the matching animation. Update refreshes the collision extents
 * every frame, so they follow the animated pose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;


namespace GameClasses {
    [LevEditClass]
    public class Trampoline : GameObj {
        private enum ANIMS
        {
            IDLE = 0,
            JUMPED,
        }

        private enum STATES
        {
            IDLE = 0,
            JUMPED,
        }

        static float playSpeed = 1;
        private STATES currentState;
        float jumpTimeMS = 900;
        protected float currentStateTime = 0;

        #region Get Set Accessors
        [LevEditFloat]
        public float JumpTimeMS
        {
            get { return jumpTimeMS; }
            set { jumpTimeMS = value; }
        }

        public float CurrentStateTime
        {
            get { return currentStateTime; }
        }

        /// <summary>
        /// Both enums share the same order, so each state plays the animation with the same index.
        /// Assigning the same state again restarts its animation.
        /// </summary>
        private STATES CurrentState
        {
            get
            {
                return currentState;
            }
            set
            {
                currentState = value;
                currentStateTime = 0;
                switch( currentState )
                {
                    case STATES.IDLE: 
                        {
                            PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                            break;
                        }
                    case STATES.JUMPED:
                        {
                            PlayAnim((int)ANIMS.JUMPED, AnimBlend.defaultBlendTime, playSpeed);
                            break;
                        }
                }
            }
        }
        #endregion

        #region Initialization
        public override void Initialize(Level newLevel, Vector2 startPos, string objName) {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "ground\\trampoline";
            gameplayName = "ground\\trampoline";
        }

        public override void PostLoad() {
            base.PostLoad();

            CollOn = true;
            // Entering IDLE through the setter starts the idle animation, so the object is
            // animated from its first frame.
            CurrentState = STATES.IDLE;
        }
        #endregion

        #region Functionality
        /// <summary>
        /// Called from outside. A jump during a jump restarts the jump animation and timer.
        /// </summary>
        public void JumpedOn()
        {
            CurrentState = STATES.JUMPED;
        }
        #endregion

        #region Game Flow
        public override void Update(FrameTime frameTime, int newThreadIndex) {
            base.Update(frameTime, newThreadIndex);

            switch (currentState) {
                case STATES.IDLE:
                    {

                        break;
                    }
                case STATES.JUMPED:
                    {
                        // Nothing else ends the jump, so the object stays in JUMPED until its
                        // animation reports done.
                        if (AnimDone())
                        {
                            CurrentState = STATES.IDLE;
                        }

                        break;
                    }
            }

            // Runs after any state change this frame, so the extents match the pose just chosen.
            GatherCollExtents(newThreadIndex);
        }
        #endregion
    }
}
