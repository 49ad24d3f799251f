/*
 * Base for pickups that raise maximum health, 5 by default, and announce the gain on the HUD when
 * collected.
 */
using Microsoft.Xna.Framework;
using GameClasses;

public class HealthMaxPupBase : NewEquipPupBase
{
    protected string healthName = "";

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        pupType = PUP_TYPE.HEALTH_MAX;
        giveAmount = 5;
    }

    
    public override void PickedUp()
    {
        PickedUpBase();

        pickupMessage = healthName + "! " + StringsMore.HealthMaxPlus + GiveAmount.ToString();

        HudObj.staticHud.DoHUDMessage(pickupMessage);

        // Powerups are not recorded on the hero's persistent data while cheat guns are in use.
        if(!MidGame.heroPersist.usingCheatGuns)
            GetHero().HeroPersistAccess.registerPowerup(this);
    }
    
}
