/*
 * Runs the title screen, which owns a pause menu, a dead menu, a front menu and a dimmed
 * background disc, all spawned in PostLoad without being added to the level. Update and Draw drive
 * the pause menu, dead menu and background directly, so PostLoad must run before either of them.
 * Setting the state to ACTIVE plays the idle animation and arms a flag; Update then starts the
 * music once game data has stopped loading. Update also moves ACTIVE on to the front menu right
 * away and marks game data as loading. LOAD_WAIT shows the loading text until its timer passes
 * 500, then starts the first level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DALSATIX;

[LevEditClass]
public class MenuTitle : MenuBase
{
/// <summary>
/// These three are filled in by PostLoad and used without null checks in Update, Draw and
/// RefreshBallDiscPos.
/// </summary>
public MenuPause pauseMenu;
public MenuDead deadMenu;
public FrontMenu frontMenu;

/// <summary>
/// Each value is cast to an int and passed to PlayAnim, so its position in the enum is the
/// animation index.
/// </summary>
enum ANIMS {
	IDLE,
	GONE
}

private bool startAudio = false;


/// <summary>
/// These lines are drawn only in the LOAD_WAIT case of Draw.
/// </summary>
string LoadStr1 = "Loading demo...";
string LoadStr2 = "Run to the right and fight Mental's horde.";
string LoadStr3 = "Keep a look out for new weapons and gadgets!";

string copyrightText1 = GameClasses.StringsMore.CopyrightText1;
string copyrightText2 = GameClasses.StringsMore.CopyrightText2;
/// <summary>
/// Also used to draw LoadStr1, and to scale its measured size when centring it.
/// </summary>
Vector2 copyrightScale = new Vector2(0.35f,0.5f);


string startButtonStr = GameClasses.StringsMore.PressStart;
Vector2 startButtonScale = new Vector2(1.0f,1.0f);
/// <summary>
/// Static, so each PostLoad replaces the disc for every title menu.
/// </summary>
public static GameObj farBackground;
public static float farBackgroundScale = 4.0f;
public static float farBackgroundMoveMod = 0.1f;

public static string[] needLiveStrs = new string[] {
	"Xbox LIVE Account Required:",
	"Sign in to LIVE with purchase priviliges.",
	"Press (A)"
};

/// <summary>
/// Passed to every PlayAnim on the title, so one change alters both IDLE and GONE playback.
/// </summary>
private float playSpeed = 0.6f;

public override MenuBase.STATES CurrentState
{
	set
	{
		// Resets the state timer that LOAD_WAIT uses.
		currentStateTime = 0;
		currentState = value;
		// Only ACTIVE has side effects; any other state just stores the value and resets the
		// timer.
		switch (currentState)
		{
			case MenuBase.STATES.ACTIVE:
			newActive = 1;
			// With no buttons, the reticule stays where it was.
			if(buttons.Count > 0) {
				MenuBase.reticule.Pos = buttons[0].getCursorPos();
			}
			PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
			// Music starts later in Update, once game data is no longer loading.
			startAudio = true;

			break;

			case MenuBase.STATES.IN_SUB_MENU:
			break;
		}
	}
}

public override void Initialize(Level newLevel, Vector2 startPos ,
									string objName)
{
	base.Initialize( newLevel, startPos, objName );
	CollOn = false;
	drawNodeName = "menus\\ingame_title";
	gameplayName = "menus\\ingame_title";
	A_U = true;
}

private static int startJointId = 4;

public override void PostLoad()
{
	// Set before base.PostLoad runs, so the base sees this title.
	menuTitle = "Continue Game";
	base.PostLoad();
	// Starts hidden; becoming ACTIVE plays the idle animation.
	PlayAnim((int)ANIMS.GONE, 0, playSpeed );
	
	// DONT_ADD keeps these objects out of the level's own lists; parentMenu links each one back to
	// this menu.
	pauseMenu = (MenuPause)SpawnObj( "GameClasses.MenuPause",
	                                this, this,
	                                Vector2.Zero, 0, Vector2.One,
	                                 1,1,
	                                 this.LevelAccess, this.Layer, AddStyle.DONT_ADD );
	pauseMenu.parentMenu = this;
	
	deadMenu = (MenuDead)SpawnObj( "GameClasses.MenuDead",
	                                this, this,
	                                Vector2.Zero, 0, Vector2.One,
	                                 1,1,
	                                 this.LevelAccess, this.Layer, AddStyle.DONT_ADD );
	deadMenu.parentMenu = this;

	frontMenu = (FrontMenu)SpawnObj( "GameClasses.FrontMenu",
	                                this, this,
	                                Vector2.Zero, 0, Vector2.One,
	                                 1,1,
	                                 this.LevelAccess, this.Layer, AddStyle.DONT_ADD );
	frontMenu.parentMenu = this;


	// The disc uses the same asset for drawing and gameplay, and its animation 0 plays at a very
	// slow 0.05 speed.
	farBackground = SpawnObj( "GameObj",
	                               this, this,
	                               "menus\\backdisc", "menus\\backdisc",
	                               Vector2.Zero,
	                               0.0f, Vector2.One,
	                               1, 1,
	                               this.LevelAccess, this.Layer, AddStyle.DONT_ADD );
	farBackground.PlayAnim(0, 0, 0.05f);
	float tintValue = 0.25f;
	// Background is drawn at a quarter brightness.
	farBackground.Tint  = new Vector3(tintValue, tintValue, tintValue);
}

public override void TurnOn()
{
	base.TurnOn();
	
	// A controller already chosen skips the press-start screen and goes straight to the front
	// menu.
	if(MenuBase.menuPlayerIndex != -1) {
		MidGameAccess.PlayerControllerIndex = MenuBase.menuPlayerIndex;
		gotoSubMenu( frontMenu );
	}
}

public void DrawTitle(GraphicsDeviceManager graphics, DebugDraw ddraw,
							CamInfo camInfo)
{
	// The camera is adjusted for menuScale before BaseDraw, the same order the IN_SUB_MENU case of
	// Draw uses.
	AdjustForCamera(menuScale, camInfo);
	BaseDraw(graphics, ddraw, camInfo);
}

private void DrawActive( GraphicsDeviceManager graphics, DebugDraw ddraw,
																CamInfo camInfo )
{
	SpriteFont font = LowGame.fonts[5].Font;

	Vector2 position = new Vector2(
			  graphics.GraphicsDevice.Viewport.X +
				 graphics.GraphicsDevice.Viewport.Width * 0.5f,
				 graphics.GraphicsDevice.Viewport.Y +
				 graphics.GraphicsDevice.Viewport.Height * 0.55f);
	// Start prompt is scaled by this joint, so the prompt follows the title animation.
	Joint joint = GetJoint(startJointId);
	Vector2 localScale = joint.drawInfo.scale;
	if(currentState == STATES.ACTIVE) {
		ShadowDrawString(LowGame.spriteBatch,
		                 font,
		                 startButtonStr,
		                 position,
		                 localScale,
		                 Color.Red,
		                 0);
	}

	position = new Vector2(
			   graphics.GraphicsDevice.Viewport.X +
				 graphics.GraphicsDevice.Viewport.Width * 0.5f,
				 graphics.GraphicsDevice.Viewport.Y +
				 graphics.GraphicsDevice.Viewport.Height * 0.7f);
	position = new Vector2(
			   graphics.GraphicsDevice.Viewport.X +
				 graphics.GraphicsDevice.Viewport.Width * 0.5f,
				 graphics.GraphicsDevice.Viewport.Y +
				 graphics.GraphicsDevice.Viewport.Height * 0.75f);
	position.Y += 25;
	ShadowDrawString(LowGame.spriteBatch,
		                 font,
		                 "v: " + MidGame.gameSaveVersion,
		                 position,
		                 copyrightScale,
		                 Color.Red,
		                 0);
	position.Y += 25;
	ShadowDrawString(LowGame.spriteBatch,
		                 font,
		                 copyrightText1,
		                 position,
		                 copyrightScale,
		                 Color.Red,
		                 0);
	position.Y += 25;
		ShadowDrawString(LowGame.spriteBatch,
		                 font,
		                 copyrightText2,
		                 position,
		                 copyrightScale,
		                 Color.Red,
		                 0);

}

/** draw the font to the screen */
public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw,
							CamInfo camInfo)
{
	// The background is drawn before base.Draw so the title lands on top of it.
	if(currentState == STATES.ACTIVE)
	{
		doBlackout = true;
		DrawBackground(graphics, ddraw, camInfo);
	}
	base.Draw(graphics, ddraw, camInfo);
	// These two are drawn in every state, after the title.
	pauseMenu.Draw(graphics, ddraw, camInfo);
	deadMenu.Draw(graphics, ddraw, camInfo);

	switch (currentState)
	{
		case STATES.IN_SUB_MENU:
		if ((currentSubMenu != null))
		{
			// In a sub menu the title is drawn again after the camera adjustment.
			AdjustForCamera(menuScale, camInfo);
			BaseDraw(graphics, ddraw, camInfo);
			if(frontMenu.CurrentState == STATES.ACTIVE)
			{
			}
		}
		break;

		case STATES.ACTIVE:
		
		break;

		case STATES.LOAD_WAIT:

		// The loading block is centred horizontally and starts 60% of the way down the viewport.
		Vector2 position = new Vector2(
		  graphics.GraphicsDevice.Viewport.X +
		     graphics.GraphicsDevice.Viewport.Width * 0.5f,
		     graphics.GraphicsDevice.Viewport.Y +
		     graphics.GraphicsDevice.Viewport.Height * 0.6f);

		{
			SpriteFont font = LowGame.fonts[5].Font;
			ShadowDrawString(LowGame.spriteBatch, font, LoadStr1,
				position - (font.MeasureString(LoadStr1) * copyrightScale) * 0.5f,
				copyrightScale, Color.LightGoldenrodYellow, 0f);

			position.Y += 35;
			SpriteFont smallerFont = LowGame.fonts[4].Font;
			// The two hint lines are drawn at scale one in the smaller font, each 35 pixels below
			// the line before.
			ShadowDrawString(LowGame.spriteBatch, smallerFont, LoadStr2,
				position - (smallerFont.MeasureString(LoadStr2) * 0.5f),
				Vector2.One,
				Color.LightGoldenrodYellow, 0f);
			position.Y += 35;
			ShadowDrawString(LowGame.spriteBatch, smallerFont, LoadStr3,
				position - (smallerFont.MeasureString(LoadStr3) * 0.5f),
				Vector2.One,
				Color.LightGoldenrodYellow, 0f);
		}

		break;

		case STATES.INACTIVE:
			break;
	}
}

public override void Update(FrameTime notMenuframeTime, int newThreadIndex)
{
	// Menus always run on menu time, not the frame time passed in.
	FrameTime frameTime = MidGameAccess.MenuFrameTimeAccess;

	// Every child gets the menu frame time, not the notMenuframeTime argument.
	base.Update(frameTime, newThreadIndex);
	farBackground.Update(frameTime, newThreadIndex);
	pauseMenu.Update( frameTime, newThreadIndex );
	deadMenu.Update( frameTime, newThreadIndex );

	// Sound is held until game data has loaded and the menu is not inactive.
	if(currentState != STATES.INACTIVE && startAudio &&
	        MidGameAccess.LoadState != MidGame.LOAD_STATE.LOADING_GAME_DATA ) {
		// Clearing the flag first makes the music and sound start once for each entry into ACTIVE.
		startAudio = false;
		MidGameAccess.StartTitleMusic();
		PlaySound("ArmorXXL");
	}
	switch (currentState)
	{
		case STATES.IN_SUB_MENU:
		
		// The title stays visible (IDLE) only while the front menu is active, otherwise it plays
		// GONE. The current index is checked so the blend doesn't restart every frame.
		int newLoc = CurrentAnimIndex();
		if(frontMenu.CurrentState == STATES.ACTIVE) {
			if(newLoc != (int)ANIMS.IDLE)
				PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
		}
		else {
			if(newLoc != (int)ANIMS.GONE)
				PlayAnim((int)ANIMS.GONE, AnimBlend.defaultBlendTime, playSpeed);
		}
		break;

		case STATES.ACTIVE:
		
		// Controller 0 is always taken, so ACTIVE passes on to the front menu and starts loading
		// data on the first update.
		int playerIndex = 0;
		if(playerIndex != -1) {
			MenuBase.menuPlayerIndex = playerIndex;
			MidGameAccess.PlayerControllerIndex = playerIndex;
			MidGameAccess.LoadState = MidGame.LOAD_STATE.LOADING_GAME_DATA;
			gotoSubMenu( frontMenu );
		}
		
		break;

		case STATES.LOAD_WAIT:
		// LOAD_WAIT keeps the loading text on screen for more than 500 time units before the first
		// level starts.
		if(currentStateTime > 500) {
			// The state is set before the level starts so this branch runs only once; the setter
			// also zeroes currentStateTime.
			CurrentState = STATES.INACTIVE;
			MidGameAccess.StartNewGameReal(NewGameMenu.levelStrNames[0], false);
		}
		break;
	}
}

public override void RefreshBallDiscPos( int newThreadIndex, FrameTime frameTime)
{
    // Each submenu refreshes its own ball disc position here.
    pauseMenu.RefreshBallDiscPos(newThreadIndex, frameTime);
    deadMenu.RefreshBallDiscPos(newThreadIndex, frameTime);
    frontMenu.RefreshBallDiscPos(newThreadIndex, frameTime);
}

} //end class
