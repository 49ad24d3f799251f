/*
 * Sets up a level-editor backpack pickup, replacing the draw node and displayed name after the
 * base Initialize has done its own setup.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class BackpackBig : BackpackPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\backpackpup2";
            backpackName = GameClasses.StringsMore.BackpackBig;
        }
    }
}
