/*
 * Draws one textured sprite through a SpriteBatch that all instances share. The texture is loaded
 * once, either through the content pipeline or straight from an image file. InitGraphics or
 * InitializeEffect must run before Draw, because Draw uses the shared batch. Each Draw rebuilds
 * the on-screen rectangle from position, half size, depth and camera, then submits it in its own
 * Begin/End pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.IO;

public class BEffect
{

    protected Vector2 pos = new Vector2(0f, 0f);
	private Vector2 origin = new Vector2(0, 0);
	protected float depth = 1;
	protected Vector2 halfSize = new Vector2(10f, 100);
	/// <summary>
	/// Shared by every instance, and each InitializeEffect call replaces it, so it holds whichever
	/// batch was created last.
	/// </summary>
	static SpriteBatch spriteBatch;
	protected Texture2D texture;
	protected int xDir = 1;
	protected int yDir = 1;
	public float alpha = 1f;
	public Vector3 color = Vector3.One;
	public float angle = 0;
	public static bool drawnOnce = false;
    public static bool beginEffectOn = false;
    public Texture2D Texture
    {
        get { return texture; }
        set { texture = value; }
    }
    public Vector2 Origin
    {
        get { return origin; }
        set { origin = value; }
    }
    public int Horiz //left-right
    {
        get { return xDir; }
        set { xDir = value; }
    }
    public int Vertical //up-down
    {
        get { return yDir; }
        set { yDir = value; }
    }
    public void ReloadTexture(GraphicsDeviceManager graphics, ContentManager Content, string newFilePath)
    {
        texture = null;
        LoadTexture(graphics, Content, newFilePath);
    }
    /// <summary>
    /// Loads only while no texture is held, so later calls keep the first texture; ReloadTexture
    /// nulls it first to force a new load. Without a ContentManager the path is read from disk as
    /// an image file.
    /// </summary>
    public void LoadTexture(GraphicsDeviceManager graphics, ContentManager contentMan, string newFilePath)
    {
        if( texture == null ){
			if (contentMan != null)
				texture = contentMan.Load<Texture2D>(newFilePath);
			else
				using (Stream stream = File.OpenRead(newFilePath))
					texture = Texture2D.FromStream(graphics.GraphicsDevice, stream);
		}
    }
    public void InitializeEffect(GraphicsDeviceManager graphics, ContentManager Content, string newFilePath, Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix)
    {
        spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
        LoadTexture(graphics, Content, newFilePath);
    }
    public void InitGraphics(GraphicsDeviceManager graphics, ContentManager Content, string newFilePath, Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix)
    {
        InitializeEffect(graphics, Content, newFilePath, worldMatrix, viewMatrix, projectionMatrix);
        // Primes the draw rectangle with no camera offset at zoom 1.
        SetVerts(Vector2.Zero, 1f);

    }
    Vector2 drawHalfSize;
    Vector2 drawPos;
    /// <summary>
    /// Turns X and Y by the angle whose cosine and sine are passed and keeps Z; with cos 0 and sin
    /// 1, (1, 0) becomes (0, 1).
    /// </summary>
    protected Vector3 Rotate(Vector3 vec, float cos, float sin)
    {
        return new Vector3(cos * vec.X - sin * vec.Y, sin * vec.X + cos * vec.Y, vec.Z);
    }
    protected Vector3 Scale(Vector3 vec, Vector2 ofsPos, float scale)
    {
        return new Vector3(scale * vec.X, scale * vec.Y, vec.Z);
    }
    /// <summary>
    /// The camera offset is scaled by depth, so depth 0.5 with offset (20, 0) moves the sprite 10
    /// pixels. halfSize is doubled to a full size and then zoomed, so (10, 100) at zoom 2 gives a
    /// 40 by 400 rectangle, while the position itself is not zoomed.
    /// </summary>
    public virtual void SetVerts(Vector2 ofsPos, float zoom)
    {
        ofsPos = ofsPos * depth;
        drawHalfSize = halfSize * 2;
        drawPos = pos + ofsPos;
        drawHalfSize *= zoom;
    }
    public Vector2 HalfSize
    {
        get { return halfSize; }
        set { halfSize = value; }
    }
    /// <summary>
    /// Needs a loaded texture; afterwards the drawn size at zoom 1 equals the texture's pixel size.
    /// </summary>
    public void SetSizeToTextureSize()
    {
        halfSize = new Vector2(0.5f * texture.Width, 0.5f * texture.Height);
    }
    public Vector2 Pos
    {
        get { return pos; }
        set { pos = value; }
    }
    public float Depth
    {
        get { return depth; }
        set { depth = value; }
    }
    public static void ResetGraphics(GraphicsDeviceManager graphics)
    {
    }
    public void Draw(GraphicsDeviceManager graphics, Vector2 camPos, float camZoom)
    {
        SetVerts(camPos, camZoom);

        // Each call opens and closes its own batch, so one sprite goes out per Begin/End. The
        // rectangle is truncated to whole pixels, and color and alpha combine into the tint.
        spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied);
        spriteBatch.Draw(texture, new Rectangle((int)drawPos.X, (int)drawPos.Y, (int)drawHalfSize.X, (int)drawHalfSize.Y), null, new Color(new Vector4(color, alpha)), angle, origin, SpriteEffects.None, 0);
        spriteBatch.End();
    }

}
