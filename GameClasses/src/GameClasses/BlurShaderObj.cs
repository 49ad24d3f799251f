/*
 * A level object that drives the game's blur post-effect. BeginDrawBack sets a blur amount from
 * the camera zoom and starts the blur pass. Draw ends the sprite batch, renders the blur and
 * restarts the batch. DrawTop resets the render target when Draw did not render. The didDraw flag
 * links these steps. The first instance to PostLoad becomes the static thisObj, which LevelDestroy
 * clears.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    [LevEditClass]
    public class BlurShaderObj : ShaderObj
    {
        /// <summary>
        /// Cleared when a blur pass begins and set once Draw or DrawTop has finished with it, so
        /// the render target is reset at most once per pass.
        /// </summary>
        bool didDraw = false;
        public BlurShaderObj() : base() { }

        public static BlurShaderObj thisObj = null;
        /// <summary>
        /// Exponent used by PowerCurve on the zoom.
        /// </summary>
        private static float power = 2;

        public override void PostLoad()
        {
            base.PostLoad();

            A_U = true;
            SetAlwaysUpdateLayers(true);

            if (thisObj == null)
                thisObj = this;
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            thisObj = null; // to kill the static reference
        }

        float PowerCurve(float value)
        {
            return (float)Math.Pow((double) value, (double) power);
        }

        public void BeginDrawBack()
        {
            MidGame midGame = MidGameAccess;

            if (midGame.debugDrawShaders)
            { 
                if (!midGame.BlurShader.Visible)
                    midGame.BlurShader.Visible = true;

                // Zoom 1.0 gives 0.5 squared, 0.25, so the blur is a quarter of magnitude; zoom
                // 1.5 gives the full magnitude, and zoom 0.5 gives none.
                float blurAmount = magnitude * PowerCurve(CamAccess.Zoom - 0.5f);
                midGame.BlurShader.Settings.BlurAmount = blurAmount;

                didDraw = false;
                midGame.BlurShader.BeginDraw();
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
         
            MidGame midGame = MidGameAccess;


            // While a screenshot is recording, the blur is skipped. didDraw then stays false, so
            // DrawTop restores the render target.
            if (midGame.debugDrawShaders && !midGame.recordScreenshot)
            {
                // The sprite batch is ended before the blur draw and begun again after it, so
                // later sprite drawing keeps working.
                LowGame.spriteBatch.End();
                didDraw = true;
                midGame.BlurShader.Draw(midGame.GameTimeAccess);
                LowGame.SpriteBatchBegin();
            }

        }

        public void DrawTop(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            MidGame midGame = MidGameAccess;
            if (!didDraw)
            {
                didDraw = true;
                
                // A null render target sends output back to the back buffer.
                midGame.GraphicsDevice.SetRenderTarget(null);
            }
        }

        
             
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            MidGame midGame = MidGameAccess;
        }

        
    }

}
