/*
 * Wraps a SpriteFont to measure text and to draw it plain, over a darker drop shadow, or over a
 * two-layer rim, all through one static SpriteBatch shared by every instance. InitSpriteBatch must
 * run with a GraphicsDevice before any draw call, and each draw method begins and ends its own
 * batch. The shorter overloads supply rotation 0, scale 1, an origin at half the measured size and
 * a back color at a quarter of each channel, then call the longest overload of their kind.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

/// <summary>
/// This is a more robust font class
/// </summary>
public class BitmapFont
{
    /// <summary>
    /// Height of the last non-empty string passed to MeasureString; it stays 1 until then, and
    /// MeasureStringSizes never changes it.
    /// </summary>
    float lineHeight = 1f;

    public float LineHeight
    {
        get { return lineHeight; }
    }

    /// <summary>
    /// This returns a single float, which is going to be MeasureString().X because usually only store
    /// width of the bmp, not including any height. This is designed in that the string is on one line only.
    /// (If you type \n it will just be a built-in char).
    /// </summary>
    /// <param name="checkText"></param>
    /// <returns></returns>
    public float MeasureString(string checkText)
    {
        Vector2 measure = font.MeasureString(checkText);
        // An empty string keeps the previous height, so LineHeight follows the most recent
        // non-empty measurement.
        if(checkText != "")
        {
            lineHeight = measure.Y;
        }
        return measure.X;
    }

    public Vector2 MeasureStringSizes(string checkText)
    {
        return font.MeasureString(checkText);
    }

    // This is the actual font instance
    SpriteFont font = null;

    public SpriteFont Font
    {
        get { return font; }
    }

    // Constructor
    public BitmapFont(SpriteFont newFont)
    {
        font = newFont;
    }

	/// <summary>
	/// Added to the screen position, so the shadow offset is in pixels and does not scale with the
	/// text.
	/// </summary>
	public static Vector2 defaultShadowOffset = new Vector2(2, 2);

    /// <summary>
    /// The rim pass sits at pos + whiteRimOffset + rimOffset, so with the defaults the rim color
    /// lands at (-5, 0) and the back color at (-4, 0), leaving one pixel of rim beyond the back
    /// layer.
    /// </summary>
    public static Vector2 whiteRimOffset = new Vector2(-1, 0);
    public static Vector2 defaultRimOffset = new Vector2(-4, 0);

    // Defaults to white so isn't affected by the text's color
    public static Color defaultRimColor = Color.White;

    /// <summary>
    /// Null until InitSpriteBatch runs; later calls, even with another device, keep the first
    /// batch.
    /// </summary>
    static SpriteBatch fontSpriteBatch = null;

    public static void InitSpriteBatch(GraphicsDevice graphics)
    {
        if (fontSpriteBatch == null)
        {
            fontSpriteBatch = new SpriteBatch(graphics);
        }
    }

    public void DrawString(string text, Vector2 pos, Color color, float angle, float scale)
    {
        // Required to allow proper centering on odds or evens
        Vector2 origin = 0.5f * font.MeasureString(text);
        // Truncation keeps the origin on whole pixels: a 41 x 20 string gives (20.5, 10), then
        // (20, 10).
        origin = new Vector2((int)origin.X, (int)origin.Y);
        DrawString(text, pos, color, angle, scale, origin);
    }


    public void DrawString(string text, Vector2 pos, Color color, float angle, float scale, Vector2 origin)
    {
		// Begin without arguments draws in call order, so the 0.5 layer depth does not decide
		// overlap and later draws cover earlier ones.
		fontSpriteBatch.Begin();
		fontSpriteBatch.DrawString(font, text, pos, color, angle, origin, scale, SpriteEffects.None, 0.5f);
		fontSpriteBatch.End();
    }

    public void DrawString(string text, Vector2 pos, Color color)
    {
        DrawString(text, pos, color, 0f, 1f);
    }

    public void DrawStringShadowed(string text, Vector2 pos, Color color, Color backColor,
                                    float angle, float scale, Vector2 origin, Vector2 shadowOffset)
    {
        fontSpriteBatch.Begin();
        fontSpriteBatch.DrawString(font, text, pos + shadowOffset, backColor, angle, origin, scale, SpriteEffects.None, 0.5f);
        fontSpriteBatch.DrawString(font, text, pos, color, angle, origin, scale, SpriteEffects.None, 0.5f);
        fontSpriteBatch.End();
    }

    public void DrawStringShadowed(string text, Vector2 pos, Color color, float angle, float scale, Vector2 origin)
    {
        Color backColor;
        if (color.A != 255) // See if alpha
        {
			// The shadow quarters each channel and keeps the text's alpha, so (200, 100, 40, 128)
			// becomes (50, 25, 10, 128); opaque text gets an opaque shadow.
			backColor = new Color((byte)(color.R / 4), (byte)(color.G / 4), (byte)(color.B / 4), (int)color.A);
        }
        else
        {
			backColor = new Color((byte)(color.R / 4), (byte)(color.G / 4), (byte)(color.B / 4));
        }

        DrawStringShadowed(text, pos, color, backColor, angle, scale, origin, defaultShadowOffset);
    }

    public void DrawStringShadowed(string text, Vector2 pos, Color color, float angle, float scale)
    {
        // Unlike the plain DrawString overload, this origin is not truncated to whole pixels.
        DrawStringShadowed(text, pos, color, angle, scale, 0.5f * font.MeasureString(text));
    }

    public void DrawStringShadowed(string text, Vector2 pos, Color color)
    {
        DrawStringShadowed(text, pos, color, 0f, 1f);
    }


	// Uses extra whiteRimOffset so we can get the white rim all around
	public void DrawStringRimmed(string text, Vector2 pos, Color color, Color backColor,
									float angle, float scale, Vector2 origin, Vector2 rimOffset)
	{
		fontSpriteBatch.Begin();
        Color rimColor = defaultRimColor;
        Color pickRimColor;
        if (color.A != 255) // See if alpha
        {
            // The rim takes the text's alpha, so a translucent string has an equally translucent
            // rim.
            pickRimColor = new Color((byte)rimColor.R, (byte)rimColor.G, (byte)rimColor.B, (int)color.A);
        }
        else
        {
            pickRimColor = new Color((byte)rimColor.R, (byte)rimColor.G, (byte)rimColor.B);
        }
		// Drawn back to front: rim first, then the back color, then the text on top.
		fontSpriteBatch.DrawString(font, text, pos + whiteRimOffset + rimOffset, pickRimColor, angle, origin, scale, SpriteEffects.None, 0.5f);
		fontSpriteBatch.DrawString(font, text, pos + rimOffset, backColor, angle, origin, scale, SpriteEffects.None, 0.5f);
		fontSpriteBatch.DrawString(font, text, pos, color, angle, origin, scale, SpriteEffects.None, 0.5f);
		fontSpriteBatch.End();
	}

	public void DrawStringRimmed(string text, Vector2 pos, Color color, float angle, float scale, Vector2 origin)
	{
		Color backColor;
        if (color.A != 255) // See if alpha
        {
            backColor = new Color((byte)(color.R / 4), (byte)(color.G / 4), (byte)(color.B / 4), (int)color.A);
        }
        else
        {
            backColor = new Color((byte)(color.R / 4), (byte)(color.G / 4), (byte)(color.B / 4));
        }
        DrawStringRimmed(text, pos, color, backColor, angle, scale, origin, defaultRimOffset);
	}

	public void DrawStringRimmed(string text, Vector2 pos, Color color, float angle, float scale)
	{
		DrawStringRimmed(text, pos, color, angle, scale, 0.5f * font.MeasureString(text));
	}

	public void DrawStringRimmed(string text, Vector2 pos, Color color)
	{
		DrawStringRimmed(text, pos, color, 0f, 1f);
	}
}
