using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class CollNode : AnimNode {
    // NOTE: all numeric values of the enums/constants below are placeholders; the sources give none.
    public enum Style { LINE, RECTANGLE, CIRCLE, ALL_NODES, Line = LINE, Rect = RECTANGLE, Circle = CIRCLE, All = ALL_NODES }
    public enum HitMaterialEnum { NONE, UNKNOWN, BLOOD, CHAIN, CONCRETE, Concrete = CONCRETE, DAMAGE_VOLUME, DIRT, ENEMY, FABRIC, FLESH, GroundSticky, LAVA, Lava = LAVA, Metal, PLASTIC, STICKY, STONE, Tangerine, WATER, WINDOW, WOOD }
    [Flags] public enum HitFlagsEnum { FLAME = 1, TAKE_DAMAGE_FULL = 2, THE_HERO = 4 }
    public enum HitFlag { JUMP_THROUGH = 1 }
    public enum HitFlagEnum : uint { BLOCKED_SHOT_BIT = 1, BOUNCE_SHOT_BIT = 2 }
    public enum FlagEnum { BOUNCE = 1 }
    public enum SURF_TYPES { FLOOR = 1, PASS_THROUGH = 2 }
    public const int ALL_ENEMY = 0, ALL_HERO = 0, ALL_HIT_FLAGS = -1, BARRIER = 0, COLL = 0, FENCE = 0, FRONT_BODY = 0,
                     HERO_MELEE_RECIEVE = 0, MOVE = 0, BULLET = 0, LIGHTNING = 0, SPIKE = 0, COSMETIC = 0, RAY = 0, PIERCE_DAMAGE = 0, OBSTACLE = 0, ONE_SIDED_PASSTHROUGH = 0, SOLID = 0, VULNERABLE = 0;
    public static Vector3 collNodeColor, defaultCollNodeColor;
    public int HitFlags { get; set; }
    public HitMaterialEnum HitMaterial { get; set; }
    public Style CollStyle { get; set; }
    public Vector2 EndPos { get { throw new NotImplementedException("6"); } }
    public Vector2 HalfSize { get { throw new NotImplementedException("6"); } }
    public float HalfSizeX { get { throw new NotImplementedException("6"); } }
    public float HalfSizeY { get { throw new NotImplementedException("6"); } }
    public float Radius { get { throw new NotImplementedException("6"); } }
    public void GatherExtents(CollExtents extents, int threadIndex) { throw new NotImplementedException("6"); }
    public bool LineColl(Vector2 startPos, Vector2 endPos, bool fullInfo, CollHit collHit) => throw new NotImplementedException("6");
    public bool RectColl(Vector2 rectPos, Vector2 rectHalfSize, float rectAngle, bool fullInfo, CollHit collHit, int threadIndex) => throw new NotImplementedException("6");
    public bool CircleColl(Vector2 circPos, float radius, bool fullInfo, CollHit collHit) => throw new NotImplementedException("6");
}
