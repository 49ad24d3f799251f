using System;
using Microsoft.Xna.Framework;

/// <summary>
/// A line of text in a draw node, drawn centred on its place with LowGame.fonts[fontIndex].
/// </summary>
public class TextNode : AnimNode
{
    internal string text = "";
    internal int fontIndex;

    public TextNode(string nodeName) : base(nodeName)
    {
    }

    internal void CopyValues(TextNode source)
    {
        base.CopyValues(source);
        text = source.text;
        fontIndex = source.fontIndex;
    }

    public override void Draw(GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        Place();
        LowGame.fonts[fontIndex].DrawString(
            text,
            Quad.ScreenPos(drawPos, camInfo, graphics.GraphicsDevice.Viewport),
            Quad.DrawColor(drawTint, drawAlpha),
            -drawAngle,
            Math.Abs(drawScale.X) * camInfo.Zoom);
    }
}
