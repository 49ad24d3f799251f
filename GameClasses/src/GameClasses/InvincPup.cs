/*
 * Sets up a level-editor pickup with the invincibility draw node, a give amount of one and its
 * pickup text, after the base setup runs.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class InvincPup : NewEquipPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\invincpup";
            giveAmount = 1;
            gotWhat = "Invincibility!";
        }
    }
}
