/*
 * Marked LevEditClass, this equipment pickup's Initialize sets its draw node, a give amount of 1
 * and the "Super Speed!" label.
 */
using Microsoft.Xna.Framework;

[LevEditClass]
public class SuperSpeedPup : NewEquipPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\superSpeedpup";
        giveAmount = 1;
        gotWhat = "Super Speed!";
    }

}
