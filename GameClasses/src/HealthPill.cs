/*
 * Health pickup that can be placed in the editor; it gives 1 health and may go beyond the normal
 * maximum.
 */
using Microsoft.Xna.Framework;
using GameClasses;

[LevEditClass]
public class HealthPill : HealthPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\healthpup1";
        giveAmount = 1;
        canExceedMax = true;
        healthName = StringsMore.HealthPill;
    }
}
