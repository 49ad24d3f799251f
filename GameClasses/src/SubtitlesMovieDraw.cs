using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Placeholder testStuff to give the ExportSubtitles stuff something to create in a test environment.
/// </summary>
public class SubtitlesMovieDraw : GameObj 
{

}
