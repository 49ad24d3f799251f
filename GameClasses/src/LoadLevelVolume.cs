/*
 * A level-transfer trigger volume. PostLoad resolves the editor link ids to an exit volume and a
 * hero warp. On each throttled collision tick, Update moves from OFF to ON when the player enters
 * this volume or changeLevel has been called. While ON, it reaches the exit volume and then checks
 * achievements, blocks demo-locked levels, saves persistent data and requests the next level.
 * changeLevel forces the same path without the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class LoadLevelVolume : Volume
{
    /// <summary>
    /// The LevEdit attributes expose these properties to the level editor. The plain object
    /// references are filled in by PostLoad.
    /// </summary>
    [LevEditString]
    public string NewLevelName
    {
        get { return newLevelName; }
        set { newLevelName = value; }
    }

    public Volume ChangeLevelVol
    {
        get { return changeLevelVol; }
        set { changeLevelVol = value; }
    }

    /// <summary>
    /// Stored as an integer object id, -1 by default, and resolved to changeLevelVol in PostLoad.
    /// </summary>
    [LevEditGameObjLink]
    public int ChangeLevelLink
    {
        get { return  changeLevelLink; }
        set { changeLevelLink = value; }
    }

    public HeroWarp StartingHeroWarp
    {
        get {  return startingHeroWarp;  }
        set { startingHeroWarp = value; }
    }
    /// <summary>
    /// Resolved in PostLoad with an explicit cast to HeroWarp, so the linked object has to be a
    /// HeroWarp.
    /// </summary>
    [LevEditGameObjLink]
    public int StartHeroWarpLink
    {
        get{ return startHeroWarpLink; }
        set{ startHeroWarpLink = value; }
    }

    /// <summary>
    /// Forwarded unchanged to SetNextActionLevel for the next level to use.
    /// </summary>
    [LevEditInt]
    public int NewLoadVolId
    {
        get { return newLoadVolId; }
        set { newLoadVolId = value; }
    }



    enum STATES
    {
        OFF,
        ON
    }

    private STATES currentState;
    /// <summary>
    /// Every assignment resets currentStateTime.
    /// </summary>
    STATES CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            currentState = value;
            currentStateTime = 0;
        }
    }

    float currentStateTime = 0;
    float collTestTimer = 0;


    string newLevelName = "";
    Volume changeLevelVol = null;
    protected int changeLevelLink = -1;

    HeroWarp startingHeroWarp = null;
    protected int startHeroWarpLink = -1;
    int newLoadVolId = -1; // Passed to next level.

    static Vector3 debugLoadVolColor = new Vector3(0.7f, 0, 1);
    /// <summary>
    /// Collision tests run at most once per 50 of frame-step time.
    /// </summary>
    static float collTestTime = 50;
    /// <summary>
    /// Set only by changeLevel. It makes both the OFF and ON checks pass without the player.
    /// </summary>
    bool exteriorTrigger = false;

    // START GENERIC

    //-----------------------------------------------------------------------------
    // Initialize()
    //-----------------------------------------------------------------------------
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        // Collision starts enabled; the trigger methods turn it on and off later.
        CollOn = true;
        DrawNodeName = "rectVol";
    }

    //-----------------------------------------------------------------------------
    // PostLoad()
    //-----------------------------------------------------------------------------
    public override void PostLoad()
    {
        base.PostLoad();

        // Resolved here rather than in Initialize, so the linked objects have to exist by
        // PostLoad.
        changeLevelVol =ConnectVolume(changeLevelLink);
        startingHeroWarp = (HeroWarp)ConnectObj(startHeroWarpLink);
    }

    //-----------------------------------------------------------------------------
    // TriggerOn()
    //-----------------------------------------------------------------------------
    public override void TriggerOn(int number) //virtual
    {
        base.TriggerOn(number);
        CollOn = true;
    }

    //-----------------------------------------------------------------------------
    // TriggerOff()
    //-----------------------------------------------------------------------------
    public override void TriggerOff(int number) //virtual
    {
        base.TriggerOn(number);
        // Update tests collOn before any volume check, so this stops all state changes until
        // collision is enabled again.
        CollOn = false;
    }


    //-----------------------------------------------------------------------------
    // Update()
    //-----------------------------------------------------------------------------
	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
        base.Update(frameTime, newThreadIndex);

        currentStateTime += frameTime.GetStep();
        collTestTimer += frameTime.GetStep();

        // Both conditions must hold, so time keeps accumulating while collision is off and the
        // first test after re-enabling runs at once.
        if( collTestTimer > collTestTime  &&  collOn )
        {
            // Reset to zero rather than reduced by 50, so ticks are at least 50 apart plus
            // whatever step overshot.
            collTestTimer = 0;
            bool playerEntered = PlayerInVolume(this, true, true);
            bool playerAtExit = PlayerInVolume(changeLevelVol, true, true);

            // Entering ON happens on one tick and the transfer on a later one, so a player who
            // steps straight into both volumes transfers at least two ticks after entering.
            switch(currentState)
            {
                case STATES.OFF:
                    if(playerEntered || exteriorTrigger){
                        CurrentState = STATES.ON;
                    }
                    break;

                case STATES.ON:
                    // The player left this volume without an exterior trigger, so the volume falls
                    // back to OFF and the exit check is skipped.
                    if(!playerEntered && !exteriorTrigger){
                        CurrentState = STATES.OFF;
                    } else {
                        // Nothing in this block leaves state ON. While the condition holds, the
                        // block runs again on every test tick.
                        if(playerAtExit || exteriorTrigger)
                        {
                            // Every achievement check is skipped in ChallengeMode. The three after
                            // this one also require HeroObj.validLevelStart.
                            if(MidGameAccess.FrameTimeAccess.speedMod > 1 && !MidGame.ChallengeMode)
                                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_SPEED_RUNNER);

                            // The level time must be under 120000 for this one.
                            if(HeroObj.LevelTimePlayed < 120000.0f && HeroObj.validLevelStart && !MidGame.ChallengeMode)
                                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_QUICK_NOT_SO_DEAD);
                            
                            if(MidGame.heroPersist.levelDeaths == 0 && HeroObj.validLevelStart && !MidGame.ChallengeMode)
                                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_UNFLINCHING_SAM);

                            if(MidGame.heroPersist.wasHurt == false && HeroObj.validLevelStart && !MidGame.ChallengeMode)
                                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_UNTOUCHABLE_SAM);

                            // Block levels that are not free in the demo.
                            int currentIndex = MidGameAccess.FindLevelIndexByStr(newLevelName);

                            // In the PC demo, any destination at index 2 or above shows the upsell
                            // and exits instead of transferring.
                            if (currentIndex >= 2 && MidGame.pcDemo == true)
                            {
                                MidGame.showUpsell = true;
                                MidGameAccess.ExitGame(0);
                            }
                            else
                            {
                                MidGameAccess.CheckLevelUnlock(currentIndex);

                                // LevelTransferDead is cleared and persistent data saved before
                                // the next level is requested, so the save reflects this level's
                                // state.
                                MidGame.LevelTransferDead = false;
                                MidGameAccess.SavePersistData();
                                MidGameAccess.SetNextActionLevel(newLevelName, newLoadVolId, id, -1);
                            }
                        }
                    }
                    break;
            }
        }
    }


    //-----------------------------------------------------------------------------
    // DebugDrawLevEditor()
    //-----------------------------------------------------------------------------
    public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
    {
        // The color is a static on CollNode, so it is set right before this volume's nodes are
        // drawn.
        CollNode.collNodeColor = debugLoadVolColor;
        editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
        // Marks the volume's draw position with a point of size 15 in the same color.
        ddraw.DrawPoint(editorDrawNode.DrawPos, 15, debugLoadVolColor);
    }

    // END GENERIC

    public void changeLevel()
    {
        // Enables collision, and exteriorTrigger then drives OFF to ON and on to the transfer over
        // the next two test ticks.
        TriggerOn(0);
        exteriorTrigger = true;

        A_U = true;

        // Passes true to SetAlwaysUpdateLayers right after setting A_U.
        SetAlwaysUpdateLayers(true);
    }

    public void LoadFinished()
    {
    }
}
