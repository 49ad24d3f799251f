/*
 * Describes one animation laid out as a grid on a SpriteSheet. The constructor checks that the
 * grid fits the texture, then adds each frame's source rectangle to the sheet under consecutive
 * indices taken from a counter shared by all instances. Drawing turns a local frame number into a
 * sheet index by adding dictStartIndex. The Draw overloads draw into a batch the caller has
 * already begun. DrawRefract begins and ends its own batch and needs LoadContent to have loaded
 * the static waterfall texture and refraction effect first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

public class SpriteAnimShared
{
    private SpriteSheet sheet;
    private int numFrames;
    /// <summary>
    /// First sheet index owned by this animation; local frame n is stored at dictStartIndex + n.
    /// </summary>
    private int dictStartIndex = 0;

    private bool looping = false;
    private int animIndex = 0;

    /// <summary>
    /// Next free sheet index, shared across all instances and sheets, so each animation gets its
    /// own range and the ranges never overlap.
    /// </summary>
    private static int currentDictIndex = 0;

    public static Effect refractionEffect;
    public static Texture2D waterfallTexture;

    public SpriteSheet SpriteSheetAccess
    {
        get
        {
            return this.sheet;
        }
    }

    public Rectangle SrcRect(int currentFrame)
    {
        return this.sheet[currentFrame + dictStartIndex];
    }

    public int NumFrames
    {
        get { return numFrames; }
    }

    public bool Looping
    {
        get { return looping; }
    }

    public int AnimIndex
    {
        get { return animIndex; }
        set { animIndex = value; }
    }

    public SpriteAnimShared(int newAnimIndex, bool newLooping, SpriteSheet spriteSheet,
        int frameWidth, int frameHeight, int padding, int rowEnd, int columnEnd,
        Point startFrame, int frames, float newTimePerFrame)
    {
        looping = newLooping;
        animIndex = newAnimIndex;

        // Throws before any counter or sheet changes when no sheet is given.
        if (spriteSheet == null)
        {
            throw new ArgumentNullException("spriteSheet");
        }

        // Calculate the actual size of the image we're considering, then
        // make sure the SpriteSheet is big enough to contain the area we're trying
        // to say is our source image.  Then, set up the basic class stuff.
        int totalImageHeight = (frameHeight + padding) * rowEnd - padding;
        // Padding counts only between columns; frameWidth 32, padding 2 and columnEnd 4 give 34 *
        // 4 - 2 = 134 pixels.
        int totalImageWidth = (frameWidth + padding) * columnEnd - padding;

        // A layout larger than the texture throws before anything is added to the sheet.
        if (totalImageWidth > spriteSheet.Texture.Width ||
            totalImageHeight > spriteSheet.Texture.Height)
        {
            throw new ArgumentException("The layout specified is too large for the SpriteSheet.");
        }

        sheet = spriteSheet;
        numFrames = frames;

        // Frames are numbered row by row; startFrame (1, 2) with columnEnd 4 starts at index 9.
        int totalStart = startFrame.Y * columnEnd + startFrame.X;
        int totalEnd = totalStart + numFrames;

        // This instance claims the next numFrames indices from the shared counter.
        dictStartIndex = currentDictIndex;

        // Collect the source rectangles for use later.
        for (int i = totalStart; i < numFrames + totalStart; i++)
        {
            // Calculate the column and row of this frame
            int column = i % columnEnd;
            // Index 9 with columnEnd 4 is column 1, row 2. A run that passes a row's end carries
            // on at the start of the next row.
            int row = i / columnEnd;

            // Determine the exact x and y so we can create the rectangle.
            int X = column * (frameWidth + padding);
            int Y = row * (frameHeight + padding);
            // Wraps Y into the checked image height.
            Y %= totalImageHeight;

            sheet.AddSourceSprite(currentDictIndex, new Rectangle(X, Y, frameWidth, frameHeight));
            currentDictIndex++;
        }
    }

    public static void LoadContent(ContentManager content)
    {
        // Loads only once, since the texture field stays set after the first call.
        if (waterfallTexture == null)
        {
            // Load the waterfall texture.
            waterfallTexture = content.Load<Texture2D>("waterfall");
            refractionEffect = content.Load<Effect>("refraction");
        }
    }

    private static Vector2 MoveInCircle(FrameTime frameTime, float speed)
    {
        // Gives a point on the unit circle. At speed 0.1 it goes round once every 2π / 0.1, about
        // 63 seconds of totalSeconds.
        double t = frameTime.totalSeconds * speed;
        float x = (float)Math.Cos(t);
        float y = (float)Math.Sin(t);
        return new Vector2(x, y);
    }

    public void DrawRefract(GraphicsDeviceManager graphics, int currentFrame, SpriteBatch spriteBatch, 
        Vector2 pos, float rotation, Vector2 origin, Vector2 scale, Color color, FrameTime frameTime)
    {
        // Immediate mode draws each sprite as it is submitted, so the effect pass applied after
        // Begin is in force for the Draw below. The caller must not have this batch already begun.
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

        // Now apply our effect.
        graphics.GraphicsDevice.Textures[1] = waterfallTexture;
        refractionEffect.Parameters["DisplacementScroll"].SetValue(MoveInCircle(frameTime, 0.1f));
        refractionEffect.CurrentTechnique.Passes[0].Apply();
  
        // Draw the waterfall.
        spriteBatch.Draw(sheet.Texture, pos, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, scale, SpriteEffects.None, 0f);

        spriteBatch.End();
    }

    public void Draw(SpriteBatch batch, int currentFrame, Vector2 pos, float rotation,
        Vector2 origin, Vector2 scale, Color color)
    {
        // The caller must have begun the batch; this only queues the frame's source rectangle from
        // the sheet.
        batch.Draw(sheet.Texture, pos, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, scale, SpriteEffects.None, 0f);
    }

    public void Draw(SpriteBatch batch, int currentFrame, Vector2 pos, float rotation,
       Vector2 origin, Vector2 scale, Color color, BlendState blendMode)
    {
        batch.Draw(sheet.Texture, pos, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, scale, SpriteEffects.None, 0f);
    }

    public void Draw(SpriteBatch batch, int currentFrame, Rectangle destRect, float rotation,
       Vector2 origin, Color color, BlendState blendMode)
    {
        batch.Draw(sheet.Texture, destRect, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, SpriteEffects.None, 0f);
    }

    public void Draw(SpriteBatch batch, int currentFrame, Vector2 pos, float rotation,
        Vector2 origin, Vector2 scale, Color color, SpriteEffects spriteEffects)
    {
        batch.Draw(sheet.Texture, pos, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, scale, spriteEffects, 0f);
    }

    public void DrawNoBeginEnd(SpriteBatch batch, int currentFrame, Vector2 pos, float rotation,
        Vector2 origin, Vector2 scale, Color color)
    {
        batch.Draw(sheet.Texture, pos, sheet[currentFrame + dictStartIndex], color, rotation,
            origin, scale, SpriteEffects.None, 0f);
    }
}
