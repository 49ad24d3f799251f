/*
 * Keeps a best time and a most-kills count on top of the base score record. The constructor tags
 * the record with the KILL_TIME score type. Both values are saved as text lines after the base
 * state and read back in that same order, and displayScore formats them into one line.
 */
using Microsoft.Xna.Framework;
using System.IO;

namespace GameClasses
{
    public class KillTimeScore : ScoreBase
    {
        protected float bestTime = 0;
        protected int mostKills = 0;

        public float BestTime
        {
            set
            {
                bestTime = (float)value;
            }
            get { return bestTime; }
        }

        public int MostKills
        {
            set
            {
                mostKills = (int)value;
            }
            get { return mostKills; }
        }

        public KillTimeScore()
            : base()
        {
            scoreType = (int)ScoreBase.ScoreTypes.KILL_TIME;
        }

        public override void saveState(BinaryWriter fs)
        {
            base.saveState(fs);

            // These are written as text lines, so loadState must read them in the same order.
            AnimNode.AddTextLine(fs, bestTime + "");
            AnimNode.AddTextLine(fs, mostKills + "");
        }

        public override void loadState(BinaryReader sr)
        {
            base.loadState(sr);

            // base.loadState must run first so the reader is past the base fields before these two
            // text lines are parsed.
            bestTime = AnimNode.ReadFloatInternational(sr);
            mostKills = AnimNode.ReadIntInternational(sr);
        }

        public override string displayScore()
        {
            // bestTime is in milliseconds. 12345 is shown as "12.35sec".
            return "Best Time:" + (bestTime / 1000).ToString("0.00") + "sec - " + "Most Kills:" + mostKills;
        }
    }
}
