using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// class to hold all the shared temporary data for collisions so that there's less
// memory allocations going on. Also allows us to use a flag to stop accidental uses
// of the same temp data when multithreading
public class CollSharedInfo
{
    // Static Statics
    private static bool staticsInitted = false;
    /// <summary>
    /// Read when the class is first used, so the thread count must be set before then.
    /// </summary>
    private static int collSharedMax = LowGame.maxThreads + 1;

    // Class statics
    public static CollSharedInfo[] collShared = null;

    // Static Functions
    public static void InitStatics()
    {
        // Later calls do nothing, so a change to the thread count after the first call is not
        // picked up.
        if (staticsInitted == false)
        {
            staticsInitted = true;

            collShared = new CollSharedInfo[collSharedMax];

            for (int i = 0; i < collShared.Length; i++)
            {
                collShared[i] = new CollSharedInfo( i );
            }
        }
    }

    // Member Variables
    public int threadIndex = 0;
    public int checkThreadIndex = 0;

    public CollHit extentsCollHit = null;
    public CollInfo generalCollInfo = null;
    public CollHitGame generalCollHit = null;
    public CollHit dbCollHit = null;
    public DamageInfo damageInfo = null;

    // Member Functions
    public CollSharedInfo( int newThreadIndex )
    {
        ThreadIndex = newThreadIndex;
        extentsCollHit = new CollHit();
        generalCollInfo = new CollInfo();
        generalCollHit = new CollHitGame();
        dbCollHit = new CollHit();
        damageInfo = new DamageInfo();
    }

    public int ThreadIndex
    {
        get { return threadIndex; }
        // Both indices are set together so a later mismatch between them shows the slot was taken
        // by another thread.
        set
        { 
            threadIndex = value;
            checkThreadIndex = value;
        }
    }
}

public class CollHitGame : CollHit
{
    // flags to store specific info about the collision that the caller might want to know,
    // such as if it was the edge of a ledge, etc...

    public int HitFlags
    {
        get { return hitFlags; }
        set { hitFlags = value; }
    }

    public GameObj HitObj
    {
        get { return (GameObj)gameObj; }
        set { gameObj = value; }
    }

    private int hitFlags = 0;

    // *** Copy

    public void Copy(CollHit source)
    {
        hit = source.hit;

        gameObj = source.gameObj;
        collNode = source.collNode;
        callerCollNode = source.callerCollNode;

        pos = source.pos;
        normal = source.normal;
        t = source.t;
        startInside = source.startInside;
        allInside = source.allInside;
        allOutside = source.allOutside;

        // Without a collision node the flags are cleared rather than left from the previous copy.
        if (collNode != null)
        {
            hitFlags = collNode.HitFlags;
        }
        else
        {
            hitFlags = 0;
        }
    }
}

public class CollInfo
{
    public GameObj caller = null;
    public Vector2 pos1 = Vector2.Zero;
    public Vector2 pos2 = Vector2.Zero;
    public Vector2 halfSize = Vector2.Zero;
    public float angle = 0.0f;
    public float radius = 0.0f;
    public int flags = 0;
    public int callerFlags = 0;
    public bool fullInfo = false;
    public int hitOperationId = -1;

    public void InitLine(GameObj newCaller, int testFlags, Vector2 startPos, Vector2 endPos, bool newFullInfo)
    {
        caller = newCaller;
        callerFlags = 0;
        flags = testFlags;
        pos1 = startPos;
        pos2 = endPos;
        fullInfo = newFullInfo;
        hitOperationId = -1;
        radius = 0.0f;
        angle = 0.0f;
    }

    /// <summary>
    /// fullInfo is not reset here and keeps its last value.
    /// </summary>
    public void Reset()
    {
        caller = null;
        pos1 = Vector2.Zero;
        pos2 = Vector2.Zero;
        halfSize = Vector2.Zero;
        angle = 0.0f;
        radius = 0.0f;
        flags = 0;
        callerFlags = 0;
        hitOperationId = -1;
    }
}
