/*
 * Tracks whether the player is inside this volume with a small state machine. Update polls
 * PlayerInVolume only in INIT and PLAYER_INSIDE, moving to PLAYER_INSIDE on entry and to OFF_SAVE
 * on exit. TriggerOn, TriggerOff and PersistRemove set states directly. Once in OFF_SAVE or OFF,
 * polling stops, so within this class only TriggerOn brings the volume back to PLAYER_INSIDE. The
 * two flags are stored for the level editor, and the editor view draws the volume in orange.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// Stop the player from being able to grapple or fight while inside volume.
    /// </summary>
    [LevEditClass]
    public class BuggyControlVolume : Volume
    {
        enum STATES
        {
            INIT,
            PLAYER_INSIDE,
            OFF_SAVE,
            OFF
        }
        STATES CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                switch (currentState)
                {
                    case STATES.OFF_SAVE: break;
                    case STATES.OFF: break;
                }       
            }
        }
        STATES currentState = STATES.INIT;

        protected bool stopGrapple = false;
        [LevEditBool]
        public bool StopGrapple
        {
            get { return stopGrapple; }
            set { stopGrapple = value; }
        }

        protected bool stopCombat = false;
        [LevEditBool]
        public bool StopCombat
        {
            get { return stopCombat; }
            set { stopCombat = value; }
        }


        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void TriggerOn(int number)
        {
            CurrentState = STATES.PLAYER_INSIDE;
        }

        public override void TriggerOff(int number)
        {
            CurrentState = STATES.OFF_SAVE;
        }

        public override void PersistRemove()
        {
            CurrentState = STATES.OFF;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // OFF_SAVE and OFF have no case here, so in those states this volume does no per-frame
            // check.
            switch (currentState)
            {
                //start out with a check to see whether the player is already there
                case STATES.INIT:
                    if (PlayerInVolume(this, false, true))
                    {
                        CurrentState = STATES.PLAYER_INSIDE;
                    } break;
                case STATES.PLAYER_INSIDE:
                    if (!PlayerInVolume(this, false, true))
                    {
                        CurrentState = STATES.OFF_SAVE;
                    } break;
            }
        }

        static Vector3 debugVolColor = new Vector3(1.0f, 0.3f, 0.0f);
        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            // The colour is assigned before the collision nodes are drawn, so they share this
            // volume's orange with the 15 by 15 marker rectangle drawn at the draw position.
            CollNode.collNodeColor = debugVolColor;
            editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
            ddraw.DrawRect(editorDrawNode.DrawPos, 15.0f, 15.0f, 0.0f, debugVolColor);
        }
    }
}
