/*
 * Shows an achievement menu: one button per achievement name plus a back button, a grid of
 * achievement icons, an enlarged copy of the highlighted achievement's icon, and an "achieved /
 * total" count. PostLoad builds the sprites and buttons, Update scrolls the button column while
 * the menu is active, and Draw reads the highlighted button to pick currentAchIndex before laying
 * out and drawing the icons each frame. The sprites are shared state: Draw rewrites their Pos,
 * Scale and ColorAccess every frame, and DrawDuringUnlock reuses the same objects through
 * staticThis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevelEditor.LevEditClass()]
    public class AchievementMenu : NewMenu
    {
        /// <summary>
        /// Set to the most recently post-loaded instance, so other code can reach DrawDuringUnlock
        /// without holding a reference to the menu.
        /// </summary>
        public static AchievementMenu staticThis = null;
        /// <summary>
        /// Index of the achievement shown enlarged; it keeps its last value while the cursor sits
        /// on the back button, so the big icon stays on the last achievement highlighted.
        /// </summary>
        private int currentAchIndex = 0;
        private BackButton backButton = null;
        private Vector2 totalScrollAddPos = Vector2.Zero;
        /// <summary>
        /// Sized by MidGame.achievementCount; Draw indexes SteamStuff.achievements over the same
        /// range, so that array must cover at least this many entries.
        /// </summary>
        AchievementSprite[] achSprites = new AchievementSprite[MidGame.achievementCount];
        
        static Vector2 bigDrawScale = new Vector2(1.5f, 1.5f);
        static float scrollSpeed = 0.2f;
        /// <summary>
        /// Static, and reset to 200 at the start of each active Update before being enlarged for
        /// tall viewports, so the value never accumulates across frames.
        /// </summary>
        static float scrollBufferY = 200f;
        public static int playerIndex = -1;
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }


        public override void PostLoad()
        {
            base.PostLoad();
            staticThis = this;
            for (int i = 0; i < achSprites.Length; i++)
            {
                achSprites[i] = new AchievementSprite(i);
                achSprites[i].LoadContent(MidGameAccess.Content, MidGameAccess);
                // Six icons per row at 70 px spacing, e.g. i = 7 gives column 1, row 1, position
                // (70, 70); Draw overwrites these with its own 80 px grid, but the big icon on the
                // first drawn frame starts from this position.
                achSprites[i].Pos = new Vector2(i % 6, (i - i % 6) / 6) * 70f;
            }
            ButtonBase temp = null;

            buttonPosStartPerc = new Vector2(0.2f, 0.15f);
            Vector2 menuOffset = new Vector2(0f, -70f);
            Vector2 menuIncrement = new Vector2(0f, 40f);
            // One button per display name, each 40 px below the previous, starting at y = -70;
            // descriptions is indexed with the same i, so it must be at least as long as
            // displayNames.
            for (int i = 0; i < DALSATIX.SteamFacade.Achievement.displayNames.Length; i++)
            {
                temp = AchievementButton.buttonFactory(this,
                    DALSATIX.SteamFacade.Achievement.displayNames[i],
                DALSATIX.SteamFacade.Achievement.descriptions[i],
                 i,
                menuOffset);
                addAndLinkButton(temp);
                menuOffset += menuIncrement;
            }


            // The back button takes the slot after the last achievement, e.g. with 10 achievements
            // it sits at y = -70 + 10 * 40 = 330, and Update uses it as the bottom end of the
            // scrolled list.
            backButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, menuOffset);
            addAndLinkButton(backButton);
            menuOffset += menuIncrement;

            menuTitle = ExtraStrings.Achievements;
            extraTitleOffset = new Vector2(0f, -170f);
        }

        public override void resetMenu()
        {
            base.resetMenu();

            buttonPosStartPerc = new Vector2(0.2f, 0.15f);
            Vector2 menuOffset = new Vector2(0f, -70f);
            Vector2 menuIncrement = new Vector2(0f, 40f);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (CurrentState == STATES.ACTIVE)
            {

                Vector2 addPos = Vector2.Zero;
                Vector2 totalPos = retPos;
                ButtonBase button = null;
                // Takes only the first button in the collection; its on-screen position marks the
                // top of the list for the scroll check.
                foreach (ButtonBase item in buttons)
                {
                    button = item;
                    break;
                }
                scrollBufferY = 200f;
                extraTitleOffset.Y = -170f;

                // On viewports taller than the default height, the scroll band and the title both
                // move by HudObj.viewHeightAdd, the title by half of it.
                if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                    scrollBufferY += HudObj.viewHeightAdd.Y;
                    extraTitleOffset.Y -= HudObj.viewHeightAdd.Y * 0.5f;
                }
                    

                float topBuffer = scrollBufferY;
                float botBuffer = (float)MidGameAccess.GraphicsDevice.Viewport.Height - scrollBufferY;
                Vector2 camAccessPos = CamAccess.Pos;
                // Scrolls the buttons down while retPos is above the top band and the first button
                // is still more than 100 px above it; the else branch is the mirror case at the
                // bottom using the back button, so scrolling stops once the end of the list is
                // back near the band.
                if (totalPos.Y < topBuffer && button.Pos.Y + camAccessPos.Y < topBuffer - 100f)
                {
                    // The shift is the frame step times 0.2, e.g. a step of 16 gives 3.2 px this
                    // frame before rounding.
                    addPos = new Vector2(0f, frameTime.GetStepNoMod() * scrollSpeed);
                }
                else if (totalPos.Y > botBuffer && backButton.Pos.Y + camAccessPos.Y > botBuffer - 100f)
                {
                    addPos = new Vector2(
                        0f,
                        -frameTime.GetStepNoMod() * scrollSpeed);
                }
                if (addPos != Vector2.Zero)
                {
                    // Rounded so offsets move in whole pixels; the same rounded amount goes into
                    // totalScrollAddPos and into every button's Offset, which keeps all buttons in
                    // step.
                    addPos = MathHelp.RoundVector2(addPos);
                    totalScrollAddPos += addPos;
                    foreach (ButtonBase item in buttons)
                    {
                        button = item;
                        button.Offset += addPos;
                    }
                }

                for (int i = 0; i < achSprites.Length; i++)
                {
                    achSprites[i].Update(frameTime, newThreadIndex);
                }
            }

        }

        /// <summary>
        /// Draws one achievement icon at full size, at half the viewport width and 30% of its
        /// height less 32 px on each axis, e.g. (608, 184) on 1280 x 720; drawIndex must be a valid
        /// sprite index, and Draw reassigns this shared sprite's Scale and Pos on the next active
        /// frame.
        /// </summary>
        public void DrawDuringUnlock(GraphicsDeviceManager graphics, CamInfo camInfo, int drawIndex)
        {
            achSprites[drawIndex].Scale = Vector2.One;
            achSprites[drawIndex].Pos =
                new Vector2(
                    (float)MidGameAccess.GraphicsDevice.Viewport.Width * 0.5f,
                    (float)MidGameAccess.GraphicsDevice.Viewport.Height * 0.3f)
                    - new Vector2(32f, 32f);

            achSprites[drawIndex].ColorAccess = Color.White;
            achSprites[drawIndex].Draw(LowGame.spriteBatch, camInfo);
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);

            if (CurrentState == STATES.ACTIVE)
            {
                if (currentButton != null)
                {
                    if (currentButton is AchievementButton)
                    {
                        AchievementButton ach = (AchievementButton)currentButton;
                        currentAchIndex = ach.achievementIndex;
                        // The batch is ended and restarted around the text, so the count, name and
                        // description are drawn in a batch of their own, and it is restarted again
                        // afterwards for the icons.
                        LowGame.spriteBatch.End();
                        LowGame.SpriteBatchBegin();
                        BitmapFont fonty = LowGame.fonts[4];
                        int achievedCount = 0;
                        // Counts achieved entries over the sprite range only; the result is shown
                        // as e.g. "5 / 12", 200 px right of and 50 px above the title offset.
                        for (int i = 0; i < achSprites.Length; i++)
                        {
                            if (DALSATIX.SteamFacade.SteamStuff.achievements[i].achieved)
                            {
                                achievedCount++;
                            }
                        }
                        Vector2 titleSpaceOff = menuSpaceOffset - MenuBase.MenuSpaceCamera;
                        titleOff = MenuBase.translateAboutCenter(titleSpaceOff * UniformScale * camInfo.Zoom, MidGameAccess) + extraTitleOffset;
                        fonty.DrawStringShadowed(
                            achievedCount.ToString() + " / " + achSprites.Length.ToString(),
                            titleOff + new Vector2(200f, -50f),
                            Color.Wheat);
                        MenuBase.DrawWrapStr(ach.GetName(), LowGame.fonts[4].Font, graphics, LowGame.spriteBatch, new Vector2(1f), new Vector2(500f, 395f), Color.Wheat);
                        MenuBase.DrawWrapStr(ach.description, LowGame.fonts[4].Font, graphics, LowGame.spriteBatch, new Vector2(0.8f), new Vector2(400f, 385f), Color.Wheat);

                        LowGame.spriteBatch.End();
                        LowGame.SpriteBatchBegin();
                    }
                }

                // The big icon is drawn twice from the position left by the previous frame's grid
                // loop: first white at 1.65x scale shifted 20 px up-left, then dark slate grey at
                // 1.5x scale, net 16 px up-left, on top of it. This reads Pos before the grid loop
                // below resets it, so the order matters.
                achSprites[currentAchIndex].Scale = bigDrawScale * 1.1f;
                achSprites[currentAchIndex].Pos -= new Vector2(20f);
                achSprites[currentAchIndex].ColorAccess = Color.White;
                achSprites[currentAchIndex].Draw(LowGame.spriteBatch, camInfo);
                achSprites[currentAchIndex].Scale = bigDrawScale;
                achSprites[currentAchIndex].Pos += new Vector2(4f);
                achSprites[currentAchIndex].ColorAccess = Color.DarkSlateGray;
                achSprites[currentAchIndex].Draw(LowGame.spriteBatch, camInfo);

                // The grid origin is at 39% of the viewport width and 25% of its height, raised 50
                // px on viewports shorter than the default height.
                Vector2 pos = new Vector2(
                    MidGameAccess.GraphicsDevice.Viewport.Width * 0.39f,
                    MidGameAccess.GraphicsDevice.Viewport.Height * 0.25f);
                if (MidGameAccess.GraphicsDevice.Viewport.Height < MidGame.defaultResolutionHeight)
                {
                    pos -= new Vector2(0f, 50f);
                }


                for (int i = 0; i < achSprites.Length; i++)
                {
                    achSprites[i].Scale = Vector2.One;
                    achSprites[currentAchIndex].ColorAccess = Color.White;
                    // Six columns at 80 px spacing from that origin, e.g. i = 8 gives column 2,
                    // row 1, at pos + (160, 80).
                    achSprites[i].Pos = new Vector2((float)(i % 6), (float)((i - (i % 6)) / 6)) * 80f + pos;
                    achSprites[i].Draw(LowGame.spriteBatch, camInfo);
                }
            }
        }

        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }
    }
}
