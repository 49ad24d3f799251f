using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class LowObj {
    public int id;                                   // set from objIdNum in the ctor (inferred)
    public static int objIdNum;
    public static int[] loadDefaults = { 0, 1, 1, 1, 1, 1, 1, 0, 1, 0, -1 };   // int[] required; values proposed
    public LowObj() { }
    public virtual Vector2 Pos { get; set; }
    public virtual float Alpha { get; set; }
    public virtual void Update(FrameTime frameTime, int newThreadIndex) { throw new NotImplementedException("5"); }
    public virtual void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo) { throw new NotImplementedException("5"); }
    public virtual void PostDraw() { throw new NotImplementedException("5"); }
    public virtual void PostLoad() { throw new NotImplementedException("5"); }
    public virtual void PostUpdate(FrameTime frameTime) { throw new NotImplementedException("5"); }
    public virtual void Load(ByteArray sr, float version, ContentManager contentMan) { throw new NotImplementedException("5"); }
    public static int ReadInt(ByteArray sr) => throw new NotImplementedException("5");
    public static float ReadFloat(ByteArray sr) => throw new NotImplementedException("5");
    public static bool ReadBool(ByteArray sr) => throw new NotImplementedException("5");
    public static void ASSERT_LOW(bool condition, string message) { throw new NotImplementedException("5"); }
    // used unqualified (inherited) inside GameObj subclasses' QuickSave/QuickLoad:
    public static void AddTextLine(BinaryWriter fs, string line) { throw new NotImplementedException("5"); }
    public static bool ReadBool(BinaryReader sr) => throw new NotImplementedException("5");
    public static int ReadIntInternational(BinaryReader sr) => throw new NotImplementedException("5");
    public static float ReadFloatInternational(BinaryReader sr) => throw new NotImplementedException("5");
    public static bool ReadBoolInternational(BinaryReader sr) => throw new NotImplementedException("5");
}
