/*
 * A menu background cord object that cannot collide. It loops an idle animation while active and a
 * sleep animation while inactive. After load it is inactive, and outside code switches it with
 * SetActive and SetInActive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class MenuCord : GameObj
    {
        public enum STATES { ACTIVE, INACTIVE, };
        private enum ANIMS { IDLE, SLEEP };

        private float playSpeed = 0.6f;

        static public int playerIndex = -1;
        private STATES currentState = STATES.ACTIVE;
        public static float minPlaySpeed = 0.3f, maxPlaySpeed = 0.8f;
        public static float normalDrawLength = 100;
    
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            gameplayName = "menus\\backcord";

            drawNodeName = "menus\\backcord";

            A_U = true;
        }

        STATES CurrentState {
            get {
                return currentState;
            }
            // Every assignment restarts the matching animation with the default blend at
            // playSpeed, even when the state does not change.
            set {
                currentState = value;

                switch (currentState) {
                    case STATES.ACTIVE:
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                        break;

                    case STATES.INACTIVE:
                        PlayAnim((int)ANIMS.SLEEP, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                }
            }
        }

        public override void PostLoad() {
            base.PostLoad();

            // Starts asleep, after the base has finished loading.
            CurrentState = STATES.INACTIVE;
        }

        public void SetActive() {
            CurrentState = STATES.ACTIVE;
        }

        public void SetInActive() {
            CurrentState = STATES.INACTIVE;
        }



    }//end class MenuCord
}//end namespace GameClasses
