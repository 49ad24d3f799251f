/*
 * A pickup marked LevEditClass that awards one grenade launcher, drawn at half scale, with pickup
 * type 4.
 */
using Microsoft.Xna.Framework;
using GameClasses;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class GunPupGrenadeGun : NewEquipPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        // Base setup runs first, so the assignments below override anything it sets.
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = @"hero\grenadelauncherpup";
        giveAmount = 1;
        powerupScale = .5f;
        gotWhat = "MadDog Grenade Launcher!";
        pickupType = 4;
    }
}
