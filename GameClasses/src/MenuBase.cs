/*
 * Provides the shared base for menu objects. It combines a state machine driven through
 * CurrentState, a list of buttons that stick, keyboard and mouse move between, and a tree of
 * sub-menus laid out on rings in menu space. It also holds static helpers that read controller
 * presses and draw shadowed or word-wrapped text. Update and Draw act only in ACTIVE and
 * IN_SUB_MENU, and IN_SUB_MENU forwards both calls to the current sub-menu. While ACTIVE, Update
 * eases the shared menu camera toward menuCameraTarget and reads selection input only once the
 * camera has arrived. PostLoad must run before Update or Draw, because it creates the static
 * reticule, selector and background textures that every menu shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


/// <summary>
/// Subclasses fill the buttons list through addButton or addAndLinkButton and enter the menu
/// through TurnOn, resetMenu or a parent's gotoSubMenu.
/// </summary>
public class MenuBase : GameObj
{

    // string forming
    protected string menuTitle = string.Empty;
    protected string menuTitleOff = string.Empty;
    protected string menuDescription = string.Empty;
    protected Vector2 buttonDescStartOff = new Vector2( -300, -150 );

    // menu scale
    public float thisMenuScale = 1;

    public Vector2 extraTitleOffset = Vector2.Zero;
    public Vector2 buttonPosStartPerc = new Vector2(.5f, .52f);

    /// <summary>
    /// Holds -1 until CheckMenuSelectionMade records the controller slot that confirmed a
    /// selection. It is static, so all menus see the same value.
    /// </summary>
    public static int menuPlayerIndex = -1;

#region static vars

    public float CurrentStateTime
    {
        get
        {
            return currentStateTime;
        }
    }


    /// <summary>
    /// Assigning any value, even the current one, zeroes currentStateTime. Only ACTIVE runs extra
    /// set-up in the switch below.
    /// </summary>
    public virtual STATES CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            currentStateTime = 0;
            currentState = value;

            switch (currentState)
            {
                case STATES.ACTIVE:
                    // A value of 1 marks a fresh activation. Draw raises it to 2 after one
                    // RefreshSkel call, so the skeleton is refreshed on the first drawn frame
                    // after each activation.
                    newActive = 1;
                    PlayAnim(0, 0, .6f);

                    // The guard is needed because buttons[0] would throw on an empty list. The
                    // reticule is static, so this moves the cursor that every menu shares.
                    if (buttons.Count > 0)
                    {
                        reticule.Pos = buttons[0].getCursorPos();
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// states that the menu is in
    /// </summary>
    public enum STATES
    {
        /// <summary>
        /// Of these states, this class's Update and Draw act only on ACTIVE and IN_SUB_MENU, and
        /// TurnedOn treats every state except INACTIVE as on.
        /// </summary>
        INACTIVE,
        ACTIVE,
        FIRST_PICK,
        GUIDE_WAIT,
        LOAD_WAIT,
        LOADING,
        SELECTION_MADE,
        EXIT_READY,
        NEED_LIVE,
        OPTIONS,
        AWARDS,
        STORY_INTRO,
        STORY_ENDING,
        STORY_GAME_OVER,

        IN_SUB_MENU
    }

    /// <summary>
    /// Defines moving from stick to dpad
    /// </summary>
    public static float stickMoveX = .5f;
    /// <summary>
    /// A stick axis must pass these thresholds to count as a move. For left and right, the vertical
    /// axis must also stay under stickMoveY. For example, (0.7, 0.3) reads as right, but (0.7, 0.6)
    /// does not.
    /// </summary>
    public static float stickMoveY = .5f;



    /// <summary>
    /// alpha use for background
    /// </summary>
    protected static float backgroundAlpha = .5f;
    /// <summary>
    /// padding on the screen, used for bounding the menu cursor
    /// </summary>
    public static float screenPadding = 20f;

    /// <summary>
    /// For this long after a state change, Update keeps forcing the first button and pad mode.
    /// Mouse-over focus and the move sound wait until the time has passed.
    /// </summary>
    private static readonly float noMouseTime = 500f;
    public static float loadWaitTime = 200f;


    // change the title
    public delegate void OnLanguageChangeCall();
    public static OnLanguageChangeCall doLanguageChange;

	// state
    protected STATES currentState = STATES.INACTIVE;
    protected float currentStateTime = 0;
    protected static float leftPosX = 0.2f;


    // backgrounds
    protected static Texture2D backTexture;
    /// <summary>
    /// Both textures are static and loaded by the first PostLoad that finds them null, so every
    /// menu draws with the same instances.
    /// </summary>
    protected static Texture2D backTextureFullBlack;



    // list of buttons
    protected List<ButtonBase> buttons;
    

    /// <summary>
    /// DebugDrawLevEditor copies this into CollNode.collNodeColor before drawing collision nodes.
    /// </summary>
    public static Vector3 debugObjColor = new Vector3(0.5f, 1, 0.5f);


    /// <summary>
    /// Every PostLoad spawns a new reticule and selector into these static fields, so the menu
    /// loaded last supplies the instances all menus use.
    /// </summary>
    protected static SelectionReticule reticule;
    /// <summary>
    /// Update moves menuSpaceCamera toward menuCameraTarget each active frame. resetMenu sets the
    /// target to the reset menu's own offset.
    /// </summary>
    protected static Vector2 menuSpaceCamera = Vector2.Zero;
    protected static Vector2 menuCameraTarget = Vector2.Zero;
    protected static Selector selector;

    public static float minStickMag = .1f;
    public static float minStickMagMenu = .45f;


    // strings
#region strings
    // title
    public static Vector2 subtitleOfs = new Vector2( -580f, -200f );

    // subtitle
    private static float sSubtitleLengthMax = 600f;
    /// <summary>
    /// This is the default colour used by the shortest DrawWrapStr overload.
    /// </summary>
    private static Color sSubtitleColor = Color.PeachPuff;
    private static Vector2 subtitleScale = new Vector2(1, 1);
    /// <summary>
    /// This is the vertical step between wrapped lines before drawScale.Y multiplies it.
    /// </summary>
    private static float lineHeight = 25;


    /// <summary>
    /// These form a static cache shared by every DrawWrapStr call. subtitleLineCount holds the
    /// index of the last line, not the number of lines, so a one-line string leaves it at 0.
    /// </summary>
    private static string[] strWrappedArray = new string[10];
    private static string stringLastWrapped = "";
    private static int subtitleLineCount = 0;
#endregion

    /// <summary>
    /// Draw passes this to AdjustForCamera, which divides it by the camera zoom.
    /// </summary>
    public static float menuScale = 1;

    /// <summary>
    /// Only the MenuSpaceCamera getter adds this. Update's easing and DrawBackground read the raw
    /// field, so the modifier shifts what outside readers see without changing the approach to the
    /// target.
    /// </summary>
    public static Vector2 menuSpaceCameraModifier = new Vector2(0,0);
    public static float cameraOffsetMag = 200;

#endregion


    /// <summary>
    /// menus are flexible with adding sub-menus
    /// </summary>
    protected List<MenuBase> subMenus = new List<MenuBase>();
    /// <summary>
    /// This is the radius of the ring on which updateSubmenuPositions places child menus around
    /// their parent.
    /// </summary>
    public static float SubMenuOffset
    {
        get
        {
            return subMenuOffset;
        }
    }


    /// <summary>
    /// Links the child back to this menu and registers it once in the root's master list. It gives
    /// the child a depth one greater than this menu and a 1-based number equal to its place in
    /// subMenus, then re-lays out every child. subMenus itself does not reject duplicates. The
    /// root's master list must already exist, created by PostLoad or the setter, or the Contains
    /// call fails on null.
    /// </summary>
    public void addSubMenu( MenuBase newSubMenu )
    {
        subMenus.Add( newSubMenu );
        newSubMenu.parentMenu = this;

        if (!MasterSubMenuList.Contains(newSubMenu))
        {
            MasterSubMenuList.Add(newSubMenu);
        }

        newSubMenu.totalDepth = totalDepth + 1;
        // Count is read after the Add, so the first child gets 1, the second 2, and so on.
        newSubMenu.subMenuNum = subMenus.Count;
        updateSubmenuPositions();
    }

    /// <summary>
    /// The root keeps 1. addSubMenu and updateSubmenuPositions set each child to its parent's depth
    /// plus one.
    /// </summary>
    protected float totalDepth = 1;

    protected Vector2 menuSpaceOffset = Vector2.Zero;
    public Vector2 MenuSpaceOffset
    {
        get
        {
            return menuSpaceOffset;
        }
        set
        {
            menuSpaceOffset = value;
        }
    }
    /// <summary>
    /// Defaults to 700 menu-space units.
    /// </summary>
    private static float subMenuOffset = 700;
    protected int subMenuNum = 0;

    public int SubMenuNum
    {
        get
        {
            return subMenuNum;
        }
    }



    /// <summary>
    /// Only the root's field is ever returned. A menu with a parent ignores its own field and
    /// defers upward.
    /// </summary>
    protected List<MenuBase> masterSubMenuList = null;
    public List<MenuBase> MasterSubMenuList
    {
        get
        {
            // The getter walks up parentMenu links until it reaches the menu with no parent.
            if (parentMenu == null)
            {
                return masterSubMenuList;
            }
            else
            {
                return parentMenu.MasterSubMenuList;
            }
        }
        set
        {
            masterSubMenuList = value;
        }
    }

    protected Vector2 menuSpaceOffMan = Vector2.Zero;
    public Vector2 MenuSpaceOffMan
    {
        get
        {
            return menuSpaceOffMan;
        }
        set
        {
            menuSpaceOffMan = value;
        }
    }



    /// <summary>
    /// Places each child on a ring of radius subMenuOffset around this menu and then recurses, so
    /// one call from the root re-lays out the whole tree. For example, a root with four children
    /// spaces them a quarter turn apart from angle 0: (700,0), (0,700), (-700,0) and (0,-700), each
    /// plus the root's offset. A leaf returns at once and keeps the offset its parent gave it.
    /// </summary>
    public void updateSubmenuPositions()
    {
        if (subMenus.Count < 1)
        {
            return;
        }

        // A non-root menu divides the circle into children + 5 slots and starts three slots past
        // the angle of -menuSpaceOffset. With two children, the slot is 2π/7, and the children sit
        // about 154° and 206° past that angle, evenly straddling 180°.
        float angDivisions = MathHelper.TwoPi / (subMenus.Count + 5);
        float startAng = angDivisions * 3;
        
        if (parentMenu == null)
        {
            angDivisions = MathHelper.TwoPi / subMenus.Count;
            startAng = 0;
        }
        
        if (parentMenu != null)
        {
            startAng += MathHelp.VectorToAng(-menuSpaceOffset);

            // Depth is refreshed from the parent here as well, so it stays right even when the
            // tree is re-laid out without addSubMenu.
            totalDepth = parentMenu.totalDepth + 1;
        }


        foreach (MenuBase m in subMenus)
        {
            Vector2 aadd = Vector2.Zero;
            aadd.X = (float)Math.Cos(startAng) * subMenuOffset;
            aadd.Y = (float)Math.Sin(startAng) * subMenuOffset;

            // Offsets are absolute in menu space: the child's ring position is added to this
            // menu's own offset.
            aadd += menuSpaceOffset;

            m.MenuSpaceOffset = aadd;

            startAng += angDivisions;

            // The child must receive its offset before it recurses, because its own layout reads
            // menuSpaceOffset.
            m.updateSubmenuPositions();
        }
    }

    // what is being highlighted
    protected ButtonBase currentButton = null;
    /// <summary>
    /// Update compares this with currentButton to decide when to play the move sound.
    /// </summary>
    protected ButtonBase previousButton = null;
    public bool menuHighlighted = false;

    // parents and submenus
    protected MenuBase currentSubMenu = null;
    /// <summary>
    /// This is null for the root. Whether a parent exists decides ring layout, ownership of the
    /// master list, and whether back input does anything.
    /// </summary>
    public MenuBase parentMenu = null;
    /// <summary>
    /// When false, B and Escape never return to the parent menu.
    /// </summary>
    protected bool allowButtonBackup = true;
    /// <summary>
    /// Update passes this to the up and down checks, which then also accept the keyboard.
    /// </summary>
    protected bool allowKeys = true;

    // background
    protected Vector2 selectScale = new Vector2(.9f, .9f);
    protected Vector2 nonSelectScale = new Vector2(.7f, .6f);
    protected Vector2 selectionPosAddFront = new Vector2(0, 40);
    protected Vector2 selectionPosAdd = new Vector2(0, 35);
    protected Vector2 selectionPosAddBuy = new Vector2(0, 50);
    protected Color offColorBlack = new Color(1, 0, 0, .5f);



    /// <summary>
    /// Does nothing in this class. Subclasses may override it.
    /// </summary>
    public virtual void RefreshBallDiscPos( int newThreadIndex, FrameTime frameTime )
    {
    }

    // help string
    protected string helpStr = "(B) exits";

    // used for expanding the hexes
    public DelayTimer optionExpandTimer = new DelayTimer(500);
    /// <summary>
    /// UpdateOneSwitchCycle wraps cycleTimer back to zero once it passes this value.
    /// </summary>
    protected float cycleTime = 1.3f;
    protected float cycleTimer = .01f;
    /// <summary>
    /// 0 before any activation, 1 right after entering ACTIVE, and 2 once Draw has refreshed the
    /// skeleton.
    /// </summary>
    protected int newActive = 0;

    /// <summary>
    /// Throws if the menu has no buttons, since it indexes the list directly.
    /// </summary>
    public ButtonBase StartButton
    {
        get
        {
            return buttons[0];
        }
    }

    /// <summary>
    /// resetMenu sets this. While it is set, a confirm is swallowed and back input is ignored.
    /// Update clears it on the first frame that reads no confirm, including frames where selection
    /// is disabled because the camera is still moving.
    /// </summary>
    protected bool selectionProtection = false;






    /// <summary>
    /// Creates the empty button list that resetMenu, Update and Draw iterate. Collision is switched
    /// off for the menu object itself.
    /// </summary>
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        CollOn = false;

        drawNodeName = "rectVol";

        buttons = new List<ButtonBase>();
    }


    public static SelectionReticule Reticule
    {
        get
        {
            return reticule;
        }
    }

    /// <summary>
    /// Converts the reticule's centre-based offset into screen coordinates with
    /// translateAboutCenter.
    /// </summary>
    public Vector2 retPos
    {
        get
        {
            return translateAboutCenter(reticule.offset, MidGameAccess );
        }
    }
    /// <summary>
    /// The getter adds menuSpaceCameraModifier, but the setter writes the raw field.
    /// </summary>
    public static Vector2 MenuSpaceCamera
    {
        get
        {
            return menuSpaceCamera + menuSpaceCameraModifier;
        }
        set
        {
            menuSpaceCamera = value;
        }
    }
    public static Vector2 MenuCameraTarget
    {
        get
        {
            return menuCameraTarget;
        }
        set
        {
            menuCameraTarget = value;
        }
    }
    /// <summary>
    /// Loads the shared textures once, then spawns a fresh reticule and selector on every call.
    /// Setting INACTIVE takes no branch in the setter, so it only zeroes the state timer.
    /// </summary>
    public override void PostLoad()
    {
        base.PostLoad();
        
        if (backTexture == null)
        {
            backTexture = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\black_rect512");
        }
        if (backTextureFullBlack == null)
        {
            backTextureFullBlack = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\blackrect64");
        }

        // The reticule is tinted green and scaled to 1.5, and replaces whatever reticule a
        // previous PostLoad created.
        reticule = (SelectionReticule)SpawnObj("Game.SelectionReticule", this, this, "", "hero\\reticule", Vector2.Zero, Angle, .5f * Scale, 1, 1, level, Layer, AddStyle.DONT_ADD);
        reticule.Tint = new Vector3(0, 1, 0);
        reticule.Scale = new Vector2(1.5f);


        GatherCollExtents( loadingThreadIndex );


        selector = (Selector)SpawnObj("Selector", this, this, "", "Selector",
            Vector2.Zero, Angle, .5f * Scale, 1, 1, level, Layer, AddStyle.DONT_ADD);


        CurrentState = STATES.INACTIVE;

        // done to prevent double spawns
        masterSubMenuList = new List<MenuBase>();
    }

    /// <summary>
    /// Accumulates the unmodified frame step and wraps to zero once past cycleTime, discarding any
    /// excess. With cycleTime 1.3, a timer at 1.25 plus a step of 0.1 reaches 1.35 and drops to 0.
    /// </summary>
    protected void UpdateOneSwitchCycle( FrameTime frameTime )
    {
        cycleTimer += frameTime.GetStepNoMod();
        if ( cycleTimer > cycleTime )
        {
            cycleTimer = 0;
        }
    }

    protected bool TestOneSwitch( GamePadState oldPads, GamePadState pads )
    {
        bool switchOn = false;

        if (switchOn)
        {
            cycleTimer = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stretches backTexture over the whole viewport, tinted black at the given alpha. It does not
    /// call Begin, so LowGame.spriteBatch must already be between Begin and End.
    /// </summary>
    public void DrawBackground(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo, float useAlpha)
    {
        // shade
        LowGame.spriteBatch.Draw(backTexture, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height),
            new Color(0, 0, 0, useAlpha));

    }
    /// <summary>
    /// Draws nothing unless doBlackout is set. Over a running action level it darkens the scene at
    /// 0.3 alpha. Otherwise it paints the screen fully black and draws the far background over it.
    /// </summary>
    public void DrawBackground(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {

        if ( doBlackout )
        {
            if ( MidGameAccess.ActionLevelRunning() )
            {
                // shade
                LowGame.spriteBatch.Draw(backTexture, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height),
                    new Color(0, 0, 0, .3f));
            }
            else
            {
                // shade
                LowGame.spriteBatch.Draw(backTextureFullBlack, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height),
                    Color.Black);

                // The far background's scale is divided by the zoom, so its on-screen size stays
                // fixed as the camera zooms.
                MenuTitle.farBackground.UniformScale = MenuTitle.farBackgroundScale / camInfo.Zoom;
                // The raw menu camera field, not the modified property, drives the background's
                // parallax shift.
                MenuTitle.farBackground.Pos = -camInfo.Pos + menuSpaceCamera * MenuTitle.farBackgroundMoveMod;

                MenuTitle.farBackground.Draw(graphics, ddraw, camInfo);
            }
        }
    }


    protected void DrawGlowSelector(SpriteBatch batch, int index, Vector2 newScale)
    {
    }

    /// <summary>
    /// Measures the text to centre it on textPos. It then draws two copies in a quarter-brightness
    /// shadow colour, one pixel down-right and one pixel up-left, before the real text.
    /// </summary>
    public static void ShadowDrawString( SpriteBatch batch, SpriteFont useFont, string text, Vector2 textPos, Vector2 textScale, Color drawColor, float angle )
    {
        Vector2 useOrigin = (1.0f / 2) * useFont.MeasureString(text);

        Color shadowColor;
        if ( drawColor.A != 255 )
        {
            // Integer division by 4 darkens each channel while keeping the caller's alpha. For
            // example, PeachPuff (255,218,185) gives a shadow of (63,54,46). The opaque branch
            // uses the three-byte Color constructor, which is fully opaque.
            shadowColor = new Color((byte)(drawColor.R / 4), (byte)(drawColor.G / 4), (byte)(drawColor.B / 4), drawColor.A);
        }
        else
        {
            shadowColor = new Color((byte)(drawColor.R / 4), (byte)(drawColor.G / 4), (byte)(drawColor.B / 4));
        }

        batch.DrawString(useFont, text, textPos + new Vector2(1, 1), shadowColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
        batch.DrawString(useFont, text, textPos - new Vector2(1, 1), shadowColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
        batch.DrawString(useFont, text, textPos, drawColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
    }

    /// <summary>
    /// Works like the overload above, but the caller supplies the origin. DrawWrapStr passes
    /// Vector2.Zero, so its shadowed lines start at linePos instead of being centred on it.
    /// </summary>
    public static void ShadowDrawString( SpriteBatch batch, SpriteFont useFont, string text, Vector2 textPos, Vector2 textScale, Color drawColor, float angle, Vector2 useOrigin )
    {
        Color shadowColor;
        if ( drawColor.A != 255 )
        {
            shadowColor = new Color( (byte)(drawColor.R / 4), (byte)(drawColor.G / 4), (byte)(drawColor.B / 4), drawColor.A );
        }
        else
        {
            shadowColor = new Color( (byte)(drawColor.R / 4), (byte)(drawColor.G / 4), (byte)(drawColor.B / 4) );
        }

        batch.DrawString(useFont, text, textPos + new Vector2(1, 1), shadowColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
        batch.DrawString(useFont, text, textPos - new Vector2(1, 1), shadowColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
        batch.DrawString(useFont, text, textPos, drawColor, angle, useOrigin, textScale, SpriteEffects.None, 1);
    }

    /// <summary>
    /// Draws with a top-left origin and no rotation.
    /// </summary>
    public static void DrawString(SpriteBatch batch, SpriteFont useFont, string text, Vector2 textPos, Vector2 textScale, Color drawColor)
    {
        batch.DrawString(useFont, text, textPos, drawColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 1);
    }
    /// <summary>
    /// Draws with the origin at half the measured size, so the text is centred on textPos.
    /// </summary>
    public static void DrawStringCenter(SpriteBatch batch, SpriteFont useFont, string text, Vector2 textPos, Vector2 textScale, Color drawColor)
    {
        Vector2 useOrigin = (1.0f / 2) * useFont.MeasureString(text);

        batch.DrawString(useFont, text, textPos, drawColor, 0, useOrigin, textScale, SpriteEffects.None, 1);
    }
    /// <summary>
    /// Calls Begin and End on the given batch itself, so it must not be called while that batch is
    /// already begun. It covers the viewport with backTexture at 90% opacity.
    /// </summary>
    public void DrawShadedOverlay(GraphicsDeviceManager graphics, SpriteBatch batch)
    {
        batch.Begin();
        Color shadeColor = new Color(1, 1, 1, .9f);

        Rectangle newRect = new Rectangle(0, 0,
            graphics.GraphicsDevice.Viewport.Width,
            graphics.GraphicsDevice.Viewport.Height);
        batch.Draw(backTexture, newRect, shadeColor);

        batch.End();
    }
    /// <summary>
    /// Same as DrawShadedOverlay, but the opacity is scaled by alphaMod. For example, 0.5 gives
    /// 0.45.
    /// </summary>
    public void DrawShadedOverlayControl(GraphicsDeviceManager graphics, SpriteBatch batch, float alphaMod)
    {
        batch.Begin();
        Color shadeColor = new Color(1, 1, 1, .9f * alphaMod);

        Rectangle newRect = new Rectangle(0, 0,
            graphics.GraphicsDevice.Viewport.Width,
            graphics.GraphicsDevice.Viewport.Height);
        batch.Draw(backTexture, newRect, shadeColor);

        batch.End();
    }
    /// <summary>
    /// Draws in the default subtitle colour with no extra offset, fully revealed and shadowed.
    /// </summary>
    public static void DrawWrapStr(string str, SpriteFont font, GraphicsDeviceManager graphics,
        SpriteBatch batch, Vector2 drawScale)
    {
        DrawWrapStr(str, font, graphics, batch, drawScale, Vector2.Zero, sSubtitleColor);
    }
    public static void DrawWrapStr(string str, SpriteFont font, GraphicsDeviceManager graphics,
        SpriteBatch batch, Vector2 drawScale, Vector2 startOfs, Color drawColor)
    {
        DrawWrapStr(str, font, graphics, batch,
        drawScale, startOfs, drawColor, 1, true);
    }
    /// <summary>
    /// Wraps str to lines no wider than sSubtitleLengthMax, caches them in the static fields, then
    /// draws them downward from a point set by subtitleOfs. Rewrapping happens only when the text
    /// differs, ignoring case, from the cached string. Alternating two strings therefore rewraps on
    /// every call.
    /// </summary>
    public static void DrawWrapStr(string str, SpriteFont font, GraphicsDeviceManager graphics, 
        SpriteBatch batch, Vector2 drawScale, Vector2 startOfs, Color drawColor, float percentDraw, bool shadowed)
    {
        Viewport viewport = graphics.GraphicsDevice.Viewport;

        Vector2 linePos = Vector2.Zero;
        Vector2 textpos = Vector2.Zero;
        Vector2 subtitleOffset = Vector2.Zero;

        int[] newLineIndex;

        //reformat?
        if (string.Compare(stringLastWrapped, str, StringComparison.InvariantCultureIgnoreCase) != 0)
        {

            // A partial reveal clears the cache key, so the next call always rewraps, because the
            // visible part can grow between frames.
            if ( percentDraw < 1 )
            {
                stringLastWrapped = "";
            }
            else
            {
                stringLastWrapped = str;
            }

            // Line starts are held in 20 slots and the wrapped lines go into strWrappedArray,
            // which grows when more lines are needed.
            newLineIndex = new int[20];
            subtitleLineCount = 0;
            
            string strToDraw = str;

            int stringBegin = 0;
            // we need to hit this a certain point to avoid indexouts
            // since we test with lastIndexOf below
            newLineIndex[0] = 0;

            int stringLength = strToDraw.Length;
            // percentDraw reveals a prefix of the text. For example, 0.5 of a 40-character string
            // gives 20 characters to wrap and draw.
            int stringMaxLength = (int)(percentDraw * stringLength);

            if ( percentDraw >= 1 )
            {
                stringMaxLength = stringLength;
            }

            int stringEnd = stringMaxLength;
            while (stringBegin < stringMaxLength)
            {
                // Each pass measures the candidate line from stringBegin to stringEnd. If it is
                // too wide, stringEnd backs up to the last space before it. If it fits, the line
                // is accepted and the next one is tried against the rest of the text. For example,
                // with "aaa bbb ccc" too wide but "aaa bbb" fitting, stringEnd backs up to the
                // space at 7, the next line starts at 8, and the lines are [0,7) and [8,11).
                Vector2 bounding = font.MeasureString(strToDraw.Substring(stringBegin, stringEnd - stringBegin));
                if (bounding.X > sSubtitleLengthMax)
                {
                    // find a place where there is a space, we want to break at the word boundary
                    // instead of in the middle of a word, which is hideous

                    stringEnd = strToDraw.LastIndexOf(' ', stringEnd - 1, stringEnd - stringBegin);
                    if (stringEnd < 0)
                    {
                        // no space to break at, so the rest stays on this line
                        stringEnd = stringMaxLength;
                        stringBegin = stringMaxLength;
                    }
                }
                else
                {
                    stringBegin = stringEnd;
                    if (stringEnd != stringMaxLength)
                    {
                        // The pre-increment skips the space, so the next line starts on the
                        // character after it.
                        newLineIndex[++subtitleLineCount] = ++stringBegin;
                        stringEnd = stringMaxLength;
                    }
                }
            }


            linePos += new Vector2(viewport.Width / 2f, viewport.Height / 2f);
            subtitleOffset = new Vector2(subtitleOfs.X, subtitleOfs.Y);
            linePos += subtitleOffset * drawScale;

            for (int i = 0; i <= subtitleLineCount; i++)
            {
                int lineStart = newLineIndex[i];
                // The line ends one character before the next line's start, which drops the
                // trailing space. The last line runs to stringMaxLength.
                int lineEnd = (i != subtitleLineCount) ? newLineIndex[i + 1] - 1 : stringMaxLength;

                string lineStr = strToDraw.Substring(lineStart, lineEnd - lineStart);

                if (i >= strWrappedArray.Length)
                {
                    // The array grows to exactly the number of lines, only when the current line
                    // index no longer fits.
                    Array.Resize(ref strWrappedArray, subtitleLineCount + 1);
                }
                strWrappedArray[i] = lineStr;

                linePos.Y += lineHeight * drawScale.Y;
            }
        }

        linePos = Vector2.Zero;
        textpos = Vector2.Zero;

        // Lines start at the viewport centre plus subtitleOfs times drawScale. On a 1280x720
        // viewport at scale 1, that is (640,360) + (-580,-200) = (60,160), and each further line
        // sits 25 pixels lower.
        linePos += new Vector2(viewport.Width / 2f, viewport.Height / 2f);
        subtitleOffset = new Vector2(subtitleOfs.X, subtitleOfs.Y);
        linePos += subtitleOffset * drawScale;

        for (int i = 0; i <= subtitleLineCount; i++)
        {
            Vector2 useOrigin = Vector2.Zero;

            if (shadowed)
            {
                ShadowDrawString(
                    batch,
                    font,
                    strWrappedArray[i],
                    linePos + startOfs, subtitleScale * drawScale, drawColor, 0, useOrigin);
            }
            else
            {
                // This path centres each line on linePos, while the shadowed path above places
                // each line's top-left corner there.
                DrawStringCenter(
                    batch,
                    font,
                    strWrappedArray[i],
                    linePos + startOfs, subtitleScale * drawScale, drawColor);
            }

            linePos.Y += lineHeight * drawScale.Y;
        }
    }



    /// <summary>
    /// Sets the shared collision-node colour to debugObjColor before drawing, so every node drawn
    /// afterwards uses it until something changes it.
    /// </summary>
    public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
    {
        CollNode.collNodeColor = debugObjColor;

        editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
    }


    /// <summary>
    /// Reuses the editor drawing path with this object's own drawNode.
    /// </summary>
    public override void DebugDraw(DebugDraw ddraw)
    {
        DebugDrawLevEditor(drawNode, ddraw);
    }


    /// <summary>
    /// Every state except INACTIVE counts as on, including IN_SUB_MENU and the waiting states.
    /// </summary>
    public bool TurnedOn()
    {
        if (currentState == STATES.INACTIVE)
            return false;
        return true;
    }

    /// <summary>
    /// The guard matters because assigning ACTIVE again would restart the state timer, replay the
    /// animation and move the reticule back to the first button.
    /// </summary>
    public virtual void TurnOn()
    {
        if (currentState != STATES.ACTIVE)
        {
            CurrentState = STATES.ACTIVE;
        }
    }

    /// <summary>
    /// The guard avoids zeroing the state timer when the menu is already off.
    /// </summary>
    public virtual void TurnOff()
    {
        if (currentState != STATES.INACTIVE)
        {
            CurrentState = STATES.INACTIVE;
        }
    }

    /// <summary>
    /// This menu switches to IN_SUB_MENU so that Update and Draw forward to the child. resetMenu
    /// then makes the child ACTIVE, points the camera target at the child's offset, and arms its
    /// selection protection. The select sound is skipped while game data is loading.
    /// </summary>
    public void gotoSubMenu(MenuBase newSubMenu)
    {
        if (MidGameAccess.LoadState != MidGame.LOAD_STATE.LOADING_GAME_DATA)
        {
            PlaySound("MenuSelectNew");
        }
        CurrentState = STATES.IN_SUB_MENU;
        currentSubMenu = newSubMenu;
        currentSubMenu.resetMenu();
    }



    /// <summary>
    /// Returns true on a new B press on any of the PLAYER_MAX pads, read from the non-raw pad
    /// states, or on a new Escape press.
    /// </summary>
    public static bool CheckMenuBackUp(MidGame midGame)
    {
        for (int i = 0; i < MidGame.PLAYER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.currentGamePadStates[i].Buttons.B,
                         midGame.lastGamePadStates[i].Buttons.B))
            {
                return true;
            }
        }

        if (midGame.NewKeyPressed(Keys.Escape))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the lowest controller index whose Start button was newly pressed this frame, or -1
    /// if none was.
    /// </summary>
    public static int CheckMenuPressStartAny(MidGame midGame)
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.pads[i].ButtonStart,
                        midGame.oldPads[i].ButtonStart))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same as CheckMenuPressStartAny, but a new A press also counts.
    /// </summary>
    public static int CheckMenuPressStartOrA_Any(MidGame midGame)
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.pads[i].ButtonStart,
                        midGame.oldPads[i].ButtonStart) ||
                LowGame.ButtonPressed(midGame.pads[i].ButtonA,
                        midGame.oldPads[i].ButtonA))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Reads the raw pad states and reports only a new press, not a held button, on any of the
    /// CONTROLLER_MAX controllers.
    /// </summary>
    public static bool CheckMenuButtonAPress( MidGame midGame )
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.A,
                        midGame.lastGamePadStatesRaw[i].Buttons.A ))
            {
                return true;
            }
        }

        return false;
    }
    public static bool CheckMenuButtonXPress( MidGame midGame )
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.X,
                        midGame.lastGamePadStatesRaw[i].Buttons.X ))
            {
                return true;
            }
        }

        return false;
    }
    public static bool CheckMenuButtonYPress( MidGame midGame )
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.Y,
                        midGame.lastGamePadStatesRaw[i].Buttons.Y ))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Unlike CheckMenuBackUp, this reads the raw states across CONTROLLER_MAX and ignores Escape.
    /// </summary>
    public static bool CheckMenuButtonBPress( MidGame midGame )
    {
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            if (LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.B,
                        midGame.lastGamePadStatesRaw[i].Buttons.B ))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Confirms on a new A or Start press, or a new Enter press, and records the slot that
    /// confirmed. Enter is tested inside the loop, so it matches at slot 0 before any pad is
    /// checked. If pad 2 presses A with no Enter, slots 0 and 1 fail and slot 2 is recorded with
    /// usingMouse off. Returns false whenever the game window is not active.
    /// </summary>
    public static bool CheckMenuSelectionMade(MidGame midGame)
    {
        if (midGame.IsActive)
        {
            for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
            {
                if (LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.A,
                            midGame.lastGamePadStatesRaw[i].Buttons.A) ||
                     LowGame.ButtonPressed(midGame.currentGamePadStatesRaw[i].Buttons.Start,
                            midGame.lastGamePadStatesRaw[i].Buttons.Start) ||
                      midGame.NewKeyPressed(Keys.Enter))
                {
                    if ( midGame.NewKeyPressed( Keys.Enter ) )
                    {
                        HeroObj.controlConfig[i].usingMouse = true;
                    }
                    else
                    {
                        HeroObj.controlConfig[i].usingMouse = false;
                    }
                    // The winning index is written to three places: this class's static,
                    // NewGameMenu.playerIndex and the game's controller index.
                    menuPlayerIndex = i;
                    NewGameMenu.playerIndex = i;
                    midGame.PlayerControllerIndex = i;
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Reads held stick positions, not edges, so it stays true every frame the stick is pushed
    /// right.
    /// </summary>
    public bool CheckSelectionRight( bool allowKeys )
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }

        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            
            if (joyStickMove.X > stickMoveX &&
                Math.Abs(joyStickMove.Y) < stickMoveY)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// A negative index falls back to checking every controller.
    /// </summary>
    public bool CheckSelectionRight( int padIndex, bool allowKeys )
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionRight(allowKeys);
        }

        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);

        if (joyStickMove.X > stickMoveX &&
            Math.Abs(joyStickMove.Y) < stickMoveY)
        {
            return true;
        }
        else{
            return false;
        }
    }

    public bool CheckSelectionLeft( bool allowKeys )
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }

        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            
            if (joyStickMove.X < -stickMoveX &&
                Math.Abs(joyStickMove.Y) < stickMoveY)
            {
                return true;
            }
        }

        return false;
    }
    public bool CheckSelectionLeft(int padIndex, bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionLeft(allowKeys);
        }

        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);

        if (joyStickMove.X < -stickMoveX &&
            Math.Abs(joyStickMove.Y) < stickMoveY)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Positive Y counts as up. The keyboard Up key is checked separately, as a new press, only
    /// when allowKeys is true.
    /// </summary>
    public bool CheckSelectionUp( bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }

        MidGame midGame = MidGameAccess;


        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            if (joyStickMove.Y > stickMoveY)
            {
                return true;
            }
        }

        if (allowKeys && midGame.NewKeyPressed(Keys.Up))
        {
            return true;
        }

        return false;
    }
    public bool CheckSelectionUp(int padIndex, bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionUp(true);
        }
                
        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);
        if (joyStickMove.Y > stickMoveY)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Edge version of the up check: true only on the frame Y crosses above the threshold. An old Y
    /// of 0.4 and a new Y of 0.8 gives true, but holding 0.8 on both frames gives false.
    /// </summary>
    public bool CheckSelectionUpClick(bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }

        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            
            if (joyStickMove.Y > stickMoveY &&
                MidGame.GetPadMoveInputMenus(MidGameAccess.oldPads[i], MidGameAccess, i, allowKeys).Y <= stickMoveY)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckSelectionUpClick(int padIndex, bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionUpClick(allowKeys);
        }
                
        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);

        if (joyStickMove.Y > stickMoveY &&
            MidGame.GetPadMoveInputMenus(MidGameAccess.oldPads[padIndex], MidGameAccess, padIndex, allowKeys).Y <= stickMoveY)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Negative Y counts as down. The Down key also counts, as a new press, when allowKeys is true.
    /// </summary>
    public bool CheckSelectionDown( bool allowKeys )
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        
        MidGame midGame = MidGameAccess;
        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            
            if (joyStickMove.Y < -stickMoveY)
            {
                return true;
            }
        }

        if (allowKeys && midGame.NewKeyPressed(Keys.Down))
        {
            return true;
        }

        return false;
    }

    public bool CheckSelectionDown(int padIndex, bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionDown(true);
        }


        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);
        if (joyStickMove.Y < -stickMoveY)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// True only on the frame Y drops below -stickMoveY after being at or above it.
    /// </summary>
    public bool CheckSelectionDownClick(bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }

        for (int i = 0; i < MidGame.CONTROLLER_MAX; i++)
        {
            Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[i], MidGameAccess, i, allowKeys);
            
            if (joyStickMove.Y < -stickMoveY &&
                MidGame.GetPadMoveInputMenus(MidGameAccess.oldPads[i], MidGameAccess, i, allowKeys).Y >= -stickMoveY)
            {
                return true;
            }
        }

        return false;
    }
    public bool CheckSelectionDownClick(int padIndex, bool allowKeys)
    {
        if (!MidGameAccess.IsActive)
        {
            return false;
        }
        if (padIndex < 0)
        {
            return CheckSelectionDownClick(allowKeys);
        }

        Vector2 joyStickMove = MidGame.GetPadMoveInputMenus(MidGameAccess.pads[padIndex], MidGameAccess, padIndex, allowKeys);

        if (joyStickMove.Y < -stickMoveY &&
            MidGame.GetPadMoveInputMenus(MidGameAccess.oldPads[padIndex], MidGameAccess, padIndex, allowKeys).Y >= -stickMoveY)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    public virtual void SetDefaults()
    {
    }

    /// <summary>
    /// Turns off any open sub-menu chain and becomes ACTIVE, which restarts the state timer and
    /// moves the reticule to the first button. It arms selectionProtection so the press that opened
    /// this menu cannot confirm inside it. The current button is kept unless it is null or a
    /// BackButton. Every button is reset, and the camera target moves to this menu's offset, so
    /// Update reads no selection until the camera arrives there.
    /// </summary>
    public virtual void resetMenu()
    {
        if (currentState == STATES.IN_SUB_MENU && currentSubMenu != null)
        {
            currentSubMenu.unset();
            currentSubMenu = null;
        }

        CurrentState = STATES.ACTIVE;

        selectionProtection = true;

        if (buttons.Count > 0)
        {
            if (currentButton == null || currentButton is BackButton )
            {
                currentButton = buttons[0];
            }
            foreach (ButtonBase b in buttons)
            {
                b.resetValues();
            }
        }
        menuCameraTarget = menuSpaceOffset;
        optionExpandTimer.reset();
    }

    /// <summary>
    /// this will be called when a new menu becomes active to unset the old one
    /// </summary>
    public virtual void unset()
    {
        CurrentState = STATES.INACTIVE;

        if (currentSubMenu != null)
        {
            currentSubMenu.unset();
            currentSubMenu = null;
        }
    }

    /// <summary>
    /// Draws only the base object, skipping the state switch, the buttons, the selector and the
    /// reticule.
    /// </summary>
    public virtual void DrawLow(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        base.Draw(graphics, ddraw, camInfo);
    }

    /// <summary>
    /// When ACTIVE, it places the menu at the negated camera position, scaled for zoom, then draws
    /// the body, the buttons, the selector and the reticule in that order. In IN_SUB_MENU only the
    /// sub-menu is drawn, not this menu.
    /// </summary>
    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        switch (currentState)
        {
            case STATES.ACTIVE:

                AdjustForCamera(menuScale, camInfo);

                if (newActive < 2)
                {
                    newActive = 2;
                    RefreshSkel(updateThreadIndex);
                }

                base.Draw(graphics, ddraw, camInfo);


                foreach (ButtonBase b in buttons)
                {
                    b.Draw(graphics, ddraw, camInfo);
                }
                selector.Draw(graphics, ddraw, camInfo);

                reticule.Draw(graphics, ddraw, camInfo);

                break;
            case STATES.IN_SUB_MENU:
                if (currentSubMenu != null)
                {
                    currentSubMenu.Draw(graphics, ddraw, camInfo);
                }
                break;
        }
    }

    /// <summary>
    /// Lets callers run GameObj's update without this class's menu logic.
    /// </summary>
    public void BaseUpdate( FrameTime frameTime, int newThreadIndex )
    {
        base.Update(frameTime, newThreadIndex);
    }

    /// <summary>
    /// Converts the reticule's centre-based, Y-up offset into window coordinates and moves the
    /// system cursor there. On a 1280x720 viewport, an offset of (100,50) becomes (740,310).
    /// Setting both pos and oldPos to the same point leaves the game mouse with no recorded motion.
    /// Nothing happens while the window is inactive.
    /// </summary>
    private void SnapMouseToButton()
    {
        MidGame midGame = MidGameAccess;
        if (midGame.IsActive)
        {
            Vector2 newLoc = new Vector2(reticule.offset.X + midGame.graphics.GraphicsDevice.Viewport.Width / 2, midGame.graphics.GraphicsDevice.Viewport.Height / 2 - reticule.offset.Y);
            Mouse.SetPosition((int)newLoc.X, (int)newLoc.Y);
            midGame.gameMouse.pos = newLoc;
            midGame.gameMouse.oldPos = newLoc;
        }
    }

    /// <summary>
    /// The base update and both timers run in every state. In ACTIVE, it eases the camera, enables
    /// selection once the camera arrives, reads mouse, stick and keys, handles back and confirm,
    /// then updates the buttons and fires clicks. A click returns at once, skipping the remaining
    /// buttons and the move sound for that frame.
    /// </summary>
    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        currentStateTime += frameTime.GetStep();
        optionExpandTimer.update(frameTime);

        switch (currentState)
        {
            case STATES.ACTIVE:

                MidGame midGame = MidGameAccess;

                // Keeping last frame's value lets the check below spot the first frame selection
                // becomes enabled.
                allowSelectionUpdateOld = allowSelectionUpdate;
                allowSelectionUpdate = false;

                Vector2 moveAdd;
                float moveAddMag;
                Vector2 epsMove;

                // Speed grows with the square root of the distance. At 400 units it is 0.1·√400 =
                // 2 per step unit. Past 2000 units the speed is fixed at 30, and past 20000 at
                // 100, because the normalize discards the earlier scaling. If a step would
                // overshoot, the camera snaps to the target. On that frame selection stays
                // disabled, and it is enabled on the next frame, when the distance starts at 1 or
                // less.
                if ((menuCameraTarget - menuSpaceCamera).Length() > 1)
                {
                    moveAdd = menuCameraTarget - menuSpaceCamera;
                    if (moveAdd != Vector2.Zero)
                    {
                        moveAddMag = moveAdd.Length();
                        moveAdd.Normalize();

                        if (moveAddMag > 20000)
                        {
                            moveAdd *= .1f * (float)Math.Sqrt(moveAddMag);
                            moveAdd.Normalize();
                            moveAdd *= 100;
                        }
                        else if (moveAddMag > 2000)
                        {
                            moveAdd *= .1f * (float)Math.Sqrt(moveAddMag);
                            moveAdd.Normalize();
                            moveAdd *= 30;
                        }
                        else
                        {
                            moveAdd *= .1f * (float)Math.Sqrt(moveAddMag);
                        }

                        epsMove = frameTime.GetStep() * moveAdd;

                        if (epsMove.Length() > moveAddMag)
                        {
                            MenuSpaceCamera = menuCameraTarget;
                        }
                        else
                        {
                            MenuSpaceCamera = menuSpaceCamera + frameTime.GetStep() * moveAdd;
                        }
                    }
                }
                else
                {
                    // Only once the camera is within one unit does the reticule update and
                    // selection input get read.
                    allowSelectionUpdate = true;
                    MenuSpaceCamera = menuCameraTarget;
                    reticule.Update(frameTime, newThreadIndex);
                }


                // On the frame selection first becomes enabled, the first button in the list
                // becomes current and the cursor jumps to it. An empty list leaves currentButton
                // as it was.
                if (allowSelectionUpdate && !allowSelectionUpdateOld)
                {
                    // set a current button, just the P1 for now
                    foreach (ButtonBase bback in buttons)
                    {
                        currentButton = bback;
                        break;
                    }
                    if (currentButton != null)
                    {
                        reticule.offset = currentButton.getCursorPos();
                        SnapMouseToButton();
                    }
                }



                int moveUpDown = 0;
                bool aPressed = false, aPressedMouse = false;

                if (allowSelectionUpdate)
                {
                    MouseState ms = Mouse.GetState();
                    KeyboardState ks = Keyboard.GetState();
                    // Only control slot 0 decides whether the mouse drives the reticule. The
                    // mapping is the inverse of SnapMouseToButton, so a mouse at (740,310) on
                    // 1280x720 gives an offset of (100,50).
                    if (HeroObj.controlConfig[0].usingMouse)
                    {
                        reticule.offset.X = ms.X - midGame.graphics.GraphicsDevice.Viewport.Width / 2;
                        reticule.offset.Y = midGame.graphics.GraphicsDevice.Viewport.Height / 2 - ms.Y;
                    }

                    // lastClicked turns the held left button into a single click on the frame it
                    // goes down.
                    if ( ms.LeftButton == ButtonState.Pressed && midGame.IsActive )
                    {
                        if (lastClicked == false)
                        {
                            aPressedMouse = true;
                            lastClicked = true;
                        }
                    }
                    else
                    {
                        lastClicked = false;
                    }

                    // This gives auto-repeat. The first frame of a hold moves at once, and later
                    // frames in the same direction are held back until the 300 timer is ready,
                    // after which it resets and allows one more move. Releasing the stick clears
                    // lastMoved and resets the timer. Down is checked after up, so it wins when
                    // both are reported.
                    holdDownTimer.update(frameTime);

                    if (CheckSelectionUp(allowKeys))
                    {
                        moveUpDown = -1;
                    }
                    if (CheckSelectionDown(allowKeys))
                    {
                        moveUpDown = 1;
                    }

                    if (moveUpDown == 0)
                    {
                        lastMoved = 0;
                        holdDownTimer.reset();
                    }

                    if (lastMoved != 0)
                    {
                        if (!holdDownTimer.isReady())
                        {
                            if (lastMoved == moveUpDown)
                            {
                                moveUpDown = 0;
                            }
                        }
                        else
                        {
                            holdDownTimer.reset();
                        }
                    }

                    if (moveUpDown != 0)
                    {


                        if (currentButton != null)
                        {
                            // getNext receives -1 for up and 1 for down.
                            currentButton = currentButton.getNext(moveUpDown);

                            reticule.offset = currentButton.getCursorPos();
                            SnapMouseToButton();
                            lastMoved = moveUpDown;
                        }
                    }

                    // Backing up calls the parent's resetMenu. Because the parent is in
                    // IN_SUB_MENU with this menu as its current sub-menu, that call also unsets
                    // this menu. A MenuTitle parent is never returned to this way.
                    if (!selectionProtection && CheckMenuBackUp(midGame) && allowButtonBackup )
                    {
                        if (parentMenu != null && !(parentMenu is MenuTitle) )
                        {
                            PlaySound("MenuBack");

                            parentMenu.resetMenu();
                        }
                    }
                    
                    if ( selectionProtection )
                    {
                        if (currentButton != null)
                        {
                            lastMoved = moveUpDown;
                        }

                    }


                    // During the first noMouseTime after a state change, the first button is
                    // forced every frame and slot 0 is switched to pad mode. Any navigation in
                    // that window is undone.
                    if (currentButton != null)
                    {
                        if (currentStateTime < noMouseTime)
                        {
                            // set a current button, just the P1 for now
                            foreach (ButtonBase bback in buttons)
                            {
                                currentButton = bback;
                                break;
                            }
                            reticule.offset = currentButton.getCursorPos();
                            SnapMouseToButton();
                            HeroObj.controlConfig[0].usingMouse = false;
                        }

                        // In pad mode the reticule is pinned to the current button every frame.
                        if (!HeroObj.controlConfig[0].usingMouse)
                        {
                            reticule.offset = currentButton.getCursorPos();
                            SnapMouseToButton();
                        }
                    }




                    // A pad or Enter confirm also counts as a click. aPressed alone additionally
                    // lets the current button take focus even when the cursor is not over it.
                    aPressed = MenuBase.CheckMenuSelectionMade(midGame);
                    aPressedMouse |= aPressed;
                }
                
                
                if ( aPressedMouse )
                {
                    if ( selectionProtection )
                    {
                        aPressedMouse = false;
                    }
                }
                else
                {
                    selectionProtection = false;
                }

                boundCursor();

                // Every button is updated, but focus and clicks are handled only while selection
                // is enabled. Once noMouseTime has passed, the button under the reticule takes
                // focus and becomes current. If several overlap, the last one in the list wins.
                foreach (ButtonBase b in buttons)
                {
                    b.Update(frameTime, newThreadIndex);

                    if (allowSelectionUpdate)
                    {
                        // A button flagged ButtonAlwaysActive fires its onClick on every
                        // selection-enabled frame while it is current, with no press needed.
                        if (b.ButtonAlwaysActive && b == currentButton)
                        {
                            if (b.onClick != null)
                            {
                                b.onClick();
                            }
                        }
                    
                        if ((currentStateTime > noMouseTime &&
                            (b.cursorInBounds(translateAboutCenter(reticule.offset, midGame)))) ||
                            (aPressed && b == currentButton))
                        {
                            b.alertFocus(true);
                            // The selector moves to the focused button, converted with
                            // translateAboutTopLeftCorner.
                            selector.setPosition(translateAboutTopLeftCorner(b.Offset, midGame), b.Width);
                            currentButton = b;
                            if (aPressedMouse)
                            {
                                if (b.onClick != null)
                                {
                                    b.onClick();
                                    return;// don't go any further in updating
                                }
                            }
                        }
                        else
                        {
                            b.alertFocus(false);
                        }
                    }
                }


                // The move sound and the update of previousButton both wait until noMouseTime has
                // passed. A change made during the quiet window is therefore heard once, on the
                // first frame after it.
                if (previousButton != currentButton)
                {
                    if (currentStateTime > noMouseTime)
                    {
                        PlaySound("MenuMoveNew");
                        previousButton = currentButton;
                    }
                }
                break;

            // Only the sub-menu runs its menu logic. This menu still advanced its base update and
            // timers above.
            case STATES.IN_SUB_MENU:
                if (currentSubMenu != null)
                {
                    currentSubMenu.Update(frameTime, newThreadIndex);
                }
                break;
        }
    }
    /// <summary>
    /// The first button added while no button is current becomes current and is marked firstButton.
    /// No neighbour links are set here.
    /// </summary>
    protected void addButton(ButtonBase newButton)
    {
        if ( currentButton == null )
        {
            currentButton = newButton;
            currentButton.firstButton = true;
        }
        else
        {
            newButton.firstButton = false;
        }
        buttons.Add(newButton);
    }




    protected Vector2 titleOff = Vector2.Zero;
    protected float titleDrawSize = 1;
    /// <summary>
    /// Sets the auto-repeat interval for held up and down input in Update.
    /// </summary>
    private DelayTimer holdDownTimer = new DelayTimer(300);
    /// <summary>
    /// Holds the direction of the last accepted move, -1 or 1, and resets to 0 once no direction is
    /// held.
    /// </summary>
    protected int lastMoved = 0;
    protected bool lastClicked = false;
    /// <summary>
    /// DrawBackground draws nothing while this is false.
    /// </summary>
    protected bool doBlackout = false;


    /// <summary>
    /// This is the most recently linked button, which addAndLinkButton uses as the new button's
    /// predecessor. resetButtons clears it.
    /// </summary>
    ButtonBase lastButton = null;
    /// <summary>
    /// Builds a ring anchored on currentButton, which must still be the first button added. Adding
    /// A, B and C gives A.PreviousButton = C, B preceded by A, C preceded by B, and every
    /// NextButton set to A. The first button alone points NextButton at itself.
    /// </summary>
    protected void addAndLinkButton(ButtonBase newButton)
    {
        if (currentButton == null)
        {
            currentButton = newButton;
            currentButton.firstButton = true;
        }
        else
        {
            currentButton.PreviousButton = newButton;
            newButton.firstButton = false;
        }
        buttons.Add(newButton);

        if ( lastButton != null )
        {
            newButton.setPreviousButton(lastButton);
        }
        newButton.NextButton = currentButton;
        newButton.resetValues();
        lastButton = newButton;
    }



    /// <summary>
    /// Clears the link tail and the current button, so the next addButton or addAndLinkButton
    /// starts a new first button. previousButton is left unchanged.
    /// </summary>
    protected void resetButtons()
    {
        lastButton = null;
        buttons = new List<ButtonBase>();
        currentButton = null;
    }

    /// <summary>
    /// With menuScale 1 and zoom 2, the menu draws at scale 0.5. It sits at the negated camera
    /// position.
    /// </summary>
    protected void AdjustForCamera(float newMenuScale, CamInfo camInfo)
    {
        UniformScale = newMenuScale / camInfo.Zoom;

        Pos = -camInfo.Pos;
    }


    /// <summary>
    /// Turns a centre-based, Y-up offset into screen pixels using integer halves of the viewport.
    /// On 1280x720, (100,50) becomes (740,310).
    /// </summary>
    public static Vector2 translateAboutCenter(Vector2 start, MidGame midGame)
    {
        start.X = midGame.graphics.GraphicsDevice.Viewport.Width / 2 + start.X;
        start.Y = midGame.graphics.GraphicsDevice.Viewport.Height / 2 - start.Y;

        return start;
    }

    /// <summary>
    /// X is shifted left by half the width and Y is mirrored about half the height. On 1280x720,
    /// (740,310) becomes (100,50), the reverse of translateAboutCenter.
    /// </summary>
    public static Vector2 translateAboutTopLeftCorner(Vector2 start, MidGame midGame)
    {
        start.X = start.X - midGame.graphics.GraphicsDevice.Viewport.Width / 2;
        start.Y = midGame.graphics.GraphicsDevice.Viewport.Height / 2 - start.Y;

        return start;
    }



    public void boundCursor()
    {
    }

    public static int bunchReg = 20;
    public static int bunchLot = 40;
    /// <summary>
    /// A menu closer to MenuSpaceCamera returns 1 and a farther one returns -1, so an ascending
    /// List.Sort with it puts the nearest menu last. Equal distances fall back to sub-menu number,
    /// where the lower number returns -1. For example, distances of 100 and 300 give 1.
    /// </summary>
    public static int compareMenus( MenuBase menu1, MenuBase menu2 )
    {
        if ((menu1.menuSpaceOffset - MenuSpaceCamera).Length() <=
            (menu2.menuSpaceOffset - MenuSpaceCamera).Length())
        {

            if ((menu1.menuSpaceOffset - MenuSpaceCamera).Length() <
                (menu2.menuSpaceOffset - MenuSpaceCamera).Length())
            {
                return 1;
            }
            else
            {
                if (menu1.SubMenuNum < menu2.subMenuNum)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        }
        return -1;
    }



    public static Vector2[] glowPos = { Vector2.Zero, Vector2.Zero, Vector2.Zero };
    public static Vector2[] targetGlowPos = { Vector2.Zero, Vector2.Zero, Vector2.Zero };
    public static float[] glowTime = new float[3];

    /// <summary>
    /// texture for button overlays
    /// </summary>
    public static Texture2D selectionGlow;

    /// <summary>
    /// True only on ACTIVE frames that began with the camera within one unit of its target. The old
    /// value is last frame's copy.
    /// </summary>
    private bool allowSelectionUpdate = false;
    private bool allowSelectionUpdateOld = false;
}
