/*
 * A powerup that level editors can place; it gives one gun stacker and has its own draw node,
 * scale, message and pickup type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class GunstackerPup : NewEquipPupBase
{
    protected bool triggersTutorial = false;
    [LevEditBool]
    public bool TriggersTutorial
    {
        // The setter stores the raw editor flag, so the value read back can be false even after
        // true was set.
        get
        {
            //only shows while the gun stack tutorial is still due
            return triggersTutorial && MidGame.gunStackTutorialNextTime;
        }
        set
        {
            triggersTutorial = value;
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        drawNodeName = "hero\\Gunstackerpup";
        giveAmount = 1;
        powerupScale = .65f;

        gotWhat = GameClasses.StringsMore.GunStacker;
        pickupType = 8; //gun stacker
    }
}
