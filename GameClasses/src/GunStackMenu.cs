/*
 * Runs the gun stacker screen, where the player picks up guns with a cursor and places them into
 * eight quick-select stacks, limited by connectors. PostLoad builds the layout, the two rows of
 * buttons, the cursor icons and the tutorial helpers. resetMenu runs when the menu opens: it picks
 * a tutorial and writes each stacked gun's stack index onto the hero. Update moves the shared
 * reticule by mouse or pad, counts the connectors in use and sends a click to the button under the
 * cursor. Draw recomputes positions every frame and draws labels, buttons, icons and any tutorial.
 * A held gun sits in currentRetGun until returnGunToInventory or setCurrentGun(-1) releases it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;


/*  The hotkey menu.
 * 
*   The first array is for all of your weapons, and the second is for
*   the quick-select stacks.
*/
[LevEditClass]
public class GunStackMenu : MenuBase
{

   
    /// <summary>
    /// Static, so one tutorial flag is shared by every GunStackMenu. resetMenu clears it, and the
    /// two Set...TutorialOn methods only start a tutorial while it is false.
    /// </summary>
    public static bool tutorialActive = false;
    /// <summary>
    /// Index into tutorialParts. Part 0 is the gun stacker introduction with two bits; part 1 is
    /// the one-bit message used when the hero has no connectors.
    /// </summary>
    int talkingWholeIndex = 0;
    bool talkingWholeActive = true;

    /// <summary>
    /// Bit within the current part; ProceedTutorial advances it until the part's last bit.
    /// </summary>
    int talkingBitIndex = 0;
    /// <summary>
    /// Counts down by each frame step from bitTimeStart + bitTimeEnd, 5500, whenever a bit starts.
    /// While it is above 5000 the text fades in and the prompt is ignored.
    /// </summary>
    float talkingBitTimer = 0;
    static float bitTimeStart = 500;
    static float bitTimeEnd = 5000;
    /// <summary>
    /// Becomes true once TutorialUpdate sees the talk prompt released. ProceedTutorial sets it
    /// false when a button press advanced the bit.
    /// </summary>
    bool releasedPrompt = false;

    private static Vector2 textScale = new Vector2(1, 1);
    /// <summary>
    /// Each TalkingWhole is a sequence of head-box lines. DrawTutorial reads drawStr from the
    /// current bit only for part 1; part 0 draws fixed StringsMore text instead.
    /// </summary>
    TalkingWhole[] tutorialParts = 
    {
        new TalkingWhole(new TalkingBit [] 
        {
           new TalkingBit(HudObj.HEAD_TYPE.NETTY, GameClasses.CutsceneString.TutGS_Intro1), 
            new TalkingBit(HudObj.HEAD_TYPE.NETTY, GameClasses.CutsceneString.TutGS_Intro2),
        }),
        new TalkingWhole(new TalkingBit [] 
        {
           new TalkingBit(HudObj.HEAD_TYPE.NETTY, GameClasses.CutsceneString.TutGS_NothingReady1), 
        })
    };
    enum TUT_STATES
    {
        GS_TUT_1, 
        GS_TUT_2,
        OFF,
    };
    enum TUT_MOVE_STATES
    {
        NONE1, 
        SELECTED_GUN, 
        SELECTED_GUN_PLACED,
    };

    TUT_STATES tutState = TUT_STATES.OFF;
    float tutStateTime = 0;
    
    /// <summary>
    /// Static, so every instance's StackSelector returns the selector spawned by the most recent
    /// PostLoad.
    /// </summary>
    protected static Selector stackSelector = null;

    /// <summary>
    /// Declared with new, so it hides any inherited StackSelector member when accessed through this
    /// type.
    /// </summary>
    public new Selector StackSelector
    {
        get { return stackSelector; }
    }

    /// <summary>
    /// Storing a state restarts tutStateTime, which TutorialUpdate then advances every frame.
    /// </summary>
    TUT_STATES TutState
    {
        set
        {
            TUT_STATES oldState = tutState;
            tutState = value;
            tutStateTime = 0;
            switch(tutState)
            {
                case TUT_STATES.GS_TUT_1:
                
                    break;
                case TUT_STATES.GS_TUT_2:
                    break;
            }
       }
    }
    
    private TalkingHeadBox headBox = null;
    private GameObj movieFrames = null;
    /// <summary>
    /// Connectors not yet used by a stack. Each active Update recomputes it from totalConnectors
    /// minus what the stacks consume.
    /// </summary>
    public int connectorsAvailable = 0;

    /// <summary>
    /// Eight inventory slots and eight stacks. PostLoad sizes the button arrays and the row width
    /// from these counts.
    /// </summary>
    public static int nofGunTypes = 8;
    public static int nofQuickSelects = 8;
    public static int playerIndex = -1;
    public static float textSize = 1f;

    /// <summary>
    /// Gap between neighbouring boxes. It is used both in the total row width and in each box's X
    /// step.
    /// </summary>
    public static float spaceBetweenBoxes = 8;
    /// <summary>
    /// Only the Y is read, scaled by gunIconScale, when placing connectorPos. With Y 0, PostLoad
    /// puts the connector label 20 below topMargin.
    /// </summary>
    public static Vector2 connectorOffset = new Vector2(400, 0);
    public int totalConnectors = 0;

    Vector2 titleOffset = Vector2.Zero;
    /// <summary>
    /// Overwritten in PostLoad and again in every RecalcDrawPos, so these starting numbers matter
    /// only before PostLoad.
    /// </summary>
    protected static float inventoryLeft = 72, stacksLeft = 62, gunsAvailableHeight = 620f, gunsAvailableOff = 460f;
    public static float inventoryBoxWidth = 123;
    /// <summary>
    /// Keeps the starting width, so each PostLoad scales from it rather than compounding
    /// gunIconScale on the static inventoryBoxWidth.
    /// </summary>
    private static readonly float baseInventoryBoxWidth = inventoryBoxWidth;
    /// <summary>
    /// quickSelectOff is the stack row's offset from topMargin, and quickSelectY is its absolute Y.
    /// Update treats an accept whose translated cursor Y is greater than quickSelectY as dropping
    /// the held gun.
    /// </summary>
    public static float quickSelectOff = 320f, quickSelectY = 320f;
    
    public float topMargin = 0;  //pushes all gun drawn boxes to vertical center
    
    protected InventoryButton[] inventoryButtons = null;
    protected WeaponStack[] stacks = null;
    public GunSelector gunSelector = null;
    public float CursorSpeed
    {
        get { return cursorSpeed; }
        set { cursorSpeed = value; }
    }


    /// <summary>
    /// Multiplies pad move input, so the reticule offset grows by input * 13.2 on each Update.
    /// </summary>
    protected float cursorSpeed = 13.2f;

    
    public InventoryButton[] InventoryButtons
    {
        get { return inventoryButtons; }
    }

    /// <summary>
    /// reticuleIcon follows the cursor and shows the held gun. animIcon shows a released gun moving
    /// back to its slot and is emptied once its animTimer is ready.
    /// </summary>
    protected GSGunIconBox reticuleIcon = null;
    protected GSGunIconBox animIcon = null;

    /// <summary>
    /// Rebuilt on each active Update as the sum of every stack's activeNum.
    /// </summary>
    public int totalGuns = 0;
    /// <summary>
    /// Index of the gun on the cursor, or -1 when nothing is held. It indexes the hero's
    /// gunsPossible and is passed through WeaponStack.getGunType for icons and inventory boxes.
    /// </summary>
    public int currentRetGun = -1;
    public static Vector2 connectorPos = Vector2.Zero;

    private enum ANIMS
    {
        IDLE,
        INV_HIGHLIGHT,
        QUICK_HIGHLIGHT,
        CONNECTOR_HIGHLIGHT,
        TUTORIAL1,
        TUTORIAL2,
    }

    BackButton backButton = null;
    /// <summary>
    /// Button hovered on an earlier frame, so the move sound plays only when the hovered button
    /// changes.
    /// </summary>
    private ButtonBase lastButton = null;

    public GunStackMenu() { }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        
        CollOn = false;

        drawNodeName = "menus\\gunstackmenu";
        gameplayName = "menus\\gunstackmenu";
        A_U = true;
    }







    
    private Vector2 offset = new Vector2();
    public Vector2 Offset
    {
        get { return offset; }
        set { offset = value; }
    }
    

    public override void PostLoad()
    {
        base.PostLoad();

        
        // The helpers are spawned with DONT_ADD, so this menu updates and draws them itself in
        // TutorialUpdate and DrawTutorial.
        headBox = (TalkingHeadBox)SpawnObj("TalkingHeadBox",this,this,"menus\\headtalknet", "menus\\headtalknet", Vector2.Zero, 0, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);

        movieFrames = SpawnObj("GameObj", this, this, "menus\\movieframe",
            "menus\\movieframe", Vector2.Zero, 0, Vector2.One, 1, 1,
            LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
        movieFrames.PlayAnim(3, 0, 1);


        stackSelector = (Selector)SpawnObj("Selector",this,this, "", "Selector", 
            Vector2.Zero, Angle, .5f * Scale, 1, 1, level, Layer, GameObj.AddStyle.DONT_ADD);


        PlayAnim(0, 0f, .6f);
        PlayAnim(0, 0f, .6f);


        // The stack row sits (stackMax + 1) box heights below topMargin, and the inventory row a
        // further 1.5 box heights below that.
        inventoryBoxWidth = baseInventoryBoxWidth * GSGunIconBox.gunIconScale;
        quickSelectOff = ((float)GunStack.stackMax + 1) * WeaponStack.boxHeight;

        gunsAvailableOff = quickSelectOff + 1.5f * WeaponStack.boxHeight;

        // Width of eight boxes plus seven gaps. With inventoryBoxWidth 123 and a gap of 8, that is
        // 984 + 56 = 1040.
        int newWidth = (int)((float)inventoryBoxWidth * (float)nofGunTypes + spaceBetweenBoxes * (nofGunTypes - 1));



        int newHeight = (int)(gunsAvailableOff +  1.5f * WeaponStack.boxHeight);

        // inventoryLeft is the centre X of the first box, because half a box width is added back.
        // On a 1280-wide viewport this gives (1280 - 1040) / 2 + 61.5 = 181.5.
        inventoryLeft = ((float)MidGameAccess.GraphicsDevice.Viewport.Width - (float)newWidth) / 2 + inventoryBoxWidth / 2;
        // Centres vertically the block made of the stack row and the inventory row.
        topMargin = ((float)MidGameAccess.GraphicsDevice.Viewport.Height - (float)newHeight) / 2;
        stacksLeft = inventoryLeft;


        inventoryButtons = new InventoryButton[nofGunTypes];
        stacks = new WeaponStack[nofQuickSelects];
        connectorPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2 + 200, topMargin + connectorOffset.Y*GSGunIconBox.gunIconScale+20f);
        titleOffset = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, connectorPos.Y);
        

        quickSelectY = topMargin + quickSelectOff;
        gunsAvailableHeight = topMargin + gunsAvailableOff;
        // Inventory buttons are added before stacks, which sets their order in the buttons list
        // that Update walks.
        for (int i = 0; i < nofGunTypes; i++)
        {
            // Box i is centred at inventoryLeft + (width + gap) * i. With the numbers above, box 2
            // is at 181.5 + 131 * 2 = 443.5.
            inventoryButtons[i] = InventoryButton.buttonFactory(this, i, new Vector2(inventoryLeft + (inventoryBoxWidth + spaceBetweenBoxes) * i, gunsAvailableHeight));
            addButton(inventoryButtons[i]);
        }

        for (int i = 0; i < nofQuickSelects; i++)
        {
            // Uses the same X step as the inventory row, so stack i shares an X with inventory box
            // i.
            stacks[i] = WeaponStack.buttonFactory(this, i, new Vector2(stacksLeft + i * (inventoryBoxWidth + spaceBetweenBoxes), quickSelectY));
            addButton(stacks[i]);
        }



        reticuleIcon = new GSGunIconBox();
        reticuleIcon.LoadContent(MidGameAccess.Content, MidGameAccess);
        reticuleIcon.LaunchInternal(this, Vector2.Zero);
        // Starts empty. Only the reticule icon shows the gun's name, which Draw prints through
        // drawName.
        reticuleIcon.SetGunType(-1);
        reticuleIcon.hasBack = false;
        reticuleIcon.ShowName = true;

        gunSelector = new GunSelector();
        gunSelector.LoadContent(MidGameAccess.Content, MidGameAccess);


        animIcon = new GSGunIconBox();
        animIcon.LoadContent(MidGameAccess.Content, MidGameAccess);
        animIcon.LaunchInternal(this, Vector2.Zero);
        animIcon.SetGunType(-1);
        animIcon.hasBack = false;


        backButton = BackButton.buttonFactory(this, GameClasses.StringsMore.BackButtonTitle, GameClasses.StringsMore.DescBack, Vector2.Zero);

    }
   
    public override void LevelDestroy()
    {
        base.LevelDestroy();

        // movieFrames is not in the level's object list, so its LevelDestroy is called here.
        if (movieFrames != null)
        {
            movieFrames.LevelDestroy();
        }
        movieFrames = null;


        headBox = null;

    }


    public void SetGunStackerTutorialOn()
    {
        // Starts part 0 only when no tutorial is running. The timer restarts at 5500, so the first
        // line fades in, and the menu and the head box switch to their tutorial animations.
        if (!tutorialActive)
        {
            talkingWholeIndex = 0;
            talkingWholeActive = true;

            talkingBitTimer = bitTimeStart + bitTimeEnd;
            talkingBitIndex = 0;


            
            PlayAnim((int)ANIMS.TUTORIAL1, AnimBlend.defaultBlendTime, 1);

            headBox.PlayAnim(2, AnimBlend.defaultBlendTime, HudObj.talkPlaySpeed);

            tutorialActive = true;
      }
    }

    public void SetNoConnectorsTutorialOn()
    {
        // Same start as the gun stacker tutorial, but for part 1, and it leaves the menu's own
        // animation unchanged.
        if (!tutorialActive)
        {
            talkingWholeIndex = 1;
            talkingWholeActive = true;

            talkingBitTimer = bitTimeStart + bitTimeEnd;
            talkingBitIndex = 0;
            headBox.PlayAnim(2, AnimBlend.defaultBlendTime, HudObj.talkPlaySpeed);

            tutorialActive = true;
        }
    }

    public override void resetMenu()
    {
        base.resetMenu();

        // Releases any held gun, which also starts its animation back to its slot.
        setCurrentGun(-1);
        StopAnim();

        
        // Cleared first so the guards in the Set...TutorialOn methods below can start a new
        // tutorial.
        tutorialActive = false;

        // The reticule opens at an offset of (50, 50) from the screen centre.
        MenuBase.reticule.offset = new Vector2(50, 50);
        PlayAnim(0, 0f, 1f);

        HeroPersist hp = MidGameAccess.playerList[0].HeroPersistAccess;

        // The no-connectors case wins, so part 1 shows every time the menu opens with zero
        // connectors, even when the stacker tutorial is still pending.
        if (hp.gunStackerConnecterCount <= 0)
        {
            SetNoConnectorsTutorialOn();
        }

        else if (MidGame.gunStackTutorialNextTime && hp.gunStackerConnecterCount > 0)
        {
            // Shows part 0 only while gunStackTutorialNextTime is set. ProceedTutorial clears that
            // flag and saves when part 0 finishes.
            SetGunStackerTutorialOn();
        }

        else
        {
            tutorialActive = false;
        }


        MidGameAccess.playerList[0].GunStackPutAway(hp.currentGunIndex);


        HeroObj h1 = GetHero();
        if (h1 == null) return;
        // Writes GunStackIndex for each gun found in the stored quick-select arrays, so
        // setCurrentGun and returnGunToInventory can find a gun's stack. Entries of -1 are empty
        // slots. Guns not found in any stack keep their existing index.
        GunStack[] stacks = MidGame.heroPersist.gunsQuickselect;
        GunStack stack = null;

        stack = stacks[0];
        for (int j = 0; j < stacks.Length; j++)
        {
            stack = stacks[j];

            foreach (int type in stack.gunArray)
            {
                if (type != -1)
                {
                    // The array entry is used directly as an index into gunsPossible.
                    h1.gunsPossible[type].GunStackIndex = j;
                }
                    
            }
            
        }
    }

    public override void unset()
    {
        // Drops the held gun before the stacks and the base are unset. The hero then refreshes its
        // gun stacks from the result.
        setCurrentGun(-1);
        for (int i = 0; i < stacks.Length; i++)
        {
            if (stacks[i] != null)
            {
                stacks[i].unset();
            }
        }
        base.unset();

        GetHero().GunStackRefresh();
    }


    public void setCurrentGun(int newCurrentGun)
    {
        if (newCurrentGun != -1)
        {
            // Picking up: the reticule icon shows the gun in yellow at half alpha.
            currentRetGun = newCurrentGun;
            reticuleIcon.SetGunType(WeaponStack.getGunType( newCurrentGun));
            reticuleIcon.ColorAccess = Color.Yellow;
            reticuleIcon.Alpha= 0.5f;
        }
        else
        {
            // On release with a gun held, animIcon starts from the reticule position. It goes to
            // the gun's inventory box when the gun's GunStackIndex is -1, otherwise to the last
            // placed position of that stack.
            if (currentRetGun != -1)
            {
              
                if (GetHero().gunsPossible[currentRetGun].GunStackIndex == -1)
                {
                    animIcon.OldPos = reticuleIcon.Pos;
                    animIcon.animateTo = false;
                    animIcon.Pos = inventoryButtons[WeaponStack.getGunType(currentRetGun)].Offset;
                    animIcon.SetGunType(WeaponStack.getGunType(currentRetGun));
                }
                else
                {
                    animIcon.OldPos = reticuleIcon.Pos;
                    animIcon.animateTo = false;
                    animIcon.Pos = stacks[GetHero().gunsPossible[currentRetGun].GunStackIndex].lastPlacedPos;
                    animIcon.SetGunType(WeaponStack.getGunType(currentRetGun));
                }
            }

            reticuleIcon.SetGunType(-1);
            // Always -1 at this point, so nothing remains held.
            currentRetGun = newCurrentGun;
        }


    }


    public void returnGunToInventory()
    {
        if (currentRetGun != -1)
        {
            HeroObj h = GetHero();
            if (h == null) return;
            int currentStackIndex = h.gunsPossible[currentRetGun].GunStackIndex;
            if (currentStackIndex != -1)
            {
                // The stack holding the gun loses focus before the gun is taken out.
                stacks[currentStackIndex].onLooseFocus();

                    int[] gunArray = h.HeroPersistAccess.gunsQuickselect[currentStackIndex].gunArray;
                    int index2 = -1;
                    // Searches the stack's slots for the held gun and removes only the first
                    // match. index2 is passed by ref and not read afterwards.
                    for (int i = 0; i < gunArray.Length; i++)
                    {
                        if (gunArray[i] == currentRetGun)
                        {
                            h.RemoveFromGunStack(currentStackIndex, i, ref index2);
                            break;
                        }
                    }
            }
        }
        // Runs after the removal, so the release animation reads the gun's stack index as
        // RemoveFromGunStack left it. It also runs when nothing was held.
        setCurrentGun(-1);
    }

    /// <summary>
    /// Returns false. During a tutorial, therefore, only the prompt advances it, button clicks are
    /// consumed without effect, and the cursor and icons are not drawn.
    /// </summary>
    private bool AllowUpdateDuringTutorial()
    {
        return false;
    }

    private void ProceedTutorial(bool buttonAccepted)
    {
        // Part 0 has two bits: from bit 0 this branch advances to bit 1, and from bit 1 the else
        // branch ends the part.
        if (talkingBitIndex < tutorialParts[talkingWholeIndex].bits.Length - 1) //progress
        {
            talkingBitIndex++;
            headBox.PlayAnim(2, AnimBlend.defaultBlendTime, HudObj.talkPlaySpeed);
            talkingBitTimer = bitTimeStart + bitTimeEnd;
            releasedPrompt = !buttonAccepted;
            PlaySound("MenuMoveNew");

            if (talkingWholeIndex == 0)
            {
                // Reaching the second bit of part 0 switches the menu to TUTORIAL2. Any bit
                // advanced in another part plays IDLE.
                if (talkingBitIndex == 1)
                {
                    PlayAnim((int)ANIMS.TUTORIAL2, AnimBlend.defaultBlendTime, 1);
                }
            }
            else
            {
                PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, 1);
            }
        }
        else //end of bitparts
        {
            // talkingWholeActive is cleared here, so the ending steps run once per tutorial.
            if (talkingWholeActive)//swich out talking parts
            {
                if (talkingWholeIndex == 0)
                {
                    // Part 0 ends by clearing gunStackTutorialNextTime and saving slot 0, so later
                    // resetMenu calls skip it.
                    MidGame.gunStackTutorialNextTime = false;
                    MidGameAccess.SaveGameData(0);
                }
                talkingWholeActive = false;
                tutorialActive = false;
                PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, 1);
            }
        }
    }

    private void TutorialUpdate(FrameTime frameTime, int newThreadIndex)
    {
        float currentTimeStep = frameTime.GetStep();
        tutStateTime += currentTimeStep;

        // The head box and movie frames were spawned with DONT_ADD, so they only animate because
        // of these calls.
        headBox.Update(frameTime, newThreadIndex);
        movieFrames.Update(frameTime, newThreadIndex);

        // A negative part index ends the talking state without reading tutorialParts.
        if (talkingWholeIndex < 0)
        {
            talkingWholeActive = false;
        }
        else
        {
            talkingBitTimer -= currentTimeStep;
            if (!HudObj.CheckTalkingButtonPrompt(MidGameAccess))
            {
                releasedPrompt = true;
            }

            // Input is considered only after the 500 fade-in, once the timer has fallen from 5500
            // to 5000.
            if (talkingBitTimer <= bitTimeEnd)
            {
                if (!AllowUpdateDuringTutorial())
                {
                    // Inside this branch the timer is at most bitTimeEnd, so the timer test holds
                    // on every frame after it first passes 5000, and a press of the prompt button
                    // then advances.
                    bool buttonAccepted = (releasedPrompt || talkingBitTimer < bitTimeEnd) && HudObj.CheckTalkingButtonPrompt(MidGameAccess);

                    if (buttonAccepted)
                    {
                        ProceedTutorial(buttonAccepted);
                    }
                }
                else
                {
                    bool proceedConditions = false;
                    if (proceedConditions)
                    {
                        ProceedTutorial(true);
                    }
                }
            }
        }
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Skips all menu input and animation while the game window is not active.
        if (!MidGameAccess.IsActive)
        {
            return;
        }
        base.BaseUpdate(frameTime, newThreadIndex);

        stackSelector.Update(frameTime, newThreadIndex);
        // currentStateTime is advanced in every state, not only while active.
        currentStateTime += frameTime.GetStep();
		switch (currentState)
		{
            case STATES.ACTIVE:
                
                if (tutorialActive)
                {
                    TutorialUpdate(frameTime, newThreadIndex);
                }
                MenuBase.reticule.Update(frameTime, newThreadIndex);

                bool bAccepted = false;
                bool bCancel = false;

                MidGame lItemg = MidGameAccess;
                
                MouseState mouseState = Mouse.GetState();
                KeyboardState keyState = Keyboard.GetState();

                if (HeroObj.controlConfig[0].usingMouse)
                {
                    // Gives the mouse position relative to the viewport centre, with Y flipped so
                    // up is positive. On a 1280x720 viewport a mouse at (740, 260) gives (100,
                    // 100). Pad input is added on top below.
                    MenuBase.reticule.offset = new Vector2(((float)mouseState.X - (lItemg.graphics.GraphicsDevice.Viewport.Width / 2)), (float)((lItemg.graphics.GraphicsDevice.Viewport.Height / 2) - (float)(mouseState.Y)));
                }

                // Edge-detects the left button, so only the frame of the press counts as an
                // accept.
                if (mouseState.LeftButton == ButtonState.Pressed)
                {
                    if (!lastClicked)
                    {
                        bAccepted = true;
                        lastClicked = true;
                    }
                }
                else
                {
                    lastClicked = false;
                }

                for (int i = 0; i < MidGame.PLAYER_MAX; i++)
                {
                    Controls lastControls = lItemg.oldPads[i];
                    Controls controls = lItemg.pads[i];
                    // Every player's pad moves the same shared reticule.
                    MenuBase.reticule.offset += MidGame.GetPadMoveInput(lItemg, i) * this.cursorSpeed;
                    if (!tutorialActive)
                    {

                        // Pressing the gun stacker button again closes the parent menu and returns
                        // at once, skipping the rest of this frame. The press is ignored during a
                        // tutorial and while selectionProtection is set.
                        if (HeroObj.TestGotoGunstacker(lItemg.currentGamePadStates[i], lItemg.lastGamePadStates[i], lItemg.currentKeyboardState, lItemg.lastKeyboardState, lItemg.gameMouse, i, true) && !selectionProtection)
                        {
                            parentMenu.TurnOff();
                            return;
                        }
                    }
                    
                }


                bAccepted = bAccepted || HudObj.CheckAcceptButton(lItemg);
                bCancel = bCancel || HudObj.CheckCancelButton(lItemg);

                reticuleIcon.Pos = MenuBase.translateAboutCenter(MenuBase.reticule.offset, MidGameAccess);
                reticuleIcon.Update(frameTime, newThreadIndex);

                gunSelector.Update(frameTime, newThreadIndex);

                animIcon.Update(frameTime, newThreadIndex);
                if(animIcon.CurrentGun != -1 && animIcon.animTimer.isReady())
                    animIcon.SetGunType(-1);

                //subscreen selection
                if (bAccepted)
                {
                    // While selectionProtection is set, accepts are discarded. The first frame
                    // with no accept clears it, so an accept held from before must be released
                    // first.
                    if (selectionProtection)
                    {
                        bAccepted = false;
                    }
                }
                else
                {
                    selectionProtection = false;
                }


                HeroObj h = GetHero();
                // With no hero, the connector count and the buttons are left as they were this
                // frame.
                if (h == null) return;

                totalGuns = 0;
                this.totalConnectors = h.HeroPersistAccess.gunStackerConnecterCount;
                // For example, with 3 connectors and stacks holding 3 and 1 guns, the first uses 2
                // connectors. That leaves 1 available, and totalGuns becomes 4.
                connectorsAvailable = totalConnectors;

                foreach (GunStack stack in h.HeroPersistAccess.gunsQuickselect)
                {
                    
                    if (stack.activeNum > 1)
                    {
                        connectorsAvailable -= (stack.activeNum - 1);
                    }
                    else if (stack.activeNum == 1)
                    {
                    }
                    totalGuns += stack.activeNum;
                }

               


                // Either cancel or an accept in the row area past quickSelectY drops a held gun
                // back to the inventory, with the back sound.
                if ((bAccepted && MenuBase.translateAboutCenter(MenuBase.reticule.offset, MidGameAccess).Y > quickSelectY &&
                   currentRetGun != -1 ) || bCancel)
                {
                    if (this.currentRetGun != -1 )
                    {
                        PlaySound("MenuBack");
                        returnGunToInventory();
                    }
                }
                    

                boundCursor();
                // Both selectors are hidden every frame before the hover test below.
                MenuBase.selector.hide();
                gunSelector.hide();
                foreach (ButtonBase button in buttons)
                {
                    if (button.cursorInBounds(MenuBase.translateAboutCenter(MenuBase.reticule.offset, MidGameAccess)))
                    {
                        // The move sound plays only when the hovered button differs from
                        // lastButton.
                        if (lastButton != button)
                        {
                            lastButton = button;
                            PlaySound("MenuMoveNew");
                        }
                        button.alertFocus(true);
                        if (gunSelector.Hidden)
                            gunSelector.setOffset(button.Offset);
                        if (bAccepted)
                        {
                            if (button.onClick != null)
                            {
                                if (!tutorialActive || AllowUpdateDuringTutorial())
                                {
                                    button.onClick();
                                }
                                // Clearing bAccepted means only the first button under the cursor
                                // with an onClick handles the click. During a tutorial the click
                                // is consumed without calling it.
                                bAccepted = false;
                            }
                        }
                    }
                    else
                    {
                        button.alertFocus(false);
                    }
                    // Every button is updated whether or not it is hovered.
                    button.Update(frameTime, newThreadIndex);
                }
                MenuBase.selector.Update(frameTime, newThreadIndex);
                break;
            case STATES.IN_SUB_MENU:
                // In a submenu, only the submenu is updated; the reticule and the buttons stay
                // frozen.
                if (currentSubMenu != null)
                {
                    currentSubMenu.Update(frameTime, newThreadIndex);
                }
                break;
            default:
                break;
		}
    }

    int lastTalkingWholeSound = -1;

    private void DrawTutorial(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {

        if (talkingWholeActive)
        {
            if (talkingWholeIndex == 0)
            {

                // Ends and restarts the game's batch so earlier sprites are flushed before the
                // tutorial text is drawn over them.
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();

                BitmapFont normalFont = LowGame.fonts[4]; 
                Vector2 wholePos = -subtitleOfs + new Vector2(0, -200);

                if (talkingBitIndex == 0)
                {
                    Vector2 ofs = new Vector2(0, 50);
                    string printStr = GameClasses.StringsMore.GS_Tutorial1A;
                    MenuBase.DrawWrapStr(printStr, normalFont.Font, graphics, LowGame.spriteBatch, textScale, wholePos, Color.Black, 1, false);
                    wholePos += ofs;
                    printStr = GameClasses.StringsMore.GS_Tutorial1B;
                    MenuBase.DrawWrapStr(printStr, normalFont.Font, graphics, LowGame.spriteBatch, textScale*.9f, wholePos, Color.Black, 1, false);
                }
                else
                {
                    Vector2 ofs = new Vector2(0, 200);
                    string printStr = GameClasses.StringsMore.GS_Tutorial2A;
                    MenuBase.DrawWrapStr(printStr, normalFont.Font, graphics, LowGame.spriteBatch, textScale, wholePos, Color.Black, 1, false);
                    wholePos += ofs;
                    printStr = GameClasses.StringsMore.GS_Tutorial2B;
                    MenuBase.DrawWrapStr(printStr, normalFont.Font, graphics, LowGame.spriteBatch, textScale, wholePos, Color.Black, 1, false);
                    wholePos += new Vector2(0, 50);
                    printStr = GameClasses.StringsMore.GS_Tutorial2C;
                    MenuBase.DrawWrapStr(printStr, normalFont.Font, graphics, LowGame.spriteBatch, textScale, wholePos, Color.Black, 1, false);
                }

                String str = HudObj.StrButtonReplace(GameClasses.StringsMore.Proceed, this.MidGameAccess);

                // The proceed prompt sits 220 right of and 200 below the viewport centre.
                Vector2 strOfs = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 + 220, graphics.GraphicsDevice.Viewport.Height / 2 + 200);

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                // The backing is drawn and flushed before the prompt text, so the text lands on
                // top of it.
                ButtonBase.drawBackCalc(strOfs, graphics, ddraw, camInfo, str, normalFont, 1f);

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                normalFont.DrawStringShadowed(str, strOfs, Color.Wheat, 0, HudObj.ProceedMessagePulseScale(this.MidGameAccess));

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
            else if (talkingWholeIndex == 1)
            {
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                Vector2 movieFrameOfs = new Vector2(0, 0);
                //perspective adjust
                this.movieFrames.Pos = movieFrameOfs / camInfo.Zoom - camInfo.Pos;
                this.movieFrames.UniformScale = 1f / camInfo.Zoom;

                movieFrames.ForceAnimRefresh(this.updateThreadIndex);
                movieFrames.Draw(graphics, ddraw, camInfo);

                this.headBox.Pos = HudObj.headBoxRightPos / camInfo.Zoom - camInfo.Pos;
                this.headBox.UniformScale = HudObj.headBoxScale / camInfo.Zoom;
                this.headBox.ForceAnimRefresh(this.updateThreadIndex);
                this.headBox.Draw(graphics, ddraw, camInfo);
                float alpha = 1;
                if (talkingBitTimer > bitTimeEnd)
                {
                    // Fades the text in while the timer is above 5000. At 5250, alpha = 1 - 250 /
                    // 500 = 0.5; at or below 5000 it stays 1.
                    alpha = 1 - (talkingBitTimer - bitTimeEnd) / bitTimeStart;
                }

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                //draw text
                Vector2 wholePos = HudObj.headTextPos + HudObj.headBoxRightTextPosAdd;

                BitmapFont normalFont = LowGame.fonts[4];
                BitmapFont gameCutsceneFont = LowGame.fonts[4];

                // Unlike part 0, the text comes from the current TalkingBit, with button names
                // substituted.
                string printStr = tutorialParts[talkingWholeIndex].bits[talkingBitIndex].drawStr;
                printStr = HudObj.StrButtonReplace(printStr, MidGameAccess);
                MenuBase.DrawWrapStr(printStr, gameCutsceneFont.Font, graphics, LowGame.spriteBatch, textScale, wholePos, Color.LightGreen, alpha, true);

                if (!AllowUpdateDuringTutorial())
                {
                    String str = HudObj.StrButtonReplace(GameClasses.StringsMore.Proceed, this.MidGameAccess);

                    Vector2 strOfs = HudObj.proceedStrOfs;

                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                    ButtonBase.drawBackCalc(strOfs, graphics, ddraw, camInfo, str, normalFont, 1f);

                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                    normalFont.DrawStringShadowed(str, strOfs, Color.Wheat, 0, HudObj.ProceedMessagePulseScale(this.MidGameAccess));

                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                }
                
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }
    }
    /// <summary>
    /// Repeats the PostLoad layout on every Draw, so a change of viewport size moves the buttons.
    /// Viewports taller than the default height pin topMargin to viewHeightAdd.Y + 60 instead of
    /// centring.
    /// </summary>
    void RecalcDrawPos()
    {
        int newWidth = (int)((float)inventoryBoxWidth * (float)nofGunTypes + spaceBetweenBoxes * (nofGunTypes - 1));
        int newHeight = (int)(gunsAvailableOff + 1.5f * WeaponStack.boxHeight);

        inventoryLeft = ((float)MidGameAccess.GraphicsDevice.Viewport.Width - (float)newWidth) / 2 + inventoryBoxWidth / 2;
        if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
        {
            topMargin = HudObj.viewHeightAdd.Y + 60f;
        }
        else
        {
            topMargin = ((float)MidGameAccess.GraphicsDevice.Viewport.Height - (float)newHeight) / 2;
        }
        stacksLeft = inventoryLeft;
        connectorPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2 + 200, topMargin + connectorOffset.Y * GSGunIconBox.gunIconScale + 20f);
        quickSelectY = topMargin + quickSelectOff;
        gunsAvailableHeight = topMargin + gunsAvailableOff;
        // The title is fixed at Y 80 and shifted by viewHeightAdd on tall viewports.
        titleOffset = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2,80f);
        if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
        {
            connectorPos += HudObj.viewHeightAdd;
            titleOffset += HudObj.viewHeightAdd;
        }
        // Moves the existing buttons rather than creating new ones.
        for (int i = 0; i < nofGunTypes; i++)
        {
            inventoryButtons[i].Offset = new Vector2(inventoryLeft + (inventoryBoxWidth + spaceBetweenBoxes) * i, gunsAvailableHeight);
        }

        for (int i = 0; i < nofQuickSelects; i++)
        {
            stacks[i].Offset = new Vector2(stacksLeft + i * (inventoryBoxWidth + spaceBetweenBoxes), quickSelectY);
        }

    }

    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        switch (currentState)
        {
            case STATES.ACTIVE:
                RecalcDrawPos();

                AdjustForCamera(1f, camInfo);
                BaseDraw(graphics, ddraw, camInfo);
                // These fixed values replace the ones RecalcDrawPos just set, and the next Draw
                // recomputes them before replacing them again.
                titleOffset.X = 300;
                connectorPos.X = 850;
                connectorPos.Y = 40;
                if (MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                    connectorPos += HudObj.viewHeightAdd;
                }

                string connectorStr = connectorsAvailable + "/"+totalConnectors;
                Color connColor = Color.Wheat;
                // The connector count turns red when none are left.
                if (connectorsAvailable == 0)
                    connColor = Color.Red;


                BitmapFont mainFont = LowGame.fonts[4];
                

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();

                Vector2 quickSelectPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, quickSelectY);
                Vector2 validGunsPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, gunsAvailableHeight + 1.0f * (WeaponStack.boxHeight));
                String strConnect = GameClasses.StringsMore.ConnectorsAvailable+connectorStr;
                // All four backings are drawn in one batch, and the text follows in a new batch,
                // so no backing covers any text.
                ButtonBase.drawBackCalc(connectorPos, graphics, ddraw, camInfo, strConnect, mainFont, 1f);
                ButtonBase.drawBackCalc(titleOffset-new Vector2(0,40), graphics, ddraw, camInfo, GameClasses.StringsMore.GunStackerConfig, mainFont, 1f);
                ButtonBase.drawBackCalc(quickSelectPos, graphics, ddraw, camInfo, GameClasses.StringsMore.QuickSelectStacks, mainFont, 1f);
                ButtonBase.drawBackCalc(validGunsPos, graphics, ddraw, camInfo, GameClasses.StringsMore.Inventory, mainFont, 1f);

                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
                mainFont.DrawStringShadowed(GameClasses.StringsMore.ConnectorsAvailable + connectorStr, connectorPos, connColor, 0, textSize);
                mainFont.DrawStringShadowed(GameClasses.StringsMore.GunStackerConfig, titleOffset - new Vector2(0, 40), Color.Wheat, 0, textSize);
                mainFont.DrawStringShadowed(GameClasses.StringsMore.QuickSelectStacks, quickSelectPos, Color.LightCoral, 0, textSize);
                mainFont.DrawStringShadowed(GameClasses.StringsMore.Inventory, validGunsPos, Color.LightGoldenrodYellow, 0, textSize);

                if (!tutorialActive)
                {
                    // The exit and grab prompts show only outside a tutorial, pulsing at 1.2 times
                    // the proceed scale.
                    String upPromptStr = HudObj.StrButtonReplace(GameClasses.StringsMore.PressToExit, MidGameAccess);
                    String downPromptStr = HudObj.StrButtonReplace(GameClasses.StringsMore.PressToGrab, MidGameAccess);
                    validGunsPos = new Vector2(MidGameAccess.GraphicsDevice.Viewport.Width / 2, gunsAvailableHeight + 1.0f * (WeaponStack.boxHeight));
                    Vector2 pos = validGunsPos + new Vector2(300f, 0);
                    Vector2 ofs = new Vector2(0, 30);
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                    ButtonBase.drawBackCalc(pos, graphics, ddraw, camInfo, upPromptStr, mainFont, 1f);
                    ButtonBase.drawBackCalc(pos + ofs, graphics, ddraw, camInfo, downPromptStr, mainFont, 1f);

                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();                                                                               
                    mainFont.DrawStringShadowed(upPromptStr, pos, Color.Gray, 0, HudObj.ProceedMessagePulseScale(this.MidGameAccess)*1.2f);
                    mainFont.DrawStringShadowed(downPromptStr, pos+ofs, Color.Gray, 0, HudObj.ProceedMessagePulseScale(this.MidGameAccess)*1.2f);
                }
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();

                // Buttons are hidden during the part 0 introduction but shown during the part 1
                // message.
                if (!tutorialActive  ||
                     talkingWholeIndex != 0)
                {
                    foreach (ButtonBase button in buttons)
                    {
                        button.Draw(graphics, ddraw, camInfo);
                    }
                }

                stackSelector.Draw(graphics, ddraw, camInfo);

                if (!tutorialActive || AllowUpdateDuringTutorial())
                {
                    // The held gun, the release animation, the gun selector and the reticule are
                    // drawn only when no tutorial is active.
                    reticuleIcon.Draw(LowGame.spriteBatch, camInfo);

                    animIcon.Draw(LowGame.spriteBatch, camInfo);

                    

                    gunSelector.Draw(LowGame.spriteBatch, camInfo);

                    MenuBase.reticule.Draw(graphics, ddraw, camInfo);
                }

                float textSizePos = textSize / camInfo.Zoom;

                LowGame.spriteBatch.End();
                // Gun names are drawn in a batch begun with default settings.
                LowGame.spriteBatch.Begin();

                    HeroObj h1 = GetHero();
                    if (h1 == null) return;

                

                if (!tutorialActive)
                {
                    reticuleIcon.drawName(LowGame.spriteBatch, camInfo);
                    for (int i = 0; i < stacks.Length; i++)
                    {
                       stacks[i].drawNames(LowGame.spriteBatch, camInfo);
                    }
                }

                if (tutorialActive)
                {
                    DrawTutorial(graphics, ddraw, camInfo);
                }
                    // Restarts the game's own batch so the caller continues with the usual batch
                    // state.
                    LowGame.spriteBatch.End();
                    LowGame.SpriteBatchBegin();
                    break;
            case STATES.IN_SUB_MENU:

                if (currentSubMenu != null)
                {
                    // In a submenu, only the submenu is drawn.
                    currentSubMenu.Draw(graphics, ddraw, camInfo);
                }
                break;
            default:
                break;
        }
    }

    public override void TurnOn()
    {
        base.TurnOn();

        // Same sound as the other menus when opened; resetMenu handles the tutorial and stack
        // setup.
        PlaySound("Armorpickup");

    }
}
