using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class MenuSettingsSound : NewMenu
    {
        #region Declarations
        static public int playerIndex = -1; // We store our input state with all players for input purposes. For this menu we accept input from anyone.
        #endregion

        #region Init, Reset
        //For the level editor use
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            //can't put any object initializations here, they are executed after spawning, thus clearing all settings
            base.Initialize(newLevel, startPos, objName);

            CollOn = false;
            drawNodeName = "menus\\ingame_title";
            gameplayName = "menus\\ingame_title";
            A_U = true; //Check this boolean during draw method
        }
        public override void resetMenu()
        {
            base.resetMenu();

        }
        public override void PostLoad()
        {
            menuTitle = StringsMore.AudioSettingsMenuTitle;
            base.PostLoad();
            PlayAnim(0, GlobalConstAnimStart, 0.6f);
            CurrentState = STATES.INACTIVE;

            Vector2 curPos = Vector2.Zero;
            Vector2 addPos = new Vector2(0, 40);

            ButtonBase btn = null;

            // Sliders work in 0 to 1 with a step of 0.1, and the game stores the volume as an
            // integer from 0 to 10.
            btn = Slider.buttonFactory(this, StringsMore.AudioVolume, StringsMore.DescSoundVolume, curPos, setVolume, getVolume, 0.1f);
            // Only the SFX slider gets a click sound, so the new volume can be heard.
            addAndLinkButton(btn); (btn as Slider).ClickSound = "GnaarBite";
            curPos += addPos;

            btn = Slider.buttonFactory(this, StringsMore.MusicVolume, StringsMore.DescMusicVolume, curPos, setMusicVolume, getMusicVolume, 0.1f);
            addAndLinkButton(btn);
            curPos += addPos;

            btn = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, curPos);
            addAndLinkButton(btn);
            curPos += addPos;
        }
        public float getMusicVolume()
        {
            return (float)MidGameAccess.MusicVolumeInt / 10.0f;
        }
        public void setMusicVolume(float newVol)
        {
            // Rounded, so floating-point step error such as 0.7 being stored as 0.69999 still
            // gives 7.
            MidGameAccess.MusicVolumeInt = (int)Math.Round(newVol * 10.0f);
        }
        public float getVolume()
        {
            return (float)MidGameAccess.SFXVolumeInt / 10.0f;
        }
        public void setVolume(float newVol)
        {
            MidGameAccess.SFXVolumeInt = (int)Math.Round(newVol * 10.0f);
        }
        public override void TurnOn()
        {
            base.TurnOn();
            PlaySound("Armorpickup");
        }
        public override void unset()
        {
            base.unset();
            // Slot 0 is the preferences file, written as the menu closes.
            MidGameAccess.SaveGameData(0);//Saves prefs file
        }
        #endregion

        #region Update, Draw, TurnOn
        //Use this only to do something quick, if anything is nontrivial (ex--sets up multiple spritebatches) add it to a LevObjDraw layer
        //You MUST call spriteBatch.Begin and End if you use it in here, unlike LevObjDraw layers which are already started
        //Things in here should be in local space
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }
        #endregion
    }
}
