/*
 * A GameLayer groups a chain of child objects, linked through Next, and decides each frame whether
 * the whole group updates. After loading and after every PostUpdate, it recomputes an averaged
 * centre, averaged depths and an enclosing radius from its children. CheckToUpdate tests that
 * centre and radius against the camera to move the group into or out of update range, unless the
 * layer is forced on or off. Load reads one layer from the level byte stream and rebuilds its
 * child chain, recursing into nested edit layers through GameObjList.LoadLayer and dropping
 * children that ask to be deleted during load.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


/*
 * GameObjects that act as layers between scene objects and the main GameObjList.  Could have user-drawn textures
 * on it or some generated gameplay relevant stuff like top/mid/bottom gameplay relative zones or generated texture
 * for encounterTriggers, safe zones, or collision volumes.
 */

public class GameLayer : GameObj
{
    public override Vector2 Pos
    {
        get { return pos; }
        set { pos = value; }
    }
    /// <summary>
    /// UNUSED leaves the choice to the camera distance test, ON forces updates, and OFF forces the
    /// layer out of range.
    /// </summary>
    public enum UPDATE_FORCE_STATE
    {
        UNUSED,
        ON,
        OFF,
    }
    public UPDATE_FORCE_STATE UpdateForcedState
    {
        get { return updateForcedState; }
        set { updateForcedState = value; }
    }
    protected UPDATE_FORCE_STATE updateForcedState = UPDATE_FORCE_STATE.UNUSED;

    /// <summary>
    /// Shared counter for layer ids: each Initialize takes the next value, and Load raises it past
    /// any id it reads.
    /// </summary>
    public static int layerIdNum = 0;

    public override void Copy(GameObj obj)
    {
        Pos = obj.Pos;
        Depth = obj.Depth;
        DepthY = obj.DepthY;
    }

    #region Extents to support culling updates by area

    protected Vector2 drawExtentsPos = Vector2.Zero;
    public override Vector2 ExtentsPos
    {
        get { return drawExtentsPos; }
        set { drawExtentsPos = value; }
    }

    protected float extentsDepth = 0;
    protected float extentsDepthY = 0;

    protected float drawExtentsRadius = 0;
    public override float DrawExtentsRadius
    {
        get
        {
            return drawExtentsRadius;
        }
    }
    public override float DrawExtentsRadiusSquared
    {
        get
        {
            return drawExtentsRadius * drawExtentsRadius;
        }
    }
    #endregion

    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        level = newLevel;

        id = layerIdNum;
        layerIdNum++;

        objName += id.ToString();

        Pos = startPos;

        isGameLayer = true;
    }

    public GameLayer()
    {
    }

    // Spawn a GameLayer
    public static GameLayer SpawnLayer(Level newLevel)
    {
        GameLayer obj = new GameLayer();

        obj.Initialize(newLevel, Vector2.Zero, "Layer");

        return obj;
    }

    /// <summary>
    /// Averages the children's ExtentsPos and full depths, then grows a radius around that average
    /// to cover each child's circle. For example, children at distances 0, 10 and 8 with radii 5, 2
    /// and 6 give a radius of 5, then 12 (distance 10 lies outside 5), then 14 (distance 8 lies
    /// inside 12, but 8+6 overshoots it by 2). With no children, nothing is changed.
    /// </summary>
    public void CalcDrawExtents()
    {
        // calc average of children ExtentsPos
        GameObj go = StartChild;
        if (go != null)
        {
            drawExtentsPos = go.ExtentsPos; ;
            extentsDepth = go.DepthFull;
            extentsDepthY = go.DepthFullY;
            go = go.Next;

            int cnt = 1;
            while (go != null)
            {
                drawExtentsPos += go.ExtentsPos;
                extentsDepth += go.DepthFull;
                extentsDepthY += go.DepthFullY;
                go = go.Next;
                cnt++;
            }
            drawExtentsPos = (1f / (float)cnt) * drawExtentsPos;
            extentsDepth = (1f / (float)cnt) * extentsDepth;
            extentsDepthY = (1f / (float)cnt) * extentsDepthY;
            drawExtentsRadius = 0;

            // calc bounding circle of all children
            go = StartChild;
            while (go != null)
            {
                Vector2 delta = go.ExtentsPos - drawExtentsPos;
                float dist = delta.Length();
                if (dist < drawExtentsRadius)
                {
                    if (dist + go.DrawExtentsRadius > drawExtentsRadius)
                    {
                        drawExtentsRadius += go.DrawExtentsRadius - (drawExtentsRadius - dist);
                    }
                }
                else
                {
                    drawExtentsRadius = dist + go.DrawExtentsRadius;
                }
                go = go.Next;
            }

            drawExtentsRadius *= DrawExtentsMult;
        }
    }


    public override bool CheckToUpdate()
    {
        Vector2 extentsPos = ExtentsPos;

        // Forced OFF overrides every other test, and a layer that was updating is moved out of
        // range once.
        if (updateForcedState == UPDATE_FORCE_STATE.OFF)
        {
            if (updated)
            {
                Updated = false;
                ExitedUpdateRange();
            }
            return false;
        }

        // The layer updates when A_U is set, when it is forced ON, or when the camera lies within
        // updateDist plus the layer radius of the averaged extents position at the averaged
        // depths.
        if (A_U || updateForcedState == UPDATE_FORCE_STATE.ON || CheckToUpdatePos(
            level.midGame.camInfo.Pos, extentsPos, extentsDepth, extentsDepthY, 
            updateDist + DrawExtentsRadius))
        {
            UpdatedThisFrame = true;

            // EnteredUpdateRange and ExitedUpdateRange fire only when the state changes, not every
            // frame.
            if (!updated)
            {
                Updated = true;
                EnteredUpdateRange();
            }
        }
        else if (updated)
        {
            Updated = false;
            ExitedUpdateRange();
        }

        return updated;
    }

    public override void ExitedUpdateRange()
    {
        // Passes the exit to every child through RecursiveCall.
        RecursiveCall(startChild, new RecurseCallback(RecursiveExitedUpdateRangeCallback));
    }

    /// <summary>
    /// Recomputes the extents every frame after the base update, so the culling circle follows
    /// moving children.
    /// </summary>
    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);

        // get ExtentsPos
        CalcDrawExtents();
    }

    /// <summary>
    /// CheckToUpdate reads the full depths, the update distance and the extents, so all of them are
    /// set here, and the extents are built from the children that were just loaded.
    /// </summary>
    public override void PostLoad()
    {
        depthFull = CalcDepthFull();
        depthFullY = CalcDepthFullY();

        updateDist = defaultUpdateDist;
        updateDistSquared = updateDist * updateDist;

        PreDrawLayerWork();

        CalcDrawExtents();
    }

    public static Vector3 extentsDrawColorTop = new Vector3(1f, 0.5f, 1f);
    public static Vector3 extentsDrawColorMid = new Vector3(1f, 0f, 0.5f);

    public override void DebugDraw(DebugDraw ddraw)
    {
    }

    public static string editLayerTypeString = "EditLayer";

    public void Load(Assembly gameClassAss, MidGame midGame, ByteArray sr, float version,
    	ContentManager contentMan)
    {
        // Fields are read in a fixed order: id, name, an update flag, x and y, depth, depth Y,
        // properties, the child count, then a type string and its data for each child.
        id = LowObj.ReadInt(sr);
        // Raises the global counter past the loaded id so later layers get new ids. An id equal to
        // the counter is bumped too.
        if (layerIdNum <= id)
            layerIdNum = id + 1;

        string objName = AnimNode.ReadString(sr);

        bool updated = LowObj.ReadBool(sr);

        float x = LowObj.ReadFloat(sr);
        float y = LowObj.ReadFloat(sr);
        Pos = new Vector2(x, y);

        Depth = LowObj.ReadFloat(sr);
        DepthY = LowObj.ReadFloat(sr);

        GameObj.LoadProps(sr, version, this);

        string layerType;

        int numChild = LowObj.ReadInt(sr);

        GameObj child = null;

        // The first child is handled separately so it can start the chain; if it is deleted, the
        // chain start stays empty for the loop below to fill.
        if (numChild > 0)
        {
            layerType = AnimNode.ReadString(sr);
            if (layerType == editLayerTypeString)
            {
                child = GameObjList.LoadLayer(gameClassAss, level, midGame, sr, version, contentMan);
                child.Layer = this;
            }
            else
            {
                // Any type other than an edit layer is built by LayerLoadObj, with this layer as
                // its owner.
                child = LayerLoadObj(layerType, gameClassAss, level, midGame, sr, version, this, contentMan);
            }

            if (child.CheckDeleteDuringLevelLoad())
            {
                child.Delete();
                child = null;
            }

            if (child != null)
            {
                Child = child;
            }

            GameObj lastChild = child;

            for (int i = 1; i < numChild; i++)
            {
                layerType = AnimNode.ReadString(sr);
                if (layerType == editLayerTypeString)
                {
                    child = GameObjList.LoadLayer(gameClassAss, level, midGame, sr, version, contentMan);
                    child.Layer = this;
                }
                else
                {
                    child = GameObj.LayerLoadObj(layerType, gameClassAss, level, midGame, sr, version, this, contentMan);
                    if (child.CheckDeleteDuringLevelLoad())
                    {
                        child.Delete();
                        child = null;
                    }
                }

                // Makes the first child that survived loading the chain start when the earlier
                // ones were deleted.
                if (startChild == null && child != null)
                {
                    Child = child;
                    lastChild = child;
                    continue;
                }

                // Appends to the tail; a deleted child leaves lastChild unchanged, so the next
                // surviving child links on after it.
                if (lastChild != null && child != null)
                {
                    lastChild.SetNextDirect(child);
                    lastChild = child;
                }
            }
        }
    }
}
