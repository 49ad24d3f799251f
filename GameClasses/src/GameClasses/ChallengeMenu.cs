/*
 * Shows the challenge levels as a list of buttons and starts the chosen one. PostLoad creates one
 * button per entry in challengeStrNames plus a back button. Each resetMenu re-reads the display
 * names, stacks the buttons 40 units apart and relinks them. Picking an unlocked challenge stores
 * its index in levelIndex and enters LOAD_WAIT, and Update starts that level once loadWaitTime has
 * passed. Draw puts a cleared score or "---" beside each button, and shows an explanation text
 * until some challenge is cleared.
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
	public class ChallengeMenu : NewMenu

	{
		public static int playerIndex = -1;

		public static string[] cosmeticNames;
		public static string[] cosmeticDesc;

		/// <summary>
		/// Position i is the level name Update starts for levelIndex i. resetMenu labels button i
		/// with cosmeticNames[i], and Draw reads challengesCompleted and challengeScores at the
		/// same position.
		/// </summary>
		public static string[] challengeStrNames = new string[] {"challenge3",
		"challenge1",
		"challenge2",
		"challenge4",
		"challenge5",
		"challenge6",
		"challenge7",
		"challenge8",
		"challenge9",
		"challenge10",
		"challenge11",
		"challenge12",
		};

		public static int levelIndex = 0;

		/// <summary>
		/// Linear search by string equality; with duplicates the first match wins, and -1 means no
		/// match.
		/// </summary>
		public static int findLevelNumByName(string testName)
		{
			for (int i = 0; i < NewGameMenu.levelStrNames.Length; i++)
			{
				if (NewGameMenu.levelStrNames[i] == testName)
				{
					return i;
				}
			}
			return -1;
		}

		public static void updateNameList()
		{
			// Rebuilt on every call, so the labels follow the current StringsMore values.
			cosmeticNames = new string[NewGameMenu.levelStrNames.Length];
			cosmeticDesc = new string[NewGameMenu.levelStrNames.Length];

			int counter = 0;

			cosmeticNames[counter++] = StringsMore.Challenge1;
			cosmeticNames[counter++] = StringsMore.Challenge2;
			cosmeticNames[counter++] = StringsMore.Challenge3;
			cosmeticNames[counter++] = StringsMore.Challenge4;
			cosmeticNames[counter++] = StringsMore.Challenge5;
			cosmeticNames[counter++] = StringsMore.Challenge6;
			cosmeticNames[counter++] = StringsMore.Challenge7;
			cosmeticNames[counter++] = StringsMore.Challenge8;
			cosmeticNames[counter++] = StringsMore.Challenge9;
			cosmeticNames[counter++] = StringsMore.Challenge10;
			cosmeticNames[counter++] = StringsMore.Challenge11;
			cosmeticNames[counter++] = StringsMore.Challenge12;

			counter = 0;
			cosmeticDesc[counter++] = StringsMore.Challenge1Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge2Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge3Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge4Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge5Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge6Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge7Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge8Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge9Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge10Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge11Desc;
			cosmeticDesc[counter++] = StringsMore.Challenge12Desc;
		}

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);
			CollOn = false;
			drawNodeName = "menus\\ingame_title";
			gameplayName = "menus\\ingame_title";
			A_U = true;
			buttonDescStartOff = new Vector2(-300, -300);
			updateNameList();
		}

		public override void resetMenu()
		{
			// Draw finds each challenge index by counting NewGameButton entries in buttons, which
			// matches only while they are added in challenges order, as the loop below does.
			base.resetMenu();
			resetButtons();
			updateNameList();
			buttonPosStartPerc = new Vector2(0.2f, 0.15f);
			Vector2 totalPos = Vector2.Zero;
			Vector2 tempOff = new Vector2(0, 40);
			bool[] tempChallenges = MidGameAccess.challengesUnlocked;
			// On viewports taller than the default height, the whole column shifts by
			// HudObj.viewHeightAdd.
			if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
			{
				totalPos += HudObj.viewHeightAdd;
			}
			for (int i = 0; i < challenges.Length; i++)
			{
				NewGameButton nGB = challenges[i];
				nGB.Offset = totalPos;
				totalPos += tempOff;
				nGB.setName(cosmeticNames[i]);
				nGB.description = cosmeticDesc[i];
				addAndLinkButton(nGB);
			}
			// The back button lands one step below the last challenge: with 12 challenges its
			// offset is 12 * 40 = 480 units down, plus any height shift.
			backButton.Offset = totalPos;
			addAndLinkButton(backButton);
		}

		GameObj showPie;

		BackButton backButton;
		NewGameButton[] challenges;

		public override void PostLoad()
		{
			menuTitle = StringsMore.ChallengeLevelsMenuTitle;
			base.PostLoad();
			PlayAnim(0, 0, 0.6f);
			CurrentState = STATES.INACTIVE;
			Vector2 totalPos = Vector2.Zero;
			extraTitleOffset = new Vector2(0, -200);
			buttonPosStartPerc = new Vector2(0.2f, 0.25f);
			Vector2 tempOff = new Vector2(0, 40);
			// The pie is spawned without being added to the level, so Update and Draw here
			// position, update and draw it.
			showPie = SpawnObj("GameObj", this, this,
				"hero\\piepickup", "hero\\healthpup1", Vector2.Zero, 0, Vector2.One, 1, 1,
				LevelAccess, Layer, AddStyle.DONT_ADD);
			showPie.PlayAnim(0, 0, 0.4f);
			challenges = new NewGameButton[challengeStrNames.Length];
			for (int i = 0; i < challenges.Length; i++)
			{
				// Every button is created at the zero offset; resetMenu sets the real offsets
				// later.
				challenges[i] = NewGameButton.buttonFactory(this, challengeStrNames[i], totalPos, 
					i, startGame, isLocked);
			}
			
			backButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle,
				StringsMore.DescBack, totalPos);
			totalPos += tempOff;
		}

		public void startGame(int newLevelIndex)
		{
			// Locked challenges are ignored; an unlocked one is only queued here, and Update
			// starts it after the load wait.
			if (!isLocked(newLevelIndex))
			{
				levelIndex = newLevelIndex;
				CurrentState = STATES.LOAD_WAIT;
			}
		}

		public bool isLocked(int newLevelIndex)
		{
			// newLevelIndex must lie within challengesUnlocked, or the array lookup throws.
			return !MidGameAccess.challengesUnlocked[newLevelIndex];
		}

		public void startGameEnd()
		{
			// Starts the last challenge at once, without the lock check or load wait that
			// startGame uses.
			levelIndex = challengeStrNames.Length - 1;
			string nameToStart = challengeStrNames[levelIndex];
			MidGameAccess.StartNewGameReal(nameToStart, true);
			CurrentState = STATES.INACTIVE;
		}

		public override void TurnOn()
		{
			base.TurnOn();
			PlaySound("Armorpickup");
		}

		public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
		{
			base.Draw(graphics, ddraw, camInfo);
			switch (currentState)
			{
				case STATES.ACTIVE:
					showPie.UniformScale = 1.0f / camInfo.Zoom;
					showPie.Draw(graphics, ddraw, camInfo);
					// Ending and restarting the sprite batch flushes the sprites drawn so far
					// before the text goes on top.
					LowGame.spriteBatch.End();
					LowGame.SpriteBatchBegin();
					int counter = 0;
					BitmapFont tempFont = LowGame.fonts[4];
					bool atLeastOneCompleted = false;
					
					// counter advances only on NewGameButton entries, so it skips the back button
					// and yields each button's challenge index.
					foreach (ButtonBase b in buttons)
					{
						if (b is NewGameButton)
						{
							if (MidGameAccess.challengesCompleted[counter])
							{
								atLeastOneCompleted = true;
								string tempStr = StringsMore.ChallengeCleared + " - "
									+ MidGameAccess.challengeScores[counter].displayScore();
								// Half the measured width is added to the 220 offset, so longer
								// strings move right: a 100-wide string is placed 270 to the right
								// of its button.
								float strWid = tempFont.MeasureString(tempStr) / 2;
								tempFont.DrawStringShadowed(tempStr, b.drawPosition + new Vector2(220 + strWid, 0),
									Color.GreenYellow, 0, 1.0f);
							}
							else if (MidGameAccess.challengesUnlocked[counter])
							{
								tempFont.DrawStringShadowed("---", b.drawPosition + new Vector2(250, 0),
									Color.White, 0, 1.0f);
							}
							counter++;
						}
					}
					Vector2 drawPos = new Vector2(400,
						200);
					if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
					{
						drawPos += HudObj.viewHeightAdd;
					}
					if (!atLeastOneCompleted)
					{
						DrawWrapStr(StringsMore.ChallengeMenuExplain, LowGame.fonts[4].Font, graphics, LowGame.spriteBatch, new Vector2(0.8f), drawPos, Color.White);
					}
					LowGame.spriteBatch.End();
					LowGame.SpriteBatchBegin();
					break;
			}
		}

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			base.Update(frameTime, newThreadIndex);
			showPie.Pos = Pos;
			showPie.Update(frameTime, newThreadIndex);
			if (currentState == STATES.LOAD_WAIT && currentStateTime > loadWaitTime)
			{
				string nameToStart = challengeStrNames[levelIndex];
				MidGameAccess.StartNewGameReal(nameToStart, true);
				CurrentState = STATES.INACTIVE;
			}
		}
	}
}
