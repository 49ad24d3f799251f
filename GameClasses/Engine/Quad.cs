using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// A textured rectangle of a Mesh, drawn into LowGame.spriteBatch (which the caller has begun).
/// World Y points up; a point is drawn at the viewport centre plus (pos + the camera offset for
/// staticDepth / staticDepthY) times the zoom, Y flipped. Colours are premultiplied by alpha, as
/// in the game's batch (BlendState.AlphaBlend); the quad's blend is the destination factor
/// (InverseSourceAlpha: normal, One: additive).
/// Level drawing runs between SetEffectPassOn and SetEffectPassOff: there the quads own the batch
/// and restart it when the blend changes; PreDrawString / PostDrawString let other batches (text,
/// lines) draw in between, in order.
/// </summary>
public class Quad : AnimNode
{
    public static float staticDepth = 1;
    public static float staticDepthY = 1;
    public static float aspectRatio;
    public static Vector2 graphicsSize;
    // One white texel, drawn by quads that have no texture.
    public static Texture2D staticTexture;
    public static Blend defaultNonSetBlend = (Blend)(-1);

    internal int textureIndex = -1;
    internal Texture2D texture;
    internal Blend blend = Blend.InverseSourceAlpha;
    internal Vector2 halfSize;
    internal Vector2 uvStart = Vector2.Zero;
    internal Vector2 uvEnd = Vector2.One;

    static bool passOn;
    static bool stringMode;
    static Blend passBlend;
    static Dictionary<Blend, BlendState> blendStates = new Dictionary<Blend, BlendState>();

    public Quad(string nodeName) : base(nodeName)
    {
    }

    internal void CopyValues(Quad source)
    {
        base.CopyValues(source);
        textureIndex = source.textureIndex;
        texture = source.texture;
        blend = source.blend;
        halfSize = source.halfSize;
        uvStart = source.uvStart;
        uvEnd = source.uvEnd;
    }

    static BlendState StateFor(Blend destBlend)
    {
        BlendState state;
        lock (blendStates)
        {
            if (!blendStates.TryGetValue(destBlend, out state))
            {
                state = new BlendState();
                state.ColorSourceBlend = Blend.One;
                state.AlphaSourceBlend = Blend.One;
                state.ColorDestinationBlend = destBlend;
                state.AlphaDestinationBlend = destBlend;
                blendStates[destBlend] = state;
            }
        }
        return state;
    }

    public static void SetEffectPassOn(GraphicsDeviceManager graphics)
    {
        // The frame's batch is open with the game's settings; the quads take it over.
        LowGame.spriteBatch.End();
        passBlend = Blend.InverseSourceAlpha;
        LowGame.spriteBatch.Begin(SpriteSortMode.Deferred, StateFor(passBlend));
        passOn = true;
        stringMode = false;
    }

    public static void SetEffectPassOff(GraphicsDeviceManager graphics)
    {
        if (!stringMode)
        {
            LowGame.spriteBatch.End();
        }
        passOn = false;
        stringMode = false;
        LowGame.SpriteBatchBegin();
    }

    /// <summary>
    /// Flushes the quads drawn so far, so text or lines drawn by their own batch go on top.
    /// </summary>
    public static void PreDrawString(GraphicsDeviceManager graphics)
    {
        if (passOn && !stringMode)
        {
            LowGame.spriteBatch.End();
            stringMode = true;
        }
    }

    public static void PostDrawString(GraphicsDeviceManager graphics)
    {
        if (passOn && stringMode)
        {
            LowGame.spriteBatch.Begin(SpriteSortMode.Deferred, StateFor(passBlend));
            stringMode = false;
        }
    }

    /// <summary>
    /// Drops what was made for the old device mode; it is made again at the next draw.
    /// </summary>
    public static void ResetGraphics()
    {
        staticTexture = null;
        lock (blendStates)
        {
            blendStates.Clear();
        }
    }

    internal static Color DrawColor(Vector3 tint, float alpha)
    {
        Vector3 color = Vector3.Clamp(tint, Vector3.Zero, Vector3.One);
        float clampedAlpha = MathHelper.Clamp(alpha, 0.0f, 1.0f);
        return new Color(color.X * clampedAlpha, color.Y * clampedAlpha, color.Z * clampedAlpha, clampedAlpha);
    }

    internal static Vector2 ScreenPos(Vector2 worldPos, CamInfo camInfo, Viewport viewport)
    {
        Vector2 rel = (worldPos + DepthMod(camInfo.Pos, staticDepth, staticDepthY)) * camInfo.Zoom;
        return new Vector2(0.5f * viewport.Width + rel.X, 0.5f * viewport.Height - rel.Y);
    }

    /// <summary>
    /// The four corners where the quad is drawn, in the world.
    /// </summary>
    internal void GetCorners(Vector2[] corners)
    {
        Vector2 ax = Rotate(new Vector2(halfSize.X * drawScale.X, 0.0f), drawAngle);
        Vector2 ay = Rotate(new Vector2(0.0f, halfSize.Y * drawScale.Y), drawAngle);
        corners[0] = drawPos - ax - ay;
        corners[1] = drawPos + ax - ay;
        corners[2] = drawPos + ax + ay;
        corners[3] = drawPos - ax + ay;
    }

    internal Vector2 DrawHalfSize
    {
        get { return new Vector2(Math.Abs(halfSize.X * drawScale.X), Math.Abs(halfSize.Y * drawScale.Y)); }
    }

    internal float DrawAngleValue
    {
        get { return drawAngle; }
    }

    public override void Draw(GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        Place();

        SpriteBatch batch = LowGame.spriteBatch;
        if (passOn && !stringMode && blend != passBlend)
        {
            batch.End();
            passBlend = blend;
            batch.Begin(SpriteSortMode.Deferred, StateFor(passBlend));
        }

        Texture2D drawTexture = texture;
        if (drawTexture == null)
        {
            if (staticTexture == null)
            {
                staticTexture = new Texture2D(batch.GraphicsDevice, 1, 1);
                staticTexture.SetData(new Color[] { Color.White });
            }
            drawTexture = staticTexture;
        }

        Rectangle source = new Rectangle(
            (int)(uvStart.X * drawTexture.Width),
            (int)(uvStart.Y * drawTexture.Height),
            Math.Max(1, (int)((uvEnd.X - uvStart.X) * drawTexture.Width)),
            Math.Max(1, (int)((uvEnd.Y - uvStart.Y) * drawTexture.Height)));

        // The texture's u axis lies along the quad's x axis and v (down) along its -y axis; both
        // go to screen space (Y down), where their lengths are the drawn size.
        float zoom = camInfo.Zoom;
        Vector2 ax = Rotate(new Vector2(drawScale.X, 0.0f), drawAngle);
        Vector2 ay = Rotate(new Vector2(0.0f, drawScale.Y), drawAngle);
        Vector2 u = new Vector2(ax.X, -ax.Y) * zoom;
        Vector2 v = new Vector2(-ay.X, ay.Y) * zoom;
        float rotation = (float)Math.Atan2(u.Y, u.X);
        Vector2 down = new Vector2(-(float)Math.Sin(rotation), (float)Math.Cos(rotation));
        SpriteEffects effects = Vector2.Dot(v, down) < 0.0f ? SpriteEffects.FlipVertically : SpriteEffects.None;

        Vector2 size = new Vector2(2.0f * halfSize.X * u.Length(), 2.0f * halfSize.Y * v.Length());

        batch.Draw(
            drawTexture,
            ScreenPos(drawPos, camInfo, batch.GraphicsDevice.Viewport),
            source,
            DrawColor(drawTint, drawAlpha),
            rotation,
            new Vector2(0.5f * source.Width, 0.5f * source.Height),
            new Vector2(size.X / source.Width, size.Y / source.Height),
            effects,
            0.0f);
    }
}
