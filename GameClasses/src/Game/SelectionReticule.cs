/*
 * A reticule effect that follows the left mouse button: it plays its DOWN animation while the
 * button is held and UP otherwise. Each draw places, scales and rotates it from offset and the
 * camera.
 */
namespace Game
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    public class SelectionReticule : ControlledEffect
    {
        /// <summary>
        /// Records which animation was last requested, so PlayAnim runs only when the button state
        /// changes. It starts true while PostLoad plays UP, so the first Update with the button
        /// released plays UP again.
        /// </summary>
        private bool down = true;
        public Vector2 offset = Vector2.Zero;
        private static float playSpeed = 1f;
        private static float blendSpeed = 50f;
        private static float menuScale = 0.75f;

        private enum ANIMS
        {
            DOWN = 0,
            UP = 1,
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            this.drawNodeName = "hero\\reticule";
            this.gameplayName = "hero\\reticule";
        }

        public override void PostLoad()
        {
            base.PostLoad();
            this.PlayAnim((int)ANIMS.UP, AnimBlend.defaultBlendTime, 1f);
        }

        private void ChangeAnim()
        {
            if (Mouse.GetState().LeftButton == ButtonState.Pressed)
            {
                if (!down)
                {
                    down = true;
                    this.PlayAnim((int)ANIMS.DOWN, blendSpeed, playSpeed);
                }
            }
            else
            {
                if (down)
                {
                    down = false;
                    this.PlayAnim((int)ANIMS.UP, blendSpeed, playSpeed);
                }
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            ChangeAnim();
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            AdjustForCamera(menuScale * 1.5f, camInfo);
            // The angle comes from pos shifted by the camera position with Y negated, subtracted
            // from Pi.
            this.Angle = MathHelper.Pi - MathHelp.VectorToAng(new Vector2(pos.X + camInfo.Pos.X, -pos.Y - camInfo.Pos.Y));
            base.Draw(graphics, ddraw, camInfo);
        }

        protected void AdjustForCamera(float menuScale, CamInfo camInfo)
        {
            // Scale is divided by zoom: Draw passes 0.75*1.5 = 1.125, so at zoom 2 UniformScale is
            // 0.5625.
            this.UniformScale = menuScale / camInfo.Zoom;
            this.Pos = offset / camInfo.Zoom - camInfo.Pos;
            ForceAnimRefresh(updateThreadIndex);
        }
    }
}
