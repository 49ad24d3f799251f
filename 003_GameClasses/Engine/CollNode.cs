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
    private HitMaterialEnum hitMaterial;
    private Vector2 halfSize;
    private float radius;
    private Vector2 endOffset;      // line end from the node position, in node space

    // World placement, refreshed by UpdateDraw.
    private float drawAngle;
    private Vector2 drawScale = Vector2.One;

    internal CollNode() : base("CollNode")
    {
    }

    public Style CollStyle { get { return collStyle; } }
    public int HitFlags { get { return hitFlags; } }
    public HitMaterialEnum HitMaterial { get { return hitMaterial; } }

    public override Vector2 Pos
    {
        get { return BindJoint == null ? pos : DrawPos; }
        set { pos = value; }
    }

    public override float Angle
    {
        get { return BindJoint == null ? angle : drawAngle; }
        set { angle = value; }
    }

    public override Vector2 Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    public Vector2 EndPos { get { return DrawPos + CollHelp.Rotate(endOffset * drawScale, drawAngle); } }
    public Vector2 HalfSize { get { return new Vector2(HalfSizeX, HalfSizeY); } }
    public float HalfSizeX { get { return halfSize.X * Math.Abs(drawScale.X); } }
    public float HalfSizeY { get { return halfSize.Y * Math.Abs(drawScale.Y); } }
    public float Radius { get { return radius * Math.Max(Math.Abs(drawScale.X), Math.Abs(drawScale.Y)); } }

    /// <summary>
    /// Places the node in the world from its joint (or from its own values when free).
    /// </summary>
    private void UpdateDraw()
    {
        Joint joint = BindJoint;
        if (joint == null)
        {
            DrawPos = pos;
            drawAngle = angle;
            drawScale = scale;
        }
        else
        {
            Vector2 jointScale = joint.drawInfo.scale;
            DrawPos = joint.DrawPos + CollHelp.Rotate(pos * jointScale, joint.drawInfo.angle);
            drawAngle = joint.drawInfo.angle + angle;
            drawScale = jointScale * scale;
        }
    }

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

    // Binds to the joint of that id in the node's scene (-1: free).
    private void BindTo(int jointId)
    {
        if (jointId >= 0) throw new NotImplementedException("6");
    }

    internal void Rebind()
    {
        BindTo(BindJointId);
    }

    /// <summary>
    /// One line each: id, bound joint id (-1 free), style, hit flags, material, position x and y,
    /// angle, scale x and y, half size x and y, radius, line end x and y (from the position).
    /// </summary>
    internal void Save(Stream fs)
    {
        AddTextLine(fs, id.ToString());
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
    /// Reads what Save writes; the node must already be in its group.
    /// </summary>
    internal void Load(ByteArray sr)
    {
        id = ReadInt(sr);
        int jointId = ReadInt(sr);
        collStyle = (Style)ReadInt(sr);
        hitFlags = ReadInt(sr);
        hitMaterial = (HitMaterialEnum)ReadInt(sr);
        pos = new Vector2(ReadFloat(sr), ReadFloat(sr));
        angle = ReadFloat(sr);
        scale = new Vector2(ReadFloat(sr), ReadFloat(sr));
        halfSize = new Vector2(ReadFloat(sr), ReadFloat(sr));
        radius = ReadFloat(sr);
        endOffset = new Vector2(ReadFloat(sr), ReadFloat(sr));
        BindTo(jointId);
        UpdateDraw();
    }

    /// <summary>
    /// Takes the source's shape, flags and placement; binds to the joint of the same id in this
    /// node's own scene.
    /// </summary>
    internal void Copy(CollNode source)
    {
        id = source.id;
        collStyle = source.collStyle;
        hitFlags = source.hitFlags;
        hitMaterial = source.hitMaterial;
        pos = source.pos;
        angle = source.angle;
        scale = source.scale;
        halfSize = source.halfSize;
        radius = source.radius;
        endOffset = source.endOffset;
        BindTo(source.BindJointId);
        UpdateDraw();
    }

    internal void DebugDrawShape(DebugDraw ddraw, Vector3 color)
    {
        UpdateDraw();
        if (collStyle == Style.LINE)
        {
            Vector2 end = EndPos;
            ddraw.DrawLine(DrawPos, end, color);
            ddraw.DrawNormal((DrawPos + end) * 0.5f, LineNormal(DrawPos, end), 10, color);
        }
        else if (collStyle == Style.RECTANGLE)
        {
            ddraw.DrawRect(DrawPos, HalfSizeX, HalfSizeY, drawAngle, color);
        }
        else if (collStyle == Style.CIRCLE)
        {
            ddraw.DrawCircle(DrawPos, Radius, color);
        }
    }

    public void GatherExtents(CollExtents extents, int threadIndex)
    {
        UpdateDraw();
        if (collStyle == Style.LINE)
        {
            extents.Add(DrawPos);
            extents.Add(EndPos);
        }
        else if (collStyle == Style.RECTANGLE)
        {
            Vector2 half = HalfSize;
            extents.Add(DrawPos + CollHelp.Rotate(half, drawAngle));
            extents.Add(DrawPos - CollHelp.Rotate(half, drawAngle));
            half.X = -half.X;
            extents.Add(DrawPos + CollHelp.Rotate(half, drawAngle));
            extents.Add(DrawPos - CollHelp.Rotate(half, drawAngle));
        }
        else if (collStyle == Style.CIRCLE)
        {
            Vector2 r = new Vector2(Radius);
            extents.Add(DrawPos - r);
            extents.Add(DrawPos + r);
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
        UpdateDraw();
        float t;
        Vector2 hitPos, normal;
        bool startInside, endInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = DrawPos;
            Vector2 b = EndPos;
            if (!CollHelp.LineLine(startPos, endPos, a, b, out t, out hitPos))
            {
                return false;
            }
            normal = LineNormal(a, b);
            startInside = Vector2.Dot(startPos - a, normal) < 0;
            endInside = !startInside;
            if (startInside)
            {
                normal = -normal;
            }
        }
        else if (collStyle == Style.RECTANGLE)
        {
            if (!CollHelp.LineBox(startPos, endPos, DrawPos, HalfSize, drawAngle, out t, out hitPos, out normal, out startInside, out endInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            if (!CollHelp.LineCircle(startPos, endPos, DrawPos, Radius, out t, out hitPos, out normal, out startInside, out endInside))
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
        UpdateDraw();
        Vector2 hitPos, normal;
        bool centerInside, allInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = DrawPos;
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
            if (!CollHelp.BoxBox(rectPos, rectHalfSize, rectAngle, DrawPos, HalfSize, drawAngle, out hitPos, out normal, out centerInside, out allInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            Vector2 boxPoint, boxNormal;
            bool circInside, circAllInside;
            float r = Radius;
            if (!CollHelp.CircleBox(DrawPos, r, rectPos, rectHalfSize, rectAngle, out boxPoint, out boxNormal, out circInside, out circAllInside))
            {
                return false;
            }
            Vector2 toward = boxPoint - DrawPos;
            float dist = toward.Length();
            normal = dist > 0 ? toward / dist : -boxNormal;
            hitPos = DrawPos + normal * Math.Min(r, dist);
            centerInside = Vector2.Distance(rectPos, DrawPos) <= r;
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
        UpdateDraw();
        Vector2 hitPos, normal;
        bool centerInside, allInside;
        if (collStyle == Style.LINE)
        {
            Vector2 a = DrawPos;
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
            if (!CollHelp.CircleBox(circPos, radius, DrawPos, HalfSize, drawAngle, out hitPos, out normal, out centerInside, out allInside))
            {
                return false;
            }
        }
        else if (collStyle == Style.CIRCLE)
        {
            float r = Radius;
            Vector2 toward = circPos - DrawPos;
            float dist = toward.Length();
            if (dist > r + radius)
            {
                return false;
            }
            normal = dist > 0 ? toward / dist : Vector2.UnitY;
            hitPos = DrawPos + normal * Math.Min(r, dist);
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
