/*
 * Runs the death screen: it dims the view, shows a death or challenge result message, and restarts
 * play when the first player presses fire. Update walks a small state machine from INACTIVE
 * straight to ACTIVE, waits in ACTIVE for input, then moves to LOAD_WAIT, which quick-loads saved
 * data or requests a level restart before turning the menu off. Draw reads the same currentState
 * and currentStateTime to pick what to show, so the restart prompt appears only after the same
 * one-second wait that gates the fire button. A static tip list moves forward once per death, and
 * the player can cycle it with left and right input.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace GameClasses
{
    [LevEditClass]
    public class DeathCover : MenuBase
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
        /// Static, so every DeathCover instance shares one texture; PostLoad loads it only while it
        /// is still null.
        /// </summary>
        private static Texture2D blackBox = null;

        public int currentRetGun = -1;
        public int gunToDo = 0;

        /// <summary>
        /// Turns collision off and sets the draw and gameplay node names before the menu is used.
        /// </summary>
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

        /// <summary>
        /// Stays null until loadTips fills it; Tips and TipIndex both check for that null case.
        /// </summary>
        protected static string[] tips = null;

        /// <summary>
        /// Returns a new 100-slot array of null strings until loadTips has run, and the loaded
        /// array after that.
        /// </summary>
        public static string[] Tips
        {
            get {
                
                if (tips == null)
                {
                    string[] tempStr = new string[100];
                    return tempStr;
                }
                else
                {
                    return tips;
                }

            }
        }


        private static int tipIndex = -1;

        /// <summary>
        /// The setter wraps the index into the loaded array. With the 23 tips from loadTips,
        /// setting 23 gives 0 and setting -1 gives 22. While tips is null, any value becomes 0.
        /// </summary>
        public static int TipIndex
        {
            get
            {
                return tipIndex;
            }
            set
            {
                tipIndex = value;

                if (tips == null)
                {
                    tipIndex = 0;
                }
                else
                {
                    if (tipIndex >= tips.Length)
                        tipIndex = 0;

                    if (tipIndex < 0)
                        tipIndex = tips.Length - 1;
                }
            }
        }

        /// <summary>
        /// Builds the tip array only once, in the listed order, so index 0 is the first entry.
        /// </summary>
        public static void loadTips()
        {
            if (tips == null)
            {
            tips = new List<string> {
                ExtraStrings.GameTipTrix7,
                ExtraStrings.GameTipTrix8,
                StringsMore.GameTipMental1,
                StringsMore.GameTipSam1,
                StringsMore.GameTipTrix1,             
                
                StringsMore.GameTipMental2,
                StringsMore.GameTipSam2,
                StringsMore.GameTipTrix2,

                StringsMore.GameTipMental3,
                StringsMore.GameTipSam3,
                StringsMore.GameTipTrix3,

                StringsMore.GameTipMental4,
                StringsMore.GameTipSam4,
                StringsMore.GameTipTrix4,

                StringsMore.GameTipMental5,
                StringsMore.GameTipSam5,
                StringsMore.GameTipTrix5,

                StringsMore.GameTipMental6,
                StringsMore.GameTipSam6,
                StringsMore.GameTipTrix6,

                StringsMore.GameTipMental7,
                StringsMore.GameTipSam7,

                ExtraStrings.GameTipTrix10,
                }.ToArray();
            }
        }


        /// <summary>
        /// Set once per ACTIVE stretch so each death advances the tip by exactly one; cleared in
        /// any other state so the next death advances it again.
        /// </summary>
        private bool hasUpdatedTips = false;


        /// <summary>
        /// Loads the shared overlay texture on first use and fills the tip list before the first
        /// Draw can index it.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            if (blackBox == null)
            {
                blackBox = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\blackrect64");
            }

            loadTips();

            //*** Set menu scale properly
            thisMenuScale = 1.0f;
        }

        /// <summary>
        /// Also resets pauseTimer, so its one-second delay starts over each time the menu is reset.
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();
            pauseTimer.reset();
        }


        public override void unset()
        {
            base.unset();
        }

        /// <summary>
        /// Milliseconds the screen must stay ACTIVE before fire is accepted; Draw uses the same
        /// value to time the restart prompt.
        /// </summary>
        static float restartWaitTime = 1000;

        DelayTimer pauseTimer = new DelayTimer(1000);
        /// <summary>
        /// Edge latch for left and right input, so one held push moves the tip only once.
        /// </summary>
        private bool hasShiftedTip = false;

        /// <summary>
        /// Paces the firework bursts on the challenge-cleared screen; Draw re-randomizes it after
        /// each burst.
        /// </summary>
        DelayTimer fireWorkTimer = new DelayTimer(500);

        /// <summary>
        /// Toggled every ACTIVE frame, which makes the new-high-score text flash between green and
        /// yellow.
        /// </summary>
        private bool colorShift = false;

        /// <summary>
        /// Reports a fresh press, not a held one, of the shoot control from the player's config,
        /// checking gamepad, then keyboard, then mouse. Returns false when controls are not allowed
        /// or the index is -1, which would not be a valid index into controlConfig.
        /// </summary>
        public static bool FireShotButtonPressed(GamePadState currentGamePadState,
                                        GamePadState lastGamePadState,
                                        KeyboardState currentKeyboardState,
                                        KeyboardState lastKeyboardState,
                                        GameMouse gameMouse,
                                        int playerPadIndex,
                                        bool controlsAllowed)
        {
            if( controlsAllowed && playerPadIndex != -1 )
            {
                if( Controls.PadButtonPressed( currentGamePadState, lastGamePadState,
                    HeroObj.controlConfig[playerPadIndex].buttonShoot ) )
                    return true;//  Keyboard may also be used                  
                // The keyboard counts only when the key is down this frame and was up last frame.
                if( currentKeyboardState.IsKeyDown(
                    HeroObj.controlConfig[playerPadIndex].keyShoot ) &&
                    lastKeyboardState.IsKeyUp(
                    HeroObj.controlConfig[playerPadIndex].keyShoot ) )
                    return true;    //  mouse may also be used
                if( gameMouse.ButtonPressed(
                    HeroObj.controlConfig[playerPadIndex].mouseShoot ) )
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Menu timing comes from MidGame's menu frame time instead of the frameTime passed in.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(MidGameAccess.MenuFrameTimeAccess, newThreadIndex);

            //*** If not active, update up the tip index and allow updates on tip incrementing again
            if (CurrentState != MenuBase.STATES.ACTIVE)
            {
                hasUpdatedTips = false;
            }
            else
            {
                //*** Only update once on each death
                if (!hasUpdatedTips)
                {
                    TipIndex++;
                    hasUpdatedTips = true;
                }
            }

            // Both currentState and CurrentState appear here. CurrentState is set for the INACTIVE
            // to ACTIVE step and currentState for the step into LOAD_WAIT.
            switch (currentState)
            {
                case STATES.INACTIVE:

                    // No intro stage: an inactive death screen goes live on its first update.
                    CurrentState = STATES.ACTIVE;

                    break;
                case STATES.ACTIVE:

                    colorShift = !colorShift;

                    MidGame tempMidGame = MidGameAccess;


                    int i = 0;
                    // Only pad index 0 is checked, and only after restartWaitTime. For example, a
                    // press at 800 ms in ACTIVE is ignored, while one at 1200 ms starts the
                    // reload.
                    if (
                        currentStateTime > restartWaitTime
                        && FireShotButtonPressed(tempMidGame.currentGamePadStates[i], tempMidGame.lastGamePadStates[i], tempMidGame.currentKeyboardState, tempMidGame.lastKeyboardState, tempMidGame.gameMouse, i, true) )
                    {
                        PlaySound("Armorpickup");
                        // This break leaves the switch, so tip input is skipped on the frame the
                        // reload starts.
                        currentState = STATES.LOAD_WAIT;
                        break;
                    }

                    fireWorkTimer.update(frameTime);

                    int curPad = 0;

                    MidGame curGame = MidGameAccess;

                    GamePadState currentGamePadState = curGame.currentGamePadStates[curPad];
                    GamePadState lastGamePadState = curGame.lastGamePadStates[curPad];
                    KeyboardState currentKeyboardState = curGame.currentKeyboardState;
                    KeyboardState lastKeyboardState = curGame.lastKeyboardState;
                    GameMouse gameMouse = curGame.gameMouse;


                    // Tip cycling is blocked while any movie plays.
                    bool controlsAllowed = !MidGame.MoviePlaying && !MidGame.MenuMoviePlaying && !MidGame.NonHeroMoviePlaying;

                    Vector2 dPadInput = MidGame.GetPadMoveInput(curGame, curPad, controlsAllowed);

                    
                    // Any positive X steps the tip forward and any negative X steps it back;
                    // TipIndex does the wrapping.
                    if (dPadInput.X != 0)
                    {
                        if (!hasShiftedTip)
                        {
                            if (dPadInput.X > 0)
                            {
                                TipIndex++;
                            }
                            else
                            {
                                TipIndex--;
                            }

                            hasShiftedTip = true;
                        }
                    }
                    else
                    {
                        hasShiftedTip = false;
                    }

                    break;

                case STATES.LOAD_WAIT:
                    // Waits MenuBase.loadWaitTime in LOAD_WAIT, so the Loading text from Draw is
                    // on screen before any load runs.
                    if (currentStateTime > MenuBase.loadWaitTime)
                    {
                        // Challenge mode always restarts the level. Otherwise a restart is
                        // requested only when QuickLoadGameData returns false. Because of the ||,
                        // the quick load is not attempted in challenge mode.
                        if (MidGame.ChallengeMode || !MidGameAccess.QuickLoadGameData())
                        {
                            MidGameAccess.requestLevelRestart = true;
                        }

                        // Runs whether the quick load succeeded or a restart was requested.
                        TurnOff();
                    }

                    break;
            }
        }


        /// <summary>
        /// Draws the full-screen tint, then restarts the sprite batch with default settings for the
        /// text and hands it back through LowGame.SpriteBatchBegin at the end.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            LowGame.spriteBatch.Draw(blackBox, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), new Color(1, -1, -1, 0.5f));

            LowGame.spriteBatch.End();
            LowGame.spriteBatch.Begin();

            // Horizontal center of the viewport, 20% of the way down; all message offsets are
            // added to this point.
            Vector2 bottomCenter = new Vector2(graphics.GraphicsDevice.Viewport.X + graphics.GraphicsDevice.Viewport.Width * 0.5f,
                             graphics.GraphicsDevice.Viewport.Y + graphics.GraphicsDevice.Viewport.Height * 0.2f);

            BitmapFont fontHeadline = LowGame.fonts[5];
            BitmapFont fontSubHeadline = LowGame.fonts[4];

            switch (currentState)
            {
                case MenuBase.STATES.LOAD_WAIT:
                    MenuBase.ShadowDrawString(LowGame.spriteBatch, fontHeadline.Font, GameClasses.StringsMore.Loading,
                    bottomCenter + new Vector2(0, 100), new Vector2(1.2f), Color.Yellow, 0);

                    break;
                case MenuBase.STATES.ACTIVE:

                    // Challenge deaths show either the cleared screen with scores and fireworks or
                    // a failure line, followed by the delayed restart prompt.
                    if (MidGame.ChallengeMode) //**** If we died in a challenge!
                    {
                        if (MidGameAccess.CurrentChallenge.ChallengeComplete && MidGameAccess.CurrentChallenge.ChallengeSuccess) //Challenge over and we're dead? You made it!
                        {
                            fontHeadline.DrawStringShadowed(StringsMore.ChallengeCleared, bottomCenter, Color.GreenYellow);
                            if (fireWorkTimer.isReady())
                            {
                                // Picks a firework origin near the hero, up to 500 units off on
                                // each axis: (0.5 - r) * 1000 lies in (-500, 500] for r in [0, 1).
                                Vector2 newPos = GetHero().PosSam;
                                newPos += new Vector2((float)0.5f - (float)MidGame.Rand.NextDouble(), (float)0.5f - (float)MidGame.Rand.NextDouble()) * 1000;

                                //*** Make fireworks at the player!
                                BloodSpew.LaunchGroupSpread(5, MidGameAccess, this, newPos, 6f, Vector2.UnitY, new Vector2(1), 1.1f, 3);

                                // Gives the next burst a random delay, so bursts do not fire at a
                                // steady rhythm.
                                fireWorkTimer.RandomizeInternalTimer(MidGame.Rand);
                            }
                            Color high  = Color.Green;
                            // Reads the score for the current challenge id; a new high score
                            // flashes through colorShift, otherwise it shows in steady green.
                            if (MidGameAccess.challengeScores[MidGameAccess.CurrentChallenge.ChallengeId].NewHighScore)
                            {
                                if (colorShift)
                                    high  = Color.Yellow;
                                fontHeadline.DrawStringShadowed("New High Score", bottomCenter + new Vector2(0, 150), high);
                            }
                            else
                            {
                                fontHeadline.DrawStringShadowed("High Score:", bottomCenter + new Vector2(0, 150), high);
                            } 
                            fontHeadline.DrawStringShadowed(MidGameAccess.challengeScores[MidGameAccess.CurrentChallenge.ChallengeId].displayScore(), bottomCenter + new Vector2(0, 200), high); 
                            fontHeadline.DrawStringShadowed(StringsMore.ChallengeCleared, bottomCenter, Color.GreenYellow);
                        }
                        else
                        {
                            fontHeadline.DrawStringShadowed(StringsMore.ChallengeFail1, bottomCenter, Color.Red);
                        }
                        //*** Draw this text below but only after a few seconds
                        if (currentStateTime > restartWaitTime )
                        {
                            MenuBase.ShadowDrawString(LowGame.spriteBatch, fontHeadline.Font, StringsMore.ChallengeFail2, bottomCenter + new Vector2(0, 100), new Vector2(thisMenuScale), Color.Yellow, 0);
                        }
                    }
                    else //Normal combat, refresh from checkpoint
                    {
                        MenuBase.ShadowDrawString(LowGame.spriteBatch, fontHeadline.Font, GameClasses.StringsMore.DeadMessage1, bottomCenter, new Vector2(thisMenuScale), Color.Yellow, 0);

                        // A tip is shown only after Update has advanced the index for this death,
                        // so the tip never shows before that first step.
                        if (TipIndex > -1 && hasUpdatedTips)
                        {
                            BitmapFont fontBody = LowGame.fonts[4];
                            Vector2 wrapPos = new Vector2(300, 200);

                            MenuBase.DrawWrapStr(Tips[TipIndex], fontBody.Font,
                                graphics, LowGame.spriteBatch, new Vector2(1), wrapPos, Color.White, 1, true);

                            wrapPos = new Vector2(bottomCenter.X, graphics.GraphicsDevice.Viewport.Height * 0.8f);
                            fontBody.DrawStringShadowed(HudObj.StrButtonReplace(GameClasses.ExtraStrings.NextTip, MidGameAccess), wrapPos, Color.Wheat, 0, 0.9f);
                        }
                        else 
                        {
                            // Nudges a negative index up by one each frame it is found.
                            if (TipIndex < 0)
                            {
                                TipIndex++;
                            }
                        }

                        // Shows the restart prompt only after the same wait that gates the fire
                        // button in Update.
                        if (currentStateTime > restartWaitTime )
                        {
                            MenuBase.ShadowDrawString(LowGame.spriteBatch, fontSubHeadline.Font, GameClasses.StringsMore.DeadMessage2, bottomCenter + new Vector2(0, 100), new Vector2(1.2f), Color.White, 0);
                        }
                    }
                    break;
            }

            LowGame.spriteBatch.End();

            // Restarts the batch through LowGame's own begin call, so later drawing gets the
            // game's settings, not the defaults used above.
            LowGame.SpriteBatchBegin();
        }
    }
}
