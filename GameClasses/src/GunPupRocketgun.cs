/*
 * Sets up an equipment pickup that gives one rocket launcher, with its model, half scale, HUD name
 * and the pickup type used in its id.
 */
using Microsoft.Xna.Framework;
using GameClasses;
[LevEditClass]
public class GunPupRocketgun : NewEquipPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\rocketlauncherpup";
        giveAmount = 1;

        powerupScale = .5f;
        gotWhat = "LM32 Rocket Launcher!";
        pickupType = (int)PICKUP_TYPE.ROCKET;
    }
}
