/*
 * Two in-game menus that edit game settings through buttons. Each button is bound to a getter and
 * setter delegate that reads or writes a static field on MidGame, MidGameAccess or
 * HeroObj.controlConfig[0]. PostLoad builds each menu's button column once. SetDefaults writes
 * default values and then refreshes the buttons so the displayed choices follow. MenuGamepadConfig
 * also re-lays out its buttons in resetMenu, and while a remap button has focus its Update turns
 * off allowButtonBackup. Both menus call SaveGameData(0) when unset, so changes are written out
 * when the menu closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;


namespace GameClasses
{
    #region SETTINGS MENU

    /// <summary>
    /// Gameplay options menu. Every option lives in static game state rather than on the menu, so
    /// the getter and setter pairs below are the only link between a button and its value.
    /// </summary>
    [LevEditClass]
    public class MenuSettingsGame : NewMenu
    {
        public static int playerIndex = -1;


        /// <summary>
        /// The fields below are assigned after base.Initialize, so they take precedence over
        /// anything the base set for them.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";

            gameplayName = "menus\\ingame_title";


            A_U = true;
        }


        /// <summary>
        /// menuTitle is assigned before base.PostLoad runs. The buttons are then stacked from
        /// offset (0,-100) in 40-unit steps.
        /// </summary>
        public override void PostLoad()
        {
            menuTitle = GameClasses.StringsMore.GameSettingsMenuTitle;
            

            base.PostLoad();

            PlayAnim(0, 0f, .6f);

            CurrentState = STATES.INACTIVE;

            // Moves the title up 100 units, which keeps it above the first button at y = -100.
            extraTitleOffset = new Vector2(0, -100);

            // set up buttons
            Vector2 offset = new Vector2(0, -100);
            // Worked layout: blood -100, gibs -60, HUD -20, reticle 20, auto select 60, tutorial
            // 100, treasure box 140, checkpoints 180, reset 220, back 260.
            Vector2 yMove = new Vector2(0, 40);

            ButtonBase newButton = null;
            
            // blood type
            string[] bloodList = { GameClasses.StringsMore.MeatyBlood,
                                   GameClasses.StringsMore.AlienBlood,
                                   GameClasses.StringsMore.AlbinoBlood,
                                   GameClasses.StringsMore.DonutBlood,
                                   GameClasses.StringsMore.Off};
            // setBloodType casts the chosen int straight to MidGame.BLOOD_TYPE, so the order of
            // bloodList must line up with that enum's numeric values.
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.StringsMore.BloodType, 
                    GameClasses.StringsMore.DescBloodType, 
                    offset,
                    
                    new ScrollThroughButton.Setter(setBloodType),
                    new ScrollThroughButton.Getter(getBloodType),
                    bloodList
                    

                );
            addAndLinkButton(newButton);

            offset += yMove;

            // gibs on/off
            newButton = BoolButton.buttonFactory(this, 
                    GameClasses.StringsMore.AllowGibs, 
                    GameClasses.StringsMore.DescAllowGore, 
                    offset,
                    new BoolButton.theSetter(setGore),
                    new BoolButton.theGetter(getGoreOn)
                );
            addAndLinkButton(newButton);

            offset += yMove;

            // hud types
            string[] hudList = { GameClasses.ExtraStrings.HudTypeBars,
                                   GameClasses.ExtraStrings.HudTypeNumbers,
                                   GameClasses.ExtraStrings.HudTypeNone};
            // As with blood, the selected int becomes a MidGame.HUD_TYPE through a direct cast, so
            // hudList order must match the enum.
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.ExtraStrings.HudTypeHeader, 
                    GameClasses.ExtraStrings.HudDescNumbers, 
                    offset,
                    
                    new ScrollThroughButton.Setter(setHudType),
                    new ScrollThroughButton.Getter(getHudType),
                    hudList
                );
            addAndLinkButton(newButton);


            offset += yMove;

            // crosshairs
            string[] reticleList = { GameClasses.StringsMore.On,
                                     GameClasses.StringsMore.Off};
            // Two entries, so the button only passes 0 or 1, which setReticuleType casts to
            // MidGame.RETICULE_TYPE.
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.StringsMore.ReticuleType, 
                    GameClasses.StringsMore.DescReticuleType, 
                    offset, 
                    new ScrollThroughButton.Setter(setReticuleType),
                    new ScrollThroughButton.Getter(getReticuleType),
                    reticleList
                );
            addAndLinkButton(newButton);

            offset += yMove;

            // auto select
            string[] autoSelList = { GameClasses.StringsMore.Never,
                                     GameClasses.StringsMore.Always,
                                     GameClasses.StringsMore.OnlyIfNew};
            // The index is stored raw in weaponSwitchRule: 0 is Never, 1 is Always, 2 is
            // OnlyIfNew. The default of 2 in SetDefaults therefore shows as OnlyIfNew.
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.StringsMore.AutoSelectMode, 
                    GameClasses.StringsMore.DescSelectAutoModes, 
                    offset,
                    
                    new ScrollThroughButton.Setter(setAutoSelect),
                    new ScrollThroughButton.Getter(getAutoSelect),
                    autoSelList
                );
            addAndLinkButton(newButton);

            offset += yMove;

            // tutorial
            newButton = BoolButton.buttonFactory(this, 
                    GameClasses.StringsMore.GunStackTutorialOption, 
                    GameClasses.StringsMore.DescGunStackerTutorial, 
                    offset,
                    new BoolButton.theSetter(setTutorialOn),
                    new BoolButton.theGetter(getTutorialOn)
                );
            addAndLinkButton(newButton);

            offset += yMove;

            // show treasure box
            newButton = BoolButton.buttonFactory(this, 
                    GameClasses.ExtraStrings.ShowTreasureBox,
                    GameClasses.ExtraStrings.ShowTreasureBox,

                    offset,
                    new BoolButton.theSetter(setTreasureBoxOn),
                    new BoolButton.theGetter(getTreasureBoxOn)
                );
            // The same string serves as both label and description for this option.
            addAndLinkButton(newButton);

            offset += yMove;

            // level checkpoints
            newButton = BoolButton.buttonFactory(this, 
                    GameClasses.ExtraStrings.AllowCheckpoints,
                    GameClasses.ExtraStrings.AllowCheckpoints,

                    offset,
                    new BoolButton.theSetter(setAllowCheckpoints),
                    new BoolButton.theGetter(getAllowCheckpoints)
                );
            // Toggles MidGame.allowLevelCheckpoints through the pair of methods in the Checkpoints
            // region.
            addAndLinkButton(newButton);

            offset += yMove;


            // reset to defaults
            newButton = ResetDefaultsButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlResetDefaults, 
                    GameClasses.StringsMore.DescResetDefaults, 
                    offset);
            // Offers a return to the values written by SetDefaults.
            addAndLinkButton(newButton);

            offset += yMove;

            // back button
            newButton = BackButton.buttonFactory(this, 
                GameClasses.StringsMore.BackButtonTitle, 
                GameClasses.StringsMore.DescBack,
                offset);

            

            // The back button sits last, one step below reset, at y = 260.
            addAndLinkButton(newButton);

            offset += yMove;
           
        }

        /// <summary>
        /// Writes defaults into the static fields first, then asks each button to reset. A button
        /// that reloads from its getter therefore shows the new value instead of a stale one.
        /// </summary>
        public override void SetDefaults()
        {

            MidGame.bloodType = MidGame.BLOOD_TYPE.RED;
            MidGame.allowGoreChunks = true;

            
            MidGame.hudType = MidGame.HUD_TYPE.BARS;
            MidGame.reticuleType = MidGame.RETICULE_TYPE.STANDARD;

            // hero autoswitch Stuff
            HeroObj.controlConfig[0].weaponSwitchRule = 2;
            
            MidGame.showSecretHintTreasureBox = false;
            MidGame.allowLevelCheckpoints = true;

            // run all the buttons to their default settings - make sure it stays in synch
            foreach (ButtonBase button in buttons)
            {
                // Null entries in buttons are skipped instead of throwing.
                if (button != null)
                {
                    button.resetValues();
                }
            }
        }

        #region TreasureBox

        /// <summary>
        /// The accessor pairs below read and write static state directly, so a change takes effect
        /// for the whole game at once and is persisted only when unset saves.
        /// </summary>
        public bool getTreasureBoxOn()
        {
            return MidGame.showSecretHintTreasureBox;
        }

        public void setTreasureBoxOn(bool newVal)
        {
            MidGame.showSecretHintTreasureBox = newVal;
        }

        #endregion

        #region Checkpoints

        public bool getAllowCheckpoints()
        {
            return MidGame.allowLevelCheckpoints;
        }

        public void setAllowCheckpoints(bool newVal)
        {
            MidGame.allowLevelCheckpoints = newVal;
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// Reads and writes MidGame.gunStackTutorialNextTime, the flag behind the tutorial button.
        /// </summary>
        public bool getTutorialOn()
        {
            return MidGame.gunStackTutorialNextTime;
        }

        public void setTutorialOn(bool newVal)
        {
            MidGame.gunStackTutorialNextTime = newVal;
        }

        #endregion

        #region Gore

        public bool getGoreOn()
        {
            return MidGame.allowGoreChunks;
        }

        public void setGore(bool newVal)
        {
            MidGame.allowGoreChunks = newVal;
        }

        #endregion

        #region Hud Type

        /// <summary>
        /// Enum values go to ScrollThroughButton as ints and come back through a cast. The enum and
        /// the option list must therefore share ordering.
        /// </summary>
        public int getHudType()
        {
            return (int)MidGame.hudType;
        }

        /// <summary>
        /// No range check is made; C# lets any int cast to the enum, so the value must stay inside
        /// hudList's index range.
        /// </summary>
        public void setHudType(int newHudType)
        {
            MidGame.hudType = (MidGame.HUD_TYPE)newHudType;
        }

        #endregion

        #region Blood Type

        public int getBloodType()
        {
            return (int)MidGame.bloodType;
        }

        /// <summary>
        /// Same cast-based mapping as the HUD type, against BLOOD_TYPE.
        /// </summary>
        public void setBloodType(int newBloodType)
        {
            MidGame.bloodType = (MidGame.BLOOD_TYPE)newBloodType;
        }

        #endregion

        #region Auto Select Weapon

        /// <summary>
        /// Like the default, this reads and writes only controlConfig[0].
        /// </summary>
        public int getAutoSelect()
        {
            return HeroObj.controlConfig[0].weaponSwitchRule;
        }

        /// <summary>
        /// Stores the raw list index, with no cast, because weaponSwitchRule is an int.
        /// </summary>
        public void setAutoSelect(int newAutoSelect)
        {
            HeroObj.controlConfig[0].weaponSwitchRule = newAutoSelect;
        }

        #endregion

        #region Reticle Selection

        public int getReticuleType()
        {
            return (int)MidGame.reticuleType;
        }

        /// <summary>
        /// Reticle index 0 or 1 becomes a RETICULE_TYPE value by cast.
        /// </summary>
        public void setReticuleType(int newReticuleType)
        {
            MidGame.reticuleType = (MidGame.RETICULE_TYPE)newReticuleType;
        }

        #endregion

        public int getLanguageType()
        {
            return (int)MidGame.languageSet;
        }

        /// <summary>
        /// languageSet is written before LoadContentCulture so the reload picks up the newly chosen
        /// language.
        /// </summary>
        public void setLanguageType(int newLanguageSet)
        {
            MidGame.languageSet = (MidGame.LANGUAGE)newLanguageSet;
            MidGame.LoadContentCulture();
        }

        /// <summary>
        /// should be on
        /// </summary>
        public override void TurnOn()
        {
            // Plays the sound only after the base has turned the menu on.
            base.TurnOn();
            
            PlaySound("Armorpickup");
        }


        

        /// <summary>
        /// Saves with argument 0 after the base unset. Every setter above only changes memory, so
        /// this is where the values are persisted.
        /// </summary>
        public override void unset()
        {
            base.unset();

            MidGameAccess.SaveGameData(0);
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
         

        }



       
    }

    #endregion


    #region GAMEPAD CONFIG

    /// <summary>
    /// Gamepad remapping and stick options for player 0. Unlike the settings menu, it re-positions
    /// its buttons each time resetMenu runs.
    /// </summary>
    [LevEditClass]
    public class MenuGamepadConfig : MenuControlsConfigBase
    {
        public static int playerIndex = -1;

        /// <summary>
        /// Shared by the move-stick and aim-stick buttons. The selected index, 0 for left and 1 for
        /// right, is stored as-is in moveStickIndex or aimStickIndex.
        /// </summary>
        static string[] sticks = { GameClasses.StringsMore.LeftStick, GameClasses.StringsMore.RightStick };

        /// <summary>
        /// Kept as a field so resetMenu can position it after laying out the other buttons.
        /// </summary>
        BackButton backButton;

        /// <summary>
        /// Fields here are set after base.Initialize so they take precedence over it.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            CollOn = false;
            drawNodeName = "menus\\ingame_title";

            gameplayName = "menus\\ingame_title";


            A_U = true;

            // Starts enabled; Update recomputes it every frame.
            allowButtonBackup = true;

            menuDescription = GameClasses.StringsMore.DescGamepadConfig;
        }

        public override void PostLoad()
        {
            menuTitle = GameClasses.StringsMore.ControlGamePadMenuTitle;
            

            base.PostLoad();

            PlayAnim(0, 0f, .6f);

            CurrentState = STATES.INACTIVE;

            // Starting position for PostLoad's layout; resetMenu later replaces it with (.35,.05)
            // and 35-unit spacing.
            buttonPosStartPerc = new Vector2(.25f, .15f); 

            // set up buttons
            Vector2 offset = Vector2.Zero;
            Vector2 yMove = new Vector2(0, 40);

            // Each remap button below gets setUnused and getUnused. The setter discards its input
            // and the getter returns an empty string, so a binding is loaded through
            // GetConfigButton in resetMenu and SetDefaults, not through these delegates.
            ButtonBase newButton = null;

            // shooting
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlShoot, 
                    
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_SHOOT);
            // Offsets here start at zero and step by 40 units; resetMenu later overwrites them.
            addAndLinkButton(newButton);
            offset += yMove;
            
            // jump
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlJump, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_JUMP);
            addAndLinkButton(newButton);
            offset += yMove;

            // double jump
            newButton = GamepadRemapButton.buttonFactory(this,
                    GameClasses.ExtraStrings.ControlJump2,
                    offset,
                    new GamepadRemapButton.theSetter(setUnused),
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_JUMP2);
            addAndLinkButton(newButton);
            offset += yMove;

            // jump pad 
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlThrowPad, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_JUMPPAD);
            addAndLinkButton(newButton);
            offset += yMove;

            // next gun
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlNextGun, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_SWAP_GUNS);
            addAndLinkButton(newButton);
            offset += yMove;

            // prev gun
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlPreviousGun, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_SWAP_GUNS_BACK);
            addAndLinkButton(newButton);
            offset += yMove;

            // create gun
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlEditGuns, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_GUNSTACKER);
            addAndLinkButton(newButton);
            offset += yMove;

            // quicksave
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.StringsMore.ControlQuickSave, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_QUICKSAVE);
            addAndLinkButton(newButton);
            offset += yMove;

            // select button
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.ExtraStrings.ControlMenus, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_MENUS);
            addAndLinkButton(newButton);
            offset += yMove;

            // cancel button
            newButton = GamepadRemapButton.buttonFactory(this, 
                    GameClasses.ExtraStrings.ControlMenusCancel, 
                    offset, 
                    new GamepadRemapButton.theSetter(setUnused), 
                    new GamepadRemapButton.theGetter(getUnused),
                    GamepadRemapButton.BUTTON_TYPE.PAD_MENUS_CANCEL);
            addAndLinkButton(newButton);
            offset += yMove;

            // Vibration is a MidGameAccess field, not part of controlConfig.
            newButton = BoolButton.buttonFactory(
                this,
                GameClasses.StringsMore.ControllerVibration,
                GameClasses.StringsMore.DescControllerVibration,
                offset,

                new BoolButton.theSetter(setVibration),
                new BoolButton.theGetter(getVibration));

            addAndLinkButton(newButton);

            offset += yMove;

            // move stick
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.FinalStrings.MoveStick,
                    GameClasses.StringsMore.DescScreenRes, 
                    offset,
                    
                    new ScrollThroughButton.Setter(setLeftStick),
                    new ScrollThroughButton.Getter(getLeftStick),
                    sticks
                );
            // Both stick buttons use the sticks array.
            addAndLinkButton(newButton);

            offset += yMove;

            // aim stick
            newButton = ScrollThroughButton.buttonFactory(this, 
                    GameClasses.FinalStrings.AimStick,
                    GameClasses.StringsMore.DescScreenRes, 
                    offset,
                    
                    new ScrollThroughButton.Setter(setRightStick),
                    new ScrollThroughButton.Getter(getRightStick),
                    sticks
                );
            addAndLinkButton(newButton);
            offset += yMove;

            // Bound to moveStickUpIsJump on player 0's config.
            newButton = BoolButton.buttonFactory(
                this,
                GameClasses.StringsMore.ControlLSUpJump,
                GameClasses.StringsMore.DescLeftStickUp,
                offset,

                new BoolButton.theSetter(setLeftStickUp),
                new BoolButton.theGetter(getLeftStickUp));

            addAndLinkButton(newButton);

            offset += yMove;

            // Bound to moveStickDownIsJumpDown on player 0's config.
            newButton = BoolButton.buttonFactory(
                this,
                GameClasses.StringsMore.ControlLSDownJump,
                GameClasses.StringsMore.DescLeftStickDown,
                offset,

                new BoolButton.theSetter(setLeftStickDown),
                new BoolButton.theGetter(getLeftStickDown));

            addAndLinkButton(newButton);

            offset += yMove;
            

            // reset to defaults
            newButton = ResetDefaultsButton.buttonFactory(this,
                    GameClasses.StringsMore.ControlResetDefaults,
                    GameClasses.StringsMore.DescResetDefaults,
                    offset);
            addAndLinkButton(newButton);

            offset += yMove;

            // back button
            backButton = BackButton.buttonFactory(this, 
                GameClasses.StringsMore.BackButtonTitle, 
                GameClasses.StringsMore.DescBack,
                offset);

            // The factory result is kept in backButton before it is added, so resetMenu can reach
            // it.
            addAndLinkButton(backButton);

            offset += yMove;
        }

        /// <summary>
        /// Returns the empty tempStr instead of null.
        /// </summary>
        public string getUnused()
        {
            return tempStr;
        }

        /// <summary>
        /// Takes the sticks index unchecked; nothing here stops move and aim from choosing the same
        /// stick.
        /// </summary>
        public void setLeftStick(int newI)
        {
            HeroObj.controlConfig[0].moveStickIndex = newI; 
        }

        public int getLeftStick()
        {
            return HeroObj.controlConfig[0].moveStickIndex;
        }

        public void setRightStick(int newI)
        {
            HeroObj.controlConfig[0].aimStickIndex = newI;
        }

        public int getRightStick()
        {
            return HeroObj.controlConfig[0].aimStickIndex;
        }

        /// <summary>
        /// Intentionally empty; remap values do not travel through this delegate.
        /// </summary>
        public void setUnused(string newState)
        {
        }

        public bool getVibration()
        {
            return MidGameAccess.allowControllerVibration;
        }

        public void setVibration(bool newVal)
        {
            MidGameAccess.allowControllerVibration = newVal;
        }

        public bool getLeftStickUp()
        {
            return HeroObj.controlConfig[0].moveStickUpIsJump;
        }

        public void setLeftStickUp(bool newVal)
        {
            HeroObj.controlConfig[0].moveStickUpIsJump = newVal;
        }

        public bool getLeftStickDown()
        {
            return HeroObj.controlConfig[0].moveStickDownIsJumpDown;
        }

        public void setLeftStickDown(bool newVal)
        {
            HeroObj.controlConfig[0].moveStickDownIsJumpDown = newVal;
        }

        /// <summary>
        /// should be on
        /// </summary>
        public override void TurnOn()
        {
            base.TurnOn();
            
            PlaySound("Armorpickup");
        }

        #region OTHER METHODS

        /// <summary>
        /// Gives getUnused a non-null value to return.
        /// </summary>
        string tempStr = ""; //temporary dummy string used to pass back a null value

        /// <summary>
        /// Re-lays out every button from a zero offset in 35-unit steps, for example y = 0, 35, 70,
        /// and so on.
        /// </summary>
        public override void resetMenu()
        {
            base.resetMenu();

            // set up buttons
            buttonPosStartPerc = new Vector2(.35f, .05f); 
            Vector2 offset = Vector2.Zero;
            Vector2 yMove = new Vector2(0, 35);

            // On viewports taller than the default resolution, every button shifts by
            // HudObj.viewHeightAdd.
            if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            {
                offset += HudObj.viewHeightAdd;
            }

            // set up active buttons
            foreach (ButtonBase button in buttons)
            {
                // Each remap button reloads its current binding and drops any half-started
                // capture, so the menu never reopens waiting for a press.
                if (button is GamepadRemapButton)
                {
                    ((GamepadRemapButton)button).GetConfigButton();
                    ((GamepadRemapButton)button).readyForInput = false;
                }
                button.Offset = offset;

                offset += yMove;
            }

            // backButton is set to the offset after the loop's last step, one 35-unit step below
            // the last button placed in the loop.
            backButton.Offset = offset;
        }

        /// <summary>
        /// Restores gamepad defaults for every entry in controlConfig, not just player 0. The loop
        /// then refreshes remap buttons through GetConfigButton and scroll buttons through
        /// resetValues; BoolButton entries are not refreshed by this loop.
        /// </summary>
        public override void SetDefaults()
        {
            for (int i = 0; i < HeroObj.controlConfig.Length; i++)
            {
                HeroObj.controlConfig[i].SetDefaultsGamepad();
            }

            // set up button configurations
            foreach (ButtonBase button in buttons)
            {
                if (button is GamepadRemapButton)
                {
                    ((GamepadRemapButton)button).GetConfigButton();
                }
                else if (button is ScrollThroughButton)
                {
                    ((ScrollThroughButton)button).resetValues();
                }
            }
        }

        public override void unset()
        {
            base.unset();

            MidGameAccess.SaveGameData(0);
        }

        // update stuff
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            // Recomputed each frame before base.Update, so the value that frame's base update sees
            // matches whichever button currently has focus.
            allowButtonBackup = true;

            if (currentButton != null && currentButton is GamepadRemapButton)
            {
                // Turned off while a remap button has focus.
                allowButtonBackup = false;
            }

            base.Update(frameTime, newThreadIndex);

            // Buttons are only updated while the menu is active.
            if (currentState == STATES.ACTIVE)
            {
                foreach (ButtonBase button in buttons)
                {
                    button.Update(frameTime, newThreadIndex);

                    // Any remap button without focus has readyForInput cleared every frame, so
                    // only the current one can hold it.
                    if (currentButton != button)
                    {
                        if (button is GamepadRemapButton)
                        {
                            ((GamepadRemapButton)button).readyForInput = false;
                        }

                       
                    }
                }
            }
        }

        #endregion

    }

    #endregion

}
