/*
 * Shows an on-screen hint while the player stands inside this volume. MenuIndex, set in the
 * editor, picks the line from menuText. PostLoad spawns a backing object that this volume updates,
 * draws and destroys itself. Update runs a state machine from OFF to ANIM_IN to PLAYING to
 * ANIM_OUT and back to OFF, fading the back and text alphas over animTime and reversing mid-fade
 * if the player re-enters or leaves. Draw word-wraps the text to a maximum width and draws the
 * backing box and the lines near the bottom of the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class ShowControlsVolume : Volume
{
  

    enum STATES
    {
        OFF,
        PLAYING,
        OUT_VOLUME_WAIT,
        IN_VOLUME_WAIT,
        OFF_NO_RETRIGGER,

        ANIM_IN,
        ANIM_OUT
    }

    private STATES currentState = STATES.OFF;
    STATES CurrentState
    {
        get
        {
            return currentState;
        }
        // Leaving PLAYING plays the close sound before the state changes, and entering PLAYING
        // plays the open sound and the backing ON animation. Assigning PLAYING while already in
        // PLAYING plays both sounds.
        set
        {
            switch(currentState)
            {
                case STATES.PLAYING:
                    PlaySound("menu_close");
                    break;
            }

            currentState = value;
            currentStateTimer = 0;

            switch(currentState)
            {
                case STATES.OFF:
                    break;

                case STATES.ANIM_IN:
                case STATES.ANIM_OUT:
                    break;

                case STATES.PLAYING:
                    PlaySound("menu_open");
                    menuSelectionBack.PlayAnim((int)BACK_ANIMS.ON, AnimBlend.defaultBlendTime, 1);
                    break;
                case STATES.IN_VOLUME_WAIT:
                    break;
                case STATES.OUT_VOLUME_WAIT:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Reset by every state change and advanced in Update.
    /// </summary>
    float currentStateTimer = 0;

    int menuIndex = 0;
    GameObj menuSelectionBack = null;

    static float menuScale = 0.5f;
    static float menuXScale = 1.45f;
    static float menuYScaleOneLine = 0.5f;
    static float menuYScale = 1f;

    /// <summary>
    /// Indexed by menuIndex, which PostLoad asserts is below the array length.
    /// </summary>
    private static string[] menuText = new string[]{ "Tap the A button to swing.",      // GRAPPLE1
                                                     "Hold the X button to grab.",      // COMBAT_GRAB
                                                     "Tap the X button to throw.",      // COMBAT2
                                                     "While hanging, hold the A button and move the Left Stick for manual control.",
                                                                                        // GRAPPLE2
                                                     "Tap the Y button to fire launcher.",
                                                     "Tap the Right Shoulder button to swap ordinance in launcher.",
                                                     "Tap the B button to jump. Hold to hover longer.",
                                                     "Tap the X button to grab.",
                                                     "Stop on save pools to record progress and regain energy.",
                                                     "Tap the Left Shoulder button to swap combat arms.",
                                                     "Hold the Left Stick to the RIGHT or LEFT to drive up walls.",
                                                     "Hold the stick to the LEFT to drive up walls to the left.", 
                                                     "Tap the X button to stab the Ramming Blade repeatedly.",
                                                     "Touching save pools registers a checkpoint.",
                                                     "While hanging, press UP on the left stick to swing UPWARDS.",
                                                     "Collect minor VALD deposits to eventually upgrade armor. (See Start Menu)",
                                                     "Major VALD deposits upgrade armor faster. The thin white bar in the HUD tracks this.",
                                                     "Tap the X button to punch.",
                                                     };

    /// <summary>
    /// Both waits are zero, so PLAYING hands over to ANIM_OUT on the first frame the player is
    /// outside after entering.
    /// </summary>
    private static float displayWaitTime = 0f;
    private static float afterDisplayWaitTime = 0f;
    private static Vector2 sSubtitleBackHalfSize = new Vector2 (250, 300);
    private static Vector2 sSubtitleBackBuffer = new Vector2 (25, 250);
    private static Vector2 sSubtitleBackMaxSize = new Vector2 (500, 700);
    private static Vector2 sSubtitleBackMinSize = new Vector2 (200, 200);
    private static float sSubtitleLengthMax = 660;
    private static Color sSubtitleColor = new Color (255, 255, 220, 255);
    private static float screenBottomOffset = 64;

    private static float constantMaxBackAlpha = 0.5f;
    private static float constantMaxTextAlpha = 1.0f;
    /// <summary>
    /// Length of each fade, compared against alphaTime in the ANIM_IN and ANIM_OUT cases.
    /// </summary>
    private static float animTime = 300f;

    /// <summary>
    /// The min and max alphas are rewritten during fades, so an interrupted fade resumes from the
    /// alpha it had reached.
    /// </summary>
    private float minBackAlpha = 0f;
    private float minTextAlpha = 0f;
    private float maxBackAlpha = 0.45f;
    private float maxTextAlpha = 1f;

    private float currentBackAlpha;
    private float currentTextAlpha;

    private float alphaTime = 0;


    // START GENERIC

    //-----------------------------------------------------------------------------
    // Initialize()
    //-----------------------------------------------------------------------------
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
    }

    //-----------------------------------------------------------------------------
    // PostLoad()
    //-----------------------------------------------------------------------------
    public override void PostLoad()
    {
        base.PostLoad();

        // Spawned with AddStyle.DONT_ADD and driven from this volume's Update and Draw, so
        // LevelDestroy also has to destroy it.
        menuSelectionBack = GameObj.SpawnObj("GameObj", this /*shareTimeReference*/, this /*ownerToLink*/,
                                        "menus\\subtitleback", "menus\\subtitleback", Pos, Angle, Scale, FacingDirX, FacingDirY,
                                        level, layer, AddStyle.DONT_ADD);

        menuSelectionBack.PlayAnim((int)BACK_ANIMS.IDLE_WAIT, AnimBlend.defaultBlendTime, 1);
        // The backing box starts black and invisible until a fade raises its alpha.
        menuSelectionBack.Tint = Vector3.Zero;
        menuSelectionBack.Alpha = 0;
        alphaTime = 0;

        ASSERT(menuIndex < menuText.Length, "PostLoad, exceeds menuIndex max: " + menuText.Length.ToString());
    }

    //-----------------------------------------------------------------------------
    // LevelDestroy()
    //-----------------------------------------------------------------------------
    public override void LevelDestroy() // virtual
    {
        // Destroyed before the base teardown and then nulled, so a second LevelDestroy skips it.
        if (menuSelectionBack != null)
        {
            menuSelectionBack.LevelDestroy();
            menuSelectionBack = null;
        }
        base.LevelDestroy();
    }

    [LevEditInt]
    public int MenuIndex
    {
        get {
            return  menuIndex;
        }
        set {
            menuIndex = value;
        }
    }


    //-----------------------------------------------------------------------------
    // Draw()
    //-----------------------------------------------------------------------------
    public override void Draw(GraphicsDeviceManager graphics, DebugDraw debugDraw, CamInfo cameraInfo)
    {
        // Drawing happens only while MidGame.DrawHUDDebug is set.
        if (!MidGame.DrawHUDDebug)
            return;

        if ((currentState == STATES.PLAYING ||
             currentState == STATES.ANIM_IN ||
             currentState == STATES.ANIM_OUT) &&
            !MidGame.MoviePlaying &&
            !MidGame.NonHeroMoviePlaying)
        {
            // Holds the start index of each wrapped line, up to 20 lines. Entries past maxLines
            // stay zero.
            int[] lineStartIndex = new int[20];
            int maxLines = 0;

            BitmapFont backVolText = LowGame.fonts[(int)LowGame.FONT.HUD];
            string volumeText = menuText[menuIndex];

            lineStartIndex[0] = 0;
            int i = 0;

            int lastIndex = volumeText.Length;
            int nextLastIndex = lastIndex;

            // Greedy word wrap: measure the text from i to nextLastIndex, and while it is wider
            // than sSubtitleLengthMax, pull the end back to the last space before it. Once a piece
            // fits it becomes a line, and the next line starts after that space. Example with text
            // "aa bb cc" (length 8), supposing only "aa bb" fits: the first measure fails and
            // LastIndexOf returns 5. "aa bb" then fits, so lineStartIndex[1] = 6, and "cc" fits
            // and ends the loop with maxLines = 1.
            while (i < lastIndex)
            {
                float textWidth = backVolText.MeasureString( volumeText.Substring(i , nextLastIndex - i ) );

                if (textWidth > sSubtitleLengthMax)
                {
                    // Searches backward from nextLastIndex - 1 over nextLastIndex - i characters
                    // only, so the break never falls before the current line start.
                    nextLastIndex = volumeText.LastIndexOf(' ', nextLastIndex - 1, nextLastIndex - i);
                    if (nextLastIndex < 0)
                    {
                        // no space to break at, so the rest stays on this line
                        nextLastIndex = lastIndex;
                        i = lastIndex;
                    }
                }
                else
                {
                    i = nextLastIndex;

                    if (nextLastIndex != lastIndex)
                    {
                        // The pre-increment skips the space, so it starts neither line. Drawing
                        // later ends the previous line at this start minus one.
                        lineStartIndex[++maxLines] = ++i;
                        nextLastIndex = lastIndex;
                    }
                }
            }

            Viewport view = graphics.GraphicsDevice.Viewport;

            Vector2 backSize = new Vector2(0, -graphics.GraphicsDevice.Viewport.Height / 2 + screenBottomOffset);
            Vector2 textLoc = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2,  graphics.GraphicsDevice.Viewport.Height - screenBottomOffset);

            // menuScale is divided by the camera zoom. At zoom 2 the box's X scale is 0.5 / 2 *
            // 1.45 = 0.3625.
            float localMenuScale = menuScale / cameraInfo.Zoom;
            // A zero second start means there is only one line, because any real second line
            // starts at index 1 or later. One-line text gets a shorter backing box and a smaller
            // upward text shift.
            if (lineStartIndex[1] == 0)
                menuSelectionBack.Scale = new Vector2(localMenuScale * menuXScale, localMenuScale  * menuYScaleOneLine);
            else
                menuSelectionBack.Scale = new Vector2(localMenuScale * menuXScale, localMenuScale  * menuYScale);


            if(lineStartIndex[1] == 0)
                textLoc += new Vector2(0, -6);
            else
                textLoc += new Vector2(0, -26);

            // The back is positioned from the negated camera position plus the zoom-divided
            // offset, half the viewport height up minus screenBottomOffset.
            menuSelectionBack.Pos = -cameraInfo.Pos + backSize / cameraInfo.Zoom;

            menuSelectionBack.Alpha = currentBackAlpha;

            // The skeleton is refreshed right before drawing because this object is not added to
            // the level.
            menuSelectionBack.RefreshSkel(LowGame.loadingThreadIndex);
            menuSelectionBack.Draw(graphics, debugDraw, cameraInfo);

            base.Draw(graphics, debugDraw, cameraInfo);
            // PreDrawString and PostDrawString bracket every string draw in this method.
            Quad.PreDrawString(level.midGame.graphics);

            for (int fontLineIndex = 0; fontLineIndex <= maxLines; fontLineIndex++)
            {
                int lineStart = lineStartIndex[fontLineIndex];
                // Every line but the last ends one character before the next start, dropping the
                // space. The last line runs to the end of the text.
                int end = fontLineIndex != maxLines ? lineStartIndex[fontLineIndex + 1] - 1 : lastIndex;
                string subStr = volumeText.Substring(lineStart, end - lineStart);

                var rgb = sSubtitleColor.ToVector4();
                // Keeps the subtitle color's RGB and replaces its alpha with the current fade
                // value.
                rgb.W = currentTextAlpha;
                backVolText.DrawStringShadowed(subStr, textLoc, new Color(rgb));

                textLoc.Y += backVolText.LineHeight;
            }

            Quad.PostDrawString(MidGameAccess.graphics);
        }
    }


    public override void Update( FrameTime frameTime, int newThreadIndex )
    {
        base.Update(frameTime, newThreadIndex);

        currentStateTimer += frameTime.GetStep();

        // Relies on PostLoad having spawned menuSelectionBack.
        menuSelectionBack.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case STATES.OFF:
                if (PlayerInVolume(this, true, true))
                {
                    CurrentState = STATES.ANIM_IN;
                }
                break;

            case STATES.PLAYING:
                if (currentStateTimer > displayWaitTime)
                {
                    if (!PlayerInVolume(this, true, true))
                    {
                        CurrentState = STATES.ANIM_OUT;
                    }
                }
                break;

            case STATES.IN_VOLUME_WAIT:
                if (!PlayerInVolume(this, true, true))
                {
                    CurrentState = STATES.OUT_VOLUME_WAIT;
                }
                break;

                case STATES.OUT_VOLUME_WAIT:
                if (currentStateTimer > afterDisplayWaitTime)
                {
                    CurrentState = STATES.ANIM_OUT;
                }
                break;


            case STATES.ANIM_IN:

                if (!PlayerInVolume(this, true, true))
                {
                    alphaTime = 0;
                    CurrentState = STATES.ANIM_OUT;              
                }
                else
                {
                    // Linear fade from the current min to the fixed max. From min 0, at alphaTime
                    // 150 the back alpha is 0.5 * 150 / 300 = 0.25.
                    currentBackAlpha = minBackAlpha + (constantMaxBackAlpha - minBackAlpha) * alphaTime / animTime;
                    currentTextAlpha = minTextAlpha + (constantMaxTextAlpha - minTextAlpha) * alphaTime / animTime;

                    // Records the reached alpha so that ANIM_OUT, if the player leaves now, fades
                    // down from here rather than from the full value.
                    maxBackAlpha = currentBackAlpha;
                    maxTextAlpha = currentTextAlpha;

                    alphaTime += frameTime.GetStep();

                    if (alphaTime > animTime)
                    {
                        alphaTime = 0;

                        maxBackAlpha = constantMaxBackAlpha;
                        maxTextAlpha = constantMaxTextAlpha;

                        // alphaTime goes back to zero, so a later ANIM_OUT starts its fade fresh.
                        CurrentState = STATES.PLAYING;
                    }
                }
                break;

            case STATES.ANIM_OUT:

                if (!PlayerInVolume(this, true, true))
                {
                    // Linear fade from max to 0. If a fade-in stopped at back alpha 0.25, then at
                    // alphaTime 150 this gives 0.25 - 0.5 * 0.25 = 0.125.
                    currentBackAlpha = maxBackAlpha - (alphaTime / animTime) * (maxBackAlpha);
                    currentTextAlpha = maxTextAlpha - (alphaTime / animTime) * (maxTextAlpha);

                    // Records the reached alpha so that re-entering starts ANIM_IN from here.
                    minBackAlpha = currentBackAlpha;
                    minTextAlpha = currentTextAlpha;

                    alphaTime += frameTime.GetStep();

                    if (alphaTime > animTime)
                    {

                        alphaTime = 0;
                        minBackAlpha = 0;
                        minTextAlpha = 0;

                        CurrentState = STATES.OFF;
                    }
                }
                else
                {
                    // Re-entering mid fade-out restarts the fade-in clock from the alpha already
                    // reached.
                    alphaTime = 0;
                    CurrentState = STATES.ANIM_IN;
                }
                break;
                
        }
    }

    // END GENERIC

    private enum BACK_ANIMS
    {
        OFF,
        ON,
        IDLE_WAIT
    }

    enum MESSAGES
    {
        GRAPPLE1,
        COMBAT_GRAB,
        COMBAT2,
        GRAPPLE2,
        LAUNCHER1,
        LAUNCHER2,
        JUMP1,
        GRAB_UPGRADES,
        SAVE_POOLS,
        SWAP_ARMS,
        DRIVE_RIGHT,
        DRIVE_LEFT,
        BLADE1,
    }
}
