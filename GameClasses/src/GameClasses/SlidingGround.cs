/*
 * Placed in levels by the editor, draws nothing itself and refreshes its collision extents once
 * after loading. A Worm standing on it has TravelSpeed times the unit vector of this object's
 * Angle added to its velocity every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;


namespace GameClasses {
    [LevEditClass]
    public class SlidingGround : GameObj {
        /// <summary>
        /// Speed added per frame to a Worm's velocity while it stands on this ground, along the
        /// direction given by this object's Angle.
        /// </summary>
        protected float travelSpeed = .35f;

        #region Get Set Accessors
        [LevEditFloat]
        public float TravelSpeed
        {
            get { return travelSpeed; }
            set { travelSpeed = value; }
        }
        #endregion

        #region Initialization
        public override void Initialize(Level newLevel, Vector2 startPos, string objName) {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "environment\\slidingGround";
            gameplayName = "";
        }

        public override void PostLoad() {
            base.PostLoad();

            GatherCollExtents(LowGame.loadingThreadIndex);
        }
        #endregion

        #region Functionality
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo) {
        }
        #endregion
    }
}
