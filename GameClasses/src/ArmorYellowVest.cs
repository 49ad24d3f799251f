/*
 * Armor pickup that can be placed in the level editor; it keeps the base armor behaviour and sets
 * its model, name and 25 armor.
 */
using Microsoft.Xna.Framework;
using GameClasses;


[LevEditClass]
public class ArmorYellowVest : ArmorPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\armorpup3";
        giveAmount = 25;
        armorName = StringsMore.ArmorYellowVest;
    }
}
