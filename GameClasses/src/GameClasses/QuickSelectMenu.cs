/*
 * Runs the pause submenu that picks the hero's weapon from a row of quick-select stacks. PostLoad
 * sizes the layout from the viewport and the gun-icon scale, and creates one stack button per
 * quick-select slot. Draw recomputes the same layout on every active frame, so it follows viewport
 * changes. resetMenu focuses the stack of the hero's current gun. Update moves focus by mouse,
 * keys or pad, skips stacks with no active gun, and when the weapon-forward test returns false it
 * equips gunToDo and leaves the submenu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
	[LevEditClass]
	public class QuickSelectMenu : MenuBase
	{

		public static int nofGunTypes = 8;
		public static int nofQuickSelects = 8;

		public int connectorsAvailable = 0;
		public int totalConnectors = 0;

		public float CursorSpeed
		{
			get { return cursorSpeed; }
			set { cursorSpeed = value; }
		}
		protected float cursorSpeed = 13.2f;

		public static int playerIndex = -1;

		/// <summary>
		/// Allows for getting at the inventory buttons
		/// </summary>
		public InventoryButton[] InventoryButtons
		{
			get
			{
				return inventoryButtons;
			}
		}

		/// <summary>
		/// where to position the title.
		/// </summary>
		private Vector2 titleOffset = Vector2.Zero;

		public static float textSize = 1.0f;

		private Vector2 textBottomOff = new Vector2(0, 100);
		private Vector2 textTopOff = new Vector2(0, 0);

		private int padIndex = 0;

		public static float spaceBetweenBoxes = 8.0f;

		public static Vector2 connectorOffset = new Vector2(400,0);

		public Vector2 retPos
		{
			get
			{
				return translateAboutCenter(reticule.offset, MidGameAccess);
			}
		}

		protected static float inventoryLeft = 72;
		protected static float stacksLeft = 62;
		protected static float gunsAvailableHeight = 620;
		protected static float gunsAvailableOff = 460;
		public static float inventoryBoxWidth = 123;
		/// <summary>
		/// Captures the starting width once, so PostLoad's scaling by gunIconScale always starts
		/// from this base rather than from an already scaled value.
		/// </summary>
		private static readonly float baseInventoryBoxWidth = inventoryBoxWidth;
		public static float quickSelectOff = 320;
		public static float quickSelectY = 320;

		public float topMargin;
		

		public override void Initialize(Level newLevel, Vector2 startPos, string objName)
		{
			base.Initialize(newLevel, startPos, objName);
			CollOn = false;
			drawNodeName = "menus\\gunstackmenu";
			gameplayName = "menus\\ingame_title";
			A_U = true;
		}

		protected InventoryButton[] inventoryButtons;

		protected QuickSelectStack[] stacks;

		public Vector2 Offset
		{
			get { return offset; }
			set { offset = value; }
		}
		private Vector2 offset;

		public override void PostLoad()
		{
			base.PostLoad();
			PlayAnim(0, 0, 0.6f);
			PlayAnim(0, 0, 0.6f);

			inventoryBoxWidth = baseInventoryBoxWidth * GSGunIconBox.gunIconScale;
			
			// The quick-select row sits stackMax + 1 box heights below the top margin, and the
			// guns-available row 1.5 box heights below that.
			quickSelectOff = (GunStack.stackMax + 1) * WeaponStack.boxHeight;
			gunsAvailableOff = quickSelectOff + 1.5f * WeaponStack.boxHeight;
				
			// Row width for eight boxes and seven gaps; at a gunIconScale of 1 this is 123 * 8 + 8
			// * 7 = 1040.
			int totalWidth = (int)(inventoryBoxWidth * nofGunTypes + spaceBetweenBoxes * (nofGunTypes - 1));
			int totalHeight = (int)(gunsAvailableOff + 1.5f * WeaponStack.boxHeight);
			
			// The integer division centres the row, then half a box width is added: a 1040-wide
			// row on a 1280-wide viewport gives (1280 - 1040) / 2 + 61.5 = 181.5.
			inventoryLeft = ((MidGameAccess.GraphicsDevice.Viewport.Width - totalWidth) / 2) + inventoryBoxWidth / 2;
			topMargin = ((MidGameAccess.GraphicsDevice.Viewport.Height - totalHeight) / 2);
			stacksLeft = inventoryLeft;
			
			stacks = new QuickSelectStack[nofQuickSelects];
			

			connectorPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, topMargin + connectorOffset.Y * GSGunIconBox.gunIconScale);
			titleOffset = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, topMargin + (connectorOffset.Y - WeaponStack.boxHeight) * GSGunIconBox.gunIconScale);
			
			
			quickSelectY = topMargin + quickSelectOff;
			gunsAvailableHeight = topMargin + gunsAvailableOff;
			
			
			
			
			for (int i = 0; i < nofQuickSelects; i++)
			{
				// Stack i sits i * (inventoryBoxWidth + spaceBetweenBoxes) right of the first;
				// with 123-wide boxes, stack 3 is 3 * 131 = 393 to the right.
				stacks[i] = QuickSelectStack.buttonFactory(this, i, new Vector2(stacksLeft + i * (inventoryBoxWidth + spaceBetweenBoxes), quickSelectY));
				addAndLinkButton(stacks[i]);
			}
			
		}

		public override void resetMenu()
		{
			base.resetMenu();
			StopAnim();
			// GetHero must return a hero here, and its CurrentGunIndex indexes stacks, so it must
			// lie from 0 to nofQuickSelects - 1.
			gunToDo = GetHero().CurrentGunIndex;
			stacks[gunToDo].onClick();
			currentButton = stacks[gunToDo];
			reticule.offset = currentButton.getCursorPos();
			for (int i = 0; i < stacks.Length; ++i)
			{
				stacks[i].unFold();
			}

		}

		public override void unset()
		{
			// The null checks let unset run before PostLoad has created the stacks.
			for (int i = 0; stacks != null && i < stacks.Length; ++i)
			{
				if (stacks[i] != null)
				{
					stacks[i].unset();
				}
			}
			base.unset();
			GetHero().GunStackRefresh();
		}

		public int totalGuns = 0;

		public int currentRetGun = -1;
		public int gunToDo = 0;
		
		

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			BaseUpdate(frameTime, newThreadIndex);
			currentStateTime += frameTime.GetStep();
			switch (currentState)
			{
				case STATES.ACTIVE:
					

					reticule.Update(frameTime, newThreadIndex);
					// check for mouse selection movement
					int select = 0;


					// determines if a gun is actually selected
					bool clickWithMouse = false;

					MouseState mouseState = Mouse.GetState();
					KeyboardState keyState = Keyboard.GetState();
					// Mouse coordinates become centre-relative with Y pointing up: on a 1280x720
					// viewport, a mouse at (640, 100) gives (0, 260).
					reticule.offset = new Vector2(mouseState.X - MidGameAccess.graphics.GraphicsDevice.Viewport.Width / 2,
						(MidGameAccess.graphics.GraphicsDevice.Viewport.Height / 2  - mouseState.Y));
					

					// clickWithMouse follows the control setting alone. While selectionProtection
					// is set it is dropped, and any frame where it is false clears the protection.
					if (HeroObj.controlConfig[0].usingMouse)
					{
						clickWithMouse = true;
					}
						
					if (clickWithMouse)
					{
						if (selectionProtection)
						{
							clickWithMouse = false;
						}
					}
					else
					{
						selectionProtection = false;
					}
					selector.hide();
					// Hit-tests every button against the reticule. The button under it gets focus
					// and the selector, the others lose focus, and a click fires the onClick of
					// the button under the cursor.
					foreach (ButtonBase b in buttons)
					{
						b.Update(frameTime, newThreadIndex);
						if (b.cursorInBounds(translateAboutCenter(reticule.offset, MidGameAccess)))
						{
							b.alertFocus(true);
							selector.setPosition(translateAboutCenter(b.Offset, MidGameAccess), b.Width);

							if (clickWithMouse)
							{
								if (b.onClick != null)
								{
									b.onClick();
								}
							}
						}
						else
						{
							b.alertFocus(false);
						}
					}

					if (CheckSelectionLeft(allowKeys))
					{
						select = -1;
					}
					if (CheckSelectionRight(allowKeys))
					{
						select = 1;
					}

					int playerPadIndex = 0;
					HeroObj heroObj = GetHero();
					if (heroObj != null)
					{
						playerPadIndex = heroObj.playerPadIndex;
					}

					// Gun-stacker input switches the parent to the gun stacker and skips all other
					// input for this frame; parentMenu must be a MenuPause for the cast.
					bool goToGS = HeroObj.TestGotoGunstacker(
						MidGameAccess.currentGamePadStates[playerPadIndex],
						MidGameAccess.lastGamePadStates[playerPadIndex],
						MidGameAccess.currentKeyboardState,
						MidGameAccess.lastKeyboardState,
						MidGameAccess.gameMouse,
						playerPadIndex,
						true);

					if (goToGS)
					{
						((MenuPause)parentMenu).gotoGunStacker(true);
					}
					else
					{
						// lastMoved makes a held direction move one step only: the same direction
						// is ignored until a frame with no direction resets lastMoved to 0.
						if (select == 0)
						{
							lastMoved = 0;
						}

						if (lastMoved != 0)
						{
							if (lastMoved == select)
							{
								select = 0;
							}
						}
						if (select != 0)
						{
							if (currentButton != null)
							{
								currentButton = currentButton.getNext(select);
								currentButton.onClick();
								reticule.offset = currentButton.getCursorPos();
								lastMoved = select;
							}
						}

						Controls currentPads = null;
						Controls oldPads = null;
						currentPads = MidGameAccess.pads[padIndex];
						oldPads = MidGameAccess.oldPads[padIndex];

						if (currentButton != null)
						{
							if (currentButton is QuickSelectStack)
							{
								QuickSelectStack tQS = (QuickSelectStack)currentButton;
								// Skips quick-select stacks that hold no active gun, stepping in
								// the last move direction. It stops at the first button that is
								// not a stack. If every stack is empty, it stops after one pass.
								int tries = 0;
								while (GetHero().HeroPersistAccess.gunsQuickselect[tQS.stackNumber].activeNum < 1 && tries < stacks.Length)
								{
									tries++;
									currentButton.onLooseFocus();
									currentButton = currentButton.getNext(lastMoved);
									reticule.offset = currentButton.getCursorPos();
									currentButton.onGainFocus();
									currentButton.onClick();
									if (!(currentButton is QuickSelectStack))
									{
										break;
									}
									tQS = (QuickSelectStack)currentButton;
								}
							}
						}

						// Read at MenuBase.menuPlayerIndex, while the gun-stacker test above used
						// the hero's pad index.
						GamePadState testPadUpdate = MidGameAccess.currentGamePadStatesRaw[MenuBase.menuPlayerIndex];
						GamePadState testPadOld = MidGameAccess.lastGamePadStatesRaw[MenuBase.menuPlayerIndex];

						KeyboardState testKeyUpdate = MidGameAccess.currentKeyboardState;
						KeyboardState testKeyOld = MidGameAccess.lastKeyboardState;
						GameMouse testMouse = MidGameAccess.gameMouse;

						

						if (heroObj != null)
						{
							bool setGun2 = false;
							// When TestWeaponForward returns false, gunToDo is equipped on the
							// hero and the pause submenu is closed.
							if (!HeroObj.TestWeaponForward(
							testPadUpdate,
							testPadOld,
							testKeyUpdate,
							testKeyOld,
							testMouse,
							heroObj.playerPadIndex,
							true,
							true))
							{
								setGun2 = true;
							}

							if (setGun2)
							{
								heroObj.SetWeapon(gunToDo, true);
								((MenuPause)parentMenu).exitPauseSubMenu();
								break; // break out of STATES.ACTIVE, since we're already retracting now
							}

						}

						// While selection protection is on, the reticule is put back on the
						// current button's cursor position.
						if (selectionProtection)
						{
							if (currentButton != null)
							{
								reticule.offset = currentButton.getCursorPos();
								lastMoved = select;
							}
						}

						// Repeats the hit test after key or pad moves may have shifted the
						// reticule, now also counting the menu A-button press as a click.
						clickWithMouse |= CheckMenuButtonAPress(MidGameAccess);

						if (clickWithMouse)
						{
							if (selectionProtection)
							{
								clickWithMouse = false;
							}
						}
						else
						{
							selectionProtection = false;
						}
						selector.hide();
						foreach (ButtonBase b in buttons)
						{
							b.Update(frameTime, newThreadIndex);
							if (b.cursorInBounds(translateAboutCenter(reticule.offset, MidGameAccess)))
							{
								b.alertFocus(true);
								selector.setPosition(translateAboutCenter(b.Offset, MidGameAccess), b.Width);

								if (clickWithMouse)
								{
									if (b.onClick != null)
									{
										b.onClick();
									}
								}
							}
							else
							{
								b.alertFocus(false);
							}
						}
						
						// The move sound plays once per change of focused button, whatever input
						// caused it.
						if (previousButton != currentButton)
						{
							PlaySound("MenuMoveNew");
							previousButton = currentButton;
						}
						selector.Update(frameTime, newThreadIndex);
					}
					

					break;
				case STATES.IN_SUB_MENU:
					if (currentSubMenu != null)
					{
						currentSubMenu.Update(frameTime, newThreadIndex);
					}
					break;
			}
		}

		private void RecalcDrawPos()
		{
			// Same layout arithmetic as PostLoad, taken from the current viewport; the existing
			// stacks are moved rather than recreated.
			int totalWidth = (int)(inventoryBoxWidth * nofGunTypes + spaceBetweenBoxes * (nofGunTypes - 1));
			int totalHeight = (int)(gunsAvailableOff + 1.5f * WeaponStack.boxHeight);

			inventoryLeft = ((MidGameAccess.GraphicsDevice.Viewport.Width - totalWidth) / 2) + inventoryBoxWidth / 2;
			topMargin = ((MidGameAccess.GraphicsDevice.Viewport.Height - totalHeight) / 2);
			stacksLeft = inventoryLeft;

			connectorPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, topMargin + connectorOffset.Y * GSGunIconBox.gunIconScale);
			titleOffset = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, topMargin + (connectorOffset.Y - WeaponStack.boxHeight) * GSGunIconBox.gunIconScale);

			quickSelectY = topMargin + quickSelectOff;
			gunsAvailableHeight = topMargin + gunsAvailableOff;




			for (int i = 0; i < nofQuickSelects; i++)
			{
				stacks[i].Offset = new Vector2(stacksLeft + i * (inventoryBoxWidth + spaceBetweenBoxes), quickSelectY);
			}
		}

		public static Vector2 connectorPos;
		
		public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
		{
			switch (currentState)
			{
				case STATES.ACTIVE:
					// recalc graphics
					RecalcDrawPos();
					// end recalc
					textSize = 1.0f;
					AdjustForCamera(1, camInfo);

					foreach (ButtonBase b in buttons)
					{
						b.Draw(graphics, ddraw, camInfo);
					}

					reticule.Draw(graphics, ddraw, camInfo);

					BitmapFont testFont = LowGame.fonts[4];
					float setSize = (textSize / camInfo.Zoom);

					LowGame.spriteBatch.End();
					LowGame.spriteBatch.Begin();

					HeroObj testHero = GetHero();
					// Without a hero the buttons and reticule are still drawn, but the title and
					// hint text are not.
					if (testHero == null)
					{
						return;
					}

					Color textColor = Color.Khaki;

					string tempStr = StringsMore.QuickSelectMenuTitle;
					string tempStr2 = HudObj.StrButtonReplace(StringsMore.QuickSelectBackMessage, MidGameAccess);

					string tempStr3 = HudObj.StrButtonReplace(StringsMore.ExitQuickSelect, MidGameAccess);

					// Both text lines are placed from the first stack's Y: the title level with
					// its row, the hint 100 below it.
					Vector2 temp = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2,
						stacks[0].Offset.Y + textBottomOff.Y);
					Vector2 temp2 = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2,
						stacks[0].Offset.Y + textTopOff.Y);

					LowGame.spriteBatch.End();
					LowGame.SpriteBatchBegin();
					// Backgrounds are drawn and flushed before the text, so the text lands on top.
					ButtonBase.drawBackCalc(temp2, MidGameAccess.graphics, MidGameAccess.debugDraw, camInfo, tempStr, testFont, 1.0f);

					ButtonBase.drawBackCalc(temp, MidGameAccess.graphics, MidGameAccess.debugDraw, camInfo, tempStr2, testFont, 1.0f);
					LowGame.spriteBatch.End();
					LowGame.SpriteBatchBegin();
					testFont.DrawStringShadowed(tempStr, temp2, textColor, 0.0f, textSize);

					// textSize is static and is changed here for each line; each Draw sets it back
					// to 1.0 first.
					textSize = 0.8f;
					testFont.DrawStringShadowed(tempStr2, temp, textColor, 0.0f, textSize);

					textSize = 0.6f;
					LowGame.spriteBatch.End();
					LowGame.SpriteBatchBegin();
					break;
				case STATES.IN_SUB_MENU:
					if (currentSubMenu != null)
					{
						currentSubMenu.Draw(graphics, ddraw, camInfo);
					}
					break;
			}
		}

		public override void TurnOn()
		{
			base.TurnOn();
			PlaySound("Armorpickup");
		}
	}
}
