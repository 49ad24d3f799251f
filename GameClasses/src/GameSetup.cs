/*
 * Defines a fixed table of eight gamepad buttons with an index enum, and a keyboard-and-mouse
 * configuration menu built on top of it. PostLoad builds the rows in order through
 * addAndLinkButton: thirteen remap buttons, a reset-defaults button, two toggles, and the back
 * button. resetMenu lays the rows out 35 units apart and has each remap button re-read its binding
 * with GetConfigButton. Each frame, Update turns off the menu's own key handling and button backup
 * while the selected remap button waits for input, and clears the waiting flag on every other
 * remap button. unset saves game data after the base unset.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Timers;

using GameClasses;

/// <summary>
/// Contains button layouts that can mapped to keyboard/mouse or gamepad input
/// </summary>
public class MenuControlsConfigBase : NewMenu
{
    /// <summary>
    /// Entries are in the same order as BUTTON_ENUM, so casting an enum value to int picks the
    /// matching button; for example LT = 6 gives Buttons.LeftTrigger. Keep the two lists in step
    /// when adding or moving an entry.
    /// </summary>
    public static Buttons[] buttonList = {  Buttons.A, 
                                                 Buttons.B, 
                                                 Buttons.X, 
                                                 Buttons.Y,
                                                 Buttons.LeftShoulder,
                                                 Buttons.RightShoulder,
                                                 Buttons.LeftTrigger,
                                                 Buttons.RightTrigger
             };

    /// <summary>
    /// Values run from 0 to 7, one for each of the eight entries in buttonList.
    /// </summary>
    public enum BUTTON_ENUM
    {
        A = 0,
        B,
        X,
        Y,
        LS,
        RS,
        LT,
        RT,
    }

}

[LevEditClass]
public class MenuKeyboardConfig : MenuControlsConfigBase
{
    /// <summary>
    /// Kept as a field so that resetMenu can move the back button after its layout loop has run.
    /// </summary>
    private BackButton backButton;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        CollOn = false;
        drawNodeName = "menus\\ingame_title";
        gameplayName = "menus\\ingame_title";

        
        A_U = true;

        // Both flags start true here, but Update resets them at the start of every frame, so these
        // values only hold until the first update.
        allowButtonBackup = true;
        allowKeys = true;
        menuDescription = StringsMore.DescKeyboardConfig;
    }

    public override void PostLoad()
    {
        menuTitle = StringsMore.KeyboardAndMouseMenuTitle;
        base.PostLoad();

        // The menu starts INACTIVE right after its opening animation is started.
        PlayAnim(0, 0, 0.6f);
        CurrentState = STATES.INACTIVE;
               

        // resetMenu sets its own start percentage and recomputes every button offset, so these
        // PostLoad positions are replaced when the menu is reset.
        buttonPosStartPerc = new Vector2(0.2f, 0.15f);

        Vector2 startPos = Vector2.Zero;
        // Each row sits 35 units below the one before it.
        Vector2 offsetAdd = new Vector2(0, 35);

        ButtonBase newButton = null;

        // The setter and getter passed here are placeholders: setUnused discards its value and
        // getUnused returns tempStr. The binding each remap button works with is chosen by the
        // BUTTON_TYPE argument.
        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlMoveLeft,
                                                                                startPos,
                                                                                new GamepadRemapButton.theSetter(setUnused),
                                                                                new GamepadRemapButton.theGetter(getUnused),
                                                                                GamepadRemapButton.BUTTON_TYPE.MOUSE_MOVE_LEFT);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlMoveRight,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_MOVE_RIGHT);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlJumpDown, // jump down
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_JUMP_DOWN);
        addAndLinkButton(newButton);
        startPos += offsetAdd;



        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlJump,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_JUMP);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        
        newButton = GamepadRemapButton.buttonFactory(this, GameClasses.ExtraStrings.ControlJump2,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_JUMP2);// jump2
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlShoot,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_SHOOT);
        addAndLinkButton(newButton);
        startPos += offsetAdd;


        newButton = GamepadRemapButton.buttonFactory(this, StringsMore.ControlThrowPad,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_JUMPPAD);
        addAndLinkButton(newButton);
        startPos += offsetAdd;


        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlNextGun,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_SWAP_GUNS);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlPreviousGun,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_SWAP_GUNS_BACK);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this,  StringsMore.ControlEditGuns,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_GUNSTACKER);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = GamepadRemapButton.buttonFactory(this, StringsMore.ControlQuickSave,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_QUICKSAVE);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        
        newButton = GamepadRemapButton.buttonFactory(this, GameClasses.ExtraStrings.ControlMenus,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_MENUS);
        addAndLinkButton(newButton);
        startPos += offsetAdd;



        newButton = GamepadRemapButton.buttonFactory(this, GameClasses.ExtraStrings.ControlMenusCancel,
                                                                               startPos,
                                                                               new GamepadRemapButton.theSetter(setUnused),
                                                                               new GamepadRemapButton.theGetter(getUnused),
                                                                               GamepadRemapButton.BUTTON_TYPE.MOUSE_MENUS_CANCEL);
        addAndLinkButton(newButton);
        startPos += offsetAdd;

        
        // The reset-defaults row comes after the thirteen remap rows and before the two toggles.
        newButton = ResetDefaultsButton.buttonFactory(this,  StringsMore.ControlResetDefaults,
                                                                               StringsMore.DescResetDefaults,
                                                                               startPos);
        addAndLinkButton(newButton);
        startPos += offsetAdd;


        // Both toggles read and write only HeroObj.controlConfig[0].
        newButton = BoolButton.buttonFactory(this, StringsMore.ControlAllowGunHotkeys,
                                                                               StringsMore.DescAllowGunHotkeys,
                                                                               startPos,
                                                                               new BoolButton.theSetter(setGunHotkeysOn),
                                                                               new BoolButton.theGetter(getGunHotkeysOn));

        addAndLinkButton(newButton);
        startPos += offsetAdd;

        newButton = BoolButton.buttonFactory(this, StringsMore.ControlMousewheelScroll,
                                                                               StringsMore.DescMouseWheel,
                                                                               startPos,
                                                                               new BoolButton.theSetter(setMouseWheelOn),
                                                                               new BoolButton.theGetter(getMouseWheelOn));
        addAndLinkButton(newButton);
        startPos += offsetAdd;
       
        // The back button is added last, so it becomes the final entry linked into the menu.
        backButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle,
                                                                               StringsMore.DescBack,
                                                                               startPos);
        addAndLinkButton(backButton);
        startPos += offsetAdd;

    }

    /// <summary>
    /// Applies keyboard defaults to every entry of HeroObj.controlConfig, not only the first. It
    /// then has each remap button call GetConfigButton, the same call resetMenu makes, so the rows
    /// read the values again after the reset.
    /// </summary>
    public override void SetDefaults()
    {
        for (int i = 0; i < HeroObj.controlConfig.Length; i++)
        {
            HeroObj.controlConfig[i].SetDefaultsKeyboard();
        }

        // reset the buttons
        foreach (ButtonBase button in buttons)
        {
            if (button is GamepadRemapButton)
            {
                ((GamepadRemapButton)button).GetConfigButton();
            }
        }
    }

    /// <summary>
    /// tempStr is never assigned anywhere in this class, so getUnused always returns its initial
    /// value.
    /// </summary>
    string tempStr = "";
    public string getUnused()
    {
        return tempStr;
    }
    public void setUnused(string newState)
    {
    }

    /// <summary>
    /// These accessors ignore playerIndex and always use controlConfig[0].
    /// </summary>
    public bool getGunHotkeysOn()
    {
        return HeroObj.controlConfig[0].allowGunHotkeys;
    }

    public void setGunHotkeysOn(bool newVal)
    {
        HeroObj.controlConfig[0].allowGunHotkeys = newVal;
    }

    public bool getMouseWheelOn()
    {
        return HeroObj.controlConfig[0].allowMouseWheel;
    }

    public void setMouseWheelOn(bool newVal)
    {
        HeroObj.controlConfig[0].allowMouseWheel = newVal;
    }

    public override void TurnOn()
    {
        base.TurnOn();    
        // The sound plays after the base TurnOn has run.
        PlaySound("Armorpickup");        
    }


    public static int playerIndex = -1;

    /// <summary>
    /// Walks the buttons in list order, placing the first at startPos and each later one offsetAdd
    /// further down. Each remap button has GetConfigButton called and readyForInput cleared, so no
    /// row is left waiting for a key after a reset.
    /// </summary>
    public override void resetMenu()
    {
        base.resetMenu();

        buttonPosStartPerc = new Vector2(0.25f, 0.05f);

        Vector2 startPos = Vector2.Zero;
        Vector2 offsetAdd = new Vector2(0, 35);

        // On viewports taller than the default resolution height, every row is shifted by
        // HudObj.viewHeightAdd. At the default height the rows sit at 0, 35, 70 and so on.
        if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            startPos += HudObj.viewHeightAdd;

        foreach (ButtonBase button in buttons)
        {
            if (button is GamepadRemapButton)
            {
                ((GamepadRemapButton)button).GetConfigButton();
                ((GamepadRemapButton)button).readyForInput = false;
            }

            button.Offset = startPos;
            startPos += offsetAdd;
        }
        // After the loop, startPos is one step past the last assigned offset. With n buttons and
        // no height shift, the last row is at (n-1)*35 and the back button is placed at n*35.
        backButton.Offset = startPos;
    }

    public override void unset()
    {
        base.unset();
        // MidGameAccess.SaveGameData(0) runs after the base unset, so changes made in this menu
        // are saved when it is unset.
        MidGameAccess.SaveGameData(0);
    }

    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        base.Draw(graphics, ddraw, camInfo);        
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Both flags are set back to true every frame. They become false only while the current
        // button is a GamepadRemapButton whose readyForInput is set, so the menu's own key and
        // backup handling stays off while a new binding is being captured.
        allowButtonBackup = true;
        allowKeys = true;
        if (currentButton != null)
        {
            if (currentButton is GamepadRemapButton)
            {
                if (((GamepadRemapButton)currentButton).readyForInput)
                {
                    allowButtonBackup = false;
                    allowKeys = false;
                }
            }
        }        

        // The base update runs before the per-button loop below, so the loop sees the
        // currentButton left by the base update.
        base.Update(frameTime, newThreadIndex);

        // hack - because for creating levels, only the midgame thread updates, this fixes some things
        if (currentState == STATES.ACTIVE)
        {
            // keeps the non-mouse over button options from waiting for input
            foreach (ButtonBase button in buttons)
            {
                // While ACTIVE, each button is updated directly here in addition to the base
                // update.
                button.Update(frameTime, newThreadIndex);

                // After this loop, the current button is the only remap button that can still have
                // readyForInput set.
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
}
