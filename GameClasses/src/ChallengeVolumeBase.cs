/*
 * Runs a timed challenge inside a level volume. On PostLoad it keeps itself updating at all times,
 * lets subclasses set up scoring through setupScore, and clears the new-high-score flag on any
 * stored score for its id. Each Update advances a timer, shows startMessage on the one frame that
 * timer passes showStartMessageTime, and copies the hero's death state to the challenge HUD.
 * endChallenge keeps the first outcome it is given and, only on its first call, either completes
 * the challenge and unlocks achievements or kills the player. LevelDestroy clears the active
 * challenge.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class ChallengeVolumeBase : Volume
{
    protected string startMessage;

    public virtual void setupScore()
    {
    }


    public override void PostLoad()
    {
        base.PostLoad();

        A_U = true;

        this.SetAlwaysUpdateLayers(true);

        setupScore();


        // Only an existing score entry for this id has its new-high-score flag cleared.
        if (MidGameAccess.challengeScores[challengeId] != null)
        {
            MidGameAccess.challengeScores[challengeId].NewHighScore = false;
        }

    }


    public string ProperName
    {
        get { 
            // An id of zero or below, or at or past the end of cosmeticNames, gives an empty
            // string; with ten names, id 10 returns empty.
            if(challengeId > 0 && challengeId < ChallengeMenu.cosmeticNames.Length)
            {
                return ChallengeMenu.cosmeticNames[challengeId];
            }
            else
            {
                return String.Empty;
            }
        }
    }


    public bool ChallengeComplete
    {
        get { return challengeComplete; }
    }
    [LevEditInt]
    public int ChallengeId
    {
        get { return challengeId; }
        set { challengeId = value; }
    }


    public override void LevelDestroy()
    {
        base.LevelDestroy();

        MidGameAccess.setChallenge(null);
    }


    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        
        // Keeping the previous time lets the crossing test fire on exactly one frame: with a step
        // of 16, going from 192 to 208 crosses 200 once.
        float oldStateTime = currentStateTime;

        currentStateTime += frameTime.GetStep();

        

        if (currentStateTime > showStartMessageTime && oldStateTime <= showStartMessageTime)
        {
            HudObj.staticHud.DoHUDMessage(startMessage, false, -1);
        }
        

  
        // Defaults to dead so the HUD shows dead when GetHero returns null; otherwise the hero's
        // own state replaces it.
        HudObj.staticHud.challengeHud.HeroIsDead = true;

        HeroObj tempHero = GetHero();

        if(tempHero != null)
        {
            HudObj.staticHud.challengeHud.HeroIsDead = tempHero.IsDead();
        }
    }


    public virtual void registerScore()
    {

    }

    public bool ChallengeSuccess
    {
        get { return challengeSuccess; }
    }


    public void endChallenge(bool newChallengeSuccess)
    {
        // Only the first call sets the outcome; later calls keep it but still rerun registerScore
        // and the save check below.
        if (!challengeComplete)
            challengeSuccess = newChallengeSuccess;

        if(challengeSuccess)
        {
            registerScore();
        }

        // challengeSaved limits the save to one call, and only to a call made while the hero is
        // dead.
        if (GetHero().IsDead() && !challengeSaved)
        {
            challengeSaved = true;

            MidGameAccess.saveChallengeData();
        }


        // Everything below runs at most once per volume, since challengeComplete is set at its
        // end.
        if (challengeComplete)
            return;

        if(challengeSuccess)
        {

            MidGameAccess.completeChallenge(ChallengeId);

            HudObj.staticHud.DoHUDMessage(GameClasses.StringsMore.ChallengeComplete, false, -1);
           
            
            // Each threshold on the global completed count (more than 1, more than 7, equal to
            // totalChallenges) unlocks a different achievement.
            if(MidGame.challengesCompleteCount > 1)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_SERIOUSLY_TOUGH);
            }
            if (MidGame.challengesCompleteCount > 7)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_SERIOUSLY_NUTS);
            }
            if (MidGame.challengesCompleteCount == MidGame.totalChallenges)
            {
                MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_SERIOUSLY_UNSTOPPABLE);
            }
        }
        else
        {
            GetHero().killPlayer();
        }

        challengeComplete = true;


    }



    protected bool challengeSaved = false;

    protected bool challengeComplete = false;
    private int challengeId = -1;

    private float currentStateTime = 0.0f;
    protected bool challengeSuccess = false;
    /// <summary>
    /// Shared by every challenge volume; it uses the same units as frameTime.GetStep.
    /// </summary>
    static protected float showStartMessageTime = 200.0f;

}
