/*
 * A menu slider that holds a value from 0 to 1 and passes it to and from the host through its
 * Getter and Setter delegates. buttonFactory spawns it under a parent menu without adding it to a
 * layer, then stores the delegates, step rate and name and seeds the value from the getter. While
 * focused, Update reads left and right input from every pad through one repeat timer and steps the
 * value with scroll. A mouse click instead sets the value from the reticule position over the bar.
 * Draw shows a back bar, a fill bar cropped to the value, and the name as shadowed text to its
 * left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class Slider : ButtonBase
    {
        /// <summary>
        /// The host provides Setter and Getter. Both must be set before scroll, click or
        /// resetValues, or the call throws.
        /// </summary>
        public delegate void Setter(float newValue);
        public delegate float Getter();
        private Texture2D barBackTex;
        private Texture2D barTex;
        /// <summary>
        /// scroll and clickForMouse keep this in 0 to 1, but buttonFactory and resetValues copy the
        /// getter's value in unclamped.
        /// </summary>
        public float currentValue = 0;
        public Setter theSetter = null;
        public Getter theGetter = null;
        /// <summary>
        /// Step size for each scroll call, taken from newRate in buttonFactory; with 0 the value
        /// never moves.
        /// </summary>
        protected float rate = 0;

        /// <summary>
        /// Write-only. The empty default makes scroll and clickForMouse skip the sound.
        /// </summary>
        public string ClickSound
        {
            set
            {
                clickSound = value;
            }
        }

        public override void  Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }
    
        public override void PostLoad()
        {
            base.PostLoad();
            // Draw and clickForMouse read these textures, so they rely on PostLoad having run.
            barBackTex = ((Microsoft.Xna.Framework.Game)MidGameAccess).Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("textures\\menus\\HUD_bosshealth_back");
            barTex = ((Microsoft.Xna.Framework.Game)MidGameAccess).Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("textures\\menus\\HUD_bosshealth_bar");            
        }

        /// <summary>
        /// Shared by every slider, and used both to size the drawn bars and to turn a mouse X into
        /// a value.
        /// </summary>
        public static float barBaseScale = .6f;

        /// <summary>
        /// Moves by rate in dir, with the value kept in the range 0 to 1. With rate 0.1, ten steps
        /// go from empty to full.
        /// </summary>
        public void scroll(float dir)
        {
            currentValue += rate * (float)dir;
            if (currentValue < 0) currentValue = 0;
            if (currentValue >= 1) currentValue = 1;

            // The host receives the clamped value on every call, even when clamping left it
            // unchanged.
            theSetter((float)(currentValue));

            if (clickSound != "")
            {
                PlaySound(clickSound);
            }
        }

        public override void resetValues()
        {
            // No clamping happens here, unlike scroll and clickForMouse.
            currentValue = theGetter();
        }

        public override float Width
        {
            // Estimated from name length. The name "Vol" gives (9+10)*20 = 380.
            get { return ((name + "  <  >").Length + 10) * 20f; }
        }

        public void scrollLeft()
        {
            // Steps the value down by one rate.
            scroll(-1);
        }
        
        public static Slider buttonFactory(MenuBase newParent, string name, string newDesc, Vector2 newPos, Setter setr, Getter getr, float newRate)
        {
            // DONT_ADD keeps the slider out of the level's layers. Its parent menu provides the
            // layer and level, and Draw places it relative to that menu.
            Slider newHealthSlider = (Slider)SpawnObj("GameClasses.Slider", newParent, newParent,
                Vector2.Zero, 0, Vector2.One,
                1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);
            newHealthSlider.setParent(newParent);

            newHealthSlider.description = newDesc;

            // Only clickForMouse reacts to a click, and it acts only when the first control config
            // is using the mouse.
            newHealthSlider.onClick += new ButtonBase.BasicEvent(newHealthSlider.clickForMouse);
            
            newHealthSlider.theGetter = getr;
            newHealthSlider.theSetter = setr;

            newHealthSlider.offset = newPos;
            newHealthSlider.Pos = newPos;

            newHealthSlider.rate = newRate;
            newHealthSlider.name = name;
            
            // The bar starts at the host's current setting.
            newHealthSlider.currentValue = getr();

            return newHealthSlider;
        }

        public void clickForMouse()
        {
            if (HeroObj.controlConfig[0].usingMouse)
            {
                // Maps the reticule X over the scaled bar width to 0..1. This needs PostLoad to
                // have loaded barTex.
                currentValue = (float)(MenuBase.Reticule.offset.X - Offset.X) / ((float)barTex.Width * barBaseScale);

                // A click left of Offset or past the bar's end clamps to 0 or 1. Example: a
                // 500-wide bar at scale 0.6 spans 300 pixels, so a reticule 150 right of Offset
                // gives 0.5.
                if (currentValue < 0) currentValue = 0;
                if (currentValue > 1) currentValue = 1;

                theSetter((float)(currentValue));

                if (clickSound != "")
                {
                    PlaySound(clickSound);
                }
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {            
            // The menu's space offset, minus the menu camera and with Y flipped, is scaled by the
            // menu's uniform scale and the zoom. The slider's offset is then added, along with the
            // menu's button start as a fraction of the viewport.
            Vector2 menuOffset = parentMenu.MenuSpaceOffset - MenuBase.MenuSpaceCamera; ;

            Vector2 basePos = new Vector2(menuOffset.X, -menuOffset.Y) * parentMenu.UniformScale * camInfo.Zoom + offset;
            basePos += new Vector2(parentMenu.buttonPosStartPerc.X * MidGameAccess.graphics.GraphicsDevice.Viewport.Width, parentMenu.buttonPosStartPerc.Y * MidGameAccess.graphics.GraphicsDevice.Viewport.Height);

            float useScale = barBaseScale * parentMenu.Scale.X * camInfo.Zoom;
            float cur = currentValue;

            Vector2 drawPos = Offset;
            drawPos = basePos;
            // The back bar's scaled height is halved and subtracted, which centres it vertically
            // on basePos.
            LowGame.spriteBatch.Draw(barBackTex, new Rectangle((int)drawPos.X,
                (int)(drawPos.Y - (useScale * barBackTex.Height) / 2f),
                (int)(barBackTex.Width * useScale),
                (int)(barBackTex.Height * useScale)),
                Color.White);
            // The fill is centred across the back bar. Its drawn width and its source rectangle
            // are both cut to cur, so the texture is cropped rather than squashed. With cur 0.5,
            // only the left half of barTex is drawn, at half width.
            LowGame.spriteBatch.Draw(barTex,
                new Rectangle((int)(drawPos.X + (barBackTex.Width - barTex.Width) * .5f * useScale),
                    (int)(drawPos.Y - (useScale * barTex.Height) / 2f),
                    (int)((float)barTex.Width * useScale * cur),
                    (int)(barTex.Height * useScale)),
                    new Rectangle(0, 0, (int)((float)barTex.Width * cur), barTex.Height),
                    Color.White);

            BitmapFont localFont = LowGame.fonts[4];

            // The batch is restarted so the shadowed text draws with default settings, then the
            // game's own batch setup is begun again.
            LowGame.spriteBatch.End();
            LowGame.spriteBatch.Begin();
            // The name is moved left by 10 pixels per character so it sits in front of the bar.
            localFont.DrawStringShadowed(name, basePos - new Vector2(name.Length * 10, 0),
                textColor,
                0, drawSize);
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();

            lastDrawPos = drawPos;
        }

        public MenuBase changeToMenu = null;

        /// <summary>
        /// Passed through to GetPadMoveInputMenus when Update checks left and right.
        /// </summary>
        public bool allowKeys = true;
        /// <summary>
        /// This one timer serves both directions and all pads. Update checks left first, and a step
        /// resets the timer, so at most one step happens per frame.
        /// </summary>
        private DelayTimer lrTimer = new DelayTimer(350);

        private string clickSound = "";
        /// <summary>
        /// If no direction is held, the repeat timer is readied, so a fresh press scrolls at once.
        /// Holding a direction repeats every 350.
        /// </summary>
        bool timerShouldReset = true;
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (hasFocus)
            {
                lrTimer.update(frameTime);
                // The all-pads Check methods clear this when any pad pushes a direction, even if
                // the timer is not ready yet.
                timerShouldReset = true;

                if (CheckSelectionLeft(allowKeys))
                {
                    scroll(-1);
                }

                if (CheckSelectionRight(allowKeys))
                {
                    scroll(1);
                }

                if (timerShouldReset)
                {
                    lrTimer.readyUp();
                }
            }
        }

        public bool CheckSelectionRight(bool allowKeys)
        {
            // No input is read while the game window is inactive.
            if (!MidGameAccess.IsActive)
            {
                return false;
            }

            // Any pad pushing right counts. The first one whose timer is ready returns, so one
            // frame moves one step.
            for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
            {
                // minStickMove acts as a dead zone, so only X beyond it counts as a push.
                if (MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], (MidGame)MidGameAccess, i, allowKeys).X > Controls.minStickMove)
                {
                    timerShouldReset = false;
                    if (lrTimer.isReady())
                    {
                        lrTimer.reset();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks one pad only, and unlike the all-pads version it leaves timerShouldReset
        /// unchanged.
        /// </summary>
        public bool CheckSelectionRight(int padIndex, bool allowKeys)
        {
            if (!MidGameAccess.IsActive)
            {
                return false;
            }
            // A negative padIndex means check all pads.
            if (padIndex < 0)
            {
                return CheckSelectionRight(allowKeys);
            }
            else
            {
                if (MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], (MidGame)MidGameAccess, padIndex, allowKeys).X > Controls.minStickMove && lrTimer.isReady())
                {
                    lrTimer.reset();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works like the all-pads right check, but a push counts when X is below the negative dead
        /// zone.
        /// </summary>
        public bool CheckSelectionLeft(bool allowKeys)
        {
            if (!MidGameAccess.IsActive)
            {
                return false;
            }

            for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
            {
                if (MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], (MidGame)MidGameAccess, i, allowKeys).X < -Controls.minStickMove)
                {
                    timerShouldReset = false;
                    if (lrTimer.isReady())
                    {
                        lrTimer.reset();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works like the single-pad right check, with the X test flipped. A negative padIndex
        /// falls back to checking every pad.
        /// </summary>
        public bool CheckSelectionLeft(int padIndex, bool allowKeys)
        {
            if (!MidGameAccess.IsActive)
            {
                return false;
            }
            if (padIndex < 0)
            {
                return CheckSelectionLeft(allowKeys);
            }
            else
            {
                if (MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], (MidGame)MidGameAccess, padIndex, allowKeys).X < -Controls.minStickMove && lrTimer.isReady())
                {
                    lrTimer.reset();
                    return true;
                }
            }
            return false;
        }
    }
}
