/*
 * Counts down a stored remaining time: construction or reset loads it with the delay, each update
 * subtracts a step or a given amount, and the timer is ready once the remainder reaches zero or
 * below. Callers usually test isReady, act, then call reset to start the next period. The
 * remainder can also be randomized, zeroed or saved and loaded as text.
 */
using System;


namespace GameClasses
{
    public class DelayTimer
    {
        /// <summary>
        /// Remaining time until ready; it can go negative, and negatives are still treated as
        /// ready.
        /// </summary>
        private float last;
        private float delay;

        public float Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public void RandomizeInternalTimer(System.Random rand)
        {
            // Picks a remainder uniformly in [0, delay), so many timers created together do not
            // all fire on the same frame.
            last = (float)rand.NextDouble() * delay;
        }

        public DelayTimer(float delay)
        {
            this.delay = delay;
            reset();
        }

        public void update(FrameTime frameTime)
        {
            last -= frameTime.GetStep();
        }

        public void update(float amount)
        {
            last -= amount;
        }


        public bool isReady()
        {
            if (last <= 0)
                return true;
            else
                return false;
        }

        public bool GreaterThanZero()
        {
            if (last > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Allows for quick triggering.
        /// </summary>
        public void readyUp()
        {
            last = 0;
        }

        /// <summary>
        /// Resets the timer.
        /// </summary>
        public void reset()
        {
            last = delay;
        }

        /// <summary>
        /// Resets the timer to [delay - randAmount * delay].
        /// </summary>
        /// <param name="randAmount">Should be between 0 and 1.  0 resets to [delay], 1
        /// resets to 0.</param>
        public void resetRand(float randAmount)
        {
            // Example: delay 60 with randAmount 0.25 gives 60 - 15 = 45 remaining.
            last = delay - randAmount * delay;
        }

        public float percentDone()
        {
            // A zero or negative delay reports 0 rather than dividing by it; otherwise with delay
            // 60 and 15 left this returns 1 - 0.25 = 0.75.
            if (delay <= 0)
                return 0;
            if (last <= 0)
                return 1;
            else
                return 1.0f - (last / delay);
        }

        public void saveState(System.IO.BinaryWriter fs)
        {
            // Only the remainder is written, as a text line; the delay is not saved, so loadState
            // needs a timer already built with the right delay.
            AnimNode.AddTextLine(fs, last.ToString());
        }

        public void loadState(System.IO.BinaryReader rs)
        {
            last = AnimNode.ReadFloatInternational(rs);
        }
    }

}
