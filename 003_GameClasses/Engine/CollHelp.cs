using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public static class CollHelp {
    public static bool LineRectHit(Vector2 lineStart, Vector2 lineEnd, Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, bool fullInfo, CollHit collHit, int threadIndex) => throw new NotImplementedException("6");
    public static bool RectRectHit(Vector2 pos1, Vector2 halfSize1, float angle1, Vector2 pos2, Vector2 halfSize2, float angle2, bool fullInfo, CollHit collHit, int threadIndex) => throw new NotImplementedException("6");
    public static bool RectRectHit(Vector2 pos1, Vector2 halfSize1, Vector2 pos2, Vector2 halfSize2, bool fullInfo, CollHit collHit) => throw new NotImplementedException("6");
    public static bool RectCircleHit(Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, Vector2 circPos, float radius, bool fullInfo, CollHit collHit, int threadIndex) => throw new NotImplementedException("6");
}
