/*
 * Drives the front menu of a real game whose action level loads are only recorded by name,
 * clicking buttons and checking menu states and saved settings. One game is built on first use and
 * run for a frame, which loads the front menu; each test then points the options and persist files
 * at a fresh temp folder, clears the record, and turns the title on for one step so the front menu
 * is active. Open finds a menu change button by its target menu's type, clicks it and checks both
 * menus' states. Dispose restores the file names and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;

/// <summary>
/// The front menu, loaded from the shipped `front` level by the program's own start, and driven
/// through its buttons. Action levels are only recorded (their files come later). Needs a display.
/// </summary>
public class MenuTests : IDisposable
{
    private class MenuGame : SSMain
    {
        /// <summary>
        /// Names given to LoadLevel for action levels, in call order; cleared before each test.
        /// </summary>
        public List<string> actionLevels = new List<string>();

        public MenuGame() : base(new object[0])
        {
            // The game's own switches for no sound: OpenAL stays untouched, since a Game disposed
            // by another test shuts it down for the whole process.
            debugLoadAudio = false;
            debugSoundOn = false;
        }

        /// <summary>
        /// Non-action levels such as the front menu load for real.
        /// </summary>
        public override void LoadLevel(string fname, LEVEL_INDICES newIndex, bool isActionLevel)
        {
            if (isActionLevel == false)
            {
                base.LoadLevel(fname, newIndex, isActionLevel);
                return;
            }
            actionLevels.Add(fname);
            // An empty level is set as both the action level and the loaded level, so code reading
            // them after a load finds an object.
            actionLevelLoaded = new ActionLevel();
            levelLoaded = actionLevelLoaded;
        }
    }

    /// <summary>
    /// Static so the game is built once and shared by every test of the class, each of which gets a
    /// new instance.
    /// </summary>
    private static MenuGame game;
    private string folder = Path.Combine(Path.GetTempPath(), "MenuTests_" + Guid.NewGuid().ToString("N"));
    private string[] oldNames = { MidGame.optionsFileName, MidGame.persistFileName };

    public MenuTests()
    {
        Directory.CreateDirectory(folder);
        MidGame.optionsFileName = Path.Combine(folder, "Options.sav");
        MidGame.persistFileName = Path.Combine(folder, "Persist.sav");
        if (game == null)
        {
            game = new MenuGame();
            game.RunOneFrame();
            // LoadState is set to each of these two states in turn, ending on MENU_LOAD_AND_PREP.
            game.LoadState = MidGame.LOAD_STATE.FADE_IN_MIVENOR;
            game.LoadState = MidGame.LOAD_STATE.MENU_LOAD_AND_PREP;
        }
        LowGame.staticGame = game;
        game.actionLevels.Clear();
        Title.TurnOn();
        // One step after TurnOn leaves the title IN_SUB_MENU with the front menu ACTIVE.
        Step(Title);
    }

    public void Dispose()
    {
        MidGame.optionsFileName = oldNames[0];
        MidGame.persistFileName = oldNames[1];
        Directory.Delete(folder, true);
    }

    private static MenuTitle Title
    {
        get { return game.frontMenuLevel.MenuTitleAccess; }
    }

    private static void Step(GameObj menu)
    {
        FrameTime frameTime = new FrameTime();
        // 300 ms per update, so one call moves the menu on by far more than a 16 ms frame.
        frameTime.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(300)));
        menu.Update(frameTime, 0);
    }

    private static List<ButtonBase> Buttons(MenuBase menu)
    {
        List<ButtonBase> list = new List<ButtonBase>();
        // Follows getNext(1) from the start button and stops at the first one already seen, so a
        // circular chain lists each button once.
        for (ButtonBase b = menu.StartButton; !list.Contains(b); b = b.getNext(1))
        {
            list.Add(b);
        }
        return list;
    }

    private static MenuBase Open(MenuBase menu, Type subMenuType)
    {
        // First throws InvalidOperationException if no button opens a menu of that type.
        MenuChangeButton button = Buttons(menu).OfType<MenuChangeButton>().First(b => subMenuType.IsInstanceOfType(b.changeToMenu));
        button.onClick();
        Assert.Equal(MenuBase.STATES.IN_SUB_MENU, menu.CurrentState);
        Assert.Equal(MenuBase.STATES.ACTIVE, button.changeToMenu.CurrentState);
        return button.changeToMenu;
    }

    [Fact]
    public void FrontMenuAppearsAfterTheTitle()
    {
        Assert.Equal(MenuBase.STATES.IN_SUB_MENU, Title.CurrentState);
        Assert.Equal(MenuBase.STATES.ACTIVE, Title.frontMenu.CurrentState);
        Assert.IsType<NewGameDifficulty>(((MenuChangeButton)Title.frontMenu.StartButton).changeToMenu);
    }

    [Fact]
    public void NewGameStartsTheFirstLevelAfterTheDifficulty()
    {
        MenuBase difficulty = Open(Title.frontMenu, typeof(NewGameDifficulty));
        // The first difficulty button; the step after it makes the menu ask for the first level.
        difficulty.StartButton.onClick();
        Step(difficulty);
        Assert.Equal(new[] { ChooseLevelMenu.levelStrNames[0] }, game.actionLevels);
    }

    [Fact]
    public void ContinueIsOfferedOnlyWithASaveAndLoadsNoLevelWithoutQuickSave()
    {
        // The temp folder has no persist file yet, so no Continue button is offered.
        Assert.DoesNotContain(Buttons(Title.frontMenu).OfType<MenuChangeButton>(), b => b.changeToMenu is ContinueMenu);
        game.CurrentLevelStr = ChooseLevelMenu.levelStrNames[0];
        game.SavePersistData();
        // Rebuilds the buttons after the persist save, so Continue now appears.
        Title.frontMenu.resetMenu();
        MenuBase continueMenu = Open(Title.frontMenu, typeof(ContinueMenu));
        continueMenu.StartButton.onClick();
        Step(continueMenu);
        // With no quick save file the continue menu stays active and no level is asked for.
        Assert.Equal(MenuBase.STATES.ACTIVE, continueMenu.CurrentState);
        Assert.Empty(game.actionLevels);
        // Clears the persisted state kept on the shared game before later tests.
        game.resetPersistance();
    }

    [Fact]
    public void EveryMenuOpensAndBackReturns()
    {
        MenuBase front = Title.frontMenu;
        foreach (MenuChangeButton button in Buttons(front).OfType<MenuChangeButton>())
        {
            MenuBase sub = Open(front, button.changeToMenu.GetType());
            // Each sub menu's first BackButton must return control to the front menu.
            Buttons(sub).OfType<BackButton>().First().onClick();
            Assert.Equal(MenuBase.STATES.ACTIVE, front.CurrentState);
            Assert.Equal(MenuBase.STATES.INACTIVE, sub.CurrentState);
        }
        MenuBase options = Open(front, typeof(HelpAndOptionsMenu));
        // Options' own sub menus: Stats, then a reset so Credits can be opened too.
        Open(options, typeof(StatsMenu));
        options.resetMenu();
        Open(options, typeof(CreditsMenu));
    }

    [Fact]
    public void SettingsChangedInTheMenusAreSavedAndReadBack()
    {
        MenuBase settings = Open(Open(Title.frontMenu, typeof(HelpAndOptionsMenu)), typeof(SettingsMenu));
        game.SFXVolumeInt = 10;
        MenuBase sound = Open(settings, typeof(MenuSettingsSound));
        ((Slider)sound.StartButton).scroll(-1);
        settings.resetMenu();
        MenuBase keys = Open(Open(settings, typeof(MenuSettingsControls)), typeof(MenuKeyboardConfig));
        HeroObj.controlConfig[0].keyJump = Keys.J;
        Buttons(keys).OfType<ResetDefaultsButton>().First().onClick();
        Assert.Equal(Keys.W, HeroObj.controlConfig[0].keyJump);
        HeroObj.controlConfig[0].keyJump = Keys.J;
        // Leaving the menus after setting the jump key to J, so the reload below must restore it.
        settings.resetMenu();

        game.SFXVolumeInt = 5;
        HeroObj.controlConfig[0].keyJump = Keys.W;
        // Overwrites the changed values from the saved files: volume 5 becomes 9 and Keys.W
        // becomes Keys.J.
        game.LoadGameData();
        Assert.Equal(9, game.SFXVolumeInt);
        Assert.Equal(Keys.J, HeroObj.controlConfig[0].keyJump);
    }

    [Fact]
    public void ALevelsButtonInSecretsOpensItsSecrets()
    {
        NewGameMenu.cosmeticNames = null;   // as at the program's start
        bool wasUnlocked = MidGame.levelsUnlocked[0];
        MidGame.levelsUnlocked[0] = true;   // as once the first level was played
        MenuBase secrets = Open(Title.frontMenu, typeof(Game.SecretsMenu));
        Buttons(secrets).OfType<NewGameButton>().First().onClick();
        // Restored before the assert so a failure leaves the shared flag as it was.
        MidGame.levelsUnlocked[0] = wasUnlocked;
        Assert.Equal(MenuBase.STATES.IN_SUB_MENU, secrets.CurrentState);
    }

    [Fact]
    public void ExitFromTheFrontMenuQuits()
    {
        MenuBase exit = Open(Title.frontMenu, typeof(ExitMenu));
        exit.StartButton.onClick();
        Assert.True(LowGame.programExiting);
        // programExiting is static; cleared so the shared game keeps running for later tests.
        LowGame.programExiting = false;
    }

    [Fact]
    public void PadBOrEscapeBacksUp()
    {
        // With no pad button or key held, nothing backs up.
        Assert.False(MenuBase.CheckMenuBackUp(game));
        game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Microsoft.Xna.Framework.Input.Buttons.B);
        Assert.True(MenuBase.CheckMenuBackUp(game));
        game.currentGamePadStates[0] = new GamePadState();
        game.currentKeyboardState = new KeyboardState(Keys.Escape);
        Assert.True(MenuBase.CheckMenuBackUp(game));
        game.currentKeyboardState = new KeyboardState();
    }
}
