/*
 * Sets up an armor pickup that the level editor can place: after base setup it picks its sprite, a
 * give amount of 1 and allows exceeding the maximum.
 */
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

[LevEditClass]
public class ArmorShard : ArmorPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\armorpup1";

        giveAmount = 1;
        canExceedMax = true;
        armorName = StringsMore.ArmorShard;
    }

}
