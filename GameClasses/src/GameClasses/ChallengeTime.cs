/*
 * A timed challenge volume: while the hero is alive it adds each frame step to an elapsed time,
 * ends the challenge once that passes TimeLimit, and writes the elapsed and limit values to the
 * challenge HUD every frame.
 */
using Microsoft.Xna.Framework;
using LevelEditor;
namespace GameClasses
{
    [LevEditClass()]
    public class ChallengeTime : ChallengeVolumeBase
    {
        private float timeLimit = 0.0f;
        private float currentKillTime = 0.0f;

        [LevEditFloat()]
        public float TimeLimit
        {
            get { return timeLimit; }
            set { timeLimit = value; }
        }
    
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            startMessage = GameClasses.ExtraStrings.TimedChallenge;
        }

        public override void PostLoad()
        {
            base.PostLoad();
            MidGameAccess.setChallenge(this);
            // Replaces a score of any other type in this challenge's slot, so the cast in
            // registerScore holds.
            if (!(MidGameAccess.challengeScores[ChallengeId] is TimeScore))
            {
                MidGameAccess.challengeScores[ChallengeId] = new TimeScore();
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // Cleared each frame and set again only on frames where the limit has been passed.
            HudObj.staticHud.challengeHud.TimeDone = false;
            if (!GetHero().IsDead())
            {
                currentKillTime += frameTime.GetStep();
                if (currentKillTime > timeLimit)
                {
                    endChallenge(true);
                    HudObj.staticHud.challengeHud.TimeDone = true;
                }
            }
            // Both values are divided by 1000 for display, e.g. 12345 and 30000 show as
            // "12.35/30.00".
            HudObj.staticHud.challengeHud.Time = (currentKillTime / 1000f).ToString("0.00") + "/" + (timeLimit / 1000f).ToString("0.00");
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
        }

        public override void registerScore()
        {
            TimeScore score = (TimeScore)(MidGameAccess.challengeScores[ChallengeId]);
            // A stored BestTime of zero is treated as no score yet; otherwise the current time
            // replaces it only when it is larger.
            if (score.BestTime < currentKillTime || score.BestTime == 0f)
            {
                score.BestTime = currentKillTime;
                score.NewHighScore = true;
            }
        }

    }
}
