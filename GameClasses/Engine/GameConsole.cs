using System;
using Microsoft.Xna.Framework;

/// <summary>
/// The debug console's place, text color, font and background square, as SSMain sets it up.
/// </summary>
public class GameConsole
{
    public Vector2 pos;
    public Vector3 color;
    public BitmapFont font;
    public BEffect colorSquare;

    public GameConsole(Vector2 newPos, Vector3 newColor, BitmapFont newFont, BEffect newColorSquare)
    {
        pos = newPos;
        color = newColor;
        font = newFont;
        colorSquare = newColorSquare;
    }
}
