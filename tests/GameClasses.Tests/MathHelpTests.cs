/*
 * Checks MathHelp's helpers against hand-worked values: deceleration toward zero, angles wrapped
 * into 0 to 2π, and reflection off a normal.
 */
using Microsoft.Xna.Framework;
using Xunit;

public class MathHelpTests
{
    [Fact]
    public void DecelStopsAtZeroWithoutFlippingSign()
    {
        Assert.Equal(0f, MathHelp.Decel(5f, 2f, 3f));
        Assert.Equal(-1f, MathHelp.Decel(-4f, 1f, 3f));
    }

    [Fact]
    public void AnglesWrapIntoZeroToTwoPi()
    {
        // Straight down, (0,-1), is -π/2, which wraps to 3π/2.
        Assert.Equal(3 * MathHelper.PiOver2, MathHelp.VectorToAng(new Vector2(0, -1)), 4);
        Assert.Equal(System.Math.PI * 2 - 1, MathHelp.ConvertAngle(-1), 6);
        // From 6.2 toward 0.1 the short way crosses 2π, so the result must land just past zero.
        float turned = MathHelp.OrientJointAngle(6.2f, 0.1f, 1f, 0.01f, 0.2f);
        Assert.InRange(turned, 0f, 0.2f);
        Vector2 below = new Vector2((float)System.Math.Cos(3.0), (float)System.Math.Sin(3.0));
        Vector2 above = new Vector2((float)System.Math.Cos(3.3), (float)System.Math.Sin(3.3));
        Assert.Equal(0.3f, MathHelp.VectorAngDiff(below, above), 4);
    }

    [Fact]
    public void ReflectVectorBouncesOffNormal()
    {
        // Only the component along the normal flips, so y goes from -1 to 1.
        Assert.Equal(new Vector2(1, 1), MathHelp.ReflectVector(new Vector2(1, -1), new Vector2(0, 1)));
    }
}
