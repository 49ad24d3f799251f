/*
 * Builds and runs the level-select menu. PostLoad creates one NewGameButton for each entry in
 * levelStrNames, plus a back button and a MenuDifficulty submenu. resetMenu then places the
 * buttons for the current viewport and gives each one its localized name and description from
 * updateNameList. A click runs startGame, which skips locked levels. For an unlocked level it
 * stores the index in the static levelIndex and hands it to the difficulty submenu, which is shown
 * next.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace GameClasses
{
    [LevEditClass]
    public class ChooseLevelMenu : NewMenu
    {
        /// <summary>
        /// Created in PostLoad and placed after the last level button in resetMenu.
        /// </summary>
        private BackButton backButton;
        /// <summary>
        /// One button per levelStrNames entry, and the array index is the level index passed to
        /// startGame.
        /// </summary>
        private NewGameButton[] levelButtons;
        /// <summary>
        /// Filled by updateNameList; entry i is the display name for level button i.
        /// </summary>
        public static String[] cosmeticNames = null;
        /// <summary>
        /// Filled by updateNameList; entry i is the description for level button i, in the same
        /// order as cosmeticNames.
        /// </summary>
        public static String[] cosmeticDesc = null;
        /// <summary>
        /// The position of each entry is its level index; the same index is used for the button,
        /// the unlock table and both cosmetic arrays.
        /// </summary>
        public static String[] levelStrNames = new String[]{
            "level1", "level2", "level2more", "level3", "level4", "egyptboss", "level5",
            "level6", "level7", "level8", "level9", "hamsterboss", "level10" , "level11", "level12", "level13", "level14", "finalboss"};

        /// <summary>
        /// Rebuilds both display arrays from StringsMore on each call, so text changes take effect
        /// on the next resetMenu. Entries are written by a running counter, so their order must
        /// match levelStrNames.
        /// </summary>
        public static void updateNameList()
        {
            // Both arrays are sized from NewGameMenu.levelStrNames, not from this class's list.
            cosmeticNames = new String[NewGameMenu.levelStrNames.Length];
            cosmeticDesc = new String[NewGameMenu.levelStrNames.Length];

            int i = 0;
            cosmeticNames[i++] =  GameClasses.StringsMore.level1;
            cosmeticNames[i++] =  GameClasses.StringsMore.level2;
            cosmeticNames[i++] =  GameClasses.StringsMore.level2more;
            cosmeticNames[i++] =  GameClasses.StringsMore.level3;
            cosmeticNames[i++] =  GameClasses.StringsMore.level4;
            cosmeticNames[i++] =  GameClasses.StringsMore.levelEgyptBoss;
            cosmeticNames[i++] =  GameClasses.StringsMore.level5;
            cosmeticNames[i++] =  GameClasses.StringsMore.level6;
            cosmeticNames[i++] =  GameClasses.StringsMore.level7;
            cosmeticNames[i++] =  GameClasses.StringsMore.level8;
            cosmeticNames[i++] =  GameClasses.StringsMore.level9;
            cosmeticNames[i++] =  GameClasses.StringsMore.levelHamsterBoss;
            cosmeticNames[i++] =  GameClasses.StringsMore.Level10;
            cosmeticNames[i++] =  GameClasses.StringsMore.Level11;
            cosmeticNames[i++] =  GameClasses.StringsMore.Level12;
            cosmeticNames[i++] =  GameClasses.StringsMore.Level13;
            cosmeticNames[i++] =  GameClasses.StringsMore.Level14;
            cosmeticNames[i++] =  GameClasses.StringsMore.FinalBossLevel;

            i = 0;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level1Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level2Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level2MoreDesc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level3Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level4Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.EgyptBossDesc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level5Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level6Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level7Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level8Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level9Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.HamsterBossDesc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level10Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level11Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level12Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level13Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.Level14Desc;
            cosmeticDesc[i++] = GameClasses.StringsMore.FinalBossDesc;
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true;
        }

        private MenuDifficulty difficultyMenu = null;
        /// <summary>
        /// Runs once after loading; creates the buttons and the difficulty submenu, but their
        /// positions and text are set later by resetMenu.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();
            // Spawned with DONT_ADD, so the submenu exists only through addSubMenu and is reached
            // through gotoSubMenu.
            difficultyMenu = (MenuDifficulty)GameObj.SpawnObj("GameClasses.MenuDifficulty", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(difficultyMenu);
            menuTitle = GameClasses.StringsMore.LevelSelectMenuTitle;
            PlayAnim(0, 0.0f, 0.6f);
            // The menu starts inactive until something turns it on.
            this.CurrentState = STATES.INACTIVE;
            
            buttonPosStartPerc = new Vector2(.2f, .15f);
        
            Vector2 offset = Vector2.Zero;
            Vector2 bufferSpacing = new Vector2(0, 35);

            // Buttons are all created at offset zero here; resetMenu gives each its real position.
            levelButtons = new NewGameButton[levelStrNames.Length];
            for (int i = 0; i < levelButtons.Length; i++)
            {
                // Both callbacks are handed to each button: startGame runs on click, and isLocked
                // decides whether the button shows its name or the locked text.
                levelButtons[i] = NewGameButton.buttonFactory(this, levelStrNames[i], offset, i, startGame, isLocked);
            }

            backButton = BackButton.buttonFactory(this, GameClasses.StringsMore.BackButtonTitle, GameClasses.StringsMore.DescBack, offset);
            addAndLinkButton(backButton);
            offset += bufferSpacing;
        }

        /// <summary>
        /// Returns true when the level at this index is not marked unlocked in
        /// MidGame.levelsUnlocked; the index must lie within that array.
        /// </summary>
        public static bool isLocked(int newLevelIndex)
        {
            return (!MidGame.levelsUnlocked[newLevelIndex]);
        }

        /// <summary>
        /// Passes the stored level index to the difficulty menu before switching to it, so the
        /// submenu knows which level to start.
        /// </summary>
        public void levelStart()
        {
            difficultyMenu.setLevel(levelIndex);
            gotoSubMenu(difficultyMenu);
        }

        /// <summary>
        /// Static, so every instance shares the last level chosen.
        /// </summary>
        public static int levelIndex = 0;

        /// <summary>
        /// Stores the index first, because levelStart reads the static field rather than taking a
        /// parameter.
        /// </summary>
        public void levelStartSetup(int newIndex)
        {
            levelIndex = newIndex;
            levelStart();
        }

        /// <summary>
        /// Clears the buttons and adds them again in order. Example at the default height: the
        /// first level sits at y -70 and each following button 35 lower, so with 18 levels the last
        /// is at 525 and the back button at 560.
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();
            resetButtons();

            buttonPosStartPerc = new Vector2(.2f, .15f);

            Vector2 offset = new Vector2(0, -70);
            Vector2 bufferSpacing = new Vector2(0, 35);
            // Taller screens shift the whole list down by three quarters of HudObj.viewHeightAdd;
            // shorter screens tighten the spacing to 30 so the list fits.
            if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            {
                offset += (HudObj.viewHeightAdd * 0.75f);
            }
            if (MidGameAccess.GraphicsDevice.Viewport.Height < MidGame.defaultResolutionHeight)
            {
                bufferSpacing = new Vector2(0, 30);
            }
            // Refreshed before the loop because the loop reads the cosmetic arrays by button
            // index.
            updateNameList();

            for (int i = 0; i < levelButtons.Length; i++)
            {
                ButtonBase currButton = levelButtons[i];
                currButton.Offset = offset;
                offset += bufferSpacing;
                currButton.setName(ChooseLevelMenu.cosmeticNames[i]);
                currButton.description = ChooseLevelMenu.cosmeticDesc[i];
                addAndLinkButton(currButton);
            }
            backButton.Offset = offset;
            addAndLinkButton(backButton);
        }

        /// <summary>
        /// Click handler for every level button; clicks on locked levels are ignored, so the
        /// difficulty menu is never opened for them.
        /// </summary>
        public void startGame(int newLevelIndex)
        {
            if (!isLocked(newLevelIndex))
            {
                levelStartSetup(newLevelIndex);
            }
        }

        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }

        /// <summary>
        /// Linear search with exact string equality over NewGameMenu.levelStrNames; returns the
        /// first matching index, or -1 when no entry matches.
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


        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            // The prompt and the persistent overlay are drawn only while the menu is active, on
            // top of what the base draw produced.
            if (currentState == STATES.ACTIVE)
            {
                DrawWrapStr(GameClasses.StringsMore.ChooseLevelMessage,
                    LowGame.fonts[4].Font, graphics, LowGame.spriteBatch, 0.8f * Vector2.One, new Vector2(400, 250), Color.White);
                ContinueMenu.drawPersist(graphics, ddraw, camInfo);
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
        
        public static int playerIndex = -1;
    }
}
