/*
 * Armor powerups. The base class tags the pickup as armor in Initialize. On pickup it builds a
 * message from the armor name and give amount, then hands off to PowerupBase. The blue vest runs
 * base Initialize first, then sets its model, a 50 give amount, its scale and its display name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/*
 * Hero powerups that add armor of various types.
*/
 
/* Add some armor.*/
public class ArmorPupBase : PowerupBase
{
	/* Fields
	=================================================================*/
	protected string armorName = "";

    /* Methods
    =================================================================*/
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);
		pupType = PUP_TYPE.ARMOR;
	}

	public override void PickedUp()
	{
		// Set before calling base.PickedUp; it reads as the name, "! ", the armor-plus text, a
		// space, then the GiveAmount value.
		pickupMessage = armorName + "! " + GameClasses.StringsMore.ArmorPlus + " " + GiveAmount;
		base.PickedUp();
	}
}

/* Blue vest.*/
[LevEditClass]
public class ArmorBlueVest : ArmorPupBase
{
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		base.Initialize(newLevel, startPos, objName);

		drawNodeName = "hero\\armorpup5";
        giveAmount = 50;
		powerupScale = 0.55f;
		armorName = GameClasses.StringsMore.ArmorBlueVest;
	}
}
