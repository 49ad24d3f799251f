/*
 * Pickup that raises maximum health by 5, can go beyond the usual cap and unlocks an achievement
 * once collected.
 */
using Microsoft.Xna.Framework;
using DALSATIX;

[LevEditClass]
public class HealthMaxCannoli : HealthMaxPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\Cannoli";
        giveAmount = 5;
        canExceedMax = true;
        healthName = "Cannoli";
    }

    public override void PickedUp()
    {
        base.PickedUp();

        // Runs after base.PickedUp, so the HUD message and powerup registration come first.
        MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_TIME_TO_EAT_THE_DOUGHNUTS);
    }
}
