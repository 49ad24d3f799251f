/*
 * Draws one achievement icon from a grid sprite sheet, choosing the lit or unlit sheet from the
 * achievement's achieved flag. The constructor fixes which achievement the instance shows.
 * LoadContent loads both sheets once for all instances, registers them as animation slots 0 (lit)
 * and 1 (unlit), and freezes on the icon's frame. Draw picks the animation and frame again before
 * every draw, so the icon lights up as soon as the flag changes, with no event needed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


using DALSATIX;

namespace GameClasses
{
    public class AchievementSprite : HudSpriteObj
    {
        private enum ANIMS_OFF
        { 
            ON = 0,
            OFF
        }
        /// <summary>
        /// Static, so the textures load once and every achievement icon shares them. LoadContent
        /// assigns both together, so checking only spriteSheet is enough.
        /// </summary>
        static protected SpriteSheet spriteSheet = null;
        static protected SpriteSheet spriteSheetOff = null;
        
        /// <summary>
        /// Achievement number, used both as the frame shown on either sheet and as the position in
        /// the achievements table, so it must be a valid index into both.
        /// </summary>
        private int index = 0;

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }
        public AchievementSprite(int newIndex)
        {
            index = newIndex;
            anims = new SpriteAnim[30];
            HudSpriteObj.spriteAnimShared = new SpriteAnimShared[anims.Length];
            cellWidth = 63;
            cellHeight = 63;
        }

        public override void LoadContent(ContentManager content, MidGame newGame)
        {
            base.LoadContent(content, newGame);
            
            if (spriteSheet == null)
            {
                spriteSheet = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\SteamAchievements"));
                spriteSheetOff = new SpriteSheet(content.Load<Texture2D>("textures\\menus\\SteamAchievements_off"));
            }
            float speed = 1.0f;

            // Both animations get the same layout arguments, so a given frame number lands on the
            // same achievement's cell in the lit and the unlit sheet.
            InitAnim(spriteSheet, 0, true, 7, 7, new Point(0, 0), MidGame.achievementCount, speed);
            InitAnim(spriteSheetOff, 1, true, 7, 7, new Point(0, 0), MidGame.achievementCount, speed);

            CurrentState = HudSpriteObj.STATES.IDLE;
            PlayAnim((int)ANIMS_OFF.ON, 0);
            StopAnim();
            SetAnimFrame(index);
            animLocked = true;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        private void DrawSetOn()
        {
            PlayAnim((int)ANIMS_OFF.ON, 0);
            StopAnim();
            SetAnimFrame(index);
            animLocked = true;
        }

        private void DrawSetOff()
        {
            PlayAnim((int)ANIMS_OFF.OFF, 0);
            StopAnim();
            SetAnimFrame(index);
            animLocked = true;
        }

        /// <summary>
        /// Only INIT and IDLE draw anything; other states leave the icon hidden. Nothing is drawn
        /// until LoadContent has set an animation.
        /// </summary>
        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            switch (currentState)
            {
                case HudSpriteObj.STATES.INIT:
                    // fall through to idle
                case HudSpriteObj.STATES.IDLE:
                    if (currentAnim != null)
                    {
                        if (DALSATIX.SteamFacade.SteamStuff.achievements[index].achieved)
                        {
                            DrawSetOn();
                        }
                        else
                        {
                            DrawSetOff();
                        }
                        currentAnim.Draw(batch, Pos, angle, origin, scale, color);
                    }
                    break;
            }
        }
    }
}
