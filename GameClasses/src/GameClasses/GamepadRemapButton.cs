/*
 * Provides a menu button that rebinds one control action to a gamepad button, keyboard key or
 * mouse button and shows the current binding beside its label. buttonFactory spawns the button,
 * hooks its click to ReadInput and seeds the display text from a getter delegate. ReadInput
 * compares the current and previous input states held by MidGame, picks one newly changed input
 * and passes its enum name to ApplyConfigButton, which parses it into every entry of
 * HeroObj.controlConfig. For keyboard and mouse bindings, ReadInput first waits for an Enter
 * release or left click that sets readyForInput, and a key binding and a mouse binding for the
 * same action clear each other. GetConfigButton rebuilds the display text from the first config
 * entry, and Draw renders that text to the right of the button.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace GameClasses
{
    /// <summary>
    /// Each instance rebinds the single action chosen by buttonType, and buttonType also decides
    /// whether ReadInput reads the gamepad or the keyboard and mouse; targetString is the text Draw
    /// shows beside the name.
    /// </summary>
    [LevEditClass]
    public class GamepadRemapButton : ButtonBase
    {
        // Can do:
        // Jump
        // Jump 2 key
        // Jump down
        // Jump pad button
        // Shoot
        // Swap guns
        // Gunstacker
        // Quicksave
        // Back; menu

        public enum BUTTON_TYPE
        {
            /// <summary>
            /// The values form three blocks: pad 0..9, key 10..23 and mouse 24..37. Every device
            /// choice in this class is made only by comparing against PAD_END and MOUSE_END, so a
            /// new member must sit inside its block, and the explicit starts 10 and 24 and the _END
            /// aliases must move with it to keep the blocks apart.
            /// </summary>
            PAD_SHOOT = 0,
            PAD_JUMPPAD,
            PAD_JUMP,
            PAD_JUMP2,
            PAD_SWAP_GUNS,
            PAD_SWAP_GUNS_BACK,
            PAD_GUNSTACKER,
            PAD_QUICKSAVE,
            PAD_MENUS,
            PAD_MENUS_CANCEL,

            /// <summary>
            /// PAD_END aliases PAD_MENUS_CANCEL, which is 9, so the test "buttonType &lt;= PAD_END"
            /// is true for exactly the ten pad members.
            /// </summary>
            PAD_END = PAD_MENUS_CANCEL,

            /// <summary>
            /// Starts at 10, directly after PAD_MENUS_CANCEL = 9; its fourteen members run to
            /// KEY_MENUS_CANCEL = 23.
            /// </summary>
            KEY_SHOOT = 10,
            KEY_JUMPPAD,
            KEY_JUMP,
            KEY_JUMP2,
            KEY_JUMP_DOWN,
            KEY_SWAP_GUNS,
            KEY_SWAP_GUNS_BACK,
            KEY_GUNSTACKER,
            KEY_QUICKSAVE,
            KEY_MOVE_LEFT,
            KEY_MOVE_DOWN,
            KEY_MOVE_RIGHT,
            KEY_MENUS,
            KEY_MENUS_CANCEL,

            /// <summary>
            /// ReadInput sends values 10..23 down the same keyboard-and-mouse path as the MOUSE_
            /// block, because after the PAD_END test it only checks "&lt;= MOUSE_END".
            /// </summary>
            KEY_END = KEY_MENUS_CANCEL,

            /// <summary>
            /// Starts at 24, directly after KEY_MENUS_CANCEL = 23; its fourteen members end at
            /// MOUSE_MENUS_CANCEL = 37, which MOUSE_END aliases.
            /// </summary>
            MOUSE_SHOOT = 24,
            MOUSE_JUMPPAD,
            MOUSE_JUMP,
            MOUSE_JUMP2,
            MOUSE_JUMP_DOWN,
            MOUSE_SWAP_GUNS,
            MOUSE_SWAP_GUNS_BACK,
            MOUSE_GUNSTACKER,
            MOUSE_QUICKSAVE,
            MOUSE_MOVE_LEFT,
            MOUSE_MOVE_DOWN,
            MOUSE_MOVE_RIGHT,
            MOUSE_MENUS,
            MOUSE_MENUS_CANCEL,

            MOUSE_END = MOUSE_MENUS_CANCEL,
        };

        /// <summary>
        /// This is only a default; buttonFactory always overwrites it with the caller's type.
        /// </summary>
        private BUTTON_TYPE buttonType = BUTTON_TYPE.PAD_SHOOT;

        /// <summary>
        /// The getter supplies the text shown before anything has been captured; buttonFactory
        /// calls it once, when the button is built.
        /// </summary>
        public delegate string theGetter();
        public delegate void theSetter(string value);

        /// <summary>
        /// This is the display text, not the parsed binding. buttonFactory sets it from the getter,
        /// ReadInput replaces it after a capture, and GetConfigButton rebuilds it from the config.
        /// Draw hides it while readyForInput is true.
        /// </summary>
        private string targetString;

        /// <summary>
        /// buttonFactory stores both delegates; stringGetter is invoked there to fill targetString.
        /// </summary>
        theSetter stringSetter;
        theGetter stringGetter;

        /// <summary>
        /// Holds the result of the last ApplyOneButtonMouse or ApplyOneButtonKey parse.
        /// ApplyConfigButton reads it right after the mouse switch to decide whether to try the
        /// name as a keyboard key instead.
        /// </summary>
        bool applyWorked = false;

        /// <summary>
        /// Sentinel that GamePadButtonDown and MouseButtonDown return when no new press is found.
        /// ReadInput compares their results against it before treating a result as a button value.
        /// </summary>
        static int invalidButton = -1000;

        /// <summary>
        /// ReadInput sets this back to false after each keyboard or mouse capture, so every capture
        /// needs a fresh Enter release or click to arm it first.
        /// </summary>
        public bool readyForInput = false; // Don't register key presses or Enter press until this is true
        public MenuBase changeToMenu = null; // If not null, change the parent menu to the specified one

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            buttonAlwaysActive = true;
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        /// <summary>
        /// Builds a detached button (AddStyle.DONT_ADD) for a menu and fills in its delegates,
        /// position, name and type. The caller must supply a non-null getter, because it is invoked
        /// here.
        /// </summary>
        public static GamepadRemapButton buttonFactory(MenuBase newParent, string name, Vector2 newPos, theSetter setr, theGetter getr, BUTTON_TYPE newButtonType)
        {
            // Spawned at Vector2.Zero; the real position is applied below from newPos, as both
            // offset and Pos.
            GamepadRemapButton spawn = (GamepadRemapButton)GameObj.SpawnObj("GameClasses.GamepadRemapButton", newParent, newParent, 
                                    Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);
            spawn.setParent(newParent);

            // Clicking the button runs ReadInput, which is the only way a binding gets captured.
            spawn.onClick += new BasicEvent(spawn.ReadInput);

            spawn.stringGetter = getr;
            spawn.stringSetter = setr;
            spawn.offset = newPos;
            spawn.Pos = newPos;
            spawn.name = name;
            // The initial text comes from the caller's getter rather than from GetConfigButton. At
            // this point buttonType is still the default, so GetConfigButton could not yet read
            // the right field.
            spawn.targetString = getr();

            spawn.buttonType = newButtonType;

            return spawn;
        }

        /// <summary>
        /// Returns true when any connected pad had A pressed in the previous state and released in
        /// the current one, which is a release edge. Holding A returns false on every call until it
        /// is let go.
        /// </summary>
        private bool GamePadCheckReadyInput(MidGame game)
        {
            // The current and last arrays are indexed in parallel, so lastGamePadStatesRaw must be
            // at least as long as currentGamePadStatesRaw.
            for (int i = 0; i < game.currentGamePadStatesRaw.Length; i++)
            {
                GamePadState current = game.currentGamePadStatesRaw[i];
                GamePadState last = game.lastGamePadStatesRaw[i];

                if (current.IsConnected)
                {
                    if ((last.Buttons.A == ButtonState.Pressed) && (current.Buttons.A == ButtonState.Released))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Arms keyboard and mouse capture. It returns true on a left-button change reported by
        /// LowGame.ButtonPressed, or else on an Enter release.
        /// </summary>
        private bool KeysCheckReadyInput(MidGame game)
        {
            // The current mouse state is read live from Mouse.GetState and compared against the
            // previous state that gameMouse keeps.
            MouseState curState = Mouse.GetState();
            if (LowGame.ButtonPressed(game.gameMouse.OldState.LeftButton, curState.LeftButton))
            {
                return true;
            }
            else
            {
                KeyboardState curKeyboard = Keyboard.GetState();
                KeyboardState lastKeyboard = game.lastKeyboardState;
                // Enter must be down in the last state and up in the current one. For example,
                // holding Enter gives false on each call, and the call after it is released gives
                // true.
                if (lastKeyboard.IsKeyDown(Keys.Enter) && !curKeyboard.IsKeyDown(Keys.Enter))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the int value of one changed gamepad button, or invalidButton if there is none.
        /// Pads are scanned in index order and buttons in a fixed priority: A, X, B, Y, Back, right
        /// stick, left stick, shoulders, then triggers. The first connected pad with a hit wins, so
        /// only one button is reported per call.
        /// </summary>
        private int GamePadButtonDown(MidGame game)
        {
            for (int i = 0; i < game.currentGamePadStatesRaw.Length; i++)
            {
                GamePadState current = game.currentGamePadStatesRaw[i];
                GamePadState last = game.lastGamePadStatesRaw[i];

                if (current.IsConnected)
                {
                    // Digital buttons are compared through LowGame.ButtonPressed using the current
                    // state and then the last state.
                    if (LowGame.ButtonPressed(current.Buttons.A, last.Buttons.A))
                    {
                        return (int)Buttons.A;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.X, last.Buttons.X))
                    {
                        return (int)Buttons.X;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.B, last.Buttons.B))
                    {
                        return (int)Buttons.B;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.Y, last.Buttons.Y))
                    {
                        return (int)Buttons.Y;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.Back, last.Buttons.Back))
                    {
                        return (int)Buttons.Back;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.RightStick, last.Buttons.RightStick))
                    {
                        return (int)Buttons.RightStick;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.LeftStick, last.Buttons.LeftStick))
                    {
                        return (int)Buttons.LeftStick;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.LeftShoulder, last.Buttons.LeftShoulder))
                    {
                        return (int)Buttons.LeftShoulder;
                    }
                    else if (LowGame.ButtonPressed(current.Buttons.RightShoulder, last.Buttons.RightShoulder))
                    {
                        return (int)Buttons.RightShoulder;
                    }
                    else if (current.Triggers.Left > Controls.triggerFudge && last.Triggers.Left <= Controls.triggerFudge)
                    {
                        return (int)Buttons.LeftTrigger;
                    }
                    else if (current.Triggers.Right > Controls.triggerFudge && last.Triggers.Right <= Controls.triggerFudge)
                    {
                        return (int)Buttons.RightTrigger;
                    }

                }
            }
            // Also reached when no pad is connected.
            return invalidButton;
        }

        /// <summary>
        /// Returns the GameMouse.BUTTONS value of one changed mouse button, checked in the order
        /// left, right, middle, X1, X2, or invalidButton if there is none.
        /// </summary>
        private int MouseButtonDown(MidGame game)
        {
            MouseState curState = Mouse.GetState();
            MouseState lastState = game.gameMouse.OldState;

            // Game.IsActive is false while the window does not have focus, so mouse presses are
            // ignored then; KeysDown applies the same check.
            if (((Microsoft.Xna.Framework.Game)MidGameAccess).IsActive)
            {
                if (LowGame.ButtonPressed(curState.LeftButton, lastState.LeftButton))
                {
                    return (int)GameMouse.BUTTONS.LEFT_; ;
                }
                else if (LowGame.ButtonPressed(curState.RightButton, lastState.RightButton))
                {
                    return (int)GameMouse.BUTTONS.RIGHT_;
                }
                else if (LowGame.ButtonPressed(curState.MiddleButton, lastState.MiddleButton))
                {
                    return (int)GameMouse.BUTTONS.MIDDLE_;
                }
                else if (LowGame.ButtonPressed(curState.XButton1, lastState.XButton1))
                {
                    return (int)GameMouse.BUTTONS.X1;
                }
                else if (LowGame.ButtonPressed(curState.XButton2, lastState.XButton2))
                {
                    return (int)GameMouse.BUTTONS.X2;
                }
            }
            return invalidButton;
        }

        /// <summary>
        /// Reports through keyRet the first key that is pressed now and looks new, and returns
        /// true. It returns false, leaving keyRet untouched, when there is no such key or the
        /// window is inactive.
        /// </summary>
        private bool KeysDown(MidGame game, ref Keys keyRet)
        {
            KeyboardState curKeyboard = Keyboard.GetState();
            KeyboardState lastKeyboard = game.lastKeyboardState;
            if (((Microsoft.Xna.Framework.Game)MidGameAccess).IsActive)
            {
                // The two pressed-key arrays are compared position by position, not as sets.
                Keys[] pressedCurKeys = curKeyboard.GetPressedKeys();
                Keys[] pressedLastKeys = lastKeyboard.GetPressedKeys();
                for (int i = 0; i < pressedCurKeys.Length; i++)
                {
                    // Keys with value 0, Escape and Pause are never returned, so none of them can
                    // be bound through this button.
                    if ((int)pressedCurKeys[i] != 0 && pressedCurKeys[i] != Keys.Escape && pressedCurKeys[i] != Keys.Pause)
                    {
                        // A key counts as new when the last array is shorter or holds a different
                        // key at the same index. For example, last {A} and current {A, S}: index 0
                        // matches, and at index 1 the last array has length 1, so S is returned.
                        if (pressedLastKeys == null || pressedLastKeys.Length <= i || pressedLastKeys[i] != pressedCurKeys[i])
                        {
                            keyRet = pressedCurKeys[i];
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called on click. It captures one input for this button's device group and writes it to
        /// the config through ApplyConfigButton. If nothing new was pressed, nothing changes on
        /// that call.
        /// </summary>
        public void ReadInput()
        {
            MidGame game = MidGameAccess;
            // The gamepad path does not check readyForInput; any button GamePadButtonDown reports
            // on this call is taken.
            if (buttonType <= BUTTON_TYPE.PAD_END) // Read in a button from gamepad
            {
                int getButton = GamePadButtonDown(game);
                if (getButton == invalidButton)
                {
                    // You didn't press a button
                }
                else
                {
                    // Converts the int back to its Buttons name, for example Buttons.A becomes
                    // "A". ApplyConfigButton then parses that name back into the enum.
                    targetString = Enum.GetName(typeof(Buttons), getButton);
                    ApplyConfigButton(targetString);
                    readyForInput = false;
                }
            }
            else if (buttonType <= BUTTON_TYPE.MOUSE_END) // Read in a button from key
            {
                // The first qualifying Enter release or click only arms capture and returns. A
                // later call does the actual reading.
                if (!readyForInput)
                {
                    readyForInput = KeysCheckReadyInput(game);
                    return;
                }
                // Check keyboard
                Keys getKeyboard = Keys.A; // Just in case; not actually used
                // The keyboard is checked before the mouse, so a new key wins when a key and a
                // mouse button change on the same call.
                bool didKeyboardButton = KeysDown(game, ref getKeyboard);

                if (!didKeyboardButton)
                {
                    int getButton = MouseButtonDown(game);
                    if (getButton == invalidButton)
                    {
                        // You didn't press a button
                    }
                    else
                    {
                        // ApplyConfigButton needs the enum name to parse. Only after applying is
                        // the display text swapped for ControlConfig.GetMouseStr's version.
                        targetString = Enum.GetName(typeof(GameMouse.BUTTONS), getButton);
                        ApplyConfigButton(targetString);

                        targetString = ControlConfig.GetMouseStr((GameMouse.BUTTONS)getButton);
                        readyForInput = false;
                    }
                }
                else
                {
                    // You did press a keyboard button
                    targetString = getKeyboard.ToString();
                    // The raw Keys name is what gets parsed; the StringsMore.KeysMenuStr prefix is
                    // added only to the display text afterward.
                    ApplyConfigButton(targetString);

                    targetString = StringsMore.KeysMenuStr + targetString;
                    readyForInput = false;
                }
            }
        }

        /// <summary>
        /// Parses the name case-insensitively into the referenced Buttons field. An unparsable name
        /// leaves the field as it was, and applyWorked is not touched.
        /// </summary>
        private void ApplyOneButtonPad(ref Buttons applyButton, string buttonStr)
        {
            try
            {
                applyButton = (Buttons)Enum.Parse(typeof(Buttons), buttonStr, true); // The button name should be the same in the enum and ControlConfig
            }
            catch (ArgumentException e)
            {
                // ArgumentNullException derives from ArgumentException, so a null name is caught
                // here as well.
                string msg = e.Message;
                msg = msg ?? ""; // Avoid 'unused local variable' warning
            }
        }

        /// <summary>
        /// Tries the name as a GameMouse.BUTTONS member. On success it stores the value and sets
        /// the paired key to Keys.None, so the action is left with only the mouse binding. On
        /// failure both fields stay as they were and applyWorked ends false.
        /// </summary>
        private void ApplyOneButtonMouse(ref GameMouse.BUTTONS applyButton, ref Keys cancelOtherButton, string buttonStr)
        {
            // This is set before the parse and cleared only by the catch, so it reports whether
            // this specific parse succeeded.
            applyWorked = true;
            try
            {
                applyButton = (GameMouse.BUTTONS)Enum.Parse(typeof(GameMouse.BUTTONS), buttonStr, true); // The button name should be the same in the enum and ControlConfig
            }
            catch (ArgumentException e)
            {
                string msg = e.Message;
                msg = msg ?? ""; // Avoid 'unused local variable' warning
                applyWorked = false;
            }
            if (applyWorked)
            {
                cancelOtherButton = Keys.None;
            }
        }

        /// <summary>
        /// This is the reverse of ApplyOneButtonMouse. A key that parses clears the paired mouse
        /// button to GameMouse.BUTTONS.NONE.
        /// </summary>
        private void ApplyOneButtonKey(ref Keys applyButton, ref GameMouse.BUTTONS cancelOtherButton, string buttonStr)
        {
            // As in ApplyOneButtonMouse, applyWorked is true only if this parse succeeds, and only
            // then is the paired mouse field cleared.
            applyWorked = true;
            try
            {
                applyButton = (Keys)Enum.Parse(typeof(Keys), buttonStr, true); // The button name should be the same in the enum and ControlConfig
            }
            catch (ArgumentException e)
            {
                string msg = e.Message;
                msg = msg ?? ""; // Avoid 'unused local variable' warning
                applyWorked = false;
            }
            if (applyWorked)
            {
                cancelOtherButton = GameMouse.BUTTONS.NONE;
            }
        }

        /// <summary>
        /// Writes the captured name into every entry of HeroObj.controlConfig, selecting the field
        /// from buttonType. Pad types parse into a Buttons field. For the other types the name is
        /// tried first as a mouse button and, if that fails, as a keyboard key.
        /// </summary>
        private void ApplyConfigButton(string buttonStr)
        {
            // Every config entry receives the same binding.
            for (int i = 0; i < HeroObj.controlConfig.Length; i++)
            {
                if (buttonType <= BUTTON_TYPE.PAD_END)
                {
                    
                    // Note that PAD_GUNSTACKER writes buttonShowGuns.
                    switch (buttonType)
                    {
                        case BUTTON_TYPE.PAD_SHOOT:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonShoot, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_JUMP:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonJump, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_JUMP2:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonJump2, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_JUMPPAD:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonJumpPad, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_SWAP_GUNS:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonSwapGuns, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_SWAP_GUNS_BACK:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonSwapGunsBack, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_GUNSTACKER:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonShowGuns, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_QUICKSAVE:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonQuicksave, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_MENUS:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonMenus, buttonStr);
                            break;
                        case BUTTON_TYPE.PAD_MENUS_CANCEL:
                            ApplyOneButtonPad(ref HeroObj.controlConfig[i].buttonMenusCancel, buttonStr);
                            break;
                    }
                }
                else // Read in a button from key
                {
                    // Get GameMouse.BUTTONS. (Keyboard also works as a mouse button)
                    switch (buttonType)
                    {
                        // The mouse parse comes first, so any name that parses as a
                        // GameMouse.BUTTONS member is stored as a mouse binding, even if it would
                        // also match a key name.
                        case BUTTON_TYPE.MOUSE_SHOOT:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseShoot, ref HeroObj.controlConfig[i].keyShoot, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_JUMP:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseJump, ref HeroObj.controlConfig[i].keyJump, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_JUMP2:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseJump2, ref HeroObj.controlConfig[i].keyJump2, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_JUMP_DOWN:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseJumpDown, ref HeroObj.controlConfig[i].keyJumpDown, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_JUMPPAD:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseJumpPad, ref HeroObj.controlConfig[i].keyJumpPad, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_SWAP_GUNS:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseSwapGuns, ref HeroObj.controlConfig[i].keySwapGuns, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_SWAP_GUNS_BACK:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseSwapGunsBack, ref HeroObj.controlConfig[i].keySwapGunsBack, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_GUNSTACKER:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseShowGuns, ref HeroObj.controlConfig[i].keyShowGuns, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_QUICKSAVE:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseQuicksave, ref HeroObj.controlConfig[i].keyQuicksave, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_MOVE_LEFT:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseMoveLeft, ref HeroObj.controlConfig[i].keyMoveLeft, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_MOVE_RIGHT:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseMoveRight, ref HeroObj.controlConfig[i].keyMoveRight, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_MOVE_DOWN:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseMoveDown, ref HeroObj.controlConfig[i].keyMoveDown, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_MENUS:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseMenus, ref HeroObj.controlConfig[i].keyMenus, buttonStr);
                            break;
                        case BUTTON_TYPE.MOUSE_MENUS_CANCEL:
                            ApplyOneButtonMouse(ref HeroObj.controlConfig[i].mouseMenusCancel, ref HeroObj.controlConfig[i].keyMenusCancel, buttonStr);
                            break;

                    }
                    // The keyboard parse runs only when the mouse parse above just failed. For
                    // example, "LEFT_" stops at the mouse step, while "Space" fails there and is
                    // stored in the key field, which clears the mouse field.
                    if (!applyWorked)
                    {
                        // Apply Keyboard button
                        switch (buttonType)
                        {
                            case BUTTON_TYPE.MOUSE_SHOOT:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyShoot, ref HeroObj.controlConfig[i].mouseShoot, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_JUMP:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyJump, ref HeroObj.controlConfig[i].mouseJump, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_JUMP2:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyJump2, ref HeroObj.controlConfig[i].mouseJump2, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_JUMP_DOWN:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyJumpDown, ref HeroObj.controlConfig[i].mouseJumpDown, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_JUMPPAD:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyJumpPad, ref HeroObj.controlConfig[i].mouseJumpPad, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_SWAP_GUNS:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keySwapGuns, ref HeroObj.controlConfig[i].mouseSwapGuns, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_SWAP_GUNS_BACK:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keySwapGunsBack, ref HeroObj.controlConfig[i].mouseSwapGunsBack, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_GUNSTACKER:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyShowGuns, ref HeroObj.controlConfig[i].mouseShowGuns, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_QUICKSAVE:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyQuicksave, ref HeroObj.controlConfig[i].mouseQuicksave, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_MOVE_LEFT:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyMoveLeft, ref HeroObj.controlConfig[i].mouseMoveLeft, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_MOVE_RIGHT:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyMoveRight, ref HeroObj.controlConfig[i].mouseMoveRight, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_MOVE_DOWN:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyMoveDown, ref HeroObj.controlConfig[i].mouseMoveDown, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_MENUS:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyMenus, ref HeroObj.controlConfig[i].mouseMenus, buttonStr);
                                break;
                            case BUTTON_TYPE.MOUSE_MENUS_CANCEL:
                                ApplyOneButtonKey(ref HeroObj.controlConfig[i].keyMenusCancel, ref HeroObj.controlConfig[i].mouseMenusCancel, buttonStr);
                                break;

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Refreshes targetString from the current config so Draw shows the stored binding.
        /// </summary>
        public void GetConfigButton()
        {
            GetConfigButton(ref targetString);
        }

        /// <summary>
        /// Reads only controlConfig[0], whereas ApplyConfigButton writes every entry. Pad types
        /// yield the Buttons name; other types yield the mouse text, the prefixed key text, or both
        /// joined by " , ".
        /// </summary>
        private void GetConfigButton(ref string buttonStr)
        {
            if (buttonType <= BUTTON_TYPE.PAD_END) // Read in a button
            {
                switch (buttonType)
                {
                    case BUTTON_TYPE.PAD_SHOOT:
                        // Enum.GetName returns the member name for the stored value, for example
                        // "A".
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonShoot);
                        break;
                    case BUTTON_TYPE.PAD_JUMP:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonJump);
                        break;
                    case BUTTON_TYPE.PAD_JUMP2:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonJump2);
                        break;
                    case BUTTON_TYPE.PAD_JUMPPAD:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonJumpPad);
                        break;
                    case BUTTON_TYPE.PAD_SWAP_GUNS:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonSwapGuns);
                        break;
                    case BUTTON_TYPE.PAD_SWAP_GUNS_BACK:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonSwapGunsBack);
                        break;
                    case BUTTON_TYPE.PAD_QUICKSAVE:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonQuicksave);
                        break;
                    case BUTTON_TYPE.PAD_GUNSTACKER:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonShowGuns);
                        break;
                    case BUTTON_TYPE.PAD_MENUS:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonMenus);
                        break;
                    case BUTTON_TYPE.PAD_MENUS_CANCEL:
                        buttonStr = Enum.GetName(typeof(Buttons), HeroObj.controlConfig[0].buttonMenusCancel);
                        break;
                }
            }
            else // Read in a button from key
            {
                // Get GameMouse.BUTTONS. (Keyboard also works as a mouse button)
                switch (buttonType)
                {
                    case BUTTON_TYPE.MOUSE_SHOOT:
                        // ControlConfig.GetMouseStr supplies the mouse display text, which is also
                        // what the NONE comparison below is checked against.
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseShoot);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseJump);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP2:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseJump2);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP_DOWN:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseJumpDown);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMPPAD:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseJumpPad);
                        break;
                    case BUTTON_TYPE.MOUSE_SWAP_GUNS:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseSwapGuns);
                        break;
                    case BUTTON_TYPE.MOUSE_SWAP_GUNS_BACK:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseSwapGunsBack);
                        break;
                    case BUTTON_TYPE.MOUSE_QUICKSAVE:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseQuicksave);
                        break;
                    case BUTTON_TYPE.MOUSE_GUNSTACKER:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseShowGuns);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_LEFT:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseMoveLeft);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_RIGHT:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseMoveRight);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_DOWN:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseMoveDown);
                        break;
                    case BUTTON_TYPE.MOUSE_MENUS:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseMenus);
                        break;
                    case BUTTON_TYPE.MOUSE_MENUS_CANCEL:
                        buttonStr = ControlConfig.GetMouseStr(HeroObj.controlConfig[0].mouseMenusCancel);
                        break;
                }
                // A mouse field set to NONE, or an empty result, becomes "", so an action bound
                // only to a key does not show a mouse part.
                if (String.Compare(ControlConfig.GetMouseStr(GameMouse.BUTTONS.NONE), buttonStr, StringComparison.InvariantCultureIgnoreCase) == 0 || String.IsNullOrEmpty(buttonStr))
                {
                    buttonStr = "";
                }

                // Apply Keyboard button
                string kbdStr = "";
                // If no case matches, kbdStr stays "" and the check below treats it as unbound.
                switch (buttonType)
                {
                    case BUTTON_TYPE.MOUSE_SHOOT:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyShoot);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyJump);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP2:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyJump2);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMP_DOWN:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyJumpDown);
                        break;
                    case BUTTON_TYPE.MOUSE_JUMPPAD:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyJumpPad);
                        break;
                    case BUTTON_TYPE.MOUSE_SWAP_GUNS:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keySwapGuns);
                        break;
                    case BUTTON_TYPE.MOUSE_SWAP_GUNS_BACK:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keySwapGunsBack);
                        break;
                    case BUTTON_TYPE.MOUSE_QUICKSAVE:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyQuicksave);
                        break;
                    case BUTTON_TYPE.MOUSE_GUNSTACKER:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyShowGuns);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_LEFT:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyMoveLeft);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_RIGHT:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyMoveRight);
                        break;
                    case BUTTON_TYPE.MOUSE_MOVE_DOWN:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyMoveDown);
                        break;
                    case BUTTON_TYPE.MOUSE_MENUS:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyMenus);
                        break;
                    case BUTTON_TYPE.MOUSE_MENUS_CANCEL:
                        kbdStr = Enum.GetName(typeof(Keys), HeroObj.controlConfig[0].keyMenusCancel);
                        break;
                }
                // A key of Keys.None, or an empty name, adds nothing, and buttonStr keeps just the
                // mouse part.
                if (String.Compare(Enum.GetName(typeof(Keys), Keys.None), kbdStr, StringComparison.InvariantCultureIgnoreCase) == 0 || String.IsNullOrEmpty(kbdStr))
                {
                    kbdStr = "";
                }
                else
                {
                    if (kbdStr != "")
                    {
                        kbdStr = StringsMore.KeysMenuStr + kbdStr;
                    }
                    if (!String.IsNullOrEmpty(buttonStr))
                    {
                        // For example, if mouse and key were both set, the result is the mouse
                        // text, then " , ", then KeysMenuStr + "Space". With mouse NONE it is
                        // KeysMenuStr + "Space" alone.
                        buttonStr = buttonStr + " , " + kbdStr;
                    }
                    else
                    {
                        buttonStr = kbdStr;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the button through the base class, then a background box and the binding text in
        /// yellow to its right.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            string drawName = this.name;
            string nameStr = "";
            // While readyForInput is true the text stays empty, so an empty value box is shown
            // while the button waits for a key or click.
            if (!readyForInput)
            {
                nameStr = " " + targetString;
            }
            base.Draw(graphics, ddraw, camInfo);
            // lastDrawPos is shifted 250 to the right after base.Draw, so drawBack and the text
            // are placed beside the button rather than over it.
            lastDrawPos.X += 250;
            
            BitmapFont f = LowGame.fonts[4];
            // Width is measured with LowGame.fonts[4], the same font that draws the text, so
            // drawBack can size its box to fit.
            textboxWidth = f.MeasureStringSizes(nameStr).X;

            drawBack(lastDrawPos, graphics, ddraw, camInfo, nameStr, this.parentMenu.Scale.X);

            // Restarts the sprite batch with Begin's default settings before drawing the shadowed
            // text.
            LowGame.spriteBatch.End();
            LowGame.spriteBatch.Begin();

            f.DrawStringShadowed(nameStr, lastDrawPos, Color.Yellow, 0, UniformScale);

            // Ends that batch and reopens it through LowGame.SpriteBatchBegin, so later drawing
            // starts from LowGame's usual batch setup.
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
        }
    }
}
