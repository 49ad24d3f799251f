/*
 * Keeps a best time, saved as a text line after the base state and read back in the same order,
 * and shows it in seconds.
 */
namespace GameClasses
{
    public class TimeScore : ScoreBase
    {
        protected float bestTime = 0;
        public float BestTime
        {
            get { return bestTime; }
            set { bestTime = value; }
        }


        public TimeScore()
        {
            scoreType = 2;
        }

        public override void saveState(System.IO.BinaryWriter fs)
        {
            base.saveState(fs);
            AnimNode.AddTextLine(fs, bestTime.ToString());
        }

        public override void loadState(System.IO.BinaryReader sr)
        {
            base.loadState(sr);
            bestTime = AnimNode.ReadFloatInternational(sr);
        }

        public override string displayScore()
        {
            // bestTime is divided by 1000 and given two decimals, so 83250 shows as "Best
            // Time:83.25sec".
            return "Best Time:" + (bestTime / 1000.0f).ToString("0.00") + "sec";
        }
    }
}
