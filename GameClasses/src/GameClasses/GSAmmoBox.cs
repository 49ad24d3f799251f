/*
 * Loads the ammo-box menu image as a one-cell HUD sprite with 59 x 29 px cells; the sheet is
 * static, so it loads once for all instances, and LoadContent finishes by putting the object in
 * the DEAD state rather than IDLE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public class GSAmmoBox : HudSpriteObj
    {
        protected static SpriteSheet spriteSheet = null;

        public GSAmmoBox()
        {
            anims = new SpriteAnim[1];
            spriteAnimShared = new SpriteAnimShared[1];
            cellWidth = 59;
            cellHeight = 29;
        }

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\HUD_ammobox_menu"));
            }
            float size = 1;
            // init the children
            InitAnim(spriteSheet, 1, true, 1, 1, new Point(0, 0), 1, size);
            // !!!!! you need to call this or the animations don't start properly
            CurrentState = STATES.DEAD;
        }

    }
}
