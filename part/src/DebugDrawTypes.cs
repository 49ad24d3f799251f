/*
 * Declares screen flags POS and ZOOM as distinct bits that can be combined; the class holds no
 * state and its constructor does nothing.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion


public class DebugDrawTypes
{
    public enum SCREENTYPE
    {
        POS = 0x01,
        ZOOM = 0x02,
    }

    public DebugDrawTypes()
    {

    }

}
