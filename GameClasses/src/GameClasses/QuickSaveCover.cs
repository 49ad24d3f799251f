/*
 * Shows a short fading Auto Save or Quick Save message after a save is started. StartSave runs one
 * threaded quick save per arming and sets a static 1500 ms countdown. Setting DoAutoSave picks the
 * message and arms the next save. Update only counts time down, and Draw turns the remaining time
 * into text opacity; in challenge mode nothing is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace GameClasses
{
    [LevEditClass]
    public class QuickSaveCover : MenuBase
    {
        public int connectorsAvailable = 0;
        public int totalConnectors = 0;

        
        public float topMargin;
        public static int nofGunTypes = 8;
        public static int nofQuickSelects = 8;
        public static int playerIndex = -1;
        protected InventoryButton[] inventoryButtons;
        protected QuickSelectStack[] stacks;

        public static float textSize = 1f;

        public static float spaceBetweenBoxes = 8f;

        protected float cursorSpeed = 13.2f;

        public static Vector2 connectorPos;
        public static Vector2 connectorOffset = new Vector2(400, 0);


        protected static float inventoryLeft = 72f;
        protected static float stacksLeft = 62f;
        protected static float gunsAvailableHeight = 620f;
        protected static float gunsAvailableOff = 460f;

        public static float inventoryBoxWidth = 123;
        public static float quickSelectOff = 320;
        public static float quickSelectY = 320;

        public float CursorSpeed
        {
            get { return cursorSpeed; }
            set { cursorSpeed = value; }
        }

        public InventoryButton[] InventoryButtons
        {
            get { return inventoryButtons; }
        }

        private Vector2 offset;

        private Vector2 titleOffset = Vector2.Zero;
        private Vector2 textBottomOff = new Vector2(0, 100);
        private Vector2 textTopOff = new Vector2(0, 200);


        public int totalGuns = 0;


        public Vector2 retPos
        {
            get
            {
                return translateAboutCenter(reticule.offset, MidGameAccess);
            }
        }


        /// <summary>
        /// Static, so it is loaded once and shared by all instances; it is loaded here but no draw
        /// call here uses it.
        /// </summary>
        private static Texture2D blackBox = null;

        public int currentRetGun = -1;
        public int gunToDo = 0;

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\gunstackmenu";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }

        public Vector2 Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public override void PostLoad()
        {
            base.PostLoad();

            if (blackBox == null)
            {
                blackBox = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\blackrect64");
            }
        }

        public override void resetMenu()
        {
            base.resetMenu();
        }


        public override void unset()
        {
            base.unset();
        }

        /// <summary>
        /// Blocks repeat saves until DoAutoSave is set again.
        /// </summary>
        private bool savePerformed = false;
        private bool doAutoSave = false;
        /// <summary>
        /// Length of the message fade in milliseconds, and the divisor that turns the countdown
        /// into opacity.
        /// </summary>
        private static float saveDrawTimeStart = 1500;
        /// <summary>
        /// Static, so the countdown is shared by every instance: a save started through one
        /// instance shows through any of them.
        /// </summary>
        private static float saveDrawTime = 0;

        /// <summary>
        /// Writing it also clears savePerformed, so the next StartSave call saves again.
        /// </summary>
        public bool DoAutoSave
        {
            set { doAutoSave = value; savePerformed = false; }
        }

        /// <summary>
        /// Later calls do nothing until DoAutoSave is set again.
        /// </summary>
        public void StartSave()
        {
            if (!savePerformed)
            {
                savePerformed = true;
                MidGameAccess.QuickSaveThreaded(doAutoSave);
                saveDrawTime = saveDrawTimeStart;
            }
        }

        /// <summary>
        /// Does not call base.Update; it only tracks state time and runs the countdown, which may
        /// end slightly below zero on its last step.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            currentStateTime += frameTime.GetStep();

            if (saveDrawTime > 0)
            {
                saveDrawTime -= frameTime.GetStep();
            }
        }


        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            LowGame.spriteBatch.End();
            LowGame.spriteBatch.Begin();

            Vector2 bottomCenter = new Vector2(graphics.GraphicsDevice.Viewport.X + graphics.GraphicsDevice.Viewport.Width * 0.5f,
                            graphics.GraphicsDevice.Viewport.Y + graphics.GraphicsDevice.Viewport.Height * 0.2f);
            BitmapFont fontHud = LowGame.fonts[4];

            //*** If Challenge mode, saving messages are pointless, so we turn Saving off entirely
            if (MidGame.ChallengeMode)
            {
            }
            else
            {
                if (saveDrawTime > 0)
                {
                    // Opacity falls linearly; for example, 750 ms left gives 750 / 1500 = 0.5.
                    float opacity = saveDrawTime / saveDrawTimeStart;

                    if (doAutoSave)
                    {
                        fontHud.DrawStringShadowed(HudObj.autoSaveStr, bottomCenter, Color.White * opacity);
                    }
                    else
                    {
                        fontHud.DrawStringShadowed(HudObj.quickSaveStr, bottomCenter, Color.White * opacity);
                    }
                }
            }

            // Closes the default-state batch and reopens it through LowGame's own begin call for
            // later drawing.
            LowGame.spriteBatch.End();

            LowGame.SpriteBatchBegin();
        }
    }
}
