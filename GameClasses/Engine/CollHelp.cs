/*
 * Shape tests with no shared state. The public hit methods run one primitive (LineBox, BoxBox or
 * CircleBox) and, on a hit, copy its result into the CollHit through Fill. The box primitives
 * rotate the query by the negative box angle into box space, test it against the axis-aligned half
 * size there, and rotate the hit point and normal back to world space.
 */
using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Shape tests shared by the collision nodes and GameObj.HitTest's extents test. Angles turn
/// counter-clockwise (MathHelp.AngToVector); normals point from the tested shape toward the query.
/// </summary>
public static class CollHelp
{
    /// <summary>
    /// allInside is set only when both ends are inside the box; allOutside is set when neither end
    /// is, even though the line then crosses the box.
    /// </summary>
    public static bool LineRectHit(Vector2 lineStart, Vector2 lineEnd, Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, bool fullInfo, CollHit collHit, int threadIndex)
    {
        float t;
        Vector2 pos, normal;
        bool startInside, endInside;
        if (!LineBox(lineStart, lineEnd, rectPos, rectHalfSize, rectAngle, out t, out pos, out normal, out startInside, out endInside))
        {
            return false;
        }
        Fill(collHit, t, pos, normal, startInside, startInside && endInside, !startInside && !endInside);
        return true;
    }

    /// <summary>
    /// Box 1 is the query. t is the distance from its centre to the nearest point of box 2, so it
    /// is 0 when that centre lies inside box 2.
    /// </summary>
    public static bool RectRectHit(Vector2 pos1, Vector2 halfSize1, float angle1, Vector2 pos2, Vector2 halfSize2, float angle2, bool fullInfo, CollHit collHit, int threadIndex)
    {
        Vector2 pos, normal;
        bool centerInside, allInside;
        if (!BoxBox(pos1, halfSize1, angle1, pos2, halfSize2, angle2, out pos, out normal, out centerInside, out allInside))
        {
            return false;
        }
        Fill(collHit, Vector2.Distance(pos1, pos), pos, normal, centerInside, allInside, !centerInside);
        return true;
    }

    /// <summary>
    /// Axis-aligned form: both angles are 0, so Rotate skips its trigonometry.
    /// </summary>
    public static bool RectRectHit(Vector2 pos1, Vector2 halfSize1, Vector2 pos2, Vector2 halfSize2, bool fullInfo, CollHit collHit)
    {
        return RectRectHit(pos1, halfSize1, 0, pos2, halfSize2, 0, fullInfo, collHit, 0);
    }

    /// <summary>
    /// The circle is the query. When its centre is inside the box, pos is that centre, so t is 0.
    /// </summary>
    public static bool RectCircleHit(Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, Vector2 circPos, float radius, bool fullInfo, CollHit collHit, int threadIndex)
    {
        Vector2 pos, normal;
        bool centerInside, allInside;
        if (!CircleBox(circPos, radius, rectPos, rectHalfSize, rectAngle, out pos, out normal, out centerInside, out allInside))
        {
            return false;
        }
        Fill(collHit, Vector2.Distance(circPos, pos), pos, normal, centerInside, allInside, !centerInside);
        return true;
    }

    /// <summary>
    /// Overwrites whatever the CollHit held, with no closer-hit check. gameObj and collNode are
    /// left as they were.
    /// </summary>
    private static void Fill(CollHit collHit, float t, Vector2 pos, Vector2 normal, bool startInside, bool allInside, bool allOutside)
    {
        collHit.hit = true;
        collHit.t = t;
        collHit.pos = pos;
        collHit.normal = normal;
        collHit.startInside = startInside;
        collHit.allInside = allInside;
        collHit.allOutside = allOutside;
    }

    /// <summary>
    /// Counter-clockwise turn: (1,0) turned by pi/2 gives (0,1). An angle of exactly 0 returns v
    /// unchanged.
    /// </summary>
    internal static Vector2 Rotate(Vector2 v, float angle)
    {
        if (angle == 0)
        {
            return v;
        }
        float c = (float)Math.Cos(angle);
        float s = (float)Math.Sin(angle);
        return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
    }

    /// <summary>
    /// Bounds are inclusive, so a point on an edge counts as inside.
    /// </summary>
    private static bool InBox(Vector2 p, Vector2 half)
    {
        return Math.Abs(p.X) <= half.X && Math.Abs(p.Y) <= half.Y;
    }

    // Normal of the box side nearest to a point inside the box (box space).
    private static Vector2 NearestSide(Vector2 p, Vector2 half)
    {
        // Picks the axis whose side is closer, and ties go to Y. Example: half (10,5) and p (8,1)
        // leave a gap of 2 on X and 4 on Y, so the result is +X.
        if (half.X - Math.Abs(p.X) < half.Y - Math.Abs(p.Y))
        {
            return p.X < 0 ? -Vector2.UnitX : Vector2.UnitX;
        }
        return p.Y < 0 ? -Vector2.UnitY : Vector2.UnitY;
    }

    /// <summary>
    /// A zero-length vector has no direction, so the caller's fallback is used.
    /// </summary>
    private static Vector2 Direction(Vector2 v, Vector2 fallback)
    {
        float len = v.Length();
        return len > 0 ? v / len : fallback;
    }

    /// <summary>
    /// Line against an oriented box. t is where the line enters (0 when it starts inside, pos then
    /// being the start and the normal that of the nearest side); the normal faces the start.
    /// </summary>
    internal static bool LineBox(Vector2 start, Vector2 end, Vector2 boxPos, Vector2 half, float boxAngle,
        out float t, out Vector2 pos, out Vector2 normal, out bool startInside, out bool endInside)
    {
        Vector2 s = Rotate(start - boxPos, -boxAngle);
        Vector2 e = Rotate(end - boxPos, -boxAngle);
        startInside = InBox(s, half);
        endInside = InBox(e, half);
        t = 0;
        pos = start;
        normal = Vector2.Zero;
        // A start inside the box returns at once with t 0 and pos at the start; the slab test
        // below assumes an outside start.
        if (startInside)
        {
            normal = Rotate(NearestSide(s, half), boxAngle);
            return true;
        }
        // Slab clipping. tMin and tMax start at 0 and 1 so the segment never extends past its
        // ends.
        Vector2 d = e - s;
        float tMin = 0;
        float tMax = 1;
        Vector2 side = Vector2.Zero;
        for (int axis = 0; axis < 2; axis++)
        {
            float sa = axis == 0 ? s.X : s.Y;
            float da = axis == 0 ? d.X : d.Y;
            float ha = axis == 0 ? half.X : half.Y;
            Vector2 unit = axis == 0 ? Vector2.UnitX : Vector2.UnitY;
            // A line parallel to this axis either stays inside the slab for its whole length or
            // misses it.
            if (da == 0)
            {
                if (Math.Abs(sa) > ha)
                {
                    return false;
                }
                continue;
            }
            // Example: sa -20, da 40, ha 10 give t1 = 0.25 and t2 = 0.75. The line enters through
            // the -X side, whose normal faces the start.
            float t1 = (-ha - sa) / da;
            float t2 = (ha - sa) / da;
            Vector2 n = -unit;
            // A line moving toward -axis enters through the + side, so the entry normal flips.
            if (t1 > t2)
            {
                float swap = t1;
                t1 = t2;
                t2 = swap;
                n = unit;
            }
            // Only the latest entry across all slabs is the true entry, and it decides which side
            // the normal comes from.
            if (t1 > tMin)
            {
                tMin = t1;
                side = n;
            }
            // Empty overlap means no hit, including an entry later than t 1.
            tMax = Math.Min(tMax, t2);
            if (tMin > tMax)
            {
                return false;
            }
        }
        t = tMin;
        pos = start + (end - start) * t;
        normal = Rotate(side, boxAngle);
        return true;
    }

    /// <summary>
    /// Circle against an oriented box. pos is the point of the box nearest the circle centre (the
    /// centre itself when inside); the normal points from the box toward the circle.
    /// </summary>
    internal static bool CircleBox(Vector2 circPos, float radius, Vector2 boxPos, Vector2 half, float boxAngle,
        out Vector2 pos, out Vector2 normal, out bool centerInside, out bool allInside)
    {
        Vector2 c = Rotate(circPos - boxPos, -boxAngle);
        // Clamping the centre to the half size gives the nearest point of the box; inside the box,
        // that point is the centre itself.
        Vector2 q = Vector2.Clamp(c, -half, half);
        Vector2 diff = c - q;
        pos = Vector2.Zero;
        normal = Vector2.Zero;
        centerInside = InBox(c, half);
        allInside = Math.Abs(c.X) + radius <= half.X && Math.Abs(c.Y) + radius <= half.Y;
        // A distance of exactly radius still counts as a hit.
        if (diff.LengthSquared() > radius * radius)
        {
            return false;
        }
        // Outside the box, diff is nonzero, so it can be normalised safely.
        Vector2 side = centerInside ? NearestSide(c, half) : Vector2.Normalize(diff);
        pos = boxPos + Rotate(q, boxAngle);
        normal = Rotate(side, boxAngle);
        return true;
    }

    /// <summary>
    /// Box 1 (the query) against box 2 by separating axes. pos is the point of box 2 nearest the
    /// centre of box 1; the normal is the axis of least overlap, pointing from box 2 to box 1.
    /// </summary>
    internal static bool BoxBox(Vector2 pos1, Vector2 half1, float angle1, Vector2 pos2, Vector2 half2, float angle2,
        out Vector2 pos, out Vector2 normal, out bool centerInside, out bool allInside)
    {
        Vector2 x1 = Rotate(Vector2.UnitX, angle1);
        Vector2 y1 = Rotate(Vector2.UnitY, angle1);
        Vector2 x2 = Rotate(Vector2.UnitX, angle2);
        Vector2 y2 = Rotate(Vector2.UnitY, angle2);
        Vector2 between = pos1 - pos2;
        Vector2 local = Rotate(between, -angle2);
        pos = Vector2.Zero;
        normal = Vector2.Zero;
        centerInside = InBox(local, half2);
        allInside = true;
        float least = float.MaxValue;
        for (int i = 0; i < 4; i++)
        {
            Vector2 axis = i == 0 ? x1 : i == 1 ? y1 : i == 2 ? x2 : y2;
            // Each box's projected radius onto the tested axis. With two boxes, the four face axes
            // are enough for the separating-axis test.
            float r1 = half1.X * Math.Abs(Vector2.Dot(x1, axis)) + half1.Y * Math.Abs(Vector2.Dot(y1, axis));
            float r2 = half2.X * Math.Abs(Vector2.Dot(x2, axis)) + half2.Y * Math.Abs(Vector2.Dot(y2, axis));
            float dist = Vector2.Dot(between, axis);
            // A negative overlap on any axis separates the boxes. Touching, with an overlap of 0,
            // still hits.
            float overlap = r1 + r2 - Math.Abs(dist);
            if (overlap < 0)
            {
                allInside = false;
                return false;
            }
            // Box 1 counts as inside only if it lies within box 2's extent on all four axes.
            allInside &= Math.Abs(dist) + r1 <= r2;
            if (overlap < least)
            {
                least = overlap;
                // between points from box 2 to box 1, so the sign check turns the normal toward
                // box 1.
                normal = dist < 0 ? -axis : axis;
            }
        }
        pos = pos2 + Rotate(Vector2.Clamp(local, -half2, half2), angle2);
        return true;
    }

    /// <summary>
    /// Line against a circle. The normal points from the centre through pos; when the line starts
    /// inside, t is 0 and pos is the start.
    /// </summary>
    internal static bool LineCircle(Vector2 start, Vector2 end, Vector2 center, float radius,
        out float t, out Vector2 pos, out Vector2 normal, out bool startInside, out bool endInside)
    {
        // Solves |f + t d|² = r² as a t² + b t + c = 0.
        Vector2 f = start - center;
        Vector2 d = end - start;
        t = 0;
        pos = start;
        normal = Vector2.Zero;
        float c = f.LengthSquared() - radius * radius;
        startInside = c <= 0;
        endInside = Vector2.DistanceSquared(end, center) <= radius * radius;
        if (startInside)
        {
            // A start exactly at the centre has no direction, so UnitY is used.
            normal = Direction(f, Vector2.UnitY);
            return true;
        }
        float a = d.LengthSquared();
        float b = 2 * Vector2.Dot(f, d);
        float disc = b * b - 4 * a * c;
        // A zero-length line (a == 0) or a negative discriminant means no crossing.
        if (a == 0 || disc < 0)
        {
            return false;
        }
        // The smaller root is the entry. Example: start (-10,0), end (10,0), centre 0 and r 5 give
        // a 400, b -400, c 75 and sqrt(disc) 200, so t = 0.25 and pos = (-5,0).
        t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
        if (t < 0 || t > 1)
        {
            return false;
        }
        pos = start + d * t;
        normal = Direction(pos - center, Vector2.UnitY);
        return true;
    }

    /// <summary>
    /// Line against line. t is the fraction along the first line; parallel lines never hit.
    /// </summary>
    internal static bool LineLine(Vector2 start, Vector2 end, Vector2 a, Vector2 b, out float t, out Vector2 pos)
    {
        Vector2 r = end - start;
        Vector2 q = b - a;
        // Parallel or zero-length segments give a zero cross product.
        float denom = Cross(r, q);
        t = 0;
        pos = start;
        if (denom == 0)
        {
            return false;
        }
        Vector2 sa = a - start;
        // Example: start (0,0), end (10,0), a (5,-5), b (5,5) give denom 100 and t = u = 0.5, so
        // pos = (5,0).
        t = Cross(sa, q) / denom;
        float u = Cross(sa, r) / denom;
        // Both fractions must lie within their segments, and the ends are inclusive.
        if (t < 0 || t > 1 || u < 0 || u > 1)
        {
            return false;
        }
        pos = start + r * t;
        return true;
    }

    /// <summary>
    /// Point of the line a-b nearest to p.
    /// </summary>
    internal static Vector2 NearestOnLine(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lenSq = ab.LengthSquared();
        // A zero-length segment is a single point.
        if (lenSq == 0)
        {
            return a;
        }
        // Clamping u to 0..1 keeps the result on the segment, not on the infinite line.
        float u = MathHelper.Clamp(Vector2.Dot(p - a, ab) / lenSq, 0, 1);
        return a + ab * u;
    }

    /// <summary>
    /// The z part of the 3D cross product; its sign tells which side of v w lies on.
    /// </summary>
    private static float Cross(Vector2 v, Vector2 w)
    {
        return v.X * w.Y - v.Y * w.X;
    }
}
