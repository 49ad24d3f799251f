using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Result of a collision query. Each node test writes it only when its hit is closer (smaller t)
/// than the one already held: t is the fraction along the line for line queries, and the distance
/// from the query centre to the hit point for rectangle and circle queries.
/// </summary>
public class CollHit
{
    public bool hit;
    public GameObj gameObj;
    public CollNode collNode;
    public CollNode callerCollNode;
    public Vector2 pos;
    public Vector2 normal;
    public float t = float.MaxValue;
    public bool startInside;
    public bool allInside;
    public bool allOutside;

    public CollHit()
    {
    }

    public void Reset()
    {
        hit = false;
        gameObj = null;
        collNode = null;
        callerCollNode = null;
        pos = Vector2.Zero;
        normal = Vector2.Zero;
        t = float.MaxValue;
        startInside = false;
        allInside = false;
        allOutside = false;
    }
}
