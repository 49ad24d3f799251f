using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Axis-aligned box around an object's collision nodes, grown by CollNode.GatherExtents after
/// Reset. Empty, it reads as a zero box at the origin.
/// </summary>
public class CollExtents
{
    private Vector2 min;
    private Vector2 max;
    private bool empty = true;

    public CollExtents()
    {
    }

    public void Reset()
    {
        empty = true;
        min = Vector2.Zero;
        max = Vector2.Zero;
    }

    public void GetInfo(ref Vector2 centerPos, ref Vector2 halfSize)
    {
        centerPos = (min + max) * 0.5f;
        halfSize = (max - min) * 0.5f;
    }

    internal void Add(Vector2 point)
    {
        if (empty)
        {
            min = point;
            max = point;
            empty = false;
        }
        else
        {
            min = Vector2.Min(min, point);
            max = Vector2.Max(max, point);
        }
    }
}
