/*
 * Top settings menu that branches to four sub-menus. PostLoad spawns the video, sound, controls
 * and game sub-menus as children and registers each with addSubMenu. It then builds one
 * MenuChangeButton per sub-menu plus a back button. The menu is left INACTIVE after setup and
 * plays a sound whenever it is turned on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


namespace GameClasses
{
    [LevEditClass]
    public class SettingsMenu : NewMenu
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;

            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";

            A_U = true;
        }

        // post load function
        public override void PostLoad()
        {
            // Set before base.PostLoad so the title is already in place when the base setup runs.
            menuTitle  = StringsMore.SettingsMenuTitle;

            base.PostLoad();

            PlayAnim(0, 0, 0.6f);

            CurrentState = STATES.INACTIVE;

            // Creates all the buttons.
            Vector2 nextPos = Vector2.Zero;
            Vector2 offset = new Vector2(0, 40);
            ButtonBase newButton = null;


            // Sub-menus have to exist before the buttons below, because each button receives its
            // target menu when it is created. They are spawned with AddStyle.DONT_ADD and kept
            // through addSubMenu and the fields at the end of the class.
            videoOptions = (MenuSettingsVideo)GameObj.SpawnObj("GameClasses.MenuSettingsVideo", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(videoOptions);

            soundOptions = (MenuSettingsSound)GameObj.SpawnObj("GameClasses.MenuSettingsSound", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(soundOptions);

            controlOptions = (MenuSettingsControls)GameObj.SpawnObj("GameClasses.MenuSettingsControls", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(controlOptions);

            gameOptions = (MenuSettingsGame)GameObj.SpawnObj("GameClasses.MenuSettingsGame", this, this, Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
            addSubMenu(gameOptions);

            // Buttons are laid out in a different order from the spawning: Game at y 0, Controls
            // at 40, Audio at 80, Video at 120 and Back at 160.
            newButton = MenuChangeButton.buttonFactory(this, StringsMore.GameSettingsMenuTitle, StringsMore.DescGameSettings, nextPos, gameOptions);
            addAndLinkButton(newButton);
            nextPos += offset;
            
            newButton = MenuChangeButton.buttonFactory(this, StringsMore.ControlOptionsMenuTitle, StringsMore.DescControlSettings, nextPos, controlOptions);
            addAndLinkButton(newButton);
            nextPos += offset;

            newButton = MenuChangeButton.buttonFactory(this, StringsMore.AudioSettingsMenuTitle, StringsMore.DescAudioSettings, nextPos, soundOptions);
            addAndLinkButton(newButton);
            nextPos += offset;
            newButton = MenuChangeButton.buttonFactory(this, StringsMore.VideoSettingsMenuTitle, StringsMore.DescVideoSettings, nextPos, videoOptions);
            addAndLinkButton(newButton);
            nextPos += offset;
            
            newButton = BackButton.buttonFactory(this, "Back", StringsMore.DescBack, nextPos);
            addAndLinkButton(newButton);
            nextPos += offset;
        }

        // update function
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {            
            base.Update(frameTime, newThreadIndex);
        }

        // draw specific function
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }

        public override void TurnOn()
        {
            base.TurnOn();
            // The sound plays after the base TurnOn, each time the menu is turned on.
            PlaySound("Armorpickup");
        }

        /// <summary>
        /// References to the spawned sub-menus, set once in PostLoad and handed to the change
        /// buttons.
        /// </summary>
        private MenuSettingsGame gameOptions;
        private MenuSettingsSound soundOptions;
        private MenuSettingsVideo videoOptions;
        private MenuSettingsControls controlOptions;

        static public int playerIndex = -1;
    }
}
