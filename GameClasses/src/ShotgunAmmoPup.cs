/*
 * A shotgun ammo pickup marked LevEditClass that grants 20 rounds for the shotgun gun type.
 */
using Microsoft.Xna.Framework;
using GameClasses;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class ShotgunAmmoPup : AmmoPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        // The base runs first so these values replace its own.
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = @"hero\shotgunammopup";
        giveAmount = 20;
        gunType = StringsMore.Shotgun;
    }
}
