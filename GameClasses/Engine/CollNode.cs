using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

/// <summary>
/// One collision shape of a draw node: a line (from its position to EndPos), a rectangle (centre,
/// half size, angle) or a circle. A node bound to a joint is placed by the joint's draw position,
/// angle and scale, its own position, angle and scale being relative to the joint; a free node's
/// values are world values, moved by ObjScene.
/// </summary>
public class CollNode : AnimNode
{
    // Values are stored as ints in the draw-node file.
    public enum Style { LINE = 0, RECTANGLE = 1, CIRCLE = 2, ALL_NODES = 3, Line = LINE, Rect = RECTANGLE, Circle = CIRCLE, All = ALL_NODES }

    public enum HitMaterialEnum
    {
        NONE = 0, UNKNOWN = 1, CONCRETE = 2, DIRT = 3, STONE = 4, WOOD = 5, Metal = 6, WINDOW = 7, WATER = 8,
        FABRIC = 9, PLASTIC = 10, LAVA = 11, FLESH = 12, BLOOD = 13, ENEMY = 14, CHAIN = 15, DAMAGE_VOLUME = 16,
        Tangerine = 17,
        Concrete = CONCRETE, Lava = LAVA,
        // The hero tests PLASTIC and the enemies STICKY for the same syrup.
        STICKY = PLASTIC, GroundSticky = PLASTIC
    }

    // HitFlags bits, one definition each; the game also tests the literal bits 2 (camera),
    // 4 (pickups), 32 (hero side walls) and these: 64, 128, 512, 1024, 2048, 8192, 16384.
    public const int ALL_HERO = 1;
    public const int ALL_ENEMY = 16;
    public const int SOLID = 64;                    // ground and walls
    public const int ONE_SIDED_PASSTHROUGH = 128;   // ground only when met from outside, going down
    public const int COSMETIC = 256;
    public const int HERO_MELEE_RECIEVE = 1024;     // hit by enemy shots besides the hero
    public const int FENCE = 2048;                  // shots bounce off
    public const int BULLET = 8192;                 // hit by the hero's shots only
    public const int COLL = 16384;                  // walls for enemies only
    public const int ALL_HIT_FLAGS = -1;

    // Other spellings of the same bits.
    public const int OBSTACLE = SOLID, MOVE = SOLID, FRONT_BODY = SOLID;
    public const int BARRIER = ONE_SIDED_PASSTHROUGH;
    public const int VULNERABLE = ALL_ENEMY, SPIKE = ALL_ENEMY;
    public const int RAY = BULLET, LIGHTNING = BULLET, PIERCE_DAMAGE = BULLET;

    [Flags] public enum HitFlagsEnum { FLAME = 4096, TAKE_DAMAGE_FULL = ALL_ENEMY, THE_HERO = ALL_HERO }
    public enum HitFlag { JUMP_THROUGH = ONE_SIDED_PASSTHROUGH }
    public enum HitFlagEnum : uint { BLOCKED_SHOT_BIT = 512, BOUNCE_SHOT_BIT = FENCE }
    public enum FlagEnum { BOUNCE = FENCE }
    public enum SURF_TYPES { FLOOR = SOLID, PASS_THROUGH = ONE_SIDED_PASSTHROUGH }

    public static Vector3 defaultCollNodeColor = new Vector3(1, 0, 0);
    public static Vector3 collNodeColor = defaultCollNodeColor;

    private Style collStyle;
    internal int hitFlags;
    internal int ownHitFlags;       // the node's own flags, which an override of 0 gives back
    private HitMaterialEnum hitMaterial;
    private Vector2 halfSize;
    private float radius;
    private Vector2 endOffset;      // line end from the node position, in node space

    internal CollNode(string nodeName) : base(nodeName)
    {
    }

    public Style CollStyle { get { return collStyle; } }
    public int HitFlags { get { return hitFlags; } }
    public HitMaterialEnum HitMaterial { get { return hitMaterial; } }

    // A bound node reads back where its joint puts it; set, its values stay relative to the joint.
    public override Vector2 Pos
    {
        get { return BindJoint == null ? pos : drawPos; }
        set { pos = value; }
    }

    public override float Angle
    {
        get { return BindJoint == null ? angle : drawAngle; }
        set { angle = value; }
    }

    public Vector2 EndPos { get { return drawPos + CollHelp.Rotate(endOffset * drawScale, drawAngle); } }
    public Vector2 HalfSize { get { return new Vector2(HalfSizeX, HalfSizeY); } }
    public float HalfSizeX { get { return halfSize.X * Math.Abs(drawScale.X); } }
    public float HalfSizeY { get { return halfSize.Y * Math.Abs(drawScale.Y); } }
    public float Radius { get { return radius * Math.Max(Math.Abs(drawScale.X), Math.Abs(drawScale.Y)); } }

    // Face normal of a line node: its direction turned a quarter to the left, kept on the same
    // side when the node is mirrored.
    private Vector2 LineNormal(Vector2 start, Vector2 end)
    {
        Vector2 dir = end - start;
        Vector2 n = new Vector2(-dir.Y, dir.X);
        if (n != Vector2.Zero)
        {
            n.Normalize();
        }
        return drawScale.X * drawScale.Y < 0 ? -n : n;
    }

    private bool Record(CollHit collHit, float t, Vector2 hitPos, Vector2 normal, bool startInside, bool allInside, bool allOutside)
    {
        if (collHit.hit && collHit.t <= t)
        {
            return false;
        }
        collHit.hit = true;
        collHit.t = t;
        collHit.pos = hitPos;
        collHit.normal = normal;
        collHit.startInside = startInside;
        collHit.allInside = allInside;
        collHit.allOutside = allOutside;
        collHit.collNode = this;
        return true;
    }

    /// <summary>
    /// One line each: id, name, bound joint id (-1 free), style, hit flags, material, position x
    /// and y, angle, scale x and y, half size x and y, radius, line end x and y (from the position).
    /// </summary>
    internal void Save(Stream fs)
    {
        AddTextLine(fs, id.ToString());
        AddTextLine(fs, NodeName);
        AddTextLine(fs, BindJointId.ToString());
        AddTextLine(fs, ((int)collStyle).ToString());
        AddTextLine(fs, hitFlags.ToString());
        AddTextLine(fs, ((int)hitMaterial).ToString());
        float[] values = { pos.X, pos.Y, angle, scale.X, scale.Y, halfSize.X, halfSize.Y, radius, endOffset.X, endOffset.Y };
        foreach (float value in values)
        {
            AddTextLine(fs, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Reads a node as Save writes it, adds it to the group and binds it.
    /// </summary>
    internal static CollNode Load(CollGroup group, ByteArray sr)
    {
        int nodeId = ReadInt(sr);
        CollNode node = new CollNode(ReadString(sr));
        node.id = nodeId;
        int jointId = ReadInt(sr);
        node.collStyle = (Style)ReadInt(sr);
        node.hitFlags = node.ownHitFlags = ReadInt(sr);
        node.hitMaterial = (HitMaterialEnum)ReadInt(sr);
        node.pos = new Vector2(ReadFloat(sr), ReadFloat(sr));
        node.angle = ReadFloat(sr);
        node.scale = new Vector2(ReadFloat(sr), ReadFloat(sr));
        node.halfSize = new Vector2(ReadFloat(sr), ReadFloat(sr));
        node.radius = ReadFloat(sr);
        node.endOffset = new Vector2(ReadFloat(sr), ReadFloat(sr));
        group.Child = node;
        node.BindTo(jointId);
        return node;
    }

    /// <summary>
    /// A copy of the source node added to the group, bound to the joint of the same id in the
    /// group's own scene.
    /// </summary>
    internal static void Copy(CollGroup group, CollNode source)
    {
        CollNode node = new CollNode(source.NodeName);
        node.id = source.id;
        node.collStyle = source.collStyle;
        node.hitFlags = source.hitFlags;
        node.ownHitFlags = source.ownHitFlags;
        node.hitMaterial = source.hitMaterial;
        node.pos = source.pos;
        node.angle = source.angle;
        node.scale = source.scale;
        node.halfSize = source.halfSize;
        node.radius = source.radius;
        node.endOffset = source.endOffset;
        group.Child = node;
        node.BindTo(source.BindJointId);
    }

    internal void DebugDrawShape(DebugDraw ddraw, Vector3 color)
    {
        Place();
        if (collStyle == Style.LINE)
        {
            Vector2 end = EndPos;
            ddraw.DrawLine(drawPos, end, color);
            ddraw.DrawNormal((drawPos + end) * 0.5f, LineNormal(drawPos, end), 10, color);
        }
        else if (collStyle == Style.RECTANGLE)
        {
            ddraw.DrawRect(drawPos, HalfSizeX, HalfSizeY, drawAngle, color);
        }
        else if (collStyle == Style.CIRCLE)
        {
            ddraw.DrawCircle(drawPos, Radius, color);
        }
    }

    public void GatherExtents(CollExtents extents, int threadIndex)
    {
        Place();
        if (collStyle == Style.LINE)
        {
            extents.Add(drawPos);
            extents.Add(EndPos);
        }
        else if (collStyle == Style.RECTANGLE)
        {
            Vector2 half = HalfSize;
            extents.Add(drawPos + CollHelp.Rotate(half, drawAngle));
            extents.Add(drawPos - CollHelp.Rotate(half, drawAngle));
            half.X = -half.X;
            extents.Add(drawPos + CollHelp.Rotate(half, drawAngle));
            extents.Add(drawPos - CollHelp.Rotate(half, drawAngle));
        }
        else if (collStyle == Style.CIRCLE)
        {
            Vector2 r = new Vector2(Radius);
            extents.Add(drawPos - r);
            extents.Add(drawPos + r);
        }
    }

    /// <summary>
    /// Line query. startInside: the line starts inside the shape, or behind a line node.
    /// </summary>
    public bool LineColl(Vector2 startPos, Vector2 endPos, bool fullInfo, CollHit collHit)
    {
        if (!fullInfo && collHit.hit)
        {
            return false;
        }
        Place();
        float t;
        Vector2 hitPos, normal;
        bool startInside, endInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = drawPos;
            Vector2 b = EndPos;
            if (!CollHelp.LineLine(startPos, endPos, a, b, out t, out hitPos))
            {
                return false;
            }
            normal = LineNormal(a, b);
            startInside = Vector2.Dot(startPos - a, normal) < 0;
            endInside = false;
            if (startInside)
            {
                normal = -normal;
            }
        }
        else if (collStyle == Style.RECTANGLE)
        {
            if (!CollHelp.LineBox(startPos, endPos, drawPos, HalfSize, drawAngle, out t, out hitPos, out normal, out startInside, out endInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            if (!CollHelp.LineCircle(startPos, endPos, drawPos, Radius, out t, out hitPos, out normal, out startInside, out endInside))
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return Record(collHit, t, hitPos, normal, startInside, startInside && endInside, !startInside && !endInside);
    }

    /// <summary>
    /// Rectangle query. pos is the point of this node nearest the rectangle's centre, t the
    /// distance between them; startInside: the centre is inside the node (behind a line node).
    /// </summary>
    public bool RectColl(Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, bool fullInfo, CollHit collHit, int threadIndex)
    {
        if (!fullInfo && collHit.hit)
        {
            return false;
        }
        Place();
        Vector2 hitPos, normal;
        bool centerInside, allInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = drawPos;
            Vector2 b = EndPos;
            float t;
            bool startIn, endIn;
            if (!CollHelp.LineBox(a, b, rectPos, rectHalfSize, rectAngle, out t, out hitPos, out normal, out startIn, out endIn))
            {
                return false;
            }
            normal = LineNormal(a, b);
            centerInside = Vector2.Dot(rectPos - a, normal) < 0;
            if (centerInside)
            {
                normal = -normal;
            }
            allInside = false;
        }
        else if (collStyle == Style.RECTANGLE)
        {
            if (!CollHelp.BoxBox(rectPos, rectHalfSize, rectAngle, drawPos, HalfSize, drawAngle, out hitPos, out normal, out centerInside, out allInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            Vector2 boxPoint, boxNormal;
            bool circInside, circAllInside;
            float r = Radius;
            if (!CollHelp.CircleBox(drawPos, r, rectPos, rectHalfSize, rectAngle, out boxPoint, out boxNormal, out circInside, out circAllInside))
            {
                return false;
            }
            Vector2 toward = boxPoint - drawPos;
            float dist = toward.Length();
            normal = dist > 0 ? toward / dist : -boxNormal;
            hitPos = drawPos + normal * Math.Min(r, dist);
            centerInside = Vector2.Distance(rectPos, drawPos) <= r;
            allInside = false;
        }
        else
        {
            return false;
        }
        return Record(collHit, Vector2.Distance(rectPos, hitPos), hitPos, normal, centerInside, allInside, !centerInside);
    }

    /// <summary>
    /// Circle query, read like RectColl.
    /// </summary>
    public bool CircleColl(Vector2 circPos, float radius, bool fullInfo, CollHit collHit)
    {
        if (!fullInfo && collHit.hit)
        {
            return false;
        }
        Place();
        Vector2 hitPos, normal;
        bool centerInside, allInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = drawPos;
            Vector2 b = EndPos;
            hitPos = CollHelp.NearestOnLine(circPos, a, b);
            if (Vector2.DistanceSquared(hitPos, circPos) > radius * radius)
            {
                return false;
            }
            normal = LineNormal(a, b);
            centerInside = Vector2.Dot(circPos - a, normal) < 0;
            if (centerInside)
            {
                normal = -normal;
            }
            allInside = false;
        }
        else if (collStyle == Style.RECTANGLE)
        {
            if (!CollHelp.CircleBox(circPos, radius, drawPos, HalfSize, drawAngle, out hitPos, out normal, out centerInside, out allInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            float r = Radius;
            Vector2 toward = circPos - drawPos;
            float dist = toward.Length();
            if (dist > r + radius)
            {
                return false;
            }
            normal = dist > 0 ? toward / dist : Vector2.UnitY;
            hitPos = drawPos + normal * Math.Min(r, dist);
            centerInside = dist <= r;
            allInside = dist + radius <= r;
        }
        else
        {
            return false;
        }
        return Record(collHit, Vector2.Distance(circPos, hitPos), hitPos, normal, centerInside, allInside, !centerInside);
    }
}
