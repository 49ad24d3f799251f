using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Root of Level and GameObj: an id from the global counter, the overridable object steps, and
/// the text-line readers that the loaders and quick saves call (the same lines AnimNode reads).
/// </summary>
public class LowObj
{
    public int id;
    public static int objIdNum;

    /// <summary>
    /// What GameObj.Load uses for a field the file leaves out: [0] Angle, [1] ScaleX, [2] ScaleY,
    /// [3] Red, [4] Green, [5] Blue, [6] Alpha, [7] Depth, [8] DepthY, [9] HitFlagsOverride,
    /// [10] DifficultyFlags (every difficulty, so a left-out flag never drops the object).
    /// </summary>
    public static int[] loadDefaults = { 0, 1, 1, 1, 1, 1, 1, 0, 1, 0, MidGame.ALL_DIFFICULTIES };

    public LowObj()
    {
        id = objIdNum++;
    }

    public virtual Vector2 Pos { get; set; }

    public virtual float Alpha { get; set; }

    // The steps below are hooks: an object at this level has nothing to update, draw or load,
    // and GameObj and Level subclasses put their own work in them.
    public virtual void Update(FrameTime frameTime, int newThreadIndex)
    {
    }

    public virtual void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
    }

    public virtual void PostDraw()
    {
    }

    public virtual void PostLoad()
    {
    }

    public virtual void PostUpdate(FrameTime frameTime)
    {
    }

    public virtual void Load(ByteArray sr, float version, ContentManager contentMan)
    {
    }

    public static int ReadInt(ByteArray sr)
    {
        return AnimNode.ReadInt(sr);
    }

    public static float ReadFloat(ByteArray sr)
    {
        return AnimNode.ReadFloat(sr);
    }

    public static bool ReadBool(ByteArray sr)
    {
        return AnimNode.ReadBool(sr);
    }

    /// <summary>
    /// Writes the message to the console and the error file, then throws.
    /// </summary>
    public static void ASSERT_LOW(bool condition, string message)
    {
        if (!condition)
        {
            string fullError = "\nError: " + message + "\nStack: " + Environment.StackTrace;
            Console.WriteLine(fullError);
            LowGame.SaveToErrorFile(fullError);
            throw new Exception(fullError);
        }
    }

    public static void AddTextLine(BinaryWriter fs, string line)
    {
        AnimNode.AddTextLine(fs, line);
    }

    public static bool ReadBool(BinaryReader sr)
    {
        return AnimNode.ReadBool(sr);
    }

    public static int ReadIntInternational(BinaryReader sr)
    {
        return AnimNode.ReadIntInternational(sr);
    }

    public static float ReadFloatInternational(BinaryReader sr)
    {
        return AnimNode.ReadFloatInternational(sr);
    }

    public static bool ReadBoolInternational(BinaryReader sr)
    {
        return AnimNode.ReadBoolInternational(sr);
    }
}
