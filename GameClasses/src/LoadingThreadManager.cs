/*
 * Loads a level on a background thread. AllocateLoadingThread stores the MidGame, level name,
 * index and thread slot, then starts Run, which calls MidGame.LoadLevel and afterwards sets the
 * load state to LEVEL_POST_LOADING. RecursiveGameUpdate walks GameObj objects along Next links,
 * updating each live object not yet updated this frame and descending into its children when its
 * update returns true. frameTime and endLayer come from their setters and should be set before
 * that walk.
 */
using System.Threading;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


public class LoadingThreadManager
{
    private string levelName;                                                       // deferred state building
    private MidGame.LEVEL_INDICES levelIndex;

    public GameObj StartLayer
    {
        set { startLayer = value; }
    }

    public GameObj EndLayer
    {
        set { endLayer = value; }
    }

    public Level CurrentLevel
    {
        set { currentLevel = value; }
    }

    public MidGame MidGameAccess
    {
        set { midGame = value; }
    }

    public FrameTime FrameTimeAccess
    {
        set { frameTime = value; }
    }

    public Thread ThreadAccess
    {
        get { return thread; }
    }

    private int processorIndex = LowGame.loadingProcessorIndex;             // physical hardware thread index
    private int threadArrayIndex = LowGame.loadingThreadIndex;              // for PostUpdate

    private GameObj startLayer = null;
    private GameObj endLayer = null;
    private Level currentLevel = null;
    private MidGame midGame = null;
    private FrameTime frameTime = null;
    private Thread thread = null;                                           // could allocate strictly in container but this is cleaner (maybe)

    public LoadingThreadManager()
    {
    }

    public void AllocateLoadingThread(MidGame newMidGame, int newThreadArrayIndex, int newProcessorIndex, string newLevelName, MidGame.LEVEL_INDICES newLevelIndex)
    {
        // A call made while a thread is already held changes nothing. The fields are assigned
        // before Start so Run reads the new values.
        if (thread == null)                                                         // only allocate a new one if currently not in use
        {
            midGame        = newMidGame;
            processorIndex = newProcessorIndex;
            threadArrayIndex = newThreadArrayIndex;
            levelName = newLevelName;
            levelIndex = newLevelIndex;
            thread = new Thread(new ThreadStart(Run));
            thread.Start();
        }
    }

    public void AbortThread()
    {
        thread.Abort();
    }

    public void Run()
    {
        int[] i = new int[1];
        i[0] = processorIndex;             // stay where the requesting Game is
        midGame.LoadLevel(levelName, levelIndex, true);
        // This is set only after LoadLevel returns, so the state change marks that loading has
        // finished.
        midGame.LoadState = MidGame.LOAD_STATE.LEVEL_POST_LOADING;
    }

    public void RecursiveGameUpdate(GameObj gameObj)
    {
        // Deleted or update-dead objects are skipped, but the walk still moves on to their Next
        // sibling below.
        if (!gameObj.Deleted && !gameObj.UpdateDead)
        {
            if(gameObj.UpdatedThisFrame)
            {
                gameObj.UpdatedThisFrame = true;
            }

            if (!gameObj.UpdatedThisFrame)
            {
                // PostUpdate and the child walk happen only when GameUpdateWrap returns true.
                bool returnVal = gameObj.GameUpdateWrap(frameTime, threadArrayIndex);
                if(returnVal)
                {
                    gameObj.PostUpdate(frameTime);
                    if(gameObj.StartChild != null)
                    {
                        RecursiveGameUpdate(gameObj.StartChild);    // bottom-up for effects objects
                    }
                }
            }
        }

        // The walk ends when Next is null or equals endLayer, so endLayer itself is never updated.
        // Each sibling nests one call deeper, so 1000 siblings make 1000 nested calls.
        if (gameObj.Next != null)
        {
            GameObj tempLayer = gameObj.Next;
            if(tempLayer != endLayer)
            {
                RecursiveGameUpdate(gameObj.Next);
            }
        }
    }
}
