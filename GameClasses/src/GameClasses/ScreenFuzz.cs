/*
 * Draws a screen-edge overlay texture over the whole viewport. The texture is drawn once per
 * quadrant and mirrored so that it meets itself along the centre lines. DrawColor and DrawAlpha
 * tint it and set its transparency, and Hidden skips drawing. The width helpers keep a
 * textboxWidth rounded up to hundreds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    public class ScreenFuzz : SpriteGameObj
    {
        /// <summary>
        /// Per-instance field, so each ScreenFuzz loads the texture in its own LoadContent.
        /// </summary>
        Texture2D texture = null;
        protected Color drawColor = Color.White;

        public Color DrawColor
        {
            get { return drawColor; }
            set { drawColor = value; }
        }

        /// <summary>
        /// Changes only the alpha byte of drawColor, in the range 0 to 255.
        /// </summary>
        public byte DrawAlpha
        {
            get { return drawColor.A; }
            set { drawColor.A = value; }
        }

        protected bool hidden = false;


        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }
        public static int textBoxCenterPieceWidth = 100;
        public static int textBoxEndPieceWidth = 100;
        public float textboxWidth;
        private Vector2 offset = Vector2.Zero;

        public Vector2 Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Rounds up to the next multiple of 100: 250 becomes 300, 300 stays 300, and 0 stays 0.
        /// </summary>
        public void setWidth(float newWidth)
        {
            textboxWidth = (int)(Math.Ceiling((double)(newWidth / 100f)) * 100d);
        }

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            if (texture == null)
            {
                texture = content.Load<Texture2D>("textures\\menus\\damageScreenEdge");
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        /// <summary>
        /// The viewport is split at its integer midpoint into four quadrant rectangles, and one
        /// texture is stretched into each.
        /// </summary>
        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            if (!hidden)
            {
                int centerX = MidGameAccess.GraphicsDevice.Viewport.Width / 2;
                int centerY = MidGameAccess.GraphicsDevice.Viewport.Height / 2;
                Rectangle upperLeft = new Rectangle(0, 0, centerX, centerY);
                Rectangle upperRight = new Rectangle(centerX, 0, centerX, centerY);
                Rectangle lowerLeft = new Rectangle(0, centerY, centerX, centerY);
                Rectangle lowerRight = new Rectangle(centerX, centerY, centerX, centerY);

                batch.Draw(texture, upperLeft, null, drawColor, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                // Flipped copies mirror the top-left image into the other quadrants so the edges
                // line up at the centre.
                batch.Draw(texture, lowerLeft, null, drawColor, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
                batch.Draw(texture, upperRight, null, drawColor, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
                // Turned half a turn about its far corner, which fills the lower-right quadrant
                // with the image mirrored on both axes.
                batch.Draw(texture, lowerRight, null, drawColor, MathHelper.Pi, new Vector2(texture.Width, texture.Height), SpriteEffects.None, 0f);
            }
        }
    }
}
