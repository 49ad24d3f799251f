using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// Editor-placeable volume with no behaviour of its own beyond Volume.
    /// </summary>
    [LevEditClass]
    public class DialogVolume:Volume
    {
        public DialogVolume()
        { }
    }
}
