/*
 * Configures the helmet armour pickup on top of the base pickup setup, assigning its draw node, a
 * 10-point armour amount and its display name string.
 */
using System;
using Microsoft.Xna.Framework;


namespace GameClasses
{
    /// <summary>
    /// Armour pickup for the helmet.
    /// </summary>
    [LevEditClass]
    public class ArmorHelmet : ArmorPupBase
    {

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            // The base setup runs first, so the assignments below replace anything it set for the
            // same fields.
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = @"hero\armorpup2";
            // Gives 10 armour points.
            giveAmount = 10;
            armorName = GameClasses.StringsMore.ArmorHelmet;
        }
        public ArmorHelmet()
        {
        }
    }
}
