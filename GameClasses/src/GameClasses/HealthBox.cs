/*
 * Level-editor health pickup that sets its draw node, a give amount of 50, its scale and its
 * localized name on the health pickup base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class HealthBox : HealthPupBase
    {
        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            base.Initialize( newLevel, startPos, objName );
            drawNodeName = "hero\\healthpup4";
            giveAmount = 50;
            powerupScale = 0.45f;
            healthName = StringsMore.HealthBox;
        }
    }
}
