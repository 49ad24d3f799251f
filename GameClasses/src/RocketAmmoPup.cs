/*
 * Sets up an ammo pickup that the level editor can place: after base setup it picks its sprite and
 * a give amount of 15 for the rocket launcher gun type.
 */
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

[LevEditClass]
public class RocketAmmoPup : AmmoPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\rocketammopup";

        giveAmount = 15;
        gunType = StringsMore.RocketLauncher;
    }

}
