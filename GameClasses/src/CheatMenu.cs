/*
 * Provides a typed cheat console that runs while the game is paused. TurnOn opens it and sets the
 * static isOn flag, and unset clears it. Each Update blinks the cursor, closes the console if the
 * game is unpaused or the pause or back button is pressed, and collects newly pressed keys into
 * currentString. Enter passes that string to submitCheat, which matches it against fixed codes,
 * changes hero, level, stats or achievement state, and adds reply lines to feedBack. Draw shows
 * the typed line and the feedback history only while paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

[LevEditClass]
public class CheatMenu : NewMenu
{
	/// <summary>
	/// History of entered codes and replies, drawn newest first by Draw. The constructor argument
	/// is only an initial capacity, so it does not cap the number of lines.
	/// </summary>
	Queue<string> feedBack = new Queue<string>(10);
    string currentString = "";
	/// <summary>
	/// Set to the most recently post-loaded instance, giving other code a static handle to the
	/// console.
	/// </summary>
	public static CheatMenu staticPauseMenu;
    /// <summary>
    /// Each time this timer becomes ready, Update flips showCursor and resets the timer, which
    /// makes the cursor blink.
    /// </summary>
    DelayTimer toggleCursor = new DelayTimer(500);
    bool showCursor = false;

    static float menuScale = .75f;

    public static int playerIndex = -1;
    public static bool isOn = false;

    /// <summary>
    /// Set by the "seriouscontrol" code and cleared by "clearcheats"; other code can read it to
    /// enable extra controls.
    /// </summary>
    public static bool debugControlsActive = false;

	//In game menu functions

	public override void Initialize( Level newLevel, Vector2 startPos, String objName )
	{
		base.Initialize( newLevel, startPos, objName );


		CollOn = false; drawNodeName = @"menus\ingame_title"; gameplayName = @"menus\ingame_title"; A_U = true;
		}

    
	/// <summary>
	/// Leaves the console INACTIVE after loading, so it does nothing in Update until it is turned
	/// on.
	/// </summary>
	public override void PostLoad()
	{
		menuTitle = "Cheats";
		base.PostLoad();
		doBlackout = true;

		PlayAnim( 0, 0, 0.6f );

		staticPauseMenu = this;

		CurrentState = STATES.INACTIVE;

		// Moves the menu's layout far from the play area, away from the visible scene.
		menuSpaceOffset = new Vector2( -50000, 50000 );
		buttonPosStartPerc = new Vector2( .30f, .35f );

		buttonDescStartOff = new Vector2( buttonDescStartOff.X, 0 );
		}

	/// <summary>
	/// Opening the console also calls resetMenu, which sets isOn to true.
	/// </summary>
	public override void TurnOn()
	{
		base.TurnOn();
        PlaySound("Armorpickup");

        resetMenu();
	}

    
    
    public override void resetMenu()
    {
        base.resetMenu();
        isOn = true;
    }

	/// <summary>
	/// Nothing is drawn unless the game is paused, so the console is never visible over live
	/// gameplay.
	/// </summary>
	public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
	{
		if (MidGameAccess.FrameTimeAccess.Paused == false)
			return;
        
		AdjustForCamera(menuScale, camInfo);
        
		base.Draw(graphics, ddraw, camInfo);

        //Draw text
        Vector2 stringpos = new Vector2(50, 600);
        // Each line after the input line is drawn 30 pixels higher, so older feedback stacks
        // upward from y = 600.
        Vector2 dif = new Vector2(0, -30);
        BitmapFont font = LowGame.fonts[6];
        
        String curStr = currentString;
        if (showCursor)
            curStr += "|";
        
        // Adds half the measured width to X, which shifts each string right from the 50-pixel
        // anchor by half its own width.
        Vector2 offsetFix = Vector2.UnitX * font.MeasureString(curStr) / 2;
        font.DrawStringShadowed(curStr, stringpos + offsetFix, Color.GreenYellow);
        stringpos += dif;

        string[] strings = feedBack.ToArray();
        bool flipped = false;
        // Walks the array backwards, so i = 0 is the newest entry. Colors alternate starting with
        // GreenYellow: the first, third and fifth lines are GreenYellow, and the others are
        // LightGreen.
        for (int i = 0; i < feedBack.Count; i++)
        {
            Color useC = Color.LightGreen;
            flipped = !flipped;
            if (flipped)
                useC = Color.GreenYellow;
            string thisString = strings[strings.Length - i - 1];
            offsetFix = Vector2.UnitX * font.MeasureString(thisString) / 2;
            font.DrawStringShadowed(thisString, stringpos + offsetFix, useC);
            stringpos += dif;
        }
	}


	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		switch ( currentState )
			{
		  case STATES.LOAD_WAIT:
				//Being made active, but still parsing.
                
				break;
			case STATES.INACTIVE:
				break;
		  case STATES.ACTIVE:
            case STATES.IN_SUB_MENU:
                // Typing and cursor blinking happen in both ACTIVE and IN_SUB_MENU.
                toggleCursor.update(frameTime);
                if (toggleCursor.isReady())
                {
                    showCursor = !showCursor;
                    toggleCursor.reset();
                }

            	MidGame midGameAccess = MidGameAccess;
				// If something else has unpaused the game, the console closes itself.
				if (midGameAccess.FrameTimeAccess.Paused == false)
				{
					unset();
					TurnOff();
				}
				else if (midGameAccess.CheckPause() ||
						 (CheckMenuButtonBPress(midGameAccess) && currentSubMenu == null))
				{
					// Unpauses before calling TurnOff. TurnOff also calls GameUnpause and plays
					// the same sound.
					if (midGameAccess.FrameTimeAccess.Paused == true)
					{
						selectionProtection = true;
						midGameAccess.GameUnpause(midGameAccess.FrameTimeAccess);
						unset();
						PlaySound("Armorpickup");
						TurnOff();
					}
				}
                // Copies last frame's keys into a List so that Contains can pick out keys first
                // pressed this frame. A held key adds only one character.
                List<Keys> oldPKeys = new List<Keys>(MidGameAccess.oldPressedKeys);
                foreach (Keys key in MidGameAccess.pressedKeys)
                {
                    if (!oldPKeys.Contains(key))
                    {
                        switch (key)
                        {
                            case Keys.Back:
                                if (currentString.Length > 0)
                                    currentString = currentString.Substring(0, currentString.Length - 1);

                                break;
                            case Keys.Space:
                                currentString += " ";
                                break;
                            case Keys.Enter:
                                submitCheat();break;
                            default:
                                // Only keys whose name is a single character are typed, so A
                                // becomes "a". Keys named "D1" or "OemPeriod" have longer names
                                // and are ignored.
                                if (key.ToString().ToLower().Length < 2)
                                    currentString += key.ToString().ToLower();

                                break;
                        }
                    }
                }
    			break;
			case STATES.FIRST_PICK:
				break;
			case STATES.GUIDE_WAIT:
				break;
    
			}

		base.Update( frameTime, newThreadIndex );
        
		}

    /// <summary>
    /// Lowercases the input and adds it to feedBack as an echo, then runs at most one matching
    /// code. A recognised code plays a sound and adds a warning line after its own reply. Any other
    /// input gets a single reply. The input line is always cleared at the end.
    /// </summary>
    public void submitCheat()
    {
        currentString = currentString.ToLower();
        feedBack.Enqueue(currentString);
        bool cheat =false;
        switch (currentString)
        {
            case "seriousgunstacking":
                GetHero().TurnOnCheats();
                cheat = true;
                feedBack.Enqueue("You just got all the guns!  What are you going to do now?");
                break;
            case "seriousjumping":
                GetHero().HeroPersistAccess.jumppadAvailable = true;
                cheat = true;
                feedBack.Enqueue("You just got the jumppad! Don't hit your head.");
                break;
            case "seriousmedicine": 
                HeroObj hero = GetHero();
                
                // Adds 100 to the persistent health value each time the code is entered.
                hero.HeroPersistAccess.health += 100;
                cheat = true;
                feedBack.Enqueue("More health! Much more better now.");
                break;
	        	case "seriousstrength":
                    HeroObj.Invincible = true; 
                
                cheat = true; feedBack.Enqueue("Invincible!");
                break;
                case "seriouscontrol":
                    debugControlsActive = true;
                    cheat = true; feedBack.Enqueue("Debug controls active! Good luck figuring out the keys. You may eff stuff up.");
                    break;
            case "seriousprogress":
                // Unlocks every entry in the static campaign array, whatever its length.
                for (int i = 0; i < MidGame.levelsUnlocked.Length; i++)
                {
                    MidGame.levelsUnlocked[i] = true;
                }
                cheat = true;
                feedBack.Enqueue("All Campaign levels unlocked!");
                break;
            case "seriouslychallenged":
                for (int i = 0; i < MidGameAccess.challengesUnlocked.Length; i++)
                    {
                    MidGameAccess.challengesUnlocked[i] = true;
                    }
                cheat = true;
                feedBack.Enqueue("All Challenge levels unlocked!");
                break;
            case "seriouslyunsecret":
                for (int i = 0; i < MidGameAccess.secretsUnlocked.Length; i++)
                    {
                    MidGameAccess.secretsUnlocked[i]=true;
                    }                
                cheat = true;
                feedBack.Enqueue("All Secrets unlocked! Better unlock all levels if you haven't already.");
                break;
            case "seriousstats":
                feedBack.Enqueue("You can now view the stats menu!");
                cheat = true;
                StatsMenu.cheatStatsMenu = true;
                break;
            case "seriousgolddigger":
                feedBack.Enqueue("You can now view the stats menu!");
                cheat = true;
                GetHero().CheatAllGunsGolden();                
                break;
            case "clearallachievements":
                feedBack.Enqueue("All achievements cleared. Hope you meant to do that.");
                cheat = true;
                MidGameAccess.ClearAllAchievements();
                break;
            case "cgr":
                cheat = true;
                feedBack.Enqueue("Classic Game Room unlocked a Challenge room 'Biomech BBQ' with 4 Flamethrowers!");
                // Unlocks challenge index 4; the "joystiq" case below unlocks index 1.
                MidGameAccess.unlockChallenge(4);
                break;
            case "joystiq":
                cheat = true;
                feedBack.Enqueue("Joystiq unlocked a Challenge room 'Gnaar Massacre' with 4 Chainsaws!");
                MidGameAccess.unlockChallenge(1);
                break;
            // Reverses the invincibility, debug controls and stats-menu flags and calls
            // restoreNonCheatWeapons. Level, challenge and secret unlocks, added health and
            // achievement clearing are not undone.
            case "clearcheats":
                HeroObj.Invincible = false;
                cheat = true; debugControlsActive = false;
                feedBack.Enqueue("Cheats Cleared!");
                StatsMenu.cheatStatsMenu = false;
                MidGame.heroPersist.restoreNonCheatWeapons();
                break;
            default:
                feedBack.Enqueue("Wtf was that?");
                break;

        }

        if (cheat)
        {
            PlaySound("Talkhere_we_go");
            feedBack.Enqueue("YMMV. With great cheating comes a great likelihood something'll screw up.");
        }
        currentString = String.Empty;
    }

    /// <summary>
    /// Besides the base shutdown, unsets any open submenu, unpauses the game and plays the close
    /// sound.
    /// </summary>
    public override void TurnOff()
    {
        base.TurnOff();
        if (currentSubMenu != null)
        {
            currentSubMenu.unset();
        }

        MidGameAccess.GameUnpause(MidGameAccess.FrameTimeAccess);
        PlaySound("Armorpickup");
    }

    public override void unset()
    {
        base.unset();
        isOn = false;
    }

    /// <summary>
    /// Puts the menu into LOAD_WAIT, a state in which Update takes no action of its own.
    /// </summary>
    public void quickLoad()
    {
        PlaySound("Armorpickup");

        CurrentState = STATES.LOAD_WAIT;
    }
}
