/*
 * Backpack pickup that can be placed in the level editor; it keeps the base behaviour and sets
 * only its model and display name.
 */
using Microsoft.Xna.Framework;
using GameClasses;

[LevEditClass]
public class BackpackSmall : BackpackPupBase
{
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = "hero\\backpackpup1";
        backpackName = StringsMore.BackpackSmall;
    }
}
