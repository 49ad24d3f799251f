/*
 * Holds the player's input bindings for gamepad, keyboard and mouse, plus a few control options,
 * and writes them to or reads them from a save stream. The constructor applies both default sets,
 * gamepad first, so bindings start from known values before any load. SaveGameData writes each
 * saved setting as a label line followed by a value line. LoadGameData reads the same pairs back
 * in exactly the same order and discards the labels, so the two methods must be edited together.
 * Mouse values pass through ConvertMouseString, which also accepts an older button naming when the
 * static save version marks a beta-release file.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameClasses;

/// <summary>
/// One instance carries every binding at once; callers pick the gamepad, keyboard or mouse field
/// for an action and compare it against live input elsewhere.
/// </summary>
public class ControlConfig
{
    /// <summary>
    /// Values are stored as plain ints in weaponSwitchRule and written to the save as numbers, so
    /// the explicit 0, 1 and 2 are what appear on disk and must not be renumbered.
    /// </summary>
    public enum WEAPON_SWITCH { NEVER = 0, ALWAYS = 1, ONLY_ON_NEW = 2 };

	/// <summary>
	/// LEFT is 0 and RIGHT is 1 by declaration order; moveStickIndex and aimStickIndex hold these
	/// as ints rather than as the enum.
	/// </summary>
	public enum THUMBSTICKS { LEFT, RIGHT };

	/// <summary>
	/// Holds a WEAPON_SWITCH value cast to int. It is saved and loaded as a number with no range
	/// check, so a save file can put any integer here.
	/// </summary>
	public int weaponSwitchRule;

    /// <summary>
    /// Not reset by either defaults method and not written by SaveGameData, so it keeps whatever
    /// value callers last gave it.
    /// </summary>
    public bool usingMouse = false;
    // gamepad
    public Buttons buttonShoot = Buttons.RightTrigger;
    /// <summary>
    /// The gamepad field initializers match SetDefaultsGamepad, which the constructor runs anyway;
    /// keep both in step when changing a default.
    /// </summary>
    public Buttons buttonJumpPad = Buttons.LeftShoulder;
    public Buttons buttonJump = Buttons.LeftTrigger;
    public Buttons buttonSwapGuns = Buttons.RightShoulder;
    public Buttons buttonSwapGunsBack = Buttons.B;
    public Buttons buttonShowGuns = Buttons.X;
    public Buttons buttonQuicksave = Buttons.Y;
    /// <summary>
    /// When true, pushing the movement stick up is meant to count as a jump; SetDefaultsKeyboard
    /// resets this to false, not SetDefaultsGamepad.
    /// </summary>
    public bool moveStickUpIsJump = false;
    public bool moveStickDownIsJumpDown = false;
    /// <summary>
    /// Shares Buttons.A with buttonMenus, and buttonSwapGunsBack shares B with buttonMenusCancel,
    /// so one button can serve both in-game and menu roles by default.
    /// </summary>
    public Buttons buttonJump2 = Buttons.A;
    public Buttons buttonMenus = Buttons.A;
    public Buttons buttonMenusCancel = Buttons.B;

    /// <summary>
    /// Index into THUMBSTICKS; the default 0 is LEFT. A loaded save can set this and aimStickIndex
    /// to the same or any other integer.
    /// </summary>
    public int moveStickIndex = 0;
    public int aimStickIndex = (int)THUMBSTICKS.RIGHT;

    /// <summary>
    /// Builds a display label for a mouse button: the three named buttons get their own strings,
    /// and any other value becomes the generic mouse prefix followed by the enum name.
    /// </summary>
    public static string GetMouseStr(GameMouse.BUTTONS checkButton)
    {
        if (checkButton == GameMouse.BUTTONS.LEFT_)
        {
            return StringsMore.LeftMouseButton;
        }
        else if (checkButton == GameMouse.BUTTONS.RIGHT_)
        {
            return StringsMore.RightMouseButton;
        }
        else if (checkButton == GameMouse.BUTTONS.MIDDLE_)
        {
            return StringsMore.MiddleMouseButton;
        }
        else
        {
            // For example, NONE reaches this branch and yields the prefix string joined with
            // "NONE".
            return StringsMore.MouseMenuStr + checkButton.ToString();
        }
    }

    /// <summary>
    /// Restores the gamepad bindings and stick assignment, and also switches controller vibration
    /// back on. The cast means LowGame.staticGame must already hold a MidGame when this runs, which
    /// includes every construction of ControlConfig.
    /// </summary>
    public void SetDefaultsGamepad()
    {
        buttonShoot = Buttons.RightTrigger;
        buttonJumpPad = Buttons.LeftShoulder;
        buttonJump = Buttons.LeftTrigger;
        buttonJump2 = Buttons.A;
        buttonSwapGuns = Buttons.RightShoulder;
        buttonSwapGunsBack = Buttons.B;
        buttonShowGuns = Buttons.X;
        buttonMenus = Buttons.A;
        buttonQuicksave = Buttons.Y;
        buttonMenusCancel = Buttons.B;
        buttonShowGuns = Buttons.X;
        
        // Movement goes to the left stick (0) and aiming to the right stick (1).
        moveStickIndex = (int)THUMBSTICKS.LEFT;
        aimStickIndex = (int)THUMBSTICKS.RIGHT;

        ((MidGame)LowGame.staticGame).allowControllerVibration = true;

        // Also set by SetDefaultsKeyboard, so the rule ends up as ONLY_ON_NEW (2) whichever
        // defaults method runs last.
        weaponSwitchRule = (int)WEAPON_SWITCH.ONLY_ON_NEW;
    }

    // keyboard
    public Keys keyShoot = Keys.None;
    /// <summary>
    /// Keys.None leaves shoot and jump pad without a key; the mouse defaults below bind them to the
    /// left and right buttons instead.
    /// </summary>
    public Keys keyJumpPad = Keys.None;
    public Keys keyJump = Keys.W;
    /// <summary>
    /// keyJumpDown and keyMoveDown both default to S, so a single key press sets both.
    /// </summary>
    public Keys keyJumpDown = Keys.S;
    public Keys keySwapGuns = Keys.F;
    public Keys keySwapGunsBack = Keys.G;
    public Keys keyMoveLeft = Keys.A;
    public Keys keyMoveRight = Keys.D;
    public Keys keyMoveDown = Keys.S;
    public Keys keyShowGuns = Keys.E;
    public Keys keyQuicksave = Keys.R;
    /// <summary>
    /// Saved and loaded alongside the key bindings, and reset to true by SetDefaultsKeyboard.
    /// </summary>
    public bool allowGunHotkeys = true;
    public Keys keyJump2 = Keys.Space;
    public Keys keyMenus = Keys.Enter;
    public Keys keyMenusCancel = Keys.Escape;

    /// <summary>
    /// Resets the keyboard bindings, the mouse bindings, both stick-to-jump flags, the mouse wheel
    /// option and the weapon switch rule. Despite the name, it also covers the mouse and these
    /// shared options.
    /// </summary>
    public void SetDefaultsKeyboard()
    {
        keyShoot = Keys.None;
        keyJumpPad = Keys.None;
        keyJump = Keys.W;
        keyJumpDown = Keys.S;
        keySwapGuns = Keys.F;
        keySwapGunsBack = Keys.G;
        keyMoveLeft = Keys.A;
        keyMoveRight = Keys.D;
        keyMoveDown = Keys.S;
        keyShowGuns = Keys.E;
        keyQuicksave = Keys.R;
        allowGunHotkeys = true;
        // The stick-to-jump flags are reset here with the keyboard set rather than in
        // SetDefaultsGamepad.
        moveStickUpIsJump = false;
        moveStickDownIsJumpDown = false;

        keyJump2 = Keys.Space;
        keyMenus = Keys.Enter;
        keyMenusCancel = Keys.Escape;

        // mouse
        mouseShoot = GameMouse.BUTTONS.LEFT_;
        // Only shoot and jump pad get mouse buttons by default; every other mouse action is NONE.
        mouseJumpPad = GameMouse.BUTTONS.RIGHT_;
        mouseJump = GameMouse.BUTTONS.NONE;
        mouseJumpDown = GameMouse.BUTTONS.NONE;
        mouseSwapGuns = GameMouse.BUTTONS.NONE;
        mouseSwapGunsBack = GameMouse.BUTTONS.NONE;
        mouseShowGuns = GameMouse.BUTTONS.NONE;
        mouseQuicksave = GameMouse.BUTTONS.NONE;
        mouseMoveLeft = GameMouse.BUTTONS.NONE;
        mouseMoveRight = GameMouse.BUTTONS.NONE;
        mouseMoveDown = GameMouse.BUTTONS.NONE;
        mouseJump2 = GameMouse.BUTTONS.NONE;
        mouseMenus = GameMouse.BUTTONS.NONE;
        mouseMenusCancel = GameMouse.BUTTONS.NONE;
        // Saved and loaded as a bool between the mouse button entries.
        allowMouseWheel = true;
        weaponSwitchRule = (int)WEAPON_SWITCH.ONLY_ON_NEW;
    }

    /// <summary>
    /// These initializers run before the constructor body, even though they come after
    /// SetDefaultsKeyboard in the source, so every field already holds its default before either
    /// defaults method runs.
    /// </summary>
    public GameMouse.BUTTONS mouseShoot = GameMouse.BUTTONS.LEFT_;
    public GameMouse.BUTTONS mouseJumpPad = GameMouse.BUTTONS.RIGHT_;
    public GameMouse.BUTTONS mouseJump = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseJumpDown = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseSwapGuns = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseSwapGunsBack = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseShowGuns = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseQuicksave = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseMoveLeft = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseMoveRight = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseMoveDown = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseJump2 = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseMenus = GameMouse.BUTTONS.NONE;
    public GameMouse.BUTTONS mouseMenusCancel = GameMouse.BUTTONS.NONE;
    /// <summary>
    /// Field default; SetDefaultsKeyboard also sets this to true.
    /// </summary>
    public bool allowMouseWheel = true;

    /// <summary>
    /// Neither reset by a defaults method nor written to the save stream, so it keeps its
    /// initializer value unless changed elsewhere.
    /// </summary>
    public bool rightStickShoots = true;

    /// <summary>
    /// Writes each saved setting as two text lines through AnimNode.AddTextLine: a label, then the
    /// value. Enum values are written as their names, bools in ToString form, and ints as decimal
    /// text. The midGame parameter is not used here.
    /// </summary>
    public void SaveGameData(Stream fs, MidGame midGame)
    {
        // Labels are only markers for readers of the file; LoadGameData skips them without
        // checking, so position in this sequence is what ties a value to its field.
        AnimNode.AddTextLine(fs, "remaps buttonjump");
        // Enum.GetName turns the binding into its constant name, for example Buttons.LeftTrigger
        // becomes "LeftTrigger", which LoadGameData parses back with Enum.Parse.
        string checkStr = System.Enum.GetName(typeof(Buttons), this.buttonJump);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonShoot");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonShoot);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonJumpPad");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonJumpPad);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonSwapGuns");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonSwapGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonSwapGunsBack");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonSwapGunsBack);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonShowGuns");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonShowGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonQuicksave");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonQuicksave);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonJump2");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonJump2);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonMenus");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonMenus);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps buttonMenusCancel");
        checkStr = System.Enum.GetName(typeof(Buttons), this.buttonMenusCancel);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyjump");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyJump);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyjumpDown");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyJumpDown);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyShoot");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyShoot);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyJumpPad");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyJumpPad);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keySwapGuns");
        checkStr = System.Enum.GetName(typeof(Keys), this.keySwapGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keySwapGunsBack");
        checkStr = System.Enum.GetName(typeof(Keys), this.keySwapGunsBack);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyShowGuns");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyShowGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyQuicksave");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyQuicksave);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyMoveLeft");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyMoveLeft);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyMoveRight");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyMoveRight);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyMoveDown");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyMoveDown);
        AnimNode.AddTextLine(fs, checkStr);        

        // Bools are written with ToString, giving "True" or "False", and read back through
        // ReadBoolInternational rather than Enum.Parse.
        AnimNode.AddTextLine(fs, "allowGunHotkeys");
        checkStr = allowGunHotkeys.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "moveStickUpIsJump");
        checkStr = moveStickUpIsJump.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "moveStickDownIsJumpDown");
        checkStr = moveStickDownIsJumpDown.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        // The stick indices are written as plain integers, for example "0" for the left stick.
        AnimNode.AddTextLine(fs, "moveStickIndex");
        checkStr = this.moveStickIndex.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "aimStickIndex");
        checkStr = this.aimStickIndex.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyJump2");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyJump2);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyMenus");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyMenus);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps keyMenusCancel");
        checkStr = System.Enum.GetName(typeof(Keys), this.keyMenusCancel);
        AnimNode.AddTextLine(fs, checkStr);


                        
        // mouse
        AnimNode.AddTextLine(fs, "remaps mousejump");
        // Mouse values are written as current GameMouse.BUTTONS names, so a file saved here is
        // read by the non-beta branch of ConvertMouseString.
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseJump);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mousejumpDown");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseJumpDown);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseShoot");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseShoot);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseJumpPad");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseJumpPad);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseSwapGuns");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseSwapGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseSwapGunsBack");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseSwapGunsBack);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseShowGuns");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseShowGuns);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseQuicksave");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseQuicksave);
        AnimNode.AddTextLine(fs, checkStr);
        
        AnimNode.AddTextLine(fs, "remaps mouseMoveLeft");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseMoveLeft);
        AnimNode.AddTextLine(fs, checkStr);
        
        AnimNode.AddTextLine(fs, "remaps mouseMoveRight");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseMoveRight);
        AnimNode.AddTextLine(fs, checkStr);

        // This bool and weaponSwitchRule sit between the mouse entries; the load order mirrors
        // this exact placement.
        AnimNode.AddTextLine(fs, "allowMouseWheel");
        checkStr = allowMouseWheel.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        // Written as the raw integer, for example "2" for ONLY_ON_NEW.
        AnimNode.AddTextLine(fs, "weaponSwitchRule");
        checkStr = weaponSwitchRule.ToString();
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseJump2");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseJump2);
        AnimNode.AddTextLine(fs, checkStr);        

        AnimNode.AddTextLine(fs, "remaps mouseMenus");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseMenus);
        AnimNode.AddTextLine(fs, checkStr);

        AnimNode.AddTextLine(fs, "remaps mouseMenusCancel");
        checkStr = System.Enum.GetName(typeof(GameMouse.BUTTONS), this.mouseMenusCancel);
        AnimNode.AddTextLine(fs, checkStr);
    }

    /// <summary>
    /// Maps a saved mouse value string to GameMouse.BUTTONS. Any save version other than the beta
    /// release is parsed by name, ignoring case. For the beta release, the string is matched
    /// case-insensitively against the three names taken from BUTTONS_0981 and mapped to the
    /// matching current button. A beta string that matches none of the three yields NONE.
    /// </summary>
    private GameMouse.BUTTONS ConvertMouseString(string mLeft, string mMiddle, string mRight, string checkStr)
    {
        // Depends on MidGame.checkSaveVersion already holding the version of the file being read,
        // so that static must be set before LoadGameData runs.
        if( MidGame.checkSaveVersion != MidGame.gameSaveVersionBetaRelease )
        {
            // Enum.Parse throws if the text is not a name in GameMouse.BUTTONS, which aborts the
            // rest of the load.
            return (GameMouse.BUTTONS)System.Enum.Parse(typeof(GameMouse.BUTTONS), checkStr, true);
        }
        else
        {
            if (MidGame.checkSaveVersion == MidGame.gameSaveVersionBetaRelease)
            {
                // For example, a beta file storing the BUTTONS_0981.RIGHT name in any letter case
                // returns RIGHT_ here via the third comparison.
                if (string.Compare(mLeft, checkStr, true) == 0)
                {
                    return GameMouse.BUTTONS.LEFT_;
                }
                else if (string.Compare(mMiddle, checkStr, true) == 0)
                {
                    return GameMouse.BUTTONS.MIDDLE_;
                }
                else if (string.Compare(mRight, checkStr, true) == 0)
                {
                    return GameMouse.BUTTONS.RIGHT_;
                }
            }
        }

        // Reached only by beta-release strings that match none of the three legacy names, such as
        // a stored NONE.
        return GameMouse.BUTTONS.NONE;
    }

    /// <summary>
    /// Reads the pairs written by SaveGameData in the same order, discarding each label line and
    /// parsing the value line into its field. Each field is assigned as soon as it is parsed, so an
    /// exception from Enum.Parse partway through leaves the earlier fields loaded and the later
    /// ones unchanged. The midGame parameter is not used here.
    /// </summary>
    public void LoadGameData(BinaryReader sr, MidGame midGame)
    {
        // The three legacy names are computed once and passed to every ConvertMouseString call
        // below.
        string mLeftStr = System.Enum.GetName(typeof(GameMouse.BUTTONS_0981), GameMouse.BUTTONS_0981.LEFT);
        string mMiddleStr = System.Enum.GetName(typeof(GameMouse.BUTTONS_0981), GameMouse.BUTTONS_0981.MIDDLE);
        string mRightStr = System.Enum.GetName(typeof(GameMouse.BUTTONS_0981), GameMouse.BUTTONS_0981.RIGHT);

        // Each pair is read by two ReadString calls: the first returns the label and is
        // overwritten at once, and the second returns the value.
        string checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        // Parsing ignores case and throws on a name that is not in Buttons; the same holds for
        // every Keys field below.
        buttonJump = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonShoot = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonJumpPad = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonSwapGuns = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonSwapGunsBack = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonShowGuns = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonQuicksave = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonJump2 = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonMenus = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        buttonMenusCancel = (Buttons)System.Enum.Parse(typeof(Buttons), checkStr, true);

        
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyJump = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyJumpDown = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyShoot = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyJumpPad = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keySwapGuns = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keySwapGunsBack = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyShowGuns = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyQuicksave = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyMoveLeft = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyMoveRight = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyMoveDown = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        // For bools and ints only the label is read as a string, and the value is read by the
        // matching typed reader, mirroring the ToString writes in SaveGameData.
        checkStr = AnimNode.ReadString(sr);
        allowGunHotkeys = AnimNode.ReadBoolInternational(sr);

        checkStr = AnimNode.ReadString(sr);
        moveStickUpIsJump = AnimNode.ReadBoolInternational(sr);

        checkStr = AnimNode.ReadString(sr);
        moveStickDownIsJumpDown = AnimNode.ReadBoolInternational(sr);

        // No range check: whatever integer the file holds becomes the stick index.
        checkStr = AnimNode.ReadString(sr);
        moveStickIndex = AnimNode.ReadIntInternational(sr);

        checkStr = AnimNode.ReadString(sr);
        aimStickIndex = AnimNode.ReadIntInternational(sr); 

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyJump2 = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyMenus = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        keyMenusCancel = (Keys)System.Enum.Parse(typeof(Keys), checkStr, true);
        // Now read in the mouse stuff
        checkStr = AnimNode.ReadString(sr);
        // Mouse entries begin here, in the same order SaveGameData wrote them: jump, jump down,
        // shoot, jump pad, and so on.
        checkStr = AnimNode.ReadString(sr);
        // Mouse values go through ConvertMouseString rather than Enum.Parse directly, so files
        // from the beta-release save version still load.
        mouseJump = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseJumpDown = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);

        

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseShoot = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseJumpPad = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseSwapGuns = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseSwapGunsBack = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseShowGuns = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseQuicksave = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseMoveLeft = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseMoveRight = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);

        // allowMouseWheel and weaponSwitchRule come between mouseMoveRight and mouseJump2 here,
        // matching the write order.
        checkStr = AnimNode.ReadString(sr);
        allowMouseWheel = AnimNode.ReadBoolInternational(sr);

        checkStr = AnimNode.ReadString(sr);
        // The value is taken as written, with no check that it is one of the WEAPON_SWITCH values
        // 0 to 2.
        weaponSwitchRule = AnimNode.ReadIntInternational(sr);

        // The last three mouse entries follow the two option values, mirroring their position at
        // the end of SaveGameData.
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseJump2 = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
        
        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseMenus = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);

        checkStr = AnimNode.ReadString(sr);
        checkStr = AnimNode.ReadString(sr);
        mouseMenusCancel = ConvertMouseString(mLeftStr, mMiddleStr, mRightStr, checkStr);
    }

    /// <summary>
    /// Applies both default sets so a new instance is fully set before any load overwrites it.
    /// </summary>
    public ControlConfig()
    {
        // Gamepad defaults run first, so the weapon switch rule from SetDefaultsKeyboard is the
        // one that stays; both currently set it to ONLY_ON_NEW.
        SetDefaultsGamepad();
        SetDefaultsKeyboard();
    }
}
