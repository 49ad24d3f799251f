/*
 * Sets up and launches a brand-new game. PostLoad builds a start button, scrolling pickers for
 * difficulty and gameplay speed, and a back button. Each picker reads and writes MidGameAccess
 * through a get/set pair that converts between its list position and the stored value. The start
 * button only enters LOAD_WAIT, and Update calls beginGame once loadWaitTime has passed.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
	[LevEditClass]
	public class NewGameDifficulty : NewMenu

	{
		public static int playerIndex = -1;

		int chooseLevelIndex = 0;
		
		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);
			CollOn = false;
			drawNodeName = "menus\\ingame_title";
			gameplayName = "menus\\ingame_title";
			A_U = true;
		}

		public override void Reset()
		{
			base.Reset();
			menuTitle = StringsMore.StartNewGameMenuTitle;
		}

		public override void PostLoad()
		{
			menuTitle = StringsMore.StartNewGameMenuTitle;
			base.PostLoad();

			Vector2 totalPos = Vector2.Zero;
			// Keeps the inherited X of the description offset and zeroes only its Y.
			buttonDescStartOff = new Vector2(buttonDescStartOff.X, 0);

			Vector2 tempOff = new Vector2(0, 40);

			ButtonBase tempButt = null;

			string[] difficulties = new string[]{StringsMore.DifficultyChilled, StringsMore.DifficultyNormal, StringsMore.DifficultySerious};
			
			chooseLevelIndex = 0;

			tempButt = (ButtonBase.buttonFactory(this, StringsMore.StartNewGame,
				StringsMore.DescStartGame, totalPos, levelStart));
			addAndLinkButton(tempButt);
			totalPos += tempOff;
			tempButt = (ScrollThroughButton.buttonFactory(this, StringsMore.Difficulty,
				StringsMore.DescDifficulty, totalPos, setDifficulty, getDifficulty, difficulties));
			addAndLinkButton(tempButt);
			totalPos += tempOff;
			string[] speedStrings = new string[] {"50%", "75%", "100%", "125%", 
				"150%", "175%", "200%"};
			tempButt = (ScrollThroughButton.buttonFactory(this, StringsMore.Speed,
				StringsMore.DescGameplaySpeed, totalPos, setSpeed, getSpeed, speedStrings));
			addAndLinkButton(tempButt);
			totalPos += tempOff;
			tempButt = BackButton.buttonFactory(this, StringsMore.BackButtonTitle,
				StringsMore.DescBack, totalPos);
			addAndLinkButton(tempButt);
			totalPos += tempOff;

		}

		public void levelStart()
		{
			CurrentState = STATES.LOAD_WAIT;
		}

		public void beginGame()
		{
			PlaySound("Talkhere_we_go");
			// Persistent data is reset before the new game begins, and play starts at the first
			// entry of ChooseLevelMenu.levelStrNames.
			MidGameAccess.resetPersistance();
			MidGameAccess.BeginBrandNewGame();
			MidGameAccess.StartNewGameReal(ChooseLevelMenu.levelStrNames[0], false);
			CurrentState = STATES.INACTIVE;
		}

		public override void resetMenu()
		{
			base.resetMenu();
			// Focus goes back to the button index that PostLoad set to 0 each time the menu is
			// reset.
			SetStartButtonIndex(chooseLevelIndex);
		}

		public void setDifficulty(int newDiff)
		{
			// Position 0, the first difficulty name, is stored as 4, and getDifficulty maps 4 back
			// to 0; positions 1 and 2 are stored unchanged.
			if (newDiff == 0)
			{
				newDiff = 4;
			}
			MidGameAccess.Difficulty = newDiff;
		}
		public int getDifficulty()
		{
			int res = MidGameAccess.Difficulty;
			if (res == 4) res = 0;
			return res;
		}
		public void setSpeed(int newSpeed)
		{
			// Maps list position to a multiplier in 0.25 steps from 0.5: position 2 ("100%") gives
			// 1.0 and position 6 ("200%") gives 2.0.
			MidGameAccess.FrameTimeAccess.speedMod = ((float)(newSpeed)) * 0.25f + 0.5f;
		}

		public int getSpeed()
		{
			// Inverse of setSpeed, truncated toward zero by the int cast: 1.0 gives (1.0 - 0.5) *
			// 4 = 2, and 1.1 also gives 2.
			return ((int)((MidGameAccess.FrameTimeAccess.speedMod - 0.5f) * 4));
		}

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			base.Update(frameTime, newThreadIndex);
			if (currentState == STATES.LOAD_WAIT && currentStateTime > loadWaitTime)
			{
				beginGame();
			}
		}

		public override void TurnOn()
		{
			base.TurnOn();
			PlaySound("Armorpickup");
		}
	}
}
