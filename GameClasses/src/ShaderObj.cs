/*
 * Level-editor object drawn through the fxdecallist node, with a magnitude the editor can set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass] 
public class ShaderObj : GameObj
{
    /// <summary>
    /// Stays at 1 unless the editor sets it.
    /// </summary>
    protected float magnitude = 1;
    [LevEditFloat]
    public float Magnitude
    {
        get { return magnitude; }
        set { magnitude = value; }
    }

    public ShaderObj()
    {
        drawNodeName = "fxdecallist";
    }

}
