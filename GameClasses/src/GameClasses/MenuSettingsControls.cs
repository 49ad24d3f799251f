/*
 * A controls settings menu with three buttons: gamepad setup, keyboard and mouse setup, and Back.
 * PostLoad spawns the two configuration submenus, registers them, and adds the buttons in that
 * order 40 units apart, which also sets the navigation order. It starts inactive until a parent
 * menu opens it. The pad-active flag is stored here for other code through getPadActive and
 * setPadActive, but nothing in this class reads it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class MenuSettingsControls : NewMenu
    {
        private bool tempPadActive = false;

        public static int playerIndex = -1;

        MenuGamepadConfig gamepadConfig;
        MenuKeyboardConfig keyboardConfig;

        public override void Initialize(Level newLevel, Vector2 startPos, String objName) {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }//end Initialize

        public override void PostLoad()
        {
            menuTitle = StringsMore.ControlOptionsMenuTitle;

            base.PostLoad();

            // Plays the title animation from the start, then hides the menu until it is opened.
            PlayAnim(0, 0, 0.6f);
            //turn off
            CurrentState = STATES.INACTIVE;

            Vector2 buttonOffset = Vector2.Zero;
            Vector2 buttonYOffset = new Vector2(0, 40f);
            ButtonBase button = null;

            gamepadConfig = (MenuGamepadConfig)GameObj.SpawnObj("GameClasses.MenuGamepadConfig", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);

            // Registering the submenu lets the change button below switch into it.
            addSubMenu(gamepadConfig);

            keyboardConfig = (MenuKeyboardConfig)GameObj.SpawnObj("MenuKeyboardConfig", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);

            addSubMenu(keyboardConfig);

            button = MenuChangeButton.buttonFactory(this, StringsMore.ConfigureGamePad, StringsMore.DescGamePad, buttonOffset, gamepadConfig);
            addAndLinkButton(button);
            buttonOffset += buttonYOffset;

            button = MenuChangeButton.buttonFactory(this, StringsMore.ConfigureKeyboardAndMouse, StringsMore.DescConfigureKeyboard, buttonOffset, keyboardConfig);
            addAndLinkButton(button);
            buttonOffset += buttonYOffset;

            // Back is added last, so it sits at the bottom of the list at offset 80.
            button = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, buttonOffset);
            addAndLinkButton(button);
            buttonOffset += buttonYOffset;
        }

        /// <summary>
        /// Returns only what setPadActive stored last; it starts false.
        /// </summary>
        public Boolean getPadActive() {
            return tempPadActive;
        }

        public void setPadActive(Boolean newState) {
            tempPadActive = newState;
        }

        public override void TurnOn() {
            base.TurnOn();
            // The sound plays on every opening, including a return from a submenu if that path
            // calls TurnOn.
            PlaySound("Armorpickup");
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }//end Draw


    }//end class MenuSettingsControls
}//end namespace GameClasses
