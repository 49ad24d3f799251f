/*
 * A black full-screen box sprite with a settable alpha. It loads a single one-frame IDLE animation
 * and then parks itself in the DEAD state, so it stays hidden until LaunchInternal brings it back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    public class FadeScreenBox : HudSpriteObj
    {
        public FadeScreenBox()
        {
            // Sized for the single IDLE slot; InitAnim reads spriteAnimShared at that index.
            anims = new SpriteAnim[(int)ANIMS.MAX];
            spriteAnimShared = new SpriteAnimShared[(int)ANIMS.MAX];
            cellWidth = 63;
            cellHeight = 63;
            scale = new Vector2(useScale, useScale);
        }

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        /// <summary>
        /// Static, so the texture is loaded once and shared by every instance.
        /// </summary>
        protected static SpriteSheet spriteSheet = null;
        static float useScale = 1;
        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\blackrect64"));
            }
            
            float animSpeed = 1;
            int animRowEnd = 1;
            int animColEnd = 1;

            InitAnim(spriteSheet, (int)ANIMS.IDLE, true, animRowEnd, animColEnd, new Point(0, 0), 1, animSpeed);

            // DEAD sets Deleted, so a freshly loaded box draws nothing until it is launched.
            CurrentState = STATES.DEAD;
        }
    }
}
