/*
 * Kill challenge that, on each update, adds up the kill counts of every registered
 * KillTrackerVolume. It shows the total against the quota on the challenge HUD and ends the
 * challenge as a success once the quota is reached. setupScore makes sure this challenge's score
 * slot holds a KillScore. registerScore casts that slot and raises the stored best when the
 * current count beats it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class ChallengeKillQuota : ChallengeVolumeBase
    {
        [LevEditInt]
        public int KillQuota
        {
            get { return killQuota; }
            set { killQuota = value; }
        }

        protected int killQuota = 0;
        protected int currentKillCount = 0;
        protected int oldKillCount = 0;
        protected List<KillTrackerVolume> killTrackerVolumes;

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            startMessage = ExtraStrings.KillChallenge;
        }

        public override void PostLoad()
        {
            MidGameAccess.setChallenge(this);
            // Trackers may register before PostLoad, so the list is created only when missing;
            // registerKillVolume does the same check.
            if(killTrackerVolumes == null)
                killTrackerVolumes = new List<KillTrackerVolume >();
            base.PostLoad();
        }

     

        public override void setupScore()
        {
            // Replaces a missing slot or one holding another score type, so the cast in
            // registerScore succeeds afterwards.
            if (MidGameAccess.challengeScores[ChallengeId] == null ||
                    !(MidGameAccess.challengeScores[ChallengeId] is KillScore))
            {
                MidGameAccess.challengeScores[ChallengeId] = new KillScore();
            }
        }

        public void registerKillVolume(KillTrackerVolume newKillTracker)
        {
            if (killTrackerVolumes == null)
                killTrackerVolumes = new List<KillTrackerVolume>();

            killTrackerVolumes.Add(newKillTracker);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            
                // The total is rebuilt from zero on each update rather than accumulated, so it
                // always equals the sum of the trackers' current counts.
                oldKillCount = currentKillCount;
                currentKillCount = 0;
                foreach (KillTrackerVolume ktv in killTrackerVolumes)
                {
                    currentKillCount += ktv.KillCount;
                }
                HudObj.staticHud.challengeHud.KillsDone =
                    false;
                // Example: trackers at 3 and 4 with a quota of 10 show "7/10" and do not end the
                // challenge; a quota of 0 is met on the first update.
                if (currentKillCount >= killQuota)
                {
                    endChallenge(true);
                    HudObj.staticHud.challengeHud.KillsDone =
                    true;
                }
                HudObj.staticHud.challengeHud.Kills =
                    currentKillCount.ToString() + "/" + killQuota.ToString();
            
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw,
            CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            return;
        }

        public override void registerScore()
        {
            KillScore ks = (KillScore)MidGameAccess.challengeScores[ChallengeId];
            // Only a strictly higher count replaces the best and flags a new high score; a tie
            // keeps the old record.
            if (ks.MostKills < currentKillCount)
            {
                ks.MostKills = currentKillCount;
                ks.NewHighScore = true;
            }
        }

        public ChallengeKillQuota()
        {
        }
    }
}
