/*
 * Holds one level's object tree, collision list, random source and content manager, and drives its
 * per-frame update, post-update, draw, load, quick-save and teardown. The constructor takes its
 * MidGame and name from the statics publicMidGame and publicLevelName, so those must be set before
 * any Level is built. Updates recurse over the tree on the calling thread. Once AssignThreads has
 * run with threading on, they instead give three thread managers each a StartLayer/EndLayer range
 * of top-level objects and pace them through two ManualResetEvent gates. Collision queries fill a
 * per-thread scratch CollInfo and scan the whole collision list. Destroy opens both gates, aborts
 * the threads, runs LevelDestroy on the tree, deletes it in reverse and disposes the content
 * manager.
 */
using System;
using System.IO;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.Diagnostics.CodeAnalysis;

public class Level : LowObj
{
    public enum STATES
    {
        OFF,
        EXCLUSIVE_ON, // Only this level can be updated.
        SHARED_ON
    }

    public static Vector2 origin = new Vector2(0, 0);
    public static MidGame publicMidGame = null;
    public static string publicLevelName = string.Empty;

    /// <summary>
    /// Cap on how many nodes HitTestList visits per query. Past it, the scan stops silently and the
    /// remaining nodes go untested.
    /// </summary>
    private static int maxHitTests = 20000;
	
	public static int hackCollNum = 0;
	public static int hackCollMax = 10000;
	
    /// <summary>
    /// When true, ConsiderForView does nothing, leaving the camera to ConsiderForViewHero and
    /// ConsiderForViewRocket.
    /// </summary>
    public static bool specialCamOnly = false;

    public static float fullSaveVersion = 0.15f;
    public static float oldfileVersion = 0.14f;

    protected STATES currentState;
    protected float currentStateTime = 0;
    protected ContentManager levContentMan = null;

    // Debug info
    public int checkUpdateObjects = 0;
    public int updatedObjects = 0;
    /// <summary>
    /// All three counters are cleared at the start of each GameUpdate. recursiveUpdateObjects
    /// counts every node RecursiveGameUpdate visits, dead or deleted ones included.
    /// </summary>
    public int recursiveUpdateObjects = 0;

	public int waitObjCount = 0;  // number of ticks since the last Level.GameUpdate()

    protected GameCollList gameCollList;
    public MidGame midGame;
    protected bool postLoadFinished = false;
    protected GameObjList gameObjList;

    protected Vector2 startCamPos = Vector2.Zero;
    protected float startCamZoom = 1;

    protected string levName;
    protected Random rand;

    public float fileVersion = fullSaveVersion;
    public float newSaveFileVersion = .15f;

    // BEHOLD THE THREADS
    GameObjThreadManager[] updateThreads = null;
    /// <summary>
    /// The beginUpdates and beginWhatever events gate the two phases of a threaded frame. The main
    /// thread polls readyToUpdate and readyToWhatever until each reaches the thread count before it
    /// opens the next gate.
    /// </summary>
    public ManualResetEvent beginUpdates = new ManualResetEvent(false);
    public volatile int readyToUpdate = 0;
    public ManualResetEvent beginWhatever = new ManualResetEvent(false);
    public volatile int readyToWhatever = 0;

    /// <summary>
    /// Assigning a state restarts currentStateTime at zero, so TurnOff, TurnOnExclusive and
    /// TurnOnShared all reset that timer.
    /// </summary>
    public virtual STATES CurrentState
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

    public ContentManager ContentMan
    {
        get
        {
            return levContentMan;
        }
        set
        {
            levContentMan = value;
        }
    }

    public bool PostLoadFinished
    {
        get
        {
            return postLoadFinished;
        }
    }

    public GameCollList GameCollListAccess
    {
        get
        {
            return gameCollList;
        }
    }

    public virtual GameTargetList GameTargetListAccess
    {
        get
        {
            return null;
        }
    }

    public Vector2 StartCamPos
    {
        get
        {
            return startCamPos;
        }
    }

    public float StartCamZoom
    {
        get
        {
            return startCamZoom;
        }
    }

    public virtual GameLayer fxSparkListsLayer
    {
        get
        {
            return null;
        }
    }

    public virtual GameLayer fxDecalListsLayer
    {
        get
        {
            return null;
        }
    }

    public GameObjList GameObjList
    {
        get
        {
            return gameObjList;
        }
        set
        {
            gameObjList = value;
        }
    }

    public string Name
    {
        get
        {
            return levName;
        }
        set
        {
            levName = value;
        }
    }

    public Random Rand
    {
        get
        {
            return rand;
        }
    }

    /// <summary>
    /// MidGame.useContentManager decides whether a ContentManager exists. When it is false,
    /// ContentMan stays null, and null is what the loaders below receive.
    /// </summary>
    public Level()
    {
        midGame = publicMidGame;
        levName = publicLevelName;

        gameObjList = new GameObjList();
        gameObjList.Initialize(this, Vector2.Zero, "GameObjList");

        if (MidGame.useContentManager)
        {
            ContentMan = new ContentManager(midGame.Services);
            LowGame.SetUpContentFolderPath(ContentMan, midGame.startedFromLevEditor);
        }
        
        gameCollList = new GameCollList();

        rand = new System.Random();

        // Later loads through ObjScene, GameplayData and AnimClip read these statics, so building
        // a level points all three at its content manager.
        ObjScene.CurrentContentMan = ContentMan;
        GameplayData.CurrentContentMan = ContentMan;
        AnimClip.CurrentContentMan = ContentMan;
    }

    /// <summary>
    /// updateThreads must already be sized. The manager gets this level and MidGame's frame time
    /// before its thread is allocated with the given affinity argument.
    /// </summary>
    private void CreateThread(int threadIndex, int processorAffinity)
    {
        updateThreads[threadIndex] = new GameObjThreadManager();
        updateThreads[threadIndex].CurrentLevel = this;
        updateThreads[threadIndex].FrameTimeAccess = midGame.FrameTimeAccess;
        updateThreads[threadIndex].AllocateUpdateThread(threadIndex, processorAffinity);
    }

    /// <summary>
    /// Splits the top-level objects into contiguous ranges, one per thread, using integer division.
    /// With 10 objects and 3 threads, objSlice is 3: thread 0 runs from child 0 to child 3 and
    /// thread 1 from child 3 to child 6. The loop stops once threadIndex reaches the last thread,
    /// so thread 2 starts at child 6, gets no EndLayer here and takes the remaining four.
    /// </summary>
    public void AllocateForThreads()
    {
        GameObj obj = GameObjList.ObjStart;
        int objCount = 0;
        while (obj != null)
        {
            obj = obj.Next;
            objCount++;
        }

        int objSlice = objCount / updateThreads.Length;

        // NOTE: Assumes there are always Children of GameObjList; see Level.LoadObjGroupXml
        obj = GameObjList.StartChild;
        int threadIndex = 0;
        int sliceCount = 0;
        updateThreads[threadIndex].StartLayer = obj;

        // Each EndLayer is also the next range's StartLayer, so the object at a boundary begins
        // the following range.
        while (obj != null && threadIndex < updateThreads.Length - 1)
        {
            obj = obj.Next;
            sliceCount++;

            if (sliceCount == objSlice)
            {
                updateThreads[threadIndex].EndLayer = obj;
                updateThreads[threadIndex + 1].StartLayer = obj;
                threadIndex++;
                sliceCount = 0;
            }
        }
    }

    /// <summary>
    /// Joint statics first get FinishedRecursion with their own index. Then each manager is aborted
    /// and the array set to null, which sends GameUpdate and GamePostUpdate down the
    /// single-threaded path. A second call finds nothing left to abort.
    /// </summary>
    public void DestroyThreads()
    {
        if (JointSpaceInfo.jointStatics != null)
        {
            for (int i = 0; i < JointSpaceInfo.jointStatics.Length; i++)
            {
                JointSpaceInfo.jointStatics[i].FinishedRecursion(i);
            }
        }

        if (updateThreads != null)
        {
            for (int i = 0; i < updateThreads.Length; i++)
            {
                updateThreads[i].AbortThread();
            }
            updateThreads = null;
        }
    }

    /// <summary>
    /// Replaces any existing workers with three new managers, each with its own affinity argument,
    /// then divides the object tree among them.
    /// </summary>
    public void AssignThreads()
    {
        DestroyThreads();
        
        updateThreads = new GameObjThreadManager[3];
        CreateThread(0, 1);
        CreateThread(1, 3);
        CreateThread(2, 4);

        AllocateForThreads();
    }

    public void LevelCompleted()
    {
        GameObj.RecursiveCall(this.GameObjList, RecursiveLevelCompletedCallback);
    }

    public void ResetLevelMenus()
    {
        GameObj.RecursiveCall(this.GameObjList, RecursiveLevelResetMenuCallback);
    }

    public void Destroy()
    {
        // Both gates are opened before the threads are aborted, so neither is left closed during
        // teardown.
        beginUpdates.Set();
        beginWhatever.Set();
        DestroyThreads();

        midGame.StopAllVibration();
        // All objects get LevelDestroy before any are deleted, so destroy hooks can still reach
        // their neighbours; deletion then runs in reverse order. Dead (deleted) objects get it too:
        // a killed enemy's LevelDestroy frees the static pools it made, which the rebuilt level
        // must make again so its objects get the same ids.
        RecursiveLevelDestroyAll(this.GameObjList);
        GameObj.RecursiveCallReverseOrder(this.GameObjList, RecursiveLevelDeleteCallback);
        // GameDraw and GameQuickSave use gameObjList without a null check, so they must not run
        // after this point; GameUpdateReset and GamePostUpdate do check for null.
        gameObjList = null;

        Quad.staticTexture = null;

        if (ContentMan != null)
        {
            ContentMan.Dispose();
        }
        ContentMan = null;
    }

    /// <summary>
    /// Visits each sibling and then its whole subtree, depth first. Looping over Next rather than
    /// recursing on it keeps the recursion depth equal to the tree's depth.
    /// </summary>
    private static void RecursiveLevelDestroyAll(GameObj gameObj)
    {
        for (; gameObj != null; gameObj = gameObj.Next)
        {
            gameObj.LevelDestroyWrap();
            RecursiveLevelDestroyAll(gameObj.StartChild);
        }
    }

    private void RecursiveLevelDeleteCallback(GameObj gameObj)
    {
        gameObj.Delete();
    }

    private void RecursiveLevelResetMenuCallback(GameObj gameObj)
    {
    }

    public virtual GameTargetNode GetClosestAttackTarget(float testDistMod, Vector2 startPos, Vector2 aimPos, int testTargetFlags)
    {
        return null;
    }

    protected virtual void RecursiveLevelCompletedCallback(GameObj gameObj)
    {
        gameObj.LevelCompleted();
    }

    protected virtual void RecursivePostLoadCallback(GameObj gameObj)
    {
        gameObj.PostLoadWrap();
    }

    /// <summary>
    /// Negative ids are ignored and leave findObj as it was passed in. Otherwise the id is stored
    /// in crashInfo before the search from ObjStart.
    /// </summary>
    public void FindGameObj(int findId, ref GameObj findObj)
    {
        if (findId > -1)
        {
            midGame.crashInfo.lastFindId = findId;
            GameObj.RecursiveFindById(findId, this.GameObjList.ObjStart, ref findObj);
        }
    }

    /// <summary>
    /// Same as FindGameObj, but for quick-save ids, which are stored in crashInfo.lastQuicksaveId.
    /// </summary>
    public void FindGameObjQuickSave(int findId, ref GameObj findObj)
    {
        if (findId > -1)
        {
            midGame.crashInfo.lastQuicksaveId = findId;
            GameObj.RecursiveFindByIdQuickSave(findId, this.GameObjList.ObjStart, ref findObj);
        }
    }

    /// <summary>
    /// Should be called AFTER gamePausedOn = false;
    /// </summary>
    public virtual void GamePostLoad()
    {
        // Post-load runs in reverse tree order. postLoadFinished turns true only after that pass
        // returns.
        GameObj.RecursiveCallReverseOrder(this.GameObjList, RecursivePostLoadCallback);

        postLoadFinished = true;
    }

    /// <summary>
    /// A depth-first search that acts on the first object that is not deleted and whose lowercased
    /// ref-pose name contains refPoseName. It drops that object's ref pose and each animation
    /// listed in its gameplay data from the file manager, deletes the object and sets retVal. Once
    /// retVal is true, no further child or sibling is visited.
    /// </summary>
    private void RecursiveRemove(GameObj gameObj, string refPoseName, ref bool retVal)
    {
        if(gameObj.GameplayDataProp != null && !gameObj.Deleted)
        {
            string checkName = gameObj.GameplayDataProp.RefPoseName.ToLower();
            if(checkName.Contains(refPoseName))
            {
                midGame.FileManAccess.RemoveRefPose(gameObj.GameplayDataProp.RefPoseName);
                for(int i = 0; i < gameObj.GameplayDataProp.animNames.Length; i++)
                {
                    midGame.FileManAccess.RemoveAnimation(gameObj.GameplayDataProp.animNames[i]);
                }

                gameObj.Delete();
                retVal = true;
                return;
            }
        }

        if(!retVal)
        {
            if (gameObj.StartChild != null)
            {
                RecursiveRemove(gameObj.StartChild, refPoseName, ref retVal);
            }

            if (gameObj.Next != null)
            {
                RecursiveRemove(gameObj.Next, refPoseName, ref retVal);
            }
        }
    }
	
	/// <summary>
	/// Lowercasing both sides makes the match case-insensitive. Each pass removes at most one match
	/// and then restarts from ObjStart, so three matches take four passes, the last one finding
	/// none. Objects already marked Deleted are skipped by the search.
	/// </summary>
	public void RemoveObjGroup(string objName)
	{
        objName = objName.ToLower();

        bool continueLoop;

        do
        {
            continueLoop = false;
            RecursiveRemove(gameObjList.ObjStart, objName, ref continueLoop);
        } while (continueLoop);
	}

	/// <summary>
	/// Restores the camera to the position and zoom that GameLoad read from the level data.
	/// </summary>
	public void ReturnToStartCam()
	{
        midGame.camInfo.Reset();
        midGame.camInfo.Pos = startCamPos;
        midGame.camInfo.Zoom = startCamZoom;
	}

    /// <summary>
    /// Polls once a millisecond until readyToUpdate reaches the thread count. It then clears
    /// readyToWhatever and closes beginWhatever before opening beginUpdates, so the next phase's
    /// counter and gate are ready before the update phase is released.
    /// </summary>
    void TriggerUpdate()
    {
        while (readyToUpdate < updateThreads.Length) System.Threading.Thread.Sleep(1);
        readyToWhatever = 0;
        beginWhatever.Reset();
        beginUpdates.Set();
    }

    /// <summary>
    /// Mirror of TriggerUpdate: waits for readyToWhatever, then resets the update counter and gate
    /// before opening beginWhatever.
    /// </summary>
    void TriggerWhatever()
    {
        while (readyToWhatever < updateThreads.Length) System.Threading.Thread.Sleep(1);
        readyToUpdate = 0;
        beginUpdates.Reset();
        beginWhatever.Set();
    }

    /// <summary>
    /// Take the Input and move everything.
    /// </summary>
    public virtual void GameUpdate(FrameTime frameTime, bool canPauseUpdate)
    {
        checkUpdateObjects = 0;
        updatedObjects = 0;
        recursiveUpdateObjects = 0;

        // Zoom above 1 leaves the product as it is; zoom at or below 1 scales it. With a product
        // of 2, zoom 0.5 gives 1 and zoom 3 gives 2.
        float updateRangeMod = GameObj.rangeModifierDefault * CamInfo.thisCamInfo.UpdateModifier;
        GameObj.updateCamZoom = (CamInfo.thisCamInfo.Zoom > 1) ? updateRangeMod : CamInfo.thisCamInfo.Zoom * updateRangeMod;

		waitObjCount++;

        // The threaded path runs only when debugUseThreading is on and AssignThreads has created
        // threads. A paused frame still updates when canPauseUpdate is true, and DebugUpdate runs
        // every frame on either path.
        if(MidGame.debugUseThreading && updateThreads != null)
		{
			if((frameTime.Paused == false) || (canPauseUpdate == true))
			{
                TriggerUpdate();
                TriggerWhatever();
                midGame.updateAnimsClock.Stop();
			}
			
			DebugUpdate(frameTime);
		}
		else
		{
			if((frameTime.Paused == false) || (canPauseUpdate == true))
			{
				RecursiveGameUpdate(this.GameObjList, frameTime);
			}
			
			DebugUpdate(frameTime);
		}
    }

    public virtual void DebugUpdate(FrameTime frameTime)
    {
    }

    /// <summary>
    /// Deleted and UpdateDead objects are skipped together with their children, and children are
    /// also skipped when GameUpdateWrap returns false. Siblings are always visited, and recursing
    /// through Next makes stack depth grow with the number of siblings.
    /// </summary>
    public static void RecursiveGameUpdate(GameObj gameObj, FrameTime frameTime)
    {
        gameObj.LevelAccess.recursiveUpdateObjects++;
        if (!gameObj.Deleted && !gameObj.UpdateDead)
        {
            if (gameObj.GameUpdateWrap(frameTime, 0) && gameObj.StartChild != null)
            {
                RecursiveGameUpdate(gameObj.StartChild, frameTime);
            }
        }

        if (gameObj.Next != null)
        {
            RecursiveGameUpdate(gameObj.Next, frameTime);
        }
    }

    /// <summary>
    /// Prints the tree to the console, with one dash per level of depth before each type and id.
    /// </summary>
    public static void RecursivePrintObjTypes(GameObj gameObj, int dotIndex)
    {
        for (int i = 0; i < dotIndex; i++)
        {
            Console.Write("-");
        }

        Console.WriteLine((gameObj.GetType().ToString()) + ", id: " + gameObj.id);

        if(gameObj.StartChild != null)
        {
            dotIndex++;
            RecursivePrintObjTypes(gameObj.StartChild, dotIndex);
            dotIndex--;
        }

        if (gameObj.Next != null)
        {
            RecursivePrintObjTypes(gameObj.Next, dotIndex);
        }
    }

    /// <summary>
    /// Resets every object, dead or deleted ones included, starting with the list object itself.
    /// </summary>
    private static void RecursiveGameUpdateReset(GameObj gameObj)
    {
        gameObj.GameUpdateReset();
        if (gameObj.StartChild != null)
        {
            RecursiveGameUpdateReset(gameObj.StartChild);
        }

        if (gameObj.Next != null)
        {
            RecursiveGameUpdateReset(gameObj.Next);
        }
    }

    public void GameUpdateReset()
    {
        if (gameObjList != null)
        {
            RecursiveGameUpdateReset(gameObjList);
        }
    }

    /// <summary>
    /// Runs only on the single-threaded path, under the same condition GameUpdate uses to choose
    /// it. canPauseUpdate is not checked here.
    /// </summary>
    public virtual void GamePostUpdate(FrameTime frameTime, bool canPauseUpdate)
    {
        if (gameObjList != null && (!MidGame.debugUseThreading || updateThreads == null))
        {
            GameObj.RecursivePostUpdate(this.GameObjList, frameTime);
        }
    }

    public virtual void GameQuickSave(BinaryWriter fs)
    {
        gameObjList.GameQuickSave(fs);
    }

    /// <summary>
    /// Objects draw first, then the reticule of each hero slot that is set and attached to a level,
    /// all inside the Quad effect pass. Debug lines draw after the pass is turned off.
    /// </summary>
    public virtual void GameDraw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        Quad.SetEffectPassOn(graphics);

		gameObjList.GameDraw(graphics, ddraw, camInfo);

        HeroObj[] heroList = midGame.playerList;
        Controls[] pads = midGame.pads;

        if (heroList != null)
        {
            for (int i = 0; i < heroList.Length; i++)
            {
                if (heroList[i] != null && heroList[i].LevelAccess != null)
                {
                    heroList[i].DrawReticule(graphics, ddraw, camInfo, midGame.FrameTimeAccess);
                }
            }
        }

        Quad.SetEffectPassOff(graphics);

        if (midGame.drawDebugLines)
        {
            gameObjList.DebugDraw(ddraw);
        }
    }

    public virtual void Save(FileStream fs)
    {
    }

    /// <summary>
    /// Reads the stream in order: version, a cache count, camera, then objects. The loaded camera
    /// position and zoom are kept as the start view for ReturnToStartCam, and the version is passed
    /// on to the object load.
    /// </summary>
    public void GameLoad(ByteArray sr)
    {
        float loadVersion = ReadFloat(sr);
		int cacheCount = ReadInt(sr);

        midGame.camInfo.Load(sr, true);
        startCamPos = midGame.camInfo.Pos;
        startCamZoom = midGame.camInfo.Zoom;

        gameObjList.Load(GameObj.GetGameClassAssembly(), midGame, sr, loadVersion, levContentMan);
    }

    public void ConsiderForViewHero(Vector2 checkPos)
    {
        // Marks the point with a red debug square before asking the camera to keep it in view.
        midGame.debugDraw.DrawRect(checkPos, 12, 12, 12, new Vector3(1, 0, 0));
        midGame.camInfo.ConsiderForView(checkPos, true);
    }

    public void ConsiderForViewRocket(Vector2 checkPos)
    {
        midGame.camInfo.LockView(checkPos);
    }

    public void ConsiderForView(Vector2 checkPos)
    {
        if (!specialCamOnly)
        {
            midGame.camInfo.ConsiderForView(checkPos, false);
        }
    }

    /// <summary>
    /// Tests every collision node except the caller's own. With a hitOperationId other than -1,
    /// each hit goes to the caller's HasCollHitAnotherObj and collHit is reset, so later nodes can
    /// register their own hits. With -1, collHit is left as the tests leave it. The count includes
    /// the caller's node, so the cap applies to nodes visited, not nodes tested.
    /// </summary>
    private static void HitTestList(GameCollList collList, CollInfo collInfo, CollNode.Style style, CollHit collHit)
    {
        GameCollNode currentNode = collList.head;
		int currentCollHitCount = 0;

		MidGame.debugCollCallCount++;
		
        while (currentNode != null)
        {
            if (currentNode.gameObj != collInfo.caller)
            {
                currentNode.gameObj.HitTest(collInfo, style, collHit);
                if(collHit.hit && collInfo.hitOperationId != -1)
                {
                    collInfo.caller.HasCollHitAnotherObj(collInfo, collHit);
                    collHit.Reset();
                }
            }

            currentNode = currentNode.next;

			currentCollHitCount++;
			if(currentCollHitCount > maxHitTests)
			{
				return;
			}
        }
    }
	
	public bool ObjCollFull(GameObj caller, int testFlags, int callerFlags, CollHit collHit)
	{
		return ObjColl(caller, testFlags, callerFlags, true, collHit);
	}
	public bool ObjColl(GameObj caller, int testFlags, int callerFlags, CollHit collHit)
	{
        return ObjColl(caller, testFlags, callerFlags, false, collHit);
	}
	
	private bool ObjColl(GameObj caller, int testFlags, int callerFlags, bool fullInfo, CollHit collHit)
    {
        // A caller with no collision shapes, or with collision off, runs no test, and the result
        // is whatever collHit.hit already held.
        if(caller.DrawNode.CollNodes.CollStart != null && caller.CollOn)
		{
            // Each update thread has its own scratch CollInfo, indexed by UpdateThreadIndex, so
            // queries from different threads do not overwrite each other's setup.
            CollSharedInfo shared = CollSharedInfo.collShared[caller.UpdateThreadIndex];

            shared.generalCollInfo.Reset();
            shared.generalCollInfo.caller = caller;
			shared.generalCollInfo.callerFlags = callerFlags;
            shared.generalCollInfo.flags = testFlags;
            shared.generalCollInfo.fullInfo = fullInfo;
			shared.generalCollInfo.hitOperationId = -1;

            hackCollNum = 0;
            HitTestList(gameCollList, shared.generalCollInfo, CollNode.Style.All, collHit);

		}

        return collHit.hit;
    }

    public bool LineCollFull(GameObj caller, int testFlags, Vector2 startPos, Vector2 endPos, CollHit collHit)
    {
        return LineColl(caller, testFlags, startPos, endPos, true, collHit);
    }

    public bool LineColl(GameObj caller, int testFlags, Vector2 startPos, Vector2 endPos, CollHit collHit)
    {
        return LineColl(caller, testFlags, startPos, endPos, false, collHit);
    }

    private bool LineColl(GameObj caller, int testFlags, Vector2 startPos, Vector2 endPos, bool fullInfo, CollHit collHit)
    {
        CollSharedInfo shared = CollSharedInfo.collShared[caller.UpdateThreadIndex];

        // InitLine sets up the whole query in one call, where the other shapes set the fields one
        // by one after Reset.
        shared.generalCollInfo.InitLine(caller, testFlags, startPos, endPos, fullInfo);
        hackCollNum = 0;
        HitTestList(gameCollList, shared.generalCollInfo, CollNode.Style.Line, collHit);

        return collHit.hit;
    }

	/// <summary>
	/// This is the only rectangle variant that passes a hitOperationId, so each hit is reported to
	/// the caller as soon as it is found.
	/// </summary>
	public bool RectCollEverything(GameObj caller, int testFlags, Vector2 rectPos, Vector2 rectHalfsize, float rectAngle, CollHit collHit, bool fullInfo, int hitOperationId)
	{
		return RectColl(caller, testFlags, rectPos, rectHalfsize, rectAngle, fullInfo, hitOperationId, collHit);
	}
	
	public bool RectCollFull(GameObj caller, int testFlags, Vector2 rectPos, Vector2 rectHalfsize, float rectAngle, CollHit collHit)
	{
		return RectColl(caller, testFlags, rectPos, rectHalfsize, rectAngle, true, -1, collHit);
	}

    public bool RectColl(GameObj caller, int testFlags, Vector2 rectPos, Vector2 rectHalfsize, float rectAngle, CollHit collHit)
    {
		return RectColl(caller, testFlags, rectPos, rectHalfsize, rectAngle, false, -1, collHit);
    }

    private bool RectColl(GameObj caller, int testFlags, Vector2 rectPos, Vector2 rectHalfsize, float rectAngle, bool fullInfo, int hitOperationId, CollHit collHit)
    {
        CollSharedInfo shared = CollSharedInfo.collShared[caller.UpdateThreadIndex];

        shared.generalCollInfo.Reset();
        shared.generalCollInfo.caller = caller;
        shared.generalCollInfo.flags = testFlags;
        shared.generalCollInfo.pos1 = rectPos;
        shared.generalCollInfo.halfSize = rectHalfsize;
        shared.generalCollInfo.angle = rectAngle;
        shared.generalCollInfo.fullInfo = fullInfo;
		shared.generalCollInfo.hitOperationId = hitOperationId;
        hackCollNum = 0;
        HitTestList(gameCollList, shared.generalCollInfo, CollNode.Style.Rect, collHit);

        return collHit.hit;
    }
	
	public bool CircleCollFull(GameObj caller, int testFlags, Vector2 circPos, float circRad, CollHit collHit)
    {
		return CircleColl(caller, testFlags, circPos, circRad, true, collHit, -1);
    }
	
	public bool CircleColl(GameObj caller, int testFlags, Vector2 circPos, float circRad, CollHit collHit)
    {
        return CircleColl(caller, testFlags, circPos, circRad, false, collHit, -1);
    }
	
	/// <summary>
	/// Like CircleColl, but with a hitOperationId, so each hit is reported to the caller as soon as
	/// it is found.
	/// </summary>
	public bool CircleColl(GameObj caller, int testFlags, Vector2 circPos, float circRad, CollHit collHit, int hitId)
	{
		return CircleColl(caller, testFlags, circPos, circRad, false, collHit, hitId);
	}
	
	private bool CircleColl(GameObj caller, int testFlags, Vector2 circPos, float circRad, bool fullInfo, CollHit collHit, int hitId)
    {
        CollSharedInfo shared = CollSharedInfo.collShared[caller.UpdateThreadIndex];

        shared.generalCollInfo.Reset();
        shared.generalCollInfo.caller = caller;
        shared.generalCollInfo.flags = testFlags;
        shared.generalCollInfo.pos1 = circPos;
        shared.generalCollInfo.radius = circRad;
        shared.generalCollInfo.fullInfo = fullInfo;
        shared.generalCollInfo.hitOperationId = hitId;
        hackCollNum = 0;
        HitTestList(gameCollList, shared.generalCollInfo, CollNode.Style.Circle, collHit);

        return collHit.hit;
    }

    public virtual void TurnOff()
    {
        CurrentState = Level.STATES.OFF;
    }

    public virtual void TurnOnExclusive()
    {
        CurrentState = Level.STATES.EXCLUSIVE_ON;
    }

    public virtual void TurnOnShared()
    {
        CurrentState = Level.STATES.SHARED_ON;
    }

	/// <summary>
	/// Returns false only in EXCLUSIVE_ON; both OFF and SHARED_ON allow updates.
	/// </summary>
	public virtual bool ActionLevelCanUpdate()
	{
		return currentState == STATES.OFF || currentState == STATES.SHARED_ON;
	}

	/// <summary>
	/// Follows the same rule as ActionLevelCanUpdate: drawing is refused only in EXCLUSIVE_ON.
	/// </summary>
	public virtual bool ActionLevelCanDraw()
	{
		return currentState == STATES.OFF || currentState == STATES.SHARED_ON;
	}
}
