/*
 * Editor-placeable grenade launcher ammo pickup that keeps the base setup, sets its model and
 * gives 10 ammo.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class GrenadeAmmoPup : AmmoPupBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {            
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "hero\\grenadeammopup";

            giveAmount = 10;
            gunType = StringsMore.GrenadeLauncher;
        }
    }
}
