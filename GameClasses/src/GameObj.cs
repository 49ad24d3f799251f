/*
 * Models one object in a level's update tree. It keeps position, angle, scale, tint and depth, and
 * mirrors them onto an owned draw node. It links itself into a tree of parent, first-child and
 * doubly linked sibling pointers, which static recursive walks follow to update, draw, debug draw,
 * post-update and quick save. Each frame CheckToUpdate compares the depth-adjusted distance to the
 * camera middle against an update radius, and fires entered/exited hooks that add or remove
 * collision and target-list membership. Spawning and level loading create an instance by type
 * name, then load gameplay data, the draw node and animation clips in that order; PostLoadWrap
 * then folds in layer offsets and poses the skeleton. Animation clip control, broad- and
 * narrow-phase collision tests, distance-based sound volume and text-based quick-save helpers
 * share the same state.
 */
using System;
using System.Reflection;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


/*
 * Encapsulates a game object, which can interact with the level,
 * play animations, collide with other objects,
 * make sounds and/or particle effects,
 * draw graphics and so on.
 */
public class GameObj : LowObj {

    /// <summary>
    /// Thread slot used by PostLoadWrap to refresh and pose the skeleton; SpawnObjInternal
    /// overwrites it with the spawn's thread index.
    /// </summary>
    public int loadingThreadIndex = LowGame.loadingThreadIndex;
    /// <summary>
    /// Rewritten on every Update call from the caller's thread index. Collision tests index
    /// per-thread shared scratch data with it, so it must match the thread doing the work. It holds
    /// LowGame.maxThreads until the first update.
    /// </summary>
    protected int updateThreadIndex = LowGame.maxThreads;
    protected bool isGameLayer = false;
    protected bool stopsPlayerShots = true;

    /// <summary>
    /// Radius around the camera middle inside which the object updates; CheckToUpdate divides it by
    /// updateCamZoom before comparing.
    /// </summary>
    protected float updateDist = defaultUpdateDist;
    /// <summary>
    /// Kept equal to updateDist squared only by the U_D setter; writing updateDist directly leaves
    /// this value as it was.
    /// </summary>
    public float updateDistSquared;
    /// <summary>
    /// Last squared distance computed by SetVolume, already clamped to soundDistSquared.
    /// </summary>
    protected float distSquaredToTarget = 0.0f;

    /// <summary>
    /// Plain defaults that menus and shots pass by name: no rotation, no blend-in, normal play speed.
    /// </summary>
    protected const float GlobalConstAngle = 0f, GlobalConstAnimStart = 0f, GlobalConstAnimSpeed = 1f;

    /// <summary>
    /// Static, so one value is shared by every object and changing it through RangeModifier affects
    /// all of them at once.
    /// </summary>
    public static float rangeModifierDefault = 1.0f;
    private static float rangeModifier = rangeModifierDefault;

    /// <summary>
    /// When true, CheckToUpdate treats the object as in range whatever its distance.
    /// </summary>
    protected bool alwaysUpdate = false;
    /// <summary>
    /// Placeholders skip GameUpdate and PostUpdate, are hidden in PostLoadWrap, and skip gameplay,
    /// draw node and animation loading in LayerLoadObj.
    /// </summary>
    protected bool placeHolder = false;
    /// <summary>
    /// Bit mask tested against the current difficulty in CheckDeleteDuringLevelLoad; it starts with
    /// every difficulty bit set.
    /// </summary>
    protected int difficultyFlags = MidGame.ALL_DIFFICULTIES;

    /// <summary>
    /// Content name LoadDrawObj loads; LoadGameplay replaces it with the gameplay data's ref pose
    /// name only when it is empty.
    /// </summary>
    protected string drawNodeName = "DefaultAnimObj";
    protected string gameplayName = string.Empty;

    /// <summary>
    /// Null until Initialize, and cleared again by RemoveFromUpdateList. Helpers that dereference
    /// it without a check (debugDraw, FileManAccess, PlaySound, CheckToUpdate) must not run while
    /// it is null.
    /// </summary>
    protected Level level;
    protected ObjScene drawNode;
    protected Skeleton refPose;
    protected GameplayData gameplayData;

    /// <summary>
    /// Enclosing layer. CalcDepthFull and CalcDepthFullY walk this chain upward, and
    /// PreDrawLayerWork adds its offsets once.
    /// </summary>
    protected GameLayer layer;
    protected Vector2 pos;
    protected float angle;
    /// <summary>
    /// Own depth offset, summed with every ancestor layer's depth into depthFull.
    /// </summary>
    private float depth;
    /// <summary>
    /// depthFull and depthFullY are cached once in PostLoadWrap and do not follow later changes to
    /// depth, depthY or the layer chain.
    /// </summary>
    protected float depthFull;
    protected float depthFullY;

    /// <summary>
    /// Tree links: startChild heads a child list chained by next/prev, and parent points back up.
    /// Every recursive walk below visits startChild before next.
    /// </summary>
    protected GameObj startChild;
    protected GameObj next;
    protected GameObj prev;
    protected GameObj parent;

    /*
     * If true forces the game obj to update its animation tree even if
     * the animation is 'null'. This should very rarely be used. Maybe
     * for objects that have no animation at first but then want to
     * start playing a previously played animation.
     */
    protected bool forceAnimUpdate = false;

    /// <summary>
    /// One clip per gameplay animation name, in the same order. Null for objects without animation
    /// names, and cleared by Delete.
    /// </summary>
    protected AnimClip[] animClips;
    /// <summary>
    /// currentClipData, layeredClipData and currentAnimBlend are created together in
    /// LoadAnimations. They stay null for objects with no gameplay animations, and most clip
    /// methods below dereference them without a check.
    /// </summary>
    protected GameAnimData currentClipData = null;
    protected GameAnimData layeredClipData = null;
    protected AnimBlend currentAnimBlend = null;

    /// <summary>
    /// Counts animation passes, so an object without clips still gets its first three
    /// animation-tree updates.
    /// </summary>
    private int animUpdateCount = 0;

    protected bool drawOn = true;
    protected GameCollNode gameCollNode = null;
    protected bool collOn = false;
    protected CollExtents collExtents;
    protected bool inCollList = false;
    protected bool inTargetList = false;

    /// <summary>
    /// Guard that makes PreDrawLayerWork add the layer offsets only once per object.
    /// </summary>
    private bool updatedFromLayer = false;

    /*
     * Facing direction. Used to mirror sprites since quads don't
     * support negative scaling.
     * FacingAngConversion is only ment for helping fix the angle of the jet
     * when wallkicking. Something that isn't necessary when negative scaling
     * the drawn node
     */
    protected int facingDirX = 1;
    /// <summary>
    /// After any setter runs, facingDirX and facingDirY are -1 or 1. They multiply the scale only
    /// when it is pushed to the draw node, so the scale field itself stays unsigned by facing.
    /// </summary>
    protected int facingDirY = 1;
    /// <summary>
    /// Only the signs of the facing values matter. With convertAng 0.5: both negative gives π+0.5,
    /// only X negative gives π-0.5, only Y negative gives 2π-0.5, and neither negative returns 0.5
    /// unchanged.
    /// </summary>
    public static float FacingAngConversion(float convertAng, float facingDirX, float facingDirY) {
        float retVal = 0.0f;
        if (facingDirX < 0.0f && facingDirY < 0.0f) {
            retVal = (float)System.Math.PI + convertAng;
        } else if (facingDirX < 0.0f) {
            retVal = (float)System.Math.PI - convertAng;
        } else if (facingDirY < 0.0f) {
            retVal = (float)System.Math.PI * 2.0f - convertAng;
        } else {
            retVal = convertAng;
        }
        return retVal;
    }

    /// <summary>
    /// Scale as callers set it; the facing signs are applied only on the way to the draw node in
    /// SetByFacing.
    /// </summary>
    protected Vector2 scale = new Vector2(1, 1);

    /// <summary>
    /// Multiplicative depth factor; each ancestor's value is multiplied in to form depthFullY, so 1
    /// leaves the product unchanged.
    /// </summary>
    private float depthY = 1;

    public MidGame.BLOOD_TYPE bloodMakeType = MidGame.BLOOD_TYPE.NO_BLOOD;

    public bool isEnvObj = false;

    /// <summary>
    /// tint and alpha are mirrored to the draw node by their setters whenever a draw node exists.
    /// </summary>
    private Vector3 tint = Vector3.One;
    protected float alpha = 1.0f;

    /// <summary>
    /// Zero means no override: CheckHitFlagOverride skips it, while the HitFlagsOverride setter
    /// pushes any value, zero included.
    /// </summary>
    protected int hitFlagsOverride = 0;
    protected bool attachOverride = false;

    /// <summary>
    /// deleted is set by Delete and Die and cleared by Reset. updateDead is set by Die and cleared
    /// by Reset and PostLoadWrap. updated tracks the in-range state from CheckToUpdate, and
    /// updatedThisFrame is set while in range and cleared by GameUpdateReset.
    /// </summary>
    protected bool deleted = false;
    protected bool updateDead = false;
    protected bool updated = false;
    protected bool updatedThisFrame = false;
    /// <summary>
    /// When false, Delete leaves the object's tree links in place.
    /// </summary>
    protected bool listRemoveOnDelete = true;
    /// <summary>
    /// everTriggered starts true, so wasActive already returns true before any activate call while
    /// triggered is false.
    /// </summary>
    protected bool triggered = false;
    protected bool everTriggered = true;

    /// <summary>
    /// Looks the assembly up by relative file name on every call; SpawnObjInternal resolves spawn
    /// class names inside it.
    /// </summary>
    public static Assembly GetGameClassAssembly()
    {
        return Assembly.LoadFrom("GameClasses.dll");
    }

    public int UpdateThreadIndex {
        get { return updateThreadIndex; }
        set { updateThreadIndex = value; }
    }

    public bool IsGameLayer {
        get { return isGameLayer; }
    }
    public bool StopsPlayerShots {
        get { return stopsPlayerShots; }
    }
    public static float RangeModifier {
        get { return GameObj.rangeModifier; }
        set { GameObj.rangeModifier = value; }
    }

    /// <summary>
    /// Level-editor float for the update radius; setting it also refreshes updateDistSquared. Copy
    /// and LoadProps reach it through its attribute by reflection.
    /// </summary>
    [LevEditFloat]
    public float U_D {
        get {
            return updateDist;
        }
        set {
            updateDist = value;
            updateDistSquared = updateDist * updateDist;
        }
    }
    /// <summary>
    /// Level-editor bool for alwaysUpdate; SetAlwaysUpdateLayers sets the same flag on the
    /// enclosing game layers too.
    /// </summary>
    [LevEditBool]
    public bool A_U {
        get {
            return alwaysUpdate;
        }
        set {
            alwaysUpdate = value;
        }
    }

    /// <summary>
    /// Sets the flag on this object, then climbs from Layer through tree parents while each one is
    /// a game layer. The climb stops at the first ancestor that is not a game layer, or at the
    /// root.
    /// </summary>
    public void SetAlwaysUpdateLayers(bool value) {
        A_U = value;
        GameLayer layer = Layer;
        while (layer != null && layer.IsGameLayer) {
            layer.A_U = value;
            if (layer.Parent != null && layer.Parent.isGameLayer) {
                layer = (GameLayer)layer.Parent;
            } else {
                layer = null;
            }
        }
    }
    /// <summary>
    /// Same climb as above, but it marks each enclosing game layer updated and recomputes its draw
    /// extents. Reset calls it with true so the layers around a revived object count as updated
    /// again.
    /// </summary>
    public void SetUpdatedAndCalcLayers(bool value) {
        GameLayer layer = Layer;
        while (layer != null && layer.IsGameLayer) {
            layer.Updated = value;
            layer.CalcDrawExtents();
            if (layer.Parent != null && layer.Parent.isGameLayer) {
                layer = (GameLayer)layer.Parent;
            } else {
                layer = null;
            }
        }
    }

    public bool PlaceHolder {
        get {
            return placeHolder;
        }
        set {
            placeHolder = value;
        }
    }

    /// <summary>
    /// Ownership hooks. The base class returns null and ignores sets, so the owner that
    /// SpawnObjInternal assigns is only kept by subclasses that override these.
    /// </summary>
    public virtual GameObj Owner {
        get { return null; }
        set { }
    }
    public virtual GameObj Maker {
        get { return null; }
        set { }
    }
    public virtual GameObj Instigator {
        get { return null; }
        set { }
    }
    public virtual HeroObj HeroOwner {
        get { return null; }
        set { }
    }

    public virtual Level LevelAccess {
        get { return level; }
        set { level = value; }
    }
    public int DifficultyFlags {
        get { return difficultyFlags; }
        set { difficultyFlags = value; }
    }
    /// <summary>
    /// debugDraw and FileManAccess dereference level without a check; MidGameAccess returns null
    /// when there is no level.
    /// </summary>
    public DebugDraw debugDraw {
        get {
            return level.midGame.debugDraw;
        }
    }
    public CamInfo CamAccess {
        get {
            return CamInfo.thisCamInfo;
        }
    }
    public MidGame MidGameAccess {
        get {
            if (level != null) {
                return level.midGame;
            } else {
                return null;
            }
        }
    }
    public GameFileMan FileManAccess {
        get {
            return level.midGame.FileManAccess;
        }
    }

    public string DrawNodeName {
        get { return drawNodeName; }
        set { drawNodeName = value; }
    }
    public ObjScene DrawNode {
        get { return drawNode; }
        set { drawNode = value; }
    }
    public Skeleton RefPose {
        get { return refPose; }
        set { refPose = value; }
    }
    public string GameplayName {
        get { return gameplayName; }
        set { gameplayName = value; }
    }
    public GameplayData GameplayDataProp {
        get { return gameplayData; }
        set { gameplayData = value; }
    }
    public AnimClip[] AnimClips {
        get { return animClips; }
    }

    public bool DrawOn {
        get {
            return drawOn;
        }
        set {
            drawOn = value;
        }
    }

    /// <summary>
    /// Turning collision on creates the collision node on first use and joins the level's list. If
    /// the flag is already on but the object is not listed (for example because level was null
    /// earlier), the join is retried. Turning off only acts when collision is on. The assert holds
    /// that a node exists whenever collision is on.
    /// </summary>
    [LevEditBool]
    public bool CollOn {
        get {
            return collOn;
        }
        set {
            if (value) {
                if (!collOn || !inCollList) {
                    collOn = true;
                    if (gameCollNode == null) {
                        gameCollNode = new GameCollNode(this);
                    }
                    AddToCollList();
                }
            } else {
                if (collOn) {
                    collOn = false;
                    RemoveFromCollList();
                }
            }
            ASSERT(!collOn || gameCollNode != null, "CollOn with no node");
        }
    }
    /// <summary>
    /// No-op while already listed or without a level, so repeated calls never add the node twice.
    /// </summary>
    public void AddToCollList() {
        if (!inCollList && level != null) {
            level.GameCollListAccess.AddNode(gameCollNode);
            inCollList = true;
        }
    }
    /// <summary>
    /// Returns whether it removed anything; false when not listed or when level is null, as after
    /// RemoveFromUpdateList.
    /// </summary>
    public bool RemoveFromCollList() {
        if (inCollList && level != null) {
            level.GameCollListAccess.RemoveNode(gameCollNode);
            inCollList = false;
            return true;
        }
        return false;
    }

    public bool InTargetList {
        get { return inTargetList; }
        set { inTargetList = value; }
    }
    /// <summary>
    /// The Manual variants add or remove a given node without touching inTargetList.
    /// AddTargetAttackArray uses them for objects with several target nodes and sets the flag once.
    /// </summary>
    public void AddToTargetListManual(GameTargetNode targetNode) {
        if (level != null) {
            level.GameTargetListAccess.AddNode(targetNode);
        }
    }
    /// <summary>
    /// The flag stops a second add while already listed, so this path tracks one node per object.
    /// </summary>
    public void AddToTargetList(GameTargetNode targetNode) {
        if (!inTargetList && level != null) {
            level.GameTargetListAccess.AddNode(targetNode);
            inTargetList = true;
        }
    }
    public bool RemoveFromTargetListManual(GameTargetNode targetNode) {
        if (level != null) {
            level.GameTargetListAccess.RemoveNode(targetNode);
            return true;
        }
        return false;
    }
    public bool RemoveFromTargetList(GameTargetNode targetNode) {
        if (inTargetList && level != null) {
            level.GameTargetListAccess.RemoveNode(targetNode);
            inTargetList = false;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Delegates to the level's search and returns null without a level.
    /// </summary>
    public GameTargetNode GetClosestAttackTarget(float testDistMod,
            Vector2 startPos, Vector2 aimPos, int testTargetFlags) {
        if (level != null) {
            return level.GetClosestAttackTarget(testDistMod, startPos, aimPos, testTargetFlags);
        }
        return null;
    }

    public CollExtents CollExtents {
        get {
            return collExtents;
        }
        set {
            collExtents = value;
        }
    }
    /// <summary>
    /// Null without a draw node; otherwise the quad mesh's extents.
    /// </summary>
    public CollExtents DrawExtents {
        get {
            if (drawNode != null) {
                return drawNode.QuadMesh.Extents;
            }
            return null;
        }
    }
    public static float defaultDrawExtentsRadius = 50;
    public static float DrawExtentsMult = 1;
    /// <summary>
    /// The draw node's vertex radius times the shared static multiplier, or 50 when there is no
    /// draw node.
    /// </summary>
    public virtual float DrawExtentsRadius {
        get {
            if (drawNode != null) {
                return drawNode.QuadMesh.VertExtentRadius * DrawExtentsMult;
            }
            return defaultDrawExtentsRadius;
        }
    }
    /// <summary>
    /// Without a draw node this is 50 squared, 2500.
    /// </summary>
    public virtual float DrawExtentsRadiusSquared {
        get {
            if (drawNode != null) {
                return drawNode.QuadMesh.VertExtentRadiusSquared * DrawExtentsMult;
            }
            return defaultDrawExtentsRadius * defaultDrawExtentsRadius;
        }
    }

    /// <summary>
    /// Transform, color, depth and flags are assigned to fields directly, not through property
    /// setters, so the draw node is not updated here. The spawn overloads call this after
    /// placement, so the template's layer, position, angle and scale replace the ones just passed
    /// in.
    /// </summary>
    public virtual void Copy(GameObj obj) {
        layer = obj.Layer;
        pos = obj.pos;
        angle = obj.angle;
        scale = obj.scale;
        tint = obj.tint;
        alpha = obj.alpha;
        depth = obj.depth;
        depthY = obj.depthY;
        hitFlagsOverride = obj.hitFlagsOverride;
        difficultyFlags = obj.difficultyFlags;

        // Copy editor properties if we are of the same type
        if (obj.GetType() ==
                GetType()) {
            PropertyInfo[] properties =
                GetType().GetProperties();
            foreach (PropertyInfo prop in properties) {
                object[] objs = prop.GetCustomAttributes(
                    typeof(LevEditFloat), false);
                foreach (object obj2 in objs) {
                    float val = (float)prop.GetValue(obj, null);
                    prop.SetValue(this, val, null);
                }
                objs = prop.GetCustomAttributes(
                    typeof(LevEditInt), false);
                foreach (object obj2 in objs) {
                    int val = (int)prop.GetValue(obj, null);
                    prop.SetValue(this, val, null);
                }
                objs = prop.GetCustomAttributes(
                    typeof(LevEditString), false);
                foreach (object obj2 in objs) {
                    string val = (string)prop.GetValue(obj, null);
                    prop.SetValue(this, val, null);
                }
                objs = prop.GetCustomAttributes(
                    typeof(LevEditBool), false);
                foreach (object obj2 in objs) {
                    bool val = (bool)prop.GetValue(obj, null);
                    prop.SetValue(this, val, null);
                }
                objs = prop.GetCustomAttributes(
                    typeof(LevEditGameObjLink), false);
                foreach (object obj2 in objs) {
                    int val = (int)prop.GetValue(obj, null);
                    prop.SetValue(this, val, null);
                }
            }
        }
    }

    /*
     * Convenience property for returning the typical GameLayer
     * that a GameObj can reside in.
     */
    public GameLayer Layer {
        // The layer chain formed here is what CalcDepthFull, CalcDepthFullY and PreDrawLayerWork
        // read.
        get { return layer; }
        set { layer = value; }
    }
    /// <summary>
    /// Mirrors each new position into the draw node. Code that writes the pos field directly (Copy,
    /// loadDataForQuickloadNoDraw) bypasses this.
    /// </summary>
    public override Vector2 Pos {
        get { return pos; }
        set {
            pos = value;
            if (DrawNode != null) {
                DrawNode.Pos = value;
            }
        }
    }
    /*
     * Extents position might need to be different since color invert
     * will draw "two" panels but we don't want the two bounding boxes
     * to cross levels just to check the draw bounding box
     */
    public virtual Vector2 ExtentsPos {
        // With a draw node, this returns the node's draw position. Without one, it returns the
        // position shifted by depth relative to the camera, which needs a level. Setting it simply
        // moves Pos.
        get {
            if (drawNode != null) {
                return drawNode.DrawPos;
            } else {
                return Pos + AnimNode.DepthMod(level.midGame.camInfo.Pos,
                    DepthFull, DepthFullY);
            }
        }
        set { Pos = value; }
    }

    /// <summary>
    /// Mirrors the angle into the draw node when one exists.
    /// </summary>
    public virtual float Angle {
        get { return angle; }
        set {
            angle = value;
            if (DrawNode != null) {
                DrawNode.Angle = value;
            }
        }
    }

    /// <summary>
    /// Pushes the scale multiplied by the facing signs. It needs a non-null DrawNode: the Scale
    /// setter checks for one, the facing setters do not.
    /// </summary>
    private void SetByFacing() {
        DrawNode.Scale = new Vector2(
            facingDirX * scale.X, facingDirY * scale.Y);
    }
    /// <summary>
    /// Values of 0 or less become -1, and positive values become 1; for example -3 gives -1 and 7
    /// gives 1. The push happens only when the value differs from the stored direction, so setting
    /// 1 while facing 1 does nothing.
    /// </summary>
    public virtual int FacingDirX {
        get { return facingDirX; }
        set {
            if (value != facingDirX) {
                facingDirX = value <= 0 ? -1 : 1;
                SetByFacing();
            }
        }
    }
    /// <summary>
    /// Unlike FacingDirX, this setter normalizes and pushes on every call, even when the value is
    /// unchanged.
    /// </summary>
    public virtual int FacingDirY {
        get { return facingDirY; }
        set {
            facingDirY = value <= 0 ? -1 : 1;
            SetByFacing();
        }
    }
    /// <summary>
    /// For example, scale (2,1) while facing X -1 reaches the draw node as (-2,1), while this field
    /// keeps (2,1).
    /// </summary>
    public virtual Vector2 Scale {
        get { return scale; }
        set {
            scale = value;
            if (DrawNode != null) {
                // Need to call this since Scale.X and Scale.Y can be negative,
                // acting as mirroring by facing direction
                SetByFacing();
            }
        }
    }
    /// <summary>
    /// The absolute value keeps a negative X from leaking out; setting it writes the same value to
    /// both axes.
    /// </summary>
    public virtual float UniformScale {
        get { return (float)System.Math.Abs(Scale.X); }
        set { Scale = new Vector2(value, value); }
    }
    /// <summary>
    /// The half size is the scale itself, so HalfSizeX and HalfSizeY are Scale.X and Scale.Y.
    /// </summary>
    public virtual Vector2 HalfSize {
        get { return new Vector2(Scale.X, Scale.Y); }
    }
    public virtual float HalfSizeX {
        get { return Scale.X; }
    }
    public virtual float HalfSizeY {
        get { return Scale.Y; }
    }

    /// <summary>
    /// Sums own depth with the depth of every enclosing layer. For example, own 2 under a layer of
    /// 3 inside a layer of 1 gives 6.
    /// </summary>
    protected float CalcDepthFull() {
        GameObj obj = layer;
        float depthResult = depth;
        while (obj != null) {
            depthResult += obj.depth;
            obj = obj.layer;
        }
        return depthResult;
    }
    public float DepthFull {
        get {
            return depthFull;
        }
    }
    /// <summary>
    /// Writes only this object's depth; depthFull stays as cached until the next PostLoadWrap.
    /// </summary>
    public float Depth {
        get {
            return depth;
        }
        set {
            depth = value;
            if (DrawNode != null) {
                DrawNode.Depth = value;
            }
        }
    }

    /// <summary>
    /// Multiplies own depthY by each enclosing layer's. For example, 0.5 under a layer of 2 inside
    /// a layer of 1 gives 1.0; a zero anywhere in the chain gives 0.
    /// </summary>
    protected float CalcDepthFullY() {
        GameObj obj = layer;
        float depthYResult = depthY;
        while (obj != null) {
            depthYResult *= obj.depthY;
            obj = obj.layer;
        }
        return depthYResult;
    }
    public float DepthFullY {
        get {
            return depthFullY;
        }
    }
    public float DepthY {
        get {
            return depthY;
        }
        set {
            depthY = value;
        }
    }

    /// <summary>
    /// X, Y and Z hold red, green and blue, as the single-channel properties below show.
    /// </summary>
    public virtual Vector3 Tint {
        get { return tint; }
        set {
            tint = value;
            if (DrawNode != null) {
                DrawNode.Tint = value;
            }
        }
    }
    public float Red {
        get { return tint.X; }
        set {
            tint.X = value;
            if (DrawNode != null) {
                DrawNode.Red = value;
            }
        }
    }
    public float Green {
        get { return tint.Y; }
        set {
            tint.Y = value;
            if (DrawNode != null) {
                DrawNode.Green = value;
            }
        }
    }
    public float Blue {
        get { return tint.Z; }
        set {
            tint.Z = value;
            if (DrawNode != null) {
                DrawNode.Blue = value;
            }
        }
    }

    public override float Alpha {
        get { return alpha; }
        set {
            alpha = value;
            if (DrawNode != null) {
                DrawNode.Alpha = value;
            }
        }
    }

    /// <summary>
    /// The setter pushes the value to the draw node at once; for collidable objects PostLoadWrap
    /// pushes nonzero values again through CheckHitFlagOverride.
    /// </summary>
    public int HitFlagsOverride {
        get { return hitFlagsOverride; }
        set {
            hitFlagsOverride = value;
            if (drawNode != null) {
                drawNode.OverrideHitFlags(hitFlagsOverride);
            }
        }
    }
    public bool AttachOverride {
        get {
            return attachOverride;
        }
    }

    public GameObj StartChild {
        get { return startChild; }
    }
    public GameObj Next {
        get { return next; }
    }
    public GameObj Prev {
        get { return prev; }
    }
    /// <summary>
    /// Follows next pointers recursively to the last sibling and links value after it. value.next
    /// is left as it was, and recursion depth grows with the chain length.
    /// </summary>
    private static void RecurseSetSibling(ref GameObj obj, ref GameObj value) {
        if (obj.next == null) {
            obj.next = value;
            value.prev = obj;
        } else {
            RecurseSetSibling(ref obj.next, ref value);
        }
    }
    /// <summary>
    /// Write-only: sets value's parent to this object and appends it as the last child. Null is
    /// ignored.
    /// </summary>
    public GameObj Child {
        set {
            if (value != null) {
                value.Parent = this;
                if (startChild == null) {
                    startChild = value;
                } else {
                    RecurseSetSibling(ref startChild, ref value);
                }
            }
        }
    }
    /// <summary>
    /// Links newChild immediately before this object in the parent's child list, and makes it the
    /// new head when this object was first. A parent is required, as the assert checks. newChild's
    /// previous links are overwritten rather than unlinked, so it should not already sit in another
    /// chain.
    /// </summary>
    public void Insert(GameObj newChild) {
        ASSERT(parent != null, assertInsertParentNotNull);
        if (parent.startChild == this) {
            parent.startChild = newChild;
            prev = newChild;
            newChild.next = this;
            newChild.parent = parent;
        } else {
            if (prev != null) {
                prev.next = newChild;
            }
            newChild.prev = prev;
            newChild.next = this;
            prev = newChild;
            newChild.parent = parent;
        }
    }
    private static string assertInsertParentNotNull = "Insert, parent is null.";
    public bool Deleted {
        get {
            return deleted;
        }
    }
    public bool UpdateDead {
        get {
            return updateDead;
        }
        set { updateDead = value; }
    }
    public bool Updated {
        get {
            return updated;
        }
        set {
            updated = value;
        }
    }
    public bool UpdatedThisFrame {
        get { return updatedThisFrame; }
        set { updatedThisFrame = value; }
    }

    /*
     * Tagging the object for program exit or level unload.
     */
    public virtual void PersistRemove() {
        // Runs level teardown, which drops the collision node, before Delete. Delete then finds
        // nothing left to remove from the collision list.
        LevelDestroy();
        Delete();
    }

    // Marking the object for death, which happens during the update cycle.
    public virtual void Delete() {
        // deleted is set first, so a re-entrant call returns at once. The order matters: collision
        // is removed from descendants and self, target nodes are dropped, and only then is the
        // object unlinked from the tree. Unlinking clears level, which turns list removals into
        // no-ops. Dropping the draw node makes later Update calls do nothing.
        if (deleted) return;
        deleted = true;
        bool retVal = true;
        // Each pass removes listed objects but skips the children and later siblings of anything
        // it removes, so passes repeat until one removes nothing. With listed siblings A and B:
        // pass one removes A, pass two removes B, pass three finds none and stops.
        while (retVal && StartChild != null) {
            retVal = false;
            RecursiveCollRemove(StartChild, ref retVal);
        }
        RemoveFromCollList();
        RemoveTargetAttack();
        CollOn = false;
        if (listRemoveOnDelete) {
            RemoveFromUpdateList();
        }
        DrawNode = null;
        animClips = null;
    }

    public static float debugRad = 5;

    public static Vector3 colorWireframe =
            new Vector3(0.4f, 0.4f, 0.4f);
    public static Vector3 bindNodeColor =
        new Vector3(0.3f, 0.3f, 0.3f);
    public static Vector3 jumpThroughNodeColor =
        new Vector3(0.0f, 1.0f, 0.2f);

    // Like Delete, but skips list removal
    public virtual void Die() {
        // Marks the object dead and deleted without touching collision, target lists or tree
        // links. Walks, finds by id and drawing then skip it.
        UpdateDead = true;
        updated = false;
        deleted = true;
    }

    // Have to do because calling virtual/overriden ones in asm works differently
    public virtual void AddTargetAttack() {
        // Do nothing here
    }
    /// <summary>
    /// Target-list hooks paired with EnteredUpdateRange and ExitedUpdateRange; the base class adds
    /// and removes nothing.
    /// </summary>
    public virtual void RemoveTargetAttack() {
        // Do nothing here
    }
    /// <summary>
    /// Adds every node once as a group, guarded by the single inTargetList flag, so calling it
    /// again while listed adds nothing.
    /// </summary>
    protected void AddTargetAttackArray(GameTargetNode[] targetNodes) {
        if (!InTargetList) {
            for (int i = 0; i < targetNodes.Length; ++i) {
                AddToTargetListManual(targetNodes[i]);
            }
            InTargetList = true;
        }
    }
    /// <summary>
    /// Mirror of the add: removes every node only while the flag is set, then clears the flag.
    /// </summary>
    protected void RemoveTargetAttackArray(GameTargetNode[] targetNodes) {
        if (InTargetList) {
            for (int i = 0; i < targetNodes.Length; ++i) {
                RemoveFromTargetListManual(targetNodes[i]);
            }
            InTargetList = false;
        }
    }
    public virtual void HasCollHitAnotherObj(CollInfo collInfo, CollHit collHit) {
        // Blank implementation to be overiden
    }
    /// <summary>
    /// Sets retVal on the first successful removal in a branch and returns there without
    /// descending; the loop in Delete relies on this.
    /// </summary>
    private void RecursiveCollRemove(GameObj gameObj, ref bool retVal) {
        if (gameObj.RemoveFromCollList()) {
            retVal = true;
            return;
        }
        if (gameObj.StartChild != null) {
            RecursiveCollRemove(gameObj.StartChild, ref retVal);
        }
        if (gameObj.Next != null) {
            RecursiveCollRemove(gameObj.Next, ref retVal);
        }
    }

    // Unlink from update list making the object unimportant.
    public void RemoveFromUpdateList() {
        // Clears level and layer first, so later list helpers become no-ops. It unhooks the object
        // from its sibling chain and moves the parent's head past it when it was first. Its own
        // children stay attached to it.
        layer = null;
        level = null;
        if (parent != null && parent.startChild == this) {
            parent.startChild = next;
        }
        if (prev != null) {
            prev.next = next;
        }
        if (next != null) {
            next.prev = prev;
        }
        prev = null;
        next = null;
        parent = null;
    }

    /// <summary>
    /// Undoes the deletion flags, marks this object and its enclosing game layers updated, and
    /// stops any layered animation. It does not relink the object into the tree or the lists.
    /// </summary>
    public virtual void Reset() {
        deleted = false;
        UpdateDead = false;
        Updated = true;
        SetUpdatedAndCalcLayers(true);
        StopLayeredAnim();
    }

    public virtual GameObj Parent {
        get { return parent; }
        set { parent = value; }
    }
    // Used in special cases only, create and set the prev and parent vars.
    public void SetNextDirect(GameObj newNext) {
        // Appends newNext directly after this object, setting its parent and prev but not its
        // next. Any existing next of this object is replaced, which is why SpawnNewLayerDuringGame
        // uses it only when there is none.
        newNext.Parent = parent;
        newNext.prev = this;
        next = newNext;
    }
    /// <summary>
    /// Returns the last object in obj's sibling chain, or obj itself when it has no next.
    /// </summary>
    public static GameObj RecursiveFindNextEnd(GameObj obj) {
        if (obj.next == null) {
            return obj;
        }
        return RecursiveFindNextEnd(obj.next);
    }
    /// <summary>
    /// Advances only across consecutive GameLayer siblings, and returns obj itself when its next is
    /// not a layer.
    /// </summary>
    public static GameObj FindNextLayerEnd(GameObj obj) {
        while(obj.Next != null && obj.Next is GameLayer) {
            obj = obj.Next;
        }
        return obj;
    }
    /// <summary>
    /// Depth-first search for an object of exactly findType (subclasses do not match) that is
    /// neither deleted nor dead. findObj is written only on a match, so start it at null. A match's
    /// own children and later siblings are not searched, but other branches are, so a later match
    /// can replace an earlier one.
    /// </summary>
    public static void RecursiveFindFirstType(Type findType,
            GameObj checkObj, ref GameObj findObj) {
        if (checkObj != null && checkObj.GetType() == findType &&
                (!checkObj.Deleted && !checkObj.UpdateDead)) {
            findObj = checkObj;
        } else {
            if (checkObj.startChild != null) {
                RecursiveFindFirstType(findType, checkObj.startChild, ref findObj);
            }
            if (checkObj.next != null) {
                RecursiveFindFirstType(findType, checkObj.next, ref findObj);
            }
        }
    }
    /// <summary>
    /// Same walk keyed on id, skipping deleted or dead objects.
    /// </summary>
    public static void RecursiveFindById(int findId,
            GameObj checkObj, ref GameObj findObj) {
        if (checkObj != null && !checkObj.Deleted && !checkObj.UpdateDead &&
                checkObj.id == findId) {
            findObj = checkObj;
        } else {
            if (checkObj.startChild != null) {
                RecursiveFindById(findId, checkObj.startChild, ref findObj);
            }
            if (checkObj.next != null) {
                RecursiveFindById(findId, checkObj.next, ref findObj);
            }
        }
    }
    /// <summary>
    /// Matches on id whether or not the object is deleted or dead, so quick-load can find objects
    /// that were removed before the save.
    /// </summary>
    public static void RecursiveFindByIdQuickSave(int findId,
            GameObj checkObj, ref GameObj findObj) {
        if (checkObj != null && checkObj.id == findId) {
            findObj = checkObj;
        } else {
            if (checkObj.startChild != null) {
                RecursiveFindByIdQuickSave(findId, checkObj.startChild, ref findObj);
            }
            if (checkObj.next != null) {
                RecursiveFindByIdQuickSave(findId, checkObj.next, ref findObj);
            }
        }
    }
    /*
     * Helper functions for connecting objects that are entered
     * via level editor links.
     */
    public Volume ConnectVolume(int vLink) {
        // Link values below 0 mean no link. The result is null when the id is not found or the
        // object is not a Volume.
        if (vLink > -1) {
            GameObj volObj = null;
            level.FindGameObj(vLink, ref volObj);
            if (volObj != null && volObj is Volume) {
                return (Volume)volObj;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns whatever object the id finds, of any type, or null for negative links.
    /// </summary>
    public GameObj ConnectObj(int gLink) {
        if (gLink > -1) {
            GameObj volObj = null;
            level.FindGameObj(gLink, ref volObj);
            return volObj;
        }
        return null;
    }

    /// <summary>
    /// Sets the position before the level is known, and gives every object a fresh collExtents that
    /// GatherCollExtents later fills.
    /// </summary>
    public virtual void Initialize(Level newLevel, Vector2 startPos, string objName) {
        objName += id;
        Pos = startPos;
        level = newLevel;
        collExtents = new CollExtents();
    }

    /// <summary>
    /// On failure it builds a message with the object id and the caller's stack frame (frame 1
    /// skips ASSERT itself), prints it and saves it to the error file. In full screen it leaves
    /// full screen and carries on without throwing; otherwise it throws. Without a level, full
    /// screen cannot be detected, so it always throws.
    /// </summary>
    public void ASSERT(bool condition, string message) {
        if (!condition) {
            StackTrace stack = new StackTrace(true);
            bool needToLeaveFullScreen = false;
            if (level != null) {
                needToLeaveFullScreen = level.midGame.graphics.IsFullScreen;
            }
            string fullError = "\nError in id: " + id + "\n" + message +
                "\nStack: " + stack.GetFrame(1).ToString();
            System.Console.WriteLine(fullError);
            LowGame.SaveToErrorFile(fullError);
            if (needToLeaveFullScreen) {
                level.midGame.graphics.ToggleFullScreen();
            } else {
                throw new Exception(fullError);
            }
        }
    }
    /// <summary>
    /// The notification hooks from here down are empty in the base class; subclasses override the
    /// ones they react to.
    /// </summary>
    public virtual void NewGroundForObj(GameObj obj, CollHit collHit) {
        // Do nothing
    }
    public virtual void Bumped(GameObj bumper, Vector2 hitPos, CollNode hitNode) {
        // Do nothing
    }
    public virtual void StoppedGroundForObj(GameObj obj) {
        // Do nothing
    }
    public virtual void LevelCompleted() {
        // Do nothing
    }
    public virtual void StartBurning() {
        // Do nothing
    }
    public virtual void GrappledAttached(GameObj obj, CollHit collHit) {
        // Do nothing
    }
    public virtual void GrappledStoppedAttached() {
        // Do nothing
    }
    /// <summary>
    /// By default a grapple may disconnect, and no grab is forced active or released.
    /// </summary>
    public virtual bool GrappleCanDisconnect() {
        return true;
    }
    public virtual bool ForceGrabActive() {
        return false;
    }
    public virtual bool ForceGrabRelease() {
        return false;
    }

    // Level editor only flush for update changes.
    public virtual void LiveUpdateOn(MidGame useMidGame,
            ObjScene editorDrawNode) {
        // Do nothing, override this
    }
    public virtual void LiveUpdateOff() {
        // Do nothing, override this
    }
    public virtual void EditorLiveUpdate(FrameTime frameTime) {
        // Do nothing here, to be overridden.
    }
    /// <summary>
    /// Temporarily shifts the editor node by the layer position and, when depthOn, adds layerDepth
    /// and multiplies depthY. It draws, reports the drawn position through editDrawPos, then undoes
    /// the shift. DepthY is restored from the saved value rather than divided back. Example: node
    /// depth 1 with layerDepth 2 draws at 3, then returns to 1.
    /// </summary>
    public virtual void EditorDraw(LowObj editObj, ObjScene editorDrawNode,
        Vector2 layerPos, float layerDepth, float layerDepthY,
        GraphicsDeviceManager graphics,
        DebugDraw ddraw, CamInfo camInfo, ref Vector2 editDrawPos, bool drawOn,
        bool depthOn) {
        if (editorDrawNode != null) {
            editorDrawNode.Pos += layerPos;
            float saveDepthY = editorDrawNode.DepthY;
            if (depthOn) {
                editorDrawNode.Depth += layerDepth;
                editorDrawNode.DepthY *= layerDepthY;
            }
            if (drawOn) {
                // Quad drawing reads these static globals, so they are set just for this draw and
                // put back to 1 afterwards.
                Quad.staticDepth = editorDrawNode.Depth;
                Quad.staticDepthY = editorDrawNode.DepthY;
                editorDrawNode.EditorDraw(graphics, ddraw, camInfo, false, false);
                Quad.staticDepth = 1;
                Quad.staticDepthY = 1;
            }
            editDrawPos = editorDrawNode.Pos;
            if (depthOn) {
                editorDrawNode.Depth -= layerDepth;
                editorDrawNode.DepthY = saveDepthY;
            }
            editorDrawNode.Pos -= layerPos;
        }
    }
    /*
     * For child classes to have more control over what to update if necessary.
     * Unlike the full EditorDraw call the caller will chose the layerPos.
     */
    public virtual void EditorDrawLiveUpdate(ObjScene editorDrawNode,
            Vector2 layerPos,
            float layerDepth, float layerDepthY, GraphicsDeviceManager graphics,
            DebugDraw ddraw, CamInfo camInfo, ref Vector2 editDrawPos, bool drawOn,
            bool depthOn) {
        // Copies the object's position and scale into the editor node on every call before
        // offsetting. Here the depthY offset is added and later subtracted.
        if (editorDrawNode != null) {
            editorDrawNode.Pos = Pos;
            editorDrawNode.Scale = Scale;
            editorDrawNode.Pos += layerPos;
            if (depthOn) {
                editorDrawNode.Depth += layerDepth;
                editorDrawNode.DepthY += layerDepthY;
            }
            if (drawOn) {
                editorDrawNode.EditorDraw(graphics, ddraw, camInfo, false, false);
            }
            editDrawPos = editorDrawNode.Pos;
            if (depthOn) {
                editorDrawNode.Depth -= layerDepth;
                editorDrawNode.DepthY -= layerDepthY;
            }
            editorDrawNode.Pos -= layerPos;
        }
    }

    /// <summary>
    /// The joint helpers below need a draw node with a skeleton.
    /// </summary>
    public Joint GetJoint(int jointId) {
        return drawNode.Skel.GetJoint(jointId);
    }
    public Joint GetClosestJoint(Vector2 testPos) {
        return drawNode.Skel.GetClosestJoint(testPos);
    }
    /// <summary>
    /// Passes the current main and layered frame numbers, 0 for a channel without clip data, so
    /// reprocessing uses this frame's pose.
    /// </summary>
    public void ReprocessJoint(Joint joint, float timeStep, float lengthCap, int newThreadIndex) {
        float frameNum = 0, layeredFrameNum = 0;
        if (currentClipData != null) {
            frameNum = currentClipData.frameNum;
        }
        if (layeredClipData != null) {
            layeredFrameNum = layeredClipData.frameNum;
        }
        drawNode.Skel.ReprocessJoint(joint, timeStep, lengthCap, newThreadIndex, frameNum, layeredFrameNum);
    }
    public void ReprocessJoint(Joint joint, int newThreadIndex) {
        float frameNum = 0, layeredFrameNum = 0;
        if (currentClipData != null) {
            frameNum = currentClipData.frameNum;
        }
        if (layeredClipData != null) {
            layeredFrameNum = layeredClipData.frameNum;
        }
        drawNode.Skel.ReprocessJoint(joint, newThreadIndex, frameNum, layeredFrameNum);
    }
    public void RefreshSkel(int useThreadIndex) {
        drawNode.Skel.RefreshSkel(useThreadIndex);
    }

    public virtual bool IsDead() {
        return false;
    }
    /// <summary>
    /// An object is viable while the subclass reports it alive and it has not been deleted.
    /// </summary>
    public virtual bool ViableTarget() {
        return !IsDead() && !deleted;
    }
    public virtual bool DamageHit(DamageInfo damage) {
        // Await overriding.
        return false;
    }
    public virtual bool CanTakeDamage() {
        return false;
    }
    public virtual void ShotDead(Shot deadShot) {
        // Do nothing by default.
    }

    /// <summary>
    /// Launches four spread sparks and one flash at the object's position, then plays the spawn cue
    /// through PlaySound, so it needs a level.
    /// </summary>
    public virtual void PlaySpawnEffect() {
        ElectricSpawnSparks.LaunchGroupSpread(4,
            MidGameAccess, FxSparkLists.thisObj, Pos, 50, (float)System.Math.PI * 2, Vector2.UnitY,
            new Vector2(1.5f),
            Color.White);
        FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos,
            2, 4, 300, Color.White);
        PlaySound("SpawnEffect");
    }

    public virtual void AddVelocity(Vector2 newVelocity) {
        // Do nothing, to be overriden.
    }
    public virtual Vector2 GetVelocity() {
        return Vector2.Zero;
    }
    public virtual GroundInfo GetGroundInfo() {
        return null;
    }

    /// <summary>
    /// Needs currentClipData. It returns true once the clip has stopped or has looped at least
    /// once, so a looping clip reports done after its first loop.
    /// </summary>
    public bool AnimDone() {
        return !currentClipData.playing || currentClipData.loopedCount > 0;
    }
    /// <summary>
    /// Missing layered data counts as done.
    /// </summary>
    public bool AnimDoneLayered() {
        return layeredClipData == null || !layeredClipData.playing;
    }

    public bool AnimBlendActive() {
        return currentAnimBlend != null && !currentAnimBlend.finished;
    }

    // Runtime functionality
    public void PlayLayeredAnim(int index, float blendTime,
            float playSpeed) {
        // Needs layered clip data and a valid index. Starts the clip on the layered channel and
        // records its start frame on the skeleton.
        layeredClipData.StartPlayLayered(this, animClips[index], playSpeed);
        drawNode.Skel.LastUpdateTreeLayeredFrameNum = layeredClipData.frameNum;
    }
    /// <summary>
    /// Does nothing without loaded clips. A positive blendTime starts a blend from the current
    /// frame; zero or less cancels a running blend so the new clip shows at once. The start frame
    /// is then recorded on the skeleton as its last tree frame.
    /// </summary>
    public void PlayAnim(int index, float blendTime, float playSpeed) {
        if (animClips != null) {
            if (currentClipData != null) {
                if (blendTime > 0.0f) {
                    currentAnimBlend.Setup(blendTime, currentClipData.frameNum);
                } else if (AnimBlendActive()) {
                    currentAnimBlend.SetFinished();
                }
            }
            currentClipData.StartPlay(this, animClips[index], playSpeed);
            drawNode.Skel.LastUpdateTreeFrameNum = currentClipData.frameNum;
        }
    }

    // Only resets if the anim is the same
    public bool ResumeAnim(int testIndex) {
        // Turns playing back on without changing the frame, and only when the current clip has
        // testIndex; returns whether it did.
        if (currentClipData.animClip.ListIndex == testIndex) {
            currentClipData.playing = true;
            return true;
        }
        return false;
    }
    public void ResumeAnim() {
        currentClipData.playing = true;
    }
    // So we can start it up again afterwards if need be.
    public void StopAnim() {
        // Clears only the playing flag; the clip and frame stay, so ResumeAnim can continue from
        // here.
        currentClipData.playing = false;
    }
    /// <summary>
    /// Whenever a reference pose exists, it detaches the layered channels from it, even if no
    /// layered clip was playing.
    /// </summary>
    public void StopLayeredAnim() {
        if (layeredClipData != null) {
            layeredClipData.playing = false;
        }

        if (RefPose != null) {
            DrawNode.Skel.DisconnectLayeredToRefChannels(RefPose);
        }
    }
    /// <summary>
    /// Returns -1 when no clip has been started; currentClipData must exist.
    /// </summary>
    public int CurrentAnimIndex() {
        if (currentClipData.animClip != null) {
            return currentClipData.animClip.ListIndex;
        }
        return -1;
    }
    public int CurrentLayeredAnimIndex() {
        if (layeredClipData != null && layeredClipData.animClip != null) {
            return layeredClipData.animClip.ListIndex;
        }
        return -1;
    }
    /// <summary>
    /// Adds 1 to the random draw. If Rand.Next(n) returns 0 to n-1, as System.Random does, FrameEnd
    /// 20 gives frames 1 to 19, and the half version below gives 1 to 10.
    /// </summary>
    public void RandomizeAnimFrame() {
        if (currentClipData.animClip != null) {
            currentClipData.frameNum = level.Rand.Next(
                currentClipData.animClip.FrameEnd - 1) + 1;
        }
    }
    public void RandomizeAnimFrameHalf() {
        if (currentClipData.animClip != null) {
            currentClipData.frameNum = level.Rand.Next(
                currentClipData.animClip.FrameEnd / 2) + 1;
        }
    }
    public int GetFrameMax() {
        return currentClipData.animClip.FrameEnd;
    }
    /// <summary>
    /// Checks whether playback crossed checkFrame during the last step, handling one wrap from the
    /// clip end back to its start.
    /// </summary>
    private bool JustPastFrameInternal(GameAnimData data, float checkFrame) {
        // If the old one is smaller than the new frame we just skip a few
        if (data.oldFrameNum <= data.frameNum) {
            // Forward step without a wrap: crossed when old < check <= new. For example, old 9.5
            // and new 10.5 cross 10.
            if (data.frameNum >= checkFrame && data.oldFrameNum < checkFrame) {
                return true;
            }
            // Else if there is a looping section that skipped overthe checkFrame
        } else {
            // Wrapped step: the old frame is mapped to before the start as FrameStart - (FrameEnd
            // - old). For example, start 1, end 30, old 29 and new 2 map old to 0, so check 2
            // counts as crossed.
            if (data.frameNum >= checkFrame &&
                    (data.animClip.FrameStart -
                    (data.animClip.FrameEnd - data.oldFrameNum)) < checkFrame) {
                return true;
            }
        }
        return false;
    }
    public bool JustPastFrame(float checkFrame) {
        return JustPastFrameInternal(currentClipData, checkFrame);
    }
    public bool JustPastLayeredFrame(float checkFrame) {
        return JustPastFrameInternal(layeredClipData, checkFrame);
    }

    /// <summary>
    /// Reverse playback: a plain backward step crosses when new &lt;= check &lt; old. When old
    /// &lt;= new the clip wrapped from start to end, so both sides are shifted by the clip's frame
    /// range.
    /// </summary>
    private bool JustPastFrameReverseInternal(GameAnimData data, float checkFrame) {
        if (data.oldFrameNum > data.frameNum) {
            if (data.frameNum <= checkFrame && data.oldFrameNum > checkFrame) {
                return true;
            }
        } else {
            // Example: start 1 and end 30 give a range of 29. With old 2, new 28 and check 1: 28
            // <= 30 and 31 > 1, so it counts as crossed.
            float totalFrameRange = (data.animClip.FrameEnd -
                    data.animClip.FrameStart);
            if (data.frameNum <= checkFrame + totalFrameRange &&
                    (totalFrameRange + data.oldFrameNum) > checkFrame) {
                return true;
            }
        }
        return false;
    }
    public bool JustPastFrameReverse(float checkFrame) {
        return JustPastFrameReverseInternal(currentClipData, checkFrame);
    }
    /// <summary>
    /// Needs layered clip data; true only while a looping layered clip is playing.
    /// </summary>
    public bool LayeredAnimLooping() {
        if (layeredClipData.animClip == null) {
            return false;
        } else if (layeredClipData.playing && layeredClipData.animClip.Looping) {
            return true;
        }
        return false;
    }
    public void SetAnimFrame(float newFrame) {
        currentClipData.frameNum = newFrame;
    }
    public void SetAnimLayeredFrame(float newFrame) {
        layeredClipData.frameNum = newFrame;
    }
    public void SetAnimSpeed(float newSpeed) {
        currentClipData.playSpeed = newSpeed;
    }
    /// <summary>
    /// Counts the frames left, the current one included, and picks the speed that covers them in
    /// newFinishTime. Example: end 30 and frame 11 give 20 frames; with time 2 the speed is 10 /
    /// AnimClip.playSpeedMult, and it is negated for reverse.
    /// </summary>
    public void SetAnimSpeedByTime(float newFinishTime, bool playInReverse) {
        float frameDiff;
        float newSpeed;
        if (!playInReverse) {
            frameDiff = (float)(currentClipData.animClip.FrameEnd -
                currentClipData.frameNum + 1);
            newSpeed = (frameDiff / newFinishTime) * 1.0f / AnimClip.playSpeedMult;
            currentClipData.playSpeed = newSpeed;
        } else {
            frameDiff = currentClipData.frameNum -
                currentClipData.animClip.FrameStart + 1;
            newSpeed = (frameDiff / newFinishTime) * 1.0f / AnimClip.playSpeedMult;
            currentClipData.playSpeed = -newSpeed;
        }
    }
    public float GetAnimFrame() {
        return currentClipData.frameNum;
    }
    /// <summary>
    /// True in the last two frames; with FrameEnd 30, any frame above 28.
    /// </summary>
    public bool JustBeforeEndLayered() {
        if (layeredClipData.animClip == null) {
            return false;
        }
        if (layeredClipData.frameNum > layeredClipData.animClip.FrameEnd - 2) return true;
        return false;
    }
    /// <summary>
    /// Inverse of SetAnimSpeedByTime: the frames left in the playing direction, divided by the
    /// speed and the multiplier. A speed of zero returns 0.
    /// </summary>
    public float GetAnimFinishTime() {
        float frameNum;
        if (currentClipData.playSpeed > 0) {
            frameNum = (float)(currentClipData.animClip.FrameEnd -
                    currentClipData.frameNum + 1);
            return (frameNum / currentClipData.playSpeed) / AnimClip.playSpeedMult;
        } else if (currentClipData.playSpeed < 0) {
            frameNum = currentClipData.frameNum -
                currentClipData.animClip.FrameStart + 1;
            return (frameNum / System.Math.Abs(currentClipData.playSpeed)) /
                AnimClip.playSpeedMult;
        }
        return 0;
    }
    /// <summary>
    /// Uses the given clip's end and the magnitude of playSpeed; a speed of zero returns 0.
    /// </summary>
    public float GetAnimFinishTime(int animIndex, float playSpeed) {
        if (playSpeed != 0) {
            float frameNum = animClips[animIndex].FrameEnd -
                currentClipData.animClip.FrameStart + 1;
            return (frameNum / System.Math.Abs(playSpeed)) / (AnimClip.playSpeedMult * 2);
        }
        return 0;
    }
    // Make sure all the frametimes are properely set.
    public void ForceAnimRefresh(int newThreadIndex) {
        // Re-poses the tree at the current frames with a zero time step. The layered frame counts
        // only while the layered clip is playing.
        float frameNum = 0;
        float layeredFrameNum = 0;
        if (layeredClipData != null && layeredClipData.playing) {
            layeredFrameNum = layeredClipData.frameNum;
        }
        if (currentClipData != null) {
            frameNum = currentClipData.frameNum;
        }
        drawNode.Skel.UpdateTree(frameNum, layeredFrameNum, 0,
            currentAnimBlend, newThreadIndex);
    }

    /// <summary>
    /// Needs a draw node; the callers check for one. Timing runs inside a profile marker and the
    /// shared anim clock, and the whole method is skipped when the anim debug switch is off.
    /// </summary>
    public void UpdateAnims(float timeStep) {
        if (!MidGame.debugUpdateAnims) return;
        using (ProfileMarker p = new ProfileMarker(MidGame.animProfiler)) {
        MidGameAccess.updateAnimsClock.Start();
        float newFrame = 0;
        float layeredFrameNum = 0;
        // Make sure all the frametimes are properely set.
        if (layeredClipData != null && layeredClipData.playing) {
            // The layered channel advances first. If it finishes, StopLayeredAnim detaches its
            // channels, but its final frame number is still passed to the tree this step.
            layeredClipData.Update(timeStep);
            if (!layeredClipData.playing) {
                StopLayeredAnim();
            }
            layeredFrameNum = layeredClipData.frameNum;
        }
        if (currentClipData != null) {
            currentClipData.Update(timeStep);
            newFrame = currentClipData.frameNum;
        }
        // The tree reads the blend state before the blend advances below, so each frame poses with
        // the blend progress reached so far.
        drawNode.Skel.UpdateTree(newFrame, layeredFrameNum, timeStep,
            currentAnimBlend, updateThreadIndex);
        if (currentClipData != null && AnimBlendActive()) {
            // The blend reports false when it runs out, and is then marked finished so
            // AnimBlendActive turns false.
            if (!currentAnimBlend.Update(timeStep)) {
                currentAnimBlend.SetFinished();
            }
        }
        MidGameAccess.updateAnimsClock.TempStop();
        } // using (ProfileMarker p
    }
    /*
     * Useful when you want to adjust certain dynamic animation properties
     * when in a specific time range of the animation. Thus the MathHelper.Lerp.
     */
    public float GetFrameLerp(float startFrame, float endFrame) {
        // Returns 1 at startFrame and 0 at endFrame, linearly. For example, start 10, end 20 and
        // frame 15 give 0.5. XNA's Lerp does not clamp, so frames outside the range go past 0 or
        // 1.
        return MathHelper.Lerp(1f, 0f,
            ((float)this.currentClipData.frameNum - startFrame) /
                (endFrame - startFrame));
    }

    /// <summary>
    /// RecursiveCall callback that marks an object not updated and runs its exit hook.
    /// </summary>
    protected void RecursiveExitedUpdateRangeCallback(GameObj gameObj) {
        gameObj.Updated = false;
        gameObj.ExitedUpdateRange();
    }

    /*
     * Allow child classes to override deactivation behavior.
     */
    public virtual void ExitedUpdateRange() {
        // Leaves collOn set, so EnteredUpdateRange can restore list membership later.
        if (collOn) {
            RemoveFromCollList();
        }
        RemoveTargetAttack();
    }
    /*
     * Allow child classes to override activation behavior.
     */
    public virtual void EnteredUpdateRange() {
        // Rejoins the collision list only if collision is still switched on, and re-adds target
        // nodes.
        if (collOn) {
            AddToCollList();
        }
        AddTargetAttack();
    }
    public HeroObj GetHero() {
        // Reads the first player slot; the null check returns the same value either way.
        HeroObj hero = MidGameAccess.playerList[0];
        if (hero != null) {
            return hero;
        }
        return null;
    }
    public bool ObjInVolume(Volume testVol, GameObj gameObj) {
        return ObjInVolume(testVol, gameObj.Pos);
    }
    /// <summary>
    /// With a rotated volume, the point is rotated by the negative angle around the volume's
    /// position into the volume's own axes. The bounds test is strict and treats Top as the larger
    /// Y, so points on an edge are outside. Example: volume at origin at angle π/2, point (0,1)
    /// maps to about (1,0).
    /// </summary>
    public bool ObjInVolume(Volume testVol, Vector2 gameObjPos) {
        if (testVol != null) {
            Vector2 useObjPos = gameObjPos;
            // Volume doesn't have any layering with it so don't check it.
            if (testVol.angle != 0) {
                Vector2 vecToCheckObj = useObjPos - testVol.pos;
                useObjPos = MathHelp.RotateVector(vecToCheckObj, -testVol.angle);
                useObjPos += testVol.pos;
            }
            if (useObjPos.X > testVol.Left && useObjPos.X < testVol.Right &&
                    useObjPos.Y < testVol.Top && useObjPos.Y > testVol.Bottom) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Tests the hero from GetHero against the volume.
    /// </summary>
    public bool PlayerInVolume(Volume testVol, bool liveOnly, bool combatOnly) {
        HeroObj hero = GetHero();
        if (hero != null && ObjInVolume(testVol, hero.Pos)) {
            return true;
        }
        return false;
    }
    public bool AllPlayersInVolume(Volume testVol, bool combatOnly) {
        return PlayerInVolume(testVol, false, combatOnly);
    }
    public void CamShakeAndControllerVibration(System.Random rand,
            float newSpeed, float newDist, float newShakeTime,
            float leftMotor, float rightMotor, float vibrateTime) {
        // Shakes and vibrates only when the object lies within camShakeDistMax of the camera
        // middle; CamShakeAndVibration below has no such gate.
        float distToCamMid = DistToCameraMiddle(CamAccess.Pos, Pos, depth, depthY);
        if (distToCamMid < MidGame.camShakeDistMax) {
            MidGameAccess.CamShakeAndControllerVibration(rand, newSpeed, newDist,
                newShakeTime, leftMotor, rightMotor, vibrateTime);
        }
    }

    /// <summary>
    /// The camera position only enters through the depth modifier. The depth-shifted position is
    /// then measured against the origin, which is treated as the camera middle.
    /// </summary>
    public static float DistToCameraMiddle(Vector2 camPos,
            Vector2 checkPos, float checkDepth, float checkDepthY) {
        Vector2 depthModVec = AnimNode.DepthMod(camPos, checkDepth, checkDepthY);
        Vector2 depthPos = checkPos + depthModVec;
        Vector2 camMiddle = Vector2.Zero;
        // Factor in depth, and compare against the default update distance.
        float distToCamMid = Vector2.Distance(depthPos, camMiddle);
        return distToCamMid;
    }
    /// <summary>
    /// True when that distance is strictly below totalUpdateDist.
    /// </summary>
    public static bool CheckToUpdatePos(Vector2 camPos,
            Vector2 checkPos, float checkDepth, float checkDepthY,
            float totalUpdateDist) {
        float distToCamMid = DistToCameraMiddle(camPos, checkPos,
            checkDepth, checkDepthY);
        if (distToCamMid < totalUpdateDist) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shared static defaults; SoundOnScreen also compares against defaultUpdateDist.
    /// </summary>
    public static float defaultUpdateDist = 1300f;
    public static float defaultUpdateDistBig = 1500f;

    /// <summary>
    /// Divides every object's update radius; 2 shrinks 1300 to 650.
    /// </summary>
    public static float updateCamZoom = 1f;

    /*
     * Return true if this game obj should update. Allows much finer grain
     * of control for objects that might need to update regardless of the
     * update distance. Best implemented in child classes.
     */
    public virtual bool CheckToUpdate() {
        // Needs a level. Entered and exited hooks fire only on transitions, so an object that
        // stays in range does not re-add itself every frame.
        bool isCloseEnough = false;

        if (A_U || level.midGame.debugAlwaysUpdate) {
            isCloseEnough = true;
        } else {
            isCloseEnough =  CheckToUpdatePos(level.midGame.camInfo.Pos, Pos,
                DepthFull, DepthFullY, (this.updateDist / GameObj.updateCamZoom));
        }

        if (isCloseEnough) {
            UpdatedThisFrame = true;
            if (!updated) {
                Updated = true;
                EnteredUpdateRange();
            }
        } else {
            if (updated) {
                Updated = false;
                ExitedUpdateRange();
            }
        }
        return updated;
    }

    public void GameUpdateReset() {
        updatedThisFrame = false;
    }

    /*
     * Updates game object if it is near the camera.
     */
    public bool GameUpdateWrap(FrameTime frameTime, int newThreadIndex) {
        // Counts checks and updates on the level. The result is true if the object was updated
        // before or after the check, so an object leaving range this frame still reports true
        // once.
        if (LevelAccess != null) {
            LevelAccess.checkUpdateObjects++;
            bool wasUpdated = updated;
            // If 'updated' is true we assume it was already true.
            if (CheckToUpdate()) {
                LevelAccess.updatedObjects++;
                GameUpdate(frameTime, newThreadIndex);
            }
            return wasUpdated || updated;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Placeholders are skipped, even when in range.
    /// </summary>
    public void GameUpdate(FrameTime frameTime, int newThreadIndex) {
        if (!PlaceHolder) {
            Update(frameTime, newThreadIndex);
        }
    }
    /*
     * Default update for game objects, also allows the level editor to use
     * the same game object in the update list.
     */
    public override void Update(FrameTime frameTime, int newThreadIndex) {
        // The thread index is stored first, so collision tests made during this update use the
        // right scratch slot.
        UpdateThreadIndex = newThreadIndex;
        if (drawNode != null) {
            drawNode.Update(null, null, frameTime);
            // Objects with clips animate every update; others animate only on their first three
            // updates, or always when forceAnimUpdate is set.
            if (animClips != null || forceAnimUpdate || animUpdateCount < 3) {
                UpdateAnims(frameTime.GetStep());
                ++animUpdateCount;
            }
        }
    }
    /// <summary>
    /// Same as Update, but the step comes from the hero-modified time, and the animation runs every
    /// call.
    /// </summary>
    public void UpdateHeroMod(FrameTime frameTime, int newThreadIndex) {
        UpdateThreadIndex = newThreadIndex;
        if (drawNode != null) {
            drawNode.Update(null, null, frameTime);
            UpdateAnims(frameTime.GetStepHeroMod());
        }
    }
    /// <summary>
    /// Same again, using the unmodified frame step.
    /// </summary>
    public void UpdateNoMod(FrameTime frameTime, int newThreadIndex) {
        UpdateThreadIndex = newThreadIndex;
        if (drawNode != null) {
            drawNode.Update(null, null, frameTime);
            UpdateAnims(frameTime.GetStepNoMod());
        }
    }
    public virtual void GroundForObjStart(GameObj newGuyStandingOnMe) {
        // Do nothing, to be overriden.
    }
    public virtual void GroundForObjEnd(GameObj newGuyStandingOnMe) {
        // Do nothing, to be overriden.
    }
    public virtual void TriggerOn(int number) {
        // Do nothing, to be overriden.
    }
    public virtual void TriggerOff(int number) {
        // Do nothing, to be overriden.
    }
    public virtual void DebugDrawLevEditor(ObjScene editorDrawNode,
        DebugDraw ddraw) {
        // Do nothing, to be overriden.
    }
    /*
     * Use the graphics device we are given to draw its nodes and quads
     * This is also just the standard debug draw for collision be override
     * efficiently. Simplified as just one function call, but the API
     * can be expanded any time. Anything more complex should just
     * be handled by the child classes.
     */
    public virtual void DebugDraw(DebugDraw ddraw) {
        // Debug drawing needs a level for its switches.
        if (drawNode != null) {
            drawNode.DebugDrawGame(ddraw);
            if (level.midGame.debugDrawSkel) {
                drawNode.Skel.DebugDrawGame(ddraw, Vector3.UnitX);
            }
            if (level.midGame.debugDrawColl && CollOn) {
                // Sets the shared static collision color before drawing, so jump-through nodes
                // draw green and it affects any nodes drawn after until reset.
                if ((hitFlagsOverride & (int)CollNode.HitFlag.JUMP_THROUGH) != 0) {
                    CollNode.collNodeColor = jumpThroughNodeColor;
                } else {
                    CollNode.collNodeColor = CollNode.defaultCollNodeColor;
                }
                drawNode.CollNodes.DebugDrawGame(ddraw);
            }
            // Attn: Now this extent box is the literal sprite size
            if (level.midGame.debugDrawCollExtents && collOn) {
                // Draws the gathered collision extents box in green.
                Vector2 startPos = Vector2.Zero;
                Vector2 halfSize = Vector2.Zero;
                collExtents.GetInfo(ref startPos, ref halfSize);
                ddraw.DrawRect(startPos, halfSize.X, halfSize.Y, 0, Vector3.UnitY);
            }
            if (level.midGame.debugDrawVertExtents) {
                // Camera draw position only
                Vector2 drawPos = Pos + AnimNode.DepthMod(level.midGame.camInfo.Pos, DepthFull, DepthFullY);
                // Circle at the camera-adjusted position with DrawExtentsRadius, in blue.
                ddraw.DrawCircleInternal(drawPos, DrawExtentsRadius, Vector3.UnitZ,
                    2);
            }
        }
    }
    /// <summary>
    /// Adds the layer's position and depth and multiplies its depthY, once per object, through the
    /// setters so the draw node follows.
    /// </summary>
    protected void PreDrawLayerWork() {
        if (layer != null && !updatedFromLayer) {
            Pos += layer.Pos;
            Depth += layer.Depth;
            DepthY *= layer.DepthY;
            updatedFromLayer = true;
        }
    }
    /// <summary>
    /// BaseDraw, Draw and DrawFull do the same work: they set the static quad depths for this
    /// object's draw and put them back to 1 so later draws don't inherit them.
    /// </summary>
    public void BaseDraw(GraphicsDeviceManager graphics,
            DebugDraw ddraw, CamInfo camInfo) {
        if (drawNode != null) {
            Quad.staticDepth = Depth;
            Quad.staticDepthY = DepthY;
            drawNode.GameDraw(graphics, ddraw, camInfo);
            Quad.staticDepth = 1;
            Quad.staticDepthY = 1;
        }
    }
    // Do the standard node draw, can be overriden.
    public override void Draw(GraphicsDeviceManager graphics,
            DebugDraw ddraw, CamInfo camInfo) {
        if (drawNode != null) {
            Quad.staticDepth = Depth;
            Quad.staticDepthY = DepthY;
            drawNode.GameDraw(graphics, ddraw, camInfo);
            Quad.staticDepth = 1;
            Quad.staticDepthY = 1;
        }
    }
    /*
     * To be used within a full Draw function from a child class. Drawing
     * portions of the quadList.
     */
    protected void DrawQuadBeneath(Quad endQuad, GraphicsDeviceManager graphics,
        CamInfo camInfo) {
        // Draws the span of quads from the mesh start up to endQuad; DrawQuadOnTop below draws
        // from endQuad onward. Both need a draw node.
        Quad.staticDepth = Depth;
        Quad.staticDepthY = DepthY;
        drawNode.QuadMesh.Draw(drawNode.QuadMesh.QuadStart, endQuad, graphics, camInfo);
        Quad.staticDepth = 1;
        Quad.staticDepthY = 1;
    }
    protected void DrawQuadOnTop(Quad endQuad, GraphicsDeviceManager graphics,
        CamInfo camInfo) {
        Quad.staticDepth = Depth;
        Quad.staticDepthY = DepthY;
        drawNode.QuadMesh.Draw(endQuad, graphics, camInfo);
        Quad.staticDepth = 1;
        Quad.staticDepthY = 1;
    }
    // Do the standard node draw, can be overriden.
    protected void DrawFull(GraphicsDeviceManager graphics,
            DebugDraw ddraw, CamInfo camInfo) {
        if (drawNode != null) {
            Quad.staticDepth = Depth;
            Quad.staticDepthY = DepthY;
            drawNode.GameDraw(graphics, ddraw, camInfo);
            Quad.staticDepth = 1;
            Quad.staticDepthY = 1;
        }
    }
    protected void PostDrawLayerWork() {
        // Don't need to do anything here right now.
    }

    public override void PostDraw() {
        // Do nothing, review again later if necessary.
    }

    /// <summary>
    /// Draws the local X axis in red and the local Y axis in green from the position, each as long
    /// as the matching half size.
    /// </summary>
    public void DebugDrawAxes(DebugDraw ddraw) {
        Vector2 heroX = HalfSizeX * MathHelp.AngToVector(Angle) + Pos;
        ddraw.DrawLine(Pos, heroX, Vector3.UnitX);
        Vector2 heroY = HalfSizeY * MathHelp.AngToVector(MathHelper.PiOver2 + Angle) + Pos;
        ddraw.DrawLine(Pos, heroY, Vector3.UnitY);
    }

    public virtual void QuickSave(System.IO.BinaryWriter fs) {
        // Do nothing here in base class.
    }
    public virtual void QuickLoad(System.IO.BinaryReader sr) {
        // Do nothing in base class.
    }
    /// <summary>
    /// Instance wrapper that forwards to the object's QuickSave.
    /// </summary>
    protected void RecursiveQuickSave(GameObj gameObj, System.IO.BinaryWriter fs) {
        gameObj.QuickSave(fs);
    }
    /// <summary>
    /// Callback shapes used by the static tree walks below.
    /// </summary>
    public delegate void RecurseCallback(GameObj gameObj);
    public delegate void QuickSaveCallback(GameObj gameObj, System.IO.BinaryWriter fs);

    /*
     * Convenience function to easily manipulate standard game object behavior
     * via recursion or simply just do something corresponding to the
     * callback given from the instance.
     */
    public static void RecursiveCall(GameObj gameObj, GameObj.RecurseCallback callback) {
        // Pre-order walk: this object, then its children, then later siblings. Deleted objects
        // skip the callback but are still descended into.
        if (gameObj != null) {
            if (!gameObj.Deleted) {
                callback(gameObj);
            }
            if (gameObj.StartChild != null) {
                RecursiveCall(gameObj.StartChild, callback);
            }
            if (gameObj.Next != null) {
                RecursiveCall(gameObj.Next, callback);
            }
        }
    }
    /*
     * Convenience function for quicksaving/quickloading
     */
    public static void RecursiveQuickSave(GameObj gameObj, System.IO.BinaryWriter fs,
            GameObj.QuickSaveCallback callback) {
        // Same order as RecursiveCall but with no deleted filter, matching
        // RecursiveFindByIdQuickSave so save and load visit the same objects.
        if (gameObj != null) {
            callback(gameObj, fs);
            if (gameObj.StartChild != null) {
                RecursiveQuickSave(gameObj.StartChild, fs, callback);
            }
            if (gameObj.Next != null) {
                RecursiveQuickSave(gameObj.Next, fs, callback);
            }
        }
    }
    /// <summary>
    /// Post-order walk: children, then later siblings, then this object, so siblings are handled
    /// last-to-first and children before parents.
    /// </summary>
    public static void RecursiveCallReverseOrder(GameObj gameObj, GameObj.RecurseCallback callback) {
        if (gameObj != null) {
            if (gameObj.StartChild != null) {
                RecursiveCallReverseOrder(gameObj.StartChild, callback);
            }
            if (gameObj.Next != null) {
                RecursiveCallReverseOrder(gameObj.Next, callback);
            }
            if (!gameObj.Deleted) {
                callback(gameObj);
            }
        }
    }
    /// <summary>
    /// Deleted or not-updated objects skip themselves and their whole subtree, but the walk still
    /// moves on to later siblings.
    /// </summary>
    public static void RecurseDebugDraw(GameObj gameObj, DebugDraw ddraw) {
        if (!gameObj.Deleted && gameObj.Updated) {
            gameObj.DebugDraw(ddraw);
            gameObj.PostDraw();
            if (gameObj.StartChild != null) {
                RecurseDebugDraw(gameObj.StartChild, ddraw);
            }
        }
        if (gameObj.Next != null) {
            RecurseDebugDraw(gameObj.Next, ddraw);
        }
    }
    /// <summary>
    /// DrawOn hides only this object; its children are still drawn while it is updated and not
    /// deleted.
    /// </summary>
    public static void RecurseDraw(GameObj gameObj,
            GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo) {
        if (!gameObj.Deleted && gameObj.Updated) {
            if (gameObj.DrawOn) {
                gameObj.Draw(graphics, ddraw, camInfo);
            }
            if (gameObj.StartChild != null) {
                RecurseDraw(gameObj.StartChild, graphics, ddraw, camInfo);
            }
        }
        if (gameObj.Next != null) {
            RecurseDraw(gameObj.Next, graphics, ddraw, camInfo);
        }
    }
    /// <summary>
    /// Children post-update before their parent. Placeholders skip their own PostUpdate, but their
    /// children still run.
    /// </summary>
    public static void RecursivePostUpdate(GameObj gameObj, FrameTime frameTime) {
        if (!gameObj.Deleted && gameObj.Updated) {
            if (gameObj.StartChild != null) {
                RecursivePostUpdate(gameObj.StartChild, frameTime);
            }
            if (!gameObj.PlaceHolder) {
                gameObj.PostUpdate(frameTime);
            }
        }
        if (gameObj.Next != null) {
            RecursivePostUpdate(gameObj.Next, frameTime);
        }
    }
    /*
     * Trying to resolve a framerate dependent issue. Changing very bendy
     * parts of animations causes racing through normals for 1/60th of a second.
     * Solution is pretty tricky though. Maybe just handle carefully
     * by animation or joint depth.
     * 
     * Layered anims will cause issues with this algo, so this should be called
     * near the bottom of an update.
     * 
     * 'bigBendLoopNum' should probably be small since more are put in here,
     * lead to slowdown if not careful. 'recoverLoopNum' should be set to zero
     * if a big bend will happen for a certain number of frames in an animation.
     */
    protected void ForceBendFixup(int bigBendloopNum, int recoverLoopNum, float timeStep) {
        // Needs a draw node.
        drawNode.Skel.ForceBendFixup(bigBendloopNum, recoverLoopNum, timeStep);
    }

    public void LevelDestroyWrap() {
        LevelDestroy();
    }
    /// <summary>
    /// Turning collision off removes the node from the list; dropping gameCollNode makes the next
    /// CollOn true build a new one.
    /// </summary>
    public virtual void LevelDestroy() {
        CollOn = false;
        RemoveFromCollList();
        gameCollNode = null;
    }

    /// <summary>
    /// Spawning works only while this is true; PostLoadWrap raises it for the duration of its work.
    /// </summary>
    public static bool postLoading = false;

    public void PostLoadWrap() {
        // Only the outermost call resets the flag, so objects spawned from inside PostLoad still
        // see it as true.
        bool origPostLoading = postLoading;
        postLoading = true;
        // Needs Layer set beforehand; CheckToUpdate, ExtentsPos and debug draw read these cached
        // values.
        depthFull = CalcDepthFull();
        depthFullY = CalcDepthFullY();
        // Objects with collision take their layer offset before the skeleton refresh and extents
        // gathering below, so collision nodes are built at the final position. Other objects take
        // it after that work.
        if (collOn) {
            PreDrawLayerWork();
        }
        UpdateDead = false;
        // Clears the dead flag and pushes hit flags before the skeleton is posed and the extents
        // gathered.
        CheckHitFlagOverride();
        if (drawNode != null) {
            // Refreshes the skeleton, snaps verlet points to the bind joints, and poses frame 0
            // with a step of 16. It then draws once so GatherExtents measures the posed mesh.
            drawNode.Skel.RefreshSkel(loadingThreadIndex);
            drawNode.Skel.SnapVerletToBindJoints();
            drawNode.Skel.UpdateTree(0, 0, 16, null, loadingThreadIndex);
            drawNode.Draw(level.midGame.graphics, level.midGame.camInfo);
            drawNode.QuadMesh.GatherExtents(MidGameAccess.graphics);
        }
        // Placeholders end up hidden.
        if (PlaceHolder) {
            DrawOn = false;
        }
        if (!collOn) {
            PreDrawLayerWork();
        }
        // Subclass post-load runs last, with layer offsets applied and the flag still raised.
        PostLoad();
        if (!origPostLoading) {
            postLoading = false;
        }
    }
    // Make sure the hit flags on all children including this one are updated.
    private void CheckHitFlagOverride() {
        // Acts only for collidable objects with a nonzero override and a draw node.
        if (CollOn) {
            if (hitFlagsOverride != 0) {
                if (drawNode != null) {
                    drawNode.OverrideHitFlags(hitFlagsOverride);
                }
            }
        }
    }

    /*
     * Encapsulate this, since adding a new layer during the game
     * requires a bit more work than adding a layer when creating new
     * levels in the editor beforehand.
     */
    public static GameLayer SpawnNewLayerDuringGame(GameObj layerNeighbor, AddStyle addStyle) {
        // BEFORE_OBJ inserts the layer before the neighbor. Every other style places it right
        // after: it goes before the neighbor's next, or is appended when the neighbor is last.
        GameLayer newLayer = GameLayer.SpawnLayer(layerNeighbor.LevelAccess);
        if (addStyle == AddStyle.BEFORE_OBJ) {
            layerNeighbor.Insert(newLayer);
        } else {
            if (layerNeighbor.Next != null) {
                GameObj placeHolder = layerNeighbor.Next;
                placeHolder.Insert(newLayer);
            } else {
                layerNeighbor.SetNextDirect(newLayer);
            }
        }
        return newLayer;
    }

    /// <summary>
    /// DONT_ADD leaves the object out of the object list. LIST_END appends it. BEFORE_OBJ and
    /// AFTER_OBJ place it relative to a given object, and IN_SPECIFIC_LAYER places it inside the
    /// given layer.
    /// </summary>
    public enum AddStyle {
        DONT_ADD,
        LIST_END,
        BEFORE_OBJ,
        AFTER_OBJ,
        IN_SPECIFIC_LAYER
    }
    private static void FindEffectsPlaceholder() {
    }

    /// <summary>
    /// Routes each style to the level's object list; DONT_ADD matches no branch, so nothing is
    /// linked.
    /// </summary>
    private static void SpawnAddObj(GameObj listParent, GameObj newObj, Level newLevel,
            GameLayer newLayer, AddStyle updateListAddStyle) {
        if (updateListAddStyle == AddStyle.LIST_END) {
            newLevel.GameObjList.AddObj(newObj, newLevel, newLayer);
        } else if (updateListAddStyle == AddStyle.BEFORE_OBJ ||
                updateListAddStyle == AddStyle.AFTER_OBJ) {
            newLevel.GameObjList.AddObjSpecific(listParent, newObj, newLevel,
                newLayer, updateListAddStyle == AddStyle.BEFORE_OBJ);
        } else if (updateListAddStyle == AddStyle.IN_SPECIFIC_LAYER) {
            newLevel.GameObjList.AddObjSpecific(newLayer, newObj, newLevel,
                newLayer, false);
        }
    }

    /// <summary>
    /// Every overload follows the same order: build via SpawnObjInternal, link into the list by
    /// style, optionally copy a template, then PostLoadWrap. The overloads without a thread index
    /// use the loading thread.
    /// </summary>
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            Vector2 startPos, float startAngle, Vector2 startScale, int startFacingDirX,
            int startFacingDirY, Level newLevel, GameLayer newLayer,
            AddStyle updateListAddStyle) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, string.Empty,
                string.Empty, startPos, startAngle, startScale, startFacingDirX,
                startFacingDirY, Quad.defaultNonSetBlend, newLevel, newLevel.midGame,
                newLayer, LowGame.loadingThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            GameObj template, Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY, Level newLevel, GameLayer newLayer,
            AddStyle updateListAddStyle) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, string.Empty,
                string.Empty, startPos, startAngle, startScale, startFacingDirX,
                startFacingDirY, Quad.defaultNonSetBlend, newLevel, newLevel.midGame,
                newLayer, LowGame.loadingThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        // Copy runs after linking, so the template's layer field replaces newLayer on the object.
        newObj.Copy(template);
        // Cleared after Copy, so a placeholder template still yields a visible, updating spawn.
        newObj.placeHolder = false;
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            GameObj template, Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY, Level newLevel, GameLayer newLayer,
            AddStyle updateListAddStyle, int newThreadIndex) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, string.Empty,
                string.Empty, startPos, startAngle, startScale, startFacingDirX,
                startFacingDirY, Quad.defaultNonSetBlend, newLevel, newLevel.midGame,
                newLayer, newThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.Copy(template);
        newObj.placeHolder = false;
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            string newDrawNodeName, string newGameplayName,
            Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY,
            Level newLevel, GameLayer newLayer,
            AddStyle updateListAddStyle) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, newDrawNodeName,
                newGameplayName, startPos, startAngle,
                startScale, startFacingDirX, startFacingDirY, Quad.defaultNonSetBlend, newLevel,
                newLevel.midGame, newLayer, LowGame.loadingThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY, Level newLevel,
            GameLayer newLayer, AddStyle updateListAddStyle, int newThreadIndex) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, string.Empty,
                string.Empty, startPos, startAngle,
                startScale, startFacingDirX, startFacingDirY,
                Quad.defaultNonSetBlend, newLevel, newLevel.midGame,
                newLayer, newThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            string newDrawNodeName, string newGameplayName,
            Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY,
            Level newLevel, GameLayer newLayer,
            AddStyle updateListAddStyle, int newThreadIndex) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, newDrawNodeName,
                newGameplayName, startPos, startAngle,
                startScale, startFacingDirX, startFacingDirY, Quad.defaultNonSetBlend, newLevel,
                newLevel.midGame, newLayer, newThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            string newDrawNodeName, string newGameplayName,
            Vector2 startPos, float startAngle, Vector2 startScale,
            int startFacingDirX, int startFacingDirY, Blend blendMode,
            Level newLevel, GameLayer newLayer, AddStyle updateListAddStyle) {
        GameObj newObj = SpawnObjInternal(spawnClass, owner, newDrawNodeName,
                newGameplayName, startPos, startAngle,
                startScale, startFacingDirX, startFacingDirY, blendMode, newLevel,
                newLevel.midGame, newLayer, LowGame.loadingThreadIndex);
        SpawnAddObj(listParent, newObj, newLevel, newLayer, updateListAddStyle);
        newObj.PostLoadWrap();
        return newObj;
    }
    public static GameObj SpawnObj(string spawnClass, GameObj owner, GameObj listParent,
            string newDrawNodeName, string newGameplayName,
            Vector2 startPos, float startAngle, Vector2 startScale,
            Blend blendMode, MidGame midGame) {
        // Makes an object with no level, layer or list placement, facing 1 on both axes.
        GameObj newObj = SpawnObjInternal(spawnClass, owner, newDrawNodeName,
                newGameplayName, startPos, startAngle,
                startScale, 1, 1, blendMode, null,
                midGame, null, LowGame.loadingThreadIndex);
        newObj.PostLoadWrap();
        return newObj;
    }
    /// <summary>
    /// Returns null unless postLoading is raised.
    /// </summary>
    public static GameObj SpawnObjInternal(string spawnClass, GameObj owner,
        string newDrawNodeName, string newGameplayName,
        Vector2 startPos, float startAngle,
        Vector2 startScale, int startFacingDirX, int startFacingDirY, Blend setBlend,
        Level newLevel, MidGame midGame,
        GameLayer newLayer, int newThreadIndex) {
        if (postLoading) {
            // GetType with throwOnError true throws when the class name is not found in the game
            // assembly.
            Type makeType = GetGameClassAssembly().GetType(spawnClass, true);
            Object makeObj = SpawnTypeObj(newLevel, makeType, Vector2.Zero);
            GameObj newObj = (GameObj)makeObj;
            // Name overrides are applied before LoadGameplay, which fills an empty draw node name
            // from gameplay data, and before LoadDrawObj, which reads it.
            if (!string.IsNullOrEmpty(newDrawNodeName)) {
                newObj.DrawNodeName = newDrawNodeName;
            }
            if (!string.IsNullOrEmpty(newGameplayName)) {
                newObj.GameplayName = newGameplayName;
            }
            newObj.LoadGameplay(midGame, newLevel.ContentMan);
            newObj.LoadDrawObj(midGame, setBlend, newLevel.ContentMan, newThreadIndex);
            newObj.Owner = owner;
            // Position, angle and scale are set after the draw node exists so they reach it.
            // LoadAnimations comes after Scale because it adds the root joint scale to the current
            // scale.
            newObj.Pos = startPos;
            newObj.Angle = startAngle;
            newObj.Scale = startScale;
            newObj.LoadAnimations(midGame, newLevel.ContentMan);
            newObj.Layer = newLayer;
            // Facing is applied last. FacingDirX pushes only when it differs from the default 1,
            // while FacingDirY always pushes.
            newObj.FacingDirX = startFacingDirX;
            newObj.FacingDirY = startFacingDirY;
            newObj.loadingThreadIndex = newThreadIndex;
            return newObj;
        }
        return null;
    }
    public static GameObj SpawnTypeObj(Level newLevel, Type makeType,
            Vector2 startPos) {
        // CreateInstance needs a public parameterless constructor; Initialize then sets the level
        // and start position.
        GameObj newObj = (GameObj)System.Activator.CreateInstance(makeType);
        newObj.Initialize(newLevel, startPos, makeType.Name);
        return newObj;
    }

    /// <summary>
    /// Stops the cue as authored and nulls the caller's reference, so it cannot be stopped twice.
    /// </summary>
    public void StopSound(ref Cue soundCue) {
        if (soundCue != null) {
            soundCue.Stop(AudioStopOptions.AsAuthored);
            soundCue = null;
        }
    }
    /// <summary>
    /// Adding the camera position gives the same distance SetVolume measures against the negated
    /// camera position, compared with 1300.
    /// </summary>
    public bool SoundOnScreen() {
        Vector2 distVec = Pos + CamAccess.Pos;
        float distLength = distVec.Length();
        if (distLength < defaultUpdateDist) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Skipped until the level has finished post-loading, when sound is switched off, or while a
    /// quick load is active.
    /// </summary>
    public void PlaySound(string cueName) {
        if (level.PostLoadFinished && level.midGame.debugSoundOn && !MidGame.quickLoadActive) {
            level.midGame.FileManAccess.soundBank.PlayCue(cueName);
        }
    }
    /// <summary>
    /// Unlike PlaySound, it ignores the quick-load state and returns the cue so the caller can stop
    /// it later with StopSound. It returns null when skipped.
    /// </summary>
    public Cue PlaySoundFull(string cueName) {
        if (level.PostLoadFinished && level.midGame.debugSoundOn) {
            Cue newCue = level.midGame.FileManAccess.soundBank.GetCue(cueName);
            if (newCue != null) {
                newCue.Play();
            }
            return newCue;
        }
        return null;
    }
    protected static float defaultVolume = 0f;
    /// <summary>
    /// 1,690,000 is 1300 squared, so sound fades to defaultVolume at the same radius as
    /// defaultUpdateDist.
    /// </summary>
    protected static float soundDistSquared = 1690000;
    protected void SetVolume(ref Cue loopSound) {
        SetVolume(ref loopSound, Pos);
    }
    /// <summary>
    /// Volume falls off with squared distance, clamped at the limit. Example with defaultVolume 0:
    /// a distance of 650 gives 422500 / 1690000 = 0.25 attenuation, so volume 0.75; at 1300 or
    /// beyond it is 0.
    /// </summary>
    protected void SetVolume(ref Cue loopSound, Vector2 objPos) {
        Vector2 inverseCamPos = -CamAccess.Pos;
        if (loopSound != null) {
            distSquaredToTarget = Vector2.DistanceSquared(inverseCamPos, objPos);
            if (distSquaredToTarget > soundDistSquared) {
                distSquaredToTarget = soundDistSquared;
            }
            float attenuation = distSquaredToTarget / soundDistSquared;
            float inverseAttenuation = (1.0f - attenuation) * (1.0f - defaultVolume);
            loopSound.SetVariable("setVolume", defaultVolume + inverseAttenuation);
        }
    }

    /*
     * Gameobjs to check on the level editor prior to a full level load.
     * Makes level loads load faster when objects can just be skipped
     * from a full load, cutting out RAM usage.
     */
    public virtual bool CheckDeleteDuringLevelLoad() {
        // Marked for deletion when none of its difficulty bits match the current difficulty; for
        // example, flags 0b0110 against difficulty 0b0001 give 0, so true.
        if ((this.DifficultyFlags & MidGameAccess.Difficulty) == 0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Loads from the big-file cache when present, otherwise through the content manager, otherwise
    /// through the file manager directly. It then links the node back to this object and overrides
    /// the blend only when a non-default one was given.
    /// </summary>
    public void LoadDrawObj(MidGame midGame, Blend setBlend,
            ContentManager contentMan, int newThreadIndex) {
        GameFileMan fileMan = midGame.FileManAccess;
        if (fileMan.bigFileDrawNodes != null) {
            drawNode = fileMan.LoadDrawNode(midGame, drawNodeName, contentMan, loadingThreadIndex);
        } else if (contentMan != null) {
            ObjScene objScene = ObjScene.CurrentContentMan.Load<ObjScene>
                (FileMan.GetDrawNodeFolderName() + drawNodeName);
            // An existing draw node is reused and overwritten by copying the loaded scene into it.
            if (drawNode == null) {
                drawNode = new ObjScene(midGame, "drawNode");
            }
            drawNode.Copy(objScene, contentMan, newThreadIndex);
        } else {
            drawNode = fileMan.LoadDrawNode(midGame, drawNodeName, null, newThreadIndex);
        }
        drawNode.OwnerObj = this;
        if (setBlend != Quad.defaultNonSetBlend) {
            drawNode.BlendMode = setBlend;
        }
    }
    /// <summary>
    /// Reads the two leading byte blocks, the blend and the header in stream order before creating
    /// the object. Placeholders skip gameplay, draw and animation loading but still run Load, so
    /// the property stream is consumed either way.
    /// </summary>
    public static GameObj LayerLoadObj(string typeStr, Assembly gameClassAss,
            Level newLevel, MidGame midGame,
            ByteArray sr, float version, GameLayer newLayer, ContentManager contentMan) {
        int bytesLoaded = 0;
        AnimNode.ReadBytes(sr, ref bytesLoaded);
        AnimNode.ReadBytes(sr, ref bytesLoaded);
        Blend setBlend = (Blend) LowObj.ReadInt(sr);
        int newId = 0;
        string newDrawNodeName = string.Empty;
        string newGameplayName = string.Empty;
        bool hasGameplay = false;
        bool isPlaceHolder = false;
        LoadHeader(sr, version, ref newId, ref newDrawNodeName,
            ref newGameplayName, ref hasGameplay, ref isPlaceHolder);
        // Keeps the global id counter above every loaded id. For example, loading id 41 with the
        // counter at 10 raises it to 42.
        if (LowObj.objIdNum <= newId) {
            LowObj.objIdNum = newId + 1;
        }
        Type makeType = gameClassAss.GetType(typeStr, true);
        GameObj newObj = SpawnTypeObj(newLevel, makeType, Vector2.Zero);
        newObj.id = newId;
        newObj.DrawNodeName = newDrawNodeName;
        if (hasGameplay) {
            newObj.GameplayName = newGameplayName;
        }
        newObj.placeHolder = isPlaceHolder;
        if (!newObj.PlaceHolder) {
            newObj.LoadGameplay(midGame, contentMan);
            newObj.LoadDrawObj(midGame, setBlend, contentMan, LowGame.loadingThreadIndex);
        }
        // Properties load before animations, so scale and the other loaded values are in place
        // when LoadAnimations adjusts scale.
        newObj.Load(sr, version, contentMan);
        if (!newObj.PlaceHolder) {
            newObj.LoadAnimations(midGame, contentMan);
        }
        newObj.Layer = newLayer;
        return newObj;
    }
    /// <summary>
    /// Field order: id, draw node name, has-gameplay flag, gameplay name only when that flag is
    /// set, then the placeholder flag. Each call also bumps the debug load counter.
    /// </summary>
    public static void LoadHeader(ByteArray sr, float version, ref int newId,
        ref string newDrawNodeName, ref string newGameplayName,
        ref bool hasGameplay, ref bool isPlaceHolder) {
        debugLoadObjectCount++;
        newId = LowObj.ReadInt(sr);
        newDrawNodeName = AnimNode.ReadString(sr);
        hasGameplay = AnimNode.ReadBool(sr);
        if (hasGameplay) {
            newGameplayName = AnimNode.ReadString(sr);
        }
        isPlaceHolder = AnimNode.ReadBool(sr);
    }
    /// <summary>
    /// Does nothing when no gameplay name is set. The source order matches LoadDrawObj, and
    /// afterwards it fills an empty draw node name from the gameplay data's ref pose name.
    /// </summary>
    public void LoadGameplay(MidGame midGame, ContentManager contentMan) {
        if (!string.IsNullOrEmpty(gameplayName)) {
            GameFileMan fileMan = midGame.FileManAccess;
            if (fileMan.bigFileGameplayData != null) {
                gameplayData = fileMan.LoadGameplayData(gameplayName, contentMan);
            } else if (contentMan != null) {
                gameplayData = contentMan.Load<GameplayData>
                    (FileMan.GetGameplayFolderName() + gameplayName);
            } else {
                gameplayData = fileMan.LoadGameplayData(gameplayName, null);
            }
            if (string.IsNullOrEmpty(drawNodeName)) {
                drawNodeName = gameplayData.RefPoseName;
            }
        }
    }
    /// <summary>
    /// In the content-manager path, the skeleton, clip index and ref pose travel to the loader
    /// through static fields, so ObjScene.publicRefPose must already be set. In the last path, the
    /// name "no anim", in any case, leaves the clip slot null.
    /// </summary>
    private static void LoadAnimation(int index, MidGame midGame, GameObj gameObj,
            string animName, ref AnimClip animClip, ContentManager contentMan) {
        GameFileMan fileMan = midGame.FileManAccess;
        if (fileMan.bigFileAnims != null) {
            animClip = fileMan.LoadAnimation(animName, index, gameObj, contentMan);
        } else if (contentMan != null) {
            AnimClip.publicSkel = gameObj.DrawNode.Skel;
            AnimClip.publicListIndex = index;
            animClip = AnimClip.CurrentContentMan.Load<AnimClip>
                (FileMan.GetAnimFolderName() + animName);
            AnimClip.publicSkel.ConnectToRefChannels(ObjScene.publicRefPose,
                animClip.ChannelList);
            AnimClip.publicSkel.CopyZeroSkel();
        } else {
            if (string.Compare(animName, "no anim",
                StringComparison.OrdinalIgnoreCase) != 0) {
                animClip = fileMan.LoadAnimation(animName, index, gameObj, null);
            }
        }
    }

    /// <summary>
    /// Folds the root joint's copied scale into the object scale, minus 1. For example, scale (1,1)
    /// with joint scale (2,3) gives (2,3), and scale (1.5,1.5) with (2,2) gives (2.5,2.5). The live
    /// root joint is then reset to scale 1, tint 0 and alpha 0.
    /// </summary>
    public void TradeDrawValuesAnim(Skeleton skel) {
        Joint copyJoint = skel.jointStartCopy;
        Joint origJoint = skel.JointStart;
        /*
         * By default scale is greater than 1.0f so we reflect this
         * ATTN: This might be better since it makes scale more versatile
         * (Scale = value * spriteSize, rather than previous,
         * Scale = value * 2 * initialSpriteSize)
         */
        Scale = scale - new Vector2(1.0f) + copyJoint.Scale;
        origJoint.Scale = new Vector2(1.0f);
        origJoint.Tint = new Vector3(0.0f);
        origJoint.Alpha = 0.0f;
    }
    /// <summary>
    /// Replaces scale, tint and alpha outright with the copied root joint's values, then resets the
    /// live root joint the same way.
    /// </summary>
    public void TradeDrawValues(Skeleton skel) {
        Joint copyJoint = skel.jointStartCopy;
        Joint origJoint = skel.JointStart;
        Scale = copyJoint.Scale;
        Tint = copyJoint.Tint;
        Alpha = copyJoint.Alpha;
        origJoint.Scale = new Vector2(1.0f);
        origJoint.Tint = new Vector3(0.0f);
        origJoint.Alpha = 0.0f;
    }

    /// <summary>
    /// With animation names, it creates the clip state, copies the draw skeleton into a reference
    /// pose, and publishes that pose before loading each clip. Without them, it needs a draw node
    /// and folds the root joint values of the draw skeleton itself.
    /// </summary>
    public void LoadAnimations(MidGame midGame, ContentManager contentMan) {
        if (gameplayData != null && gameplayData.animNames.Length > 0) {
            currentClipData = new GameAnimData();
            layeredClipData = new GameAnimData();
            currentAnimBlend = new AnimBlend();
            refPose = new Skeleton("refPose");
            refPose.CopySkel(DrawNode.Skel, updateThreadIndex);
            // Create the copy
            refPose.MakeJointStartCopy();
            // Trade off the offsets to all the draw nodes, for easier editing.
            TradeDrawValuesAnim(refPose);
            ObjScene.publicRefPose = refPose;

            animClips = new AnimClip[gameplayData.animNames.Length];
            for (int i = 0; i < gameplayData.animNames.Length; i++) {
                LoadAnimation(i, midGame, this,
                    gameplayData.animNames[i], ref animClips[i], contentMan);
            }
        } else if (drawNode.Skel.JointStart != null) {
            drawNode.Skel.MakeJointStartCopy();
            if (drawNode.Skel.VerletNodes != null) {
                TradeDrawValuesAnim(drawNode.Skel);
            } else {
                TradeDrawValuesAnim(drawNode.Skel);
            }
        }
    }
    // Override base Load
    public static void LoadProps(ByteArray sr, float version, GameObj gameObj) {
        // numProps counts names and values together, so each known property subtracts two: one for
        // its name, one for its value.
        int numProps = LowObj.ReadInt(sr);
        // save the name then run a check to make sure it hasn't changed before saving
        while (numProps > 0) {
            string propName = AnimNode.ReadString(sr);
            // Looked up by exact public property name on the runtime type; a name no longer found
            // is skipped by reading one more string.
            PropertyInfo prop = gameObj.GetType().GetProperty(propName);
            numProps--;
            // Property hasn't changed name since the last save.
            if (prop != null) {
                // Cater to specific types and set the value based on its type.
                object[] objs = prop.GetCustomAttributes(typeof(LevEditFloat), false);
                if (objs.Length > 0) {
                    float val = LowObj.ReadFloat(sr);
                    numProps--;
                    prop.SetValue(gameObj, val, null);
                } else {
                    objs = prop.GetCustomAttributes(typeof(LevEditInt), false);
                    if (objs.Length > 0) {
                        int val = LowObj.ReadInt(sr);
                        numProps--;
                        prop.SetValue(gameObj, val, null);
                    } else {
                        objs = prop.GetCustomAttributes(typeof(LevEditString), false);
                        if (objs.Length > 0) {
                            string val = AnimNode.ReadString(sr);
                            numProps--;
                            prop.SetValue(gameObj, val, null);
                        } else {
                            objs = prop.GetCustomAttributes(typeof(LevEditBool), false);
                            if (objs.Length > 0) {
                                bool val = LowObj.ReadBool(sr);
                                numProps--;
                                prop.SetValue(gameObj, val, null);
                            } else {
                                objs = prop.GetCustomAttributes(typeof(LevEditGameObjLink), false);
                                if (objs.Length > 0) {
                                    int val = LowObj.ReadInt(sr);
                                    numProps--;
                                    prop.SetValue(gameObj, val, null);
                                }
                            }
                        }
                    }
                }
            } else {
                // Burn one ReadString due to the propName we can sort of sync back up.
                AnimNode.ReadString(sr);
                numProps--;
            }
        }
    }
    /// <summary>
    /// Position is always present. The other values follow only when their bit is set, in the order
    /// angle, scale X, scale Y, red, green, blue, alpha, depth, depthY, hit flags, difficulty;
    /// otherwise a default is used. Example: mask 5 reads angle, defaults scale X, reads scale Y,
    /// then defaults the rest. LoadProps follows.
    /// </summary>
    public override void Load(ByteArray sr, float version,
            ContentManager contentMan) {
        int loadMask = LowObj.ReadInt(sr);
        if ((loadMask & 1) == 1) {
            Angle = LowObj.ReadFloat(sr);
        } else {
            Angle = LowObj.loadDefaults[0];
        }
        loadMask >>= 1;
        float newX = LowObj.ReadFloat(sr);
        float newY = LowObj.ReadFloat(sr);
        Pos = new Vector2(newX, newY);
        if ((loadMask & 1) == 1) {
            newX = LowObj.ReadFloat(sr);
        } else {
            newX = (float)LowObj.loadDefaults[1];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            newY = LowObj.ReadFloat(sr);
        } else {
            newY = (float)LowObj.loadDefaults[2];
        }
        loadMask >>= 1;
        Scale = new Vector2(newX, newY);
        if ((loadMask & 1) == 1) {
            Red = LowObj.ReadFloat(sr);
        } else {
            Red = (float)LowObj.loadDefaults[3];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            Green = LowObj.ReadFloat(sr);
        } else {
            Green = (float)LowObj.loadDefaults[4];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            Blue = LowObj.ReadFloat(sr);
        } else {
            Blue = (float)LowObj.loadDefaults[5];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            Alpha = LowObj.ReadFloat(sr);
        } else {
            Alpha = (float)LowObj.loadDefaults[6];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            Depth = LowObj.ReadFloat(sr);
        } else {
            Depth = LowObj.loadDefaults[7];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            DepthY = LowObj.ReadFloat(sr);
        } else {
            DepthY = LowObj.loadDefaults[8];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            HitFlagsOverride = LowObj.ReadInt(sr);
        } else {
            HitFlagsOverride = LowObj.loadDefaults[9];
        }
        loadMask >>= 1;
        if ((loadMask & 1) == 1) {
            DifficultyFlags = LowObj.ReadInt(sr);
        } else {
            DifficultyFlags = LowObj.loadDefaults[10];
        }
        // Base Load
        LoadProps(sr, version, this);
    }

    static public int debugLoadObjectCount = 0;

    /// <summary>
    /// Each helper passes the position to the level's view tracking only when the global camera
    /// flags contain the named flag.
    /// </summary>
    public virtual void ConsiderForViewHero(Vector2 checkPos) {
        if ((MidGame.cameraFlags & (int)MidGame.CAM_FLAGS.HERO_ONLY) != 0) {
            level.ConsiderForViewHero(checkPos);
        }
    }
    public void ConsiderForViewNormal(Vector2 checkPos) {
        if ((MidGame.cameraFlags & (int)MidGame.CAM_FLAGS.NORMAL_ALL) != 0) {
            level.ConsiderForView(checkPos);
        }
    }
    /*
     * Some general purposes usages to consider for view.
     */
    public void ConsiderForViewFlags(Vector2 checkPos,
            MidGame.CAM_FLAGS camFlags) {
        if ((MidGame.cameraFlags & (int)camFlags) != 0) {
            level.ConsiderForView(checkPos);
        }
    }

    // General coll extents box incase there are a lot of obstacles in a dense area
    private static void RecursiveGatherCollExtents(CollNode cNode,
            CollExtents extents, int threadIndex) {
        // Grows the extents by every node in the collision tree, children before later siblings.
        cNode.GatherExtents(extents, threadIndex);
        if (cNode.StartChild != null) {
            RecursiveGatherCollExtents(
                (CollNode)cNode.StartChild, extents, threadIndex);
        }
        if (cNode.Next != null) {
            RecursiveGatherCollExtents(
                (CollNode)cNode.Next, extents, threadIndex);
        }
    }
    /// <summary>
    /// Resets and refills the extents only for live objects whose draw node has collision nodes.
    /// </summary>
    public void GatherCollExtents(int newThreadIndex) {
        if (!deleted && !UpdateDead) {
            if (drawNode != null && drawNode.CollNodes.CollStart != null) {
                collExtents.Reset();
                RecursiveGatherCollExtents(drawNode.CollNodes.CollStart, collExtents,
                    newThreadIndex);
            }
        }
    }

    /// <summary>
    /// Tests cNode against every caller node whose hit flags overlap callerFlags, using the caller
    /// node's shape. A rectangle or circle hit records which caller node hit.
    /// </summary>
    public static void RecursiveGameObjHitTest(CollNode cNode,
            CollNode callerNode, CollInfo collInfo, CollHit collHit) {
        if ((collInfo.callerFlags & callerNode.HitFlags) != 0) {
            bool hit = false;
            if (callerNode.CollStyle == CollNode.Style.LINE) {
                cNode.LineColl(callerNode.DrawPos, callerNode.EndPos,
                    collInfo.fullInfo, collHit);
            } else if (callerNode.CollStyle == CollNode.Style.RECTANGLE) {
                hit = cNode.RectColl(callerNode.DrawPos, callerNode.HalfSize,
                    callerNode.Angle, collInfo.fullInfo, collHit, collInfo.caller.UpdateThreadIndex);
            } else if (callerNode.CollStyle == CollNode.Style.CIRCLE) {
                hit = cNode.CircleColl(callerNode.DrawPos, callerNode.Radius,
                    collInfo.fullInfo, collHit);
            }
            if (hit) {
                collHit.callerCollNode = callerNode;
            }
        }
        if (callerNode.StartChild != null) {
            RecursiveGameObjHitTest(cNode,
                (CollNode)callerNode.StartChild, collInfo, collHit);
        }
        if (callerNode.Next != null) {
            RecursiveGameObjHitTest(cNode,
                (CollNode)callerNode.Next, collInfo, collHit);
        }
    }

    /// <summary>
    /// Walks this object's collision nodes filtered by collInfo.flags. ALL_NODES tests each one
    /// against the caller's whole collision tree; the other styles use the shape described by
    /// collInfo.
    /// </summary>
    private static void RecursiveHitTest(CollNode cNode, CollInfo collInfo,
            CollNode.Style style, CollHit collHit) {
        if ((collInfo.flags & cNode.HitFlags) != 0) {
            if (style == CollNode.Style.LINE) {
                cNode.LineColl(collInfo.pos1, collInfo.pos2,
                    collInfo.fullInfo, collHit);
            } else if (style == CollNode.Style.RECTANGLE) {
                cNode.RectColl(collInfo.pos1, collInfo.halfSize,
                    collInfo.angle, collInfo.fullInfo, collHit, collInfo.caller.UpdateThreadIndex);
            } else if (style == CollNode.Style.CIRCLE) {
                cNode.CircleColl(collInfo.pos1, collInfo.radius,
                    collInfo.fullInfo, collHit);
            } else if (style == CollNode.Style.ALL_NODES) {
                RecursiveGameObjHitTest(cNode,
                    collInfo.caller.drawNode.CollNodes.CollStart, collInfo, collHit);
            }
        }
        if (cNode.StartChild != null) {
            RecursiveHitTest(
                (CollNode)cNode.StartChild, collInfo, style, collHit);
        }
        if (cNode.Next != null) {
            RecursiveHitTest((CollNode)cNode.Next, collInfo, style, collHit);
        }
    }
    /// <summary>
    /// Broad phase: the caller's shape is tested against this object's extents box using per-thread
    /// scratch data indexed by the caller's update thread. Only a hit there runs the per-node
    /// tests. Without a caller, extentsHit stays false and nothing is tested.
    /// </summary>
    public void HitTest(CollInfo collInfo, CollNode.Style style, CollHit collHit) {
        if (!MidGame.debugDoColl) return;
        if (!Deleted && Updated && CollOn && drawNode != null &&
                drawNode.CollNodes.CollStart != null) {
            MidGame.debugCollAllCount++;
            bool extentsHit = false;
            Vector2 halfSize = Vector2.Zero;
            Vector2 startPos = Vector2.Zero;
            collExtents.GetInfo(ref startPos, ref halfSize);
            if (collInfo.caller != null) {
                /*
                 * First we test if the caller might be hitting the extents box
                 * of the child nodes, and if it doesn't we exit.
                 * This should be a practical optimization.
                 */
                CollHit tempCollHit =
                    CollSharedInfo.collShared[collInfo.caller.updateThreadIndex].extentsCollHit;
                // The scratch hit is reset so a previous test's result cannot leak into this one.
                tempCollHit.Reset();
                if (style == CollNode.Style.LINE) {
                    extentsHit = CollHelp.LineRectHit(
                        collInfo.pos1, collInfo.pos2, startPos, halfSize,
                        0, false, tempCollHit, collInfo.caller.UpdateThreadIndex);
                } else if (style == CollNode.Style.RECTANGLE) {
                    extentsHit = CollHelp.RectRectHit(collInfo.pos1, collInfo.halfSize,
                        collInfo.angle, startPos, halfSize, 0, false, tempCollHit,
                        collInfo.caller.UpdateThreadIndex);
                } else if (style == CollNode.Style.CIRCLE) {
                    extentsHit = CollHelp.RectCircleHit(
                        startPos, halfSize, 0, collInfo.pos1,
                        collInfo.radius, false, tempCollHit, collInfo.caller.UpdateThreadIndex);
                } else if (style == CollNode.Style.ALL_NODES) {
                    // Attn, this is now going through the entire 'Draw Rect' coll nodes
                    // with rect on rect colliding.
                    Vector2 drawStartPos = Vector2.Zero;
                    Vector2 drawHalfSize = Vector2.Zero;
                    if (collInfo != null) {
                        if (collInfo.caller != null) {
                            if (collInfo.caller.collExtents != null) {
                                collInfo.caller.collExtents.GetInfo(ref drawStartPos, ref drawHalfSize);
                            extentsHit =
                                    CollHelp.RectRectHit(drawStartPos, drawHalfSize, startPos, halfSize, false, tempCollHit);
                            }
                        }
                    }
                }
            }
            if (extentsHit) {
                bool oldHit = collHit.hit;
                float oldT = collHit.t;
                RecursiveHitTest(drawNode.CollNodes.CollStart,
                    collInfo, style, collHit);
                /*
                 * After detailed coll we have a new closest point in line,
                 * which will be ret'ed by collHit.
                 */
                if ((!oldHit || oldT > collHit.t) && collHit.hit) {
                    // The object claims the hit when there was none before, or when this hit is
                    // nearer along the line. For example, a previous t of 0.6 and a new t of 0.4
                    // make this object the hit.
                    collHit.gameObj = this;
                }
            }
        }
    }

    public void CamShakeAndVibration(System.Random rand,
            float newSpeed, float newDist, float newShakeTime,
            float leftMotor, float rightMotor, float vibrateTime) {
        MidGameAccess.CamShakeAndControllerVibration(rand, newSpeed, newDist,
            newShakeTime, leftMotor, rightMotor, vibrateTime);
    }
    /// <summary>
    /// Writes the id and full type name as text lines, in the order loadId reads them.
    /// </summary>
    public void saveId(System.IO.BinaryWriter fs) {
        AnimNode.AddTextLine(fs, id.ToString());
        AnimNode.AddTextLine(fs, GetType().ToString());
    }

    public static void loadId(System.IO.BinaryReader sr, ref int readId, ref string readTypeStr) {
        readId = AnimNode.ReadIntInternational(sr);
        readTypeStr = AnimNode.ReadString(sr);
    }

    /*
     * Helper functions for common operations
     */
    public void saveDataForQuickload(System.IO.BinaryWriter fs) {
        // Field order, which loadDataForQuickload must match: deleted, position, frame, collision
        // flag, angle, facing X, alpha, scale, draw flag.
        AnimNode.WriteBool(fs, deleted);
        saveVector2(pos, fs);
        // A 0 frame is written when there is no clip data, so the layout never changes.
        if (currentClipData == null) {
            float sillyFloat = 0;
            AnimNode.AddTextLine(fs, sillyFloat.ToString());
        } else {
            AnimNode.AddTextLine(fs, GetAnimFrame().ToString());
        }
        AnimNode.AddTextLine(fs, CollOn.ToString());
        AnimNode.AddTextLine(fs, Angle.ToString());
        AnimNode.AddTextLine(fs, facingDirX.ToString());
        AnimNode.AddTextLine(fs, Alpha.ToString());
        saveVector2(scale, fs);
        AnimNode.AddTextLine(fs, drawOn.ToString());
    }
    public void loadDataForQuickload(System.IO.BinaryReader sr) {
        // Every value is read before the draw node check, so the stream stays in step even for
        // objects without a draw node. Setting CollOn also rejoins the collision list.
        deleted = AnimNode.ReadBool(sr);
        Pos = loadVector2(sr);
        float newFrame = AnimNode.ReadFloatInternational(sr);
        bool newCollOn = AnimNode.ReadBool(sr);
        float newAngle = AnimNode.ReadFloatInternational(sr);
        int newFacingDirX = AnimNode.ReadIntInternational(sr);
        float newAlpha = AnimNode.ReadFloatInternational(sr);
        Vector2 newScale = loadVector2(sr);
        bool newDrawOn = AnimNode.ReadBool(sr);
        if (drawNode != null) {
            if (currentClipData != null) {
                SetAnimFrame(newFrame);
            }
            CollOn = newCollOn; // includes the adding to the list.
            Angle = newAngle;
            FacingDirX = newFacingDirX;
            Alpha = newAlpha;
            Scale = newScale;
            drawOn = newDrawOn;
        }
    }

    /// <summary>
    /// Shorter layout: deleted, position, collision flag, angle and uniform scale; the matching
    /// load reads the same values in the same order.
    /// </summary>
    public void saveDataForQuickloadNoDraw(System.IO.BinaryWriter fs) {
        AnimNode.WriteBool(fs, deleted);
        saveVector2(pos, fs);
        AnimNode.AddTextLine(fs, CollOn.ToString());
        AnimNode.AddTextLine(fs, Angle.ToString());
        AnimNode.AddTextLine(fs, UniformScale.ToString());
    }
    public void loadDataForQuickloadNoDraw(System.IO.BinaryReader sr) {
        deleted = AnimNode.ReadBool(sr);
        pos = loadVector2(sr);
        bool newCollOn = AnimNode.ReadBool(sr);
        float newAngle = AnimNode.ReadFloatInternational(sr);
        float newScale = AnimNode.ReadFloatInternational(sr);
    }

    /// <summary>
    /// Each component is written as its own text line and read back with the culture-invariant
    /// readers.
    /// </summary>
    public static void saveVector2(Vector2 theVec, System.IO.BinaryWriter fs) {
        AnimNode.AddTextLine(fs, theVec.X.ToString());
        AnimNode.AddTextLine(fs, theVec.Y.ToString());
    }
    public static Vector2 loadVector2(System.IO.BinaryReader sr) {
        Vector2 theVec = Vector2.Zero;
        theVec.X = AnimNode.ReadFloatInternational(sr);
        theVec.Y = AnimNode.ReadFloatInternational(sr);
        return theVec;
    }
    /// <summary>
    /// Overloaded write/read pairs so subclasses can save fields with one call name; each pair uses
    /// the same text line format.
    /// </summary>
    public static void write(System.IO.BinaryWriter fs, Vector2 theVector) {
        saveVector2(theVector, fs);
    }
    public static void read(System.IO.BinaryReader sr, ref Vector2 theVector) {
        theVector = loadVector2(sr);
    }
    public static void write(System.IO.BinaryWriter fs, float theFloat) {
        AnimNode.AddTextLine(fs, theFloat.ToString());
    }
    public static void read(System.IO.BinaryReader sr, ref float theFloat) {
        theFloat = AnimNode.ReadFloatInternational(sr);
    }
    public static void write(System.IO.BinaryWriter fs, int theInt) {
        AnimNode.AddTextLine(fs, theInt.ToString());
    }
    public static void read(System.IO.BinaryReader sr, ref int theInt) {
        theInt = AnimNode.ReadIntInternational(sr);
    }
    public static void write(System.IO.BinaryWriter fs, bool theBool) {
        AnimNode.AddTextLine(fs, theBool.ToString());
    }
    public static void read(System.IO.BinaryReader sr, ref bool theBool) {
        theBool = AnimNode.ReadBool(sr);
    }

    /// <summary>
    /// Active while triggered; wasActive reports an object that has been triggered before but is
    /// not now.
    /// </summary>
    public virtual bool isActive() {
        return triggered;
    }
    // Wrapper for componentizing trigger system altogether
    public virtual bool wasActive() {
        if (everTriggered && !triggered) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Activating sets both flags; deactivating clears only triggered, so wasActive becomes true.
    /// </summary>
    public virtual void activate() {
        triggered = true;
        everTriggered = true;
    }
    public virtual void deactivate() {
        triggered = false;
    }
}
