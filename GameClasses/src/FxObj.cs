using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

// this is the object that the ManyList operates on.  It'll
// basically be a mediocre version of an GameObj.

public class FxObj : SpriteGameObj
{
    /// <summary>
    /// This is velocity in world units per step unit, and subclasses integrate it themselves.
    /// </summary>
    protected Vector2 vel = Vector2.Zero;
}
