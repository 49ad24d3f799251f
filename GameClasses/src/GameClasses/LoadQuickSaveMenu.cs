/*
 * Shows the player's quick saves as a list of buttons and loads the chosen one. PostLoad creates a
 * fixed pool of QuickSaveButtons sized by MidGame.maxSaveIndex. resetMenu fills the pool from
 * MidGameAccess.getListofQuickSaves and links the buttons in order. A click on a save puts this
 * menu into LOAD_WAIT, and Update performs the load once currentStateTime passes 200. Picking a
 * new storage device clears the device and enters GUIDE_WAIT, where the list is rebuilt on each
 * update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace GameClasses
{
	[LevEditClass]
    public class LoadQuickSaveMenu : NewMenu
    {
        /// <summary>
        /// Reused on every reset instead of spawning new buttons; its length caps how many saves
        /// can be shown.
        /// </summary>
        private QuickSaveButton[] quickSavePool;
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }

        public override void PostLoad()
        {
            menuTitle = GameClasses.StringsMore.MenuQuicksaves;
            menuTitle = String.Empty;
            base.PostLoad();
            PlayAnim(0, 0.0f, 0.6f);
            PlayAnim(0, 0.0f, 0.6f);

            // The pool size also limits how many saves resetMenu lists.
            quickSavePool = new QuickSaveButton[MidGame.maxSaveIndex];
            
            for (int i = 0; i < MidGame.maxSaveIndex; i++)
            {
                quickSavePool[i] = QuickSaveButton.buttonFactory(this);
            }

            buttonDescStartOff = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width * 0.25f, -300f);

            backButton = BackButton.buttonFactory(this, GameClasses.StringsMore.BackButtonTitle, GameClasses.StringsMore.DescBack, Vector2.Zero);

            // newSelectStorage is registered as this button's action.
            storageButton = StorageButton.buttonFactory(this, GameClasses.StringsMore.StorageDevice, GameClasses.StringsMore.SelectStorage, Vector2.Zero, newSelectStorage);

            Vector2 offset = Vector2.Zero;
            Vector2 smallSpacing = new Vector2(0, 40);
            offset += smallSpacing;
        }

        /// <summary>
        /// Lists each save whose LevelNumber is not -1, stopping when the pool runs out. Example on
        /// a 1280x720 viewport: the first save sits at (384, 328) and each following one 20 lower.
        /// The back button is always placed at (0, 200).
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();
            resetButtons();
            menuTitle = GameClasses.StringsMore.MenuQuicksaves;
            // Refreshed here because QuickSaveButton.Draw reads NewGameMenu.cosmeticNames by level
            // number.
            NewGameMenu.updateNameList();
            Vector2 smallSpacing = new Vector2(0, 40);
            Vector2 bufferSpacing = new Vector2(0, 20);
            Vector2 offset = Vector2.Zero;
            QuickSaveButton currentButton = null;
            Vector2 screenSize = new Vector2(MidGameAccess.graphics.GraphicsDevice.Viewport.Width, MidGameAccess.graphics.GraphicsDevice.Viewport.Height);
            offset.X = 0.3f * screenSize.X;
            offset.Y = 0.4f * screenSize.Y;
            offset += smallSpacing;
            QuickSave[] allQuickSaves = MidGameAccess.getListofQuickSaves();
            int saveCount = 0;
            // saveCount advances only for saves that get listed, so the pool fills from the start
            // without gaps.
            for (int i = 0; i < allQuickSaves.Length && saveCount < quickSavePool.Length; i++)
            {
                if (allQuickSaves[i].LevelNumber != -1)
                {
                    currentButton = quickSavePool[saveCount];
                    currentButton.setQuicksave(allQuickSaves[i]);
                    currentButton.Offset = offset;
                    offset += bufferSpacing;
                    addAndLinkButton(currentButton);
                    saveCount++;
                }
            }
            offset += bufferSpacing;
            offset += smallSpacing;
            addAndLinkButton(backButton);
            backButton.Offset = new Vector2(0, 200);
            offset += smallSpacing;
            extraTitleOffset = new Vector2(0, -100);
        }

        /// <summary>
        /// Clears the skipped and guide flags and the current device before entering GUIDE_WAIT,
        /// which makes Update rebuild the list.
        /// </summary>
        public void newSelectStorage()
        {
            MidGameAccess.StorageDeviceSkipped = false;
            MidGameAccess.guideWasUp = false;
            MidGameAccess.ClearStorageDevice();
            this.CurrentState = STATES.GUIDE_WAIT;
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            if (currentState == STATES.ACTIVE)
            {
                BitmapFont font = LowGame.fonts[5];
                // Ending and restarting the batch submits what the base draw queued, so the
                // persistent overlay is drawn after it.
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                Vector2 screenSize = new Vector2(MidGameAccess.graphics.GraphicsDevice.Viewport.Width, MidGameAccess.graphics.GraphicsDevice.Viewport.Height);

                ContinueMenu.drawPersist(graphics, ddraw, camInfo);
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }

        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }

        /// <summary>
        /// Linear search over NewGameMenu.levelStrNames; returns the first exact match, or -1.
        /// </summary>
        public static int findLevelNumByName(string testName)
        {
            for (int i = 0; i < NewGameMenu.levelStrNames.Length; ++i)
            {
                if (NewGameMenu.levelStrNames[i] == testName)
                {
                    return i;
                }
            }

            return -1;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case STATES.LOADING:
                    break;
                case STATES.ACTIVE:
                    break;
                // currentButton here is the menu's inherited member, not the local in resetMenu. A
                // failed load returns the menu to ACTIVE; on success the state is left unchanged.
                case STATES.LOAD_WAIT:
                    //Wait until after the fader completes image
                    //to load the next level
                    if (currentStateTime > 200)
                    {
                        if (currentButton != null && currentButton is QuickSaveButton)
                        {
                            if (!((QuickSaveButton)currentButton).loadQuickSave())
                            {
                                this.CurrentState = STATES.ACTIVE;
                            }
                        }
                    }
                    break;
                case STATES.GUIDE_WAIT:
                    // Rebuilds the button list on every update for as long as the menu stays in
                    // this state.
                    resetMenu();
                    break;
                default:
                    break;
            }
        }

        private BackButton backButton = null;
        private StorageButton storageButton = null;
        List<QuickSaveButton> hardSaveButtons = new List<QuickSaveButton>();
        public static int playerIndex = -1;
    }
}
