/*
 * Runs a timed race challenge. After load it registers itself as the current challenge and turns
 * the editor-linked goal id into an object. Each Update adds frame time while the hero is alive
 * and points the HUD arrow from the hero to the goal. The challenge ends as failed once the time
 * limit is passed, or as won once the goal object is active. On success, registerScore keeps the
 * run time when it beats the stored best.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// Challenge popup that starts race when entered and when race volume entered, you win.
    /// </summary>
    [LevEditClass]
    public class ChallengeRace : ChallengeVolumeBase
    {
        /// <summary>
        /// Compared directly with currentRaceTime, which adds up frameTime.GetStep(). The HUD
        /// divides by 1000, so a limit of 60000 reads as 60.00 when it runs out.
        /// </summary>
        private float raceTimeLimit = 0;
        GameObj goalObj = null;
        int goal = 0;
        float currentRaceTime = 0;

        [LevEditFloat]
        public float RaceTimeLimit {
            get {
                return raceTimeLimit;
            }
            set {
                raceTimeLimit = value;
            }
        }

        [LevEditGameObjLink]
        public int GoalVolume {
            get {
                return goal;
            }
            set {
                goal = value;
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);

            startMessage = ExtraStrings.RaceChallenge;
        }

        public override void PostLoad() {
            base.PostLoad();

            MidGameAccess.setChallenge(this);

            // goal only holds the linked id. Update dereferences goalObj every frame, so PostLoad
            // must have run before the first Update.
            goalObj = ConnectObj(goal);
        }//end postload

        public override void setupScore() {
            // Replaces a missing score or one of another type, so the cast to TimeScore in
            // registerScore holds.
            if (MidGameAccess.challengeScores[ChallengeId] == null || !(MidGameAccess.challengeScores[ChallengeId] is TimeScore))
                MidGameAccess.challengeScores[ChallengeId] = new TimeScore();
        }//end setupScore

        public override void Update(FrameTime frameTime, int newThreadIndex) {
            base.Update(frameTime, newThreadIndex);

            // The clock stops while the hero is dead, so time spent dead does not count against
            // the limit.
            if(!GetHero().IsDead())
                currentRaceTime += frameTime.GetStep();

            // Cleared every frame and set again below only when the limit is exceeded.
            HudObj.staticHud.challengeHud.TimeDone = false;
            // The Y component of the hero-to-goal vector is negated before it is turned into an
            // angle.
            HudObj.staticHud.challengeHud.arrowAngle = MathHelp.VectorToAng((goalObj.Pos - GetHero().PosSam) * new Vector2(1, -1));

            // Neither check returns early, so a time-out and reaching the goal can both call
            // endChallenge in the same frame.
            if (currentRaceTime > raceTimeLimit)
            {
                //end challenge
                endChallenge(false);
                HudObj.staticHud.challengeHud.TimeDone = true;
            }

            if (goalObj.isActive())
            {
                //end challenge
                endChallenge(true);

                GetHero().killPlayer();
            }

            // Shown in seconds with two decimals, e.g. 12345 becomes "12.35".
            HudObj.staticHud.challengeHud.Time = (currentRaceTime / 1000.0f).ToString("0.00");

        }//end update

        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo) {
            base.Draw(graphics, ddraw, camInfo);
        }//end draw

        public override void registerScore() {
            if (challengeSuccess) {
                TimeScore s = ((TimeScore)MidGameAccess.challengeScores[ChallengeId]);
                // A BestTime of 0 means no time is stored yet, so any successful run replaces it.
                // A stored 50000 is replaced by a run of 45000 but not by one of 52000.
                if (s.BestTime > currentRaceTime || s.BestTime == 0) {
                    s.BestTime = currentRaceTime;
                    s.NewHighScore = true;
                }
            }
        }//end registerScore

    }
}
