using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class Quad : AnimNode {
    public static float staticDepth = 1, staticDepthY = 1, aspectRatio;
    public static Vector2 graphicsSize;
    public static Texture2D staticTexture;
    public static Blend defaultNonSetBlend = (Blend)(-1);                            // sentinel, value proposed
    public static void PreDrawString(GraphicsDeviceManager graphics) { throw new NotImplementedException("5"); }
    public static void PostDrawString(GraphicsDeviceManager graphics) { throw new NotImplementedException("5"); }
    public static void ResetGraphics() { throw new NotImplementedException("5"); }
    public static void SetEffectPassOn(GraphicsDeviceManager graphics) { throw new NotImplementedException("5"); }
    public static void SetEffectPassOff(GraphicsDeviceManager graphics) { throw new NotImplementedException("5"); }
}
