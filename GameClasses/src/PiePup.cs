/*
 * Editor-placed pickup that unlocks the challenge chosen in the editor. On load or quick load it
 * hides itself if that challenge is already unlocked, and on pickup it shows the unlock message on
 * the HUD.
 */
using System;
using Microsoft.Xna.Framework;
using GameClasses;

[LevEditClass]
public class PiePup : NewEquipPupBase
{
    protected string healthName = "";

    /// <summary>
    /// Used directly as an index into the unlock and name tables, so it must be set to a valid
    /// challenge; the default -1 is not one.
    /// </summary>
    int challengeLevel = -1;

    [LevEditInt]
    public int ChallengeUnlocked
    {
        get { return challengeLevel; }
        set { challengeLevel = value; }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        pupType = PUP_TYPE.EQUIP;
        drawNodeName = "hero\\piepickup";
        gotWhat = "Challenge Pie";
    }

    void ClearChallengePie()
    {
        if (MidGameAccess.challengesUnlocked[challengeLevel])
        {
            CurrentState = STATES.PICKEDUP;
            DrawOn = false;
        }
    }

    public override void PostLoad()
    {
        base.PostLoad();
        ClearChallengePie();
    }

    public override void QuickLoad(System.IO.BinaryReader sr)
    {
        base.QuickLoad(sr);
        ClearChallengePie();
    }

    public override void PickedUp()
    {
        PickedUpBase();

        String challengeName = StringsMore.YouUnlocked + ChallengeMenu.cosmeticNames[challengeLevel] + StringsMore.ChallengeUnlockEnd;

        HudObj.staticHud.DoHUDMessage(challengeName);
    }
}
