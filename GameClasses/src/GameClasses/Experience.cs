/*
 * Tracks one experience goal, which is accumulated damage against a target set in the constructor,
 * plus shot counts and play time. Setting PlayTime or DamageAmount does nothing while the object
 * is inactive; otherwise it rechecks the goal. Once met, the goal stays met until reset. saveState
 * and loadState write and read the same six values as text lines in one fixed order, so the two
 * must change together.
 */
using Microsoft.Xna.Framework;
using System.IO;

namespace GameClasses
{
    public class Experience
    {
        protected bool isActive = true;
        /// <summary>
        /// Static, so this flag is shared by every instance.
        /// </summary>
        static protected bool canGetExperience = true;

        //ongoing totals
        protected int shotsFired = 0;
        protected int shotsHit;
        protected float playTime = 0;
        protected float damageAmount = 0;

        protected bool goalMet = false;
        protected float goalDamageAmount = 10.0f;

        public static bool CanGetExperience { get { return canGetExperience; } set { canGetExperience = value; } }
        public bool IsActive { get { return isActive; } set { isActive = value; } }



        /// <summary>
        /// Unlike PlayTime and DamageAmount, the shot counters accept new values even while the
        /// object is inactive.
        /// </summary>
        public int ShotsFired { get { return shotsFired; } set { shotsFired = value; } }
        public int ShotsHit { get { return shotsHit; } set { shotsHit = value; } }
        public float PlayTime
        {
            get { return playTime; }
            set
            {
                if (!isActive) { return; }
                playTime = value;
                checkGoal();
            }
        }
        public float DamageAmount
        {
            get { return damageAmount; }
            set
            {
                if (!isActive) { return; }
                damageAmount = value;
                checkGoal();
            }
        }
        public bool GoalMet { get { return goalMet; } }
        public float DamageAmountGoal { get { return goalDamageAmount; } }

        /// <summary>
        /// goalMet only ever turns true here. With a goal of 10, setting damage to 12 meets it, and
        /// dropping damage back to 5 leaves it met.
        /// </summary>
        public void checkGoal()
        {
            if (damageAmount >= goalDamageAmount)
            {
                goalMet = true;
            }
        }

        public Experience(float newGoalDamage)
        {
            goalDamageAmount = newGoalDamage;
        }

        public virtual void reset() 
        {
            playTime = 0;
            damageAmount = 0;
            shotsFired = 0;
            shotsHit = 0;
            goalMet = false;
        }

        /// <summary>
        /// Does not call checkGoal, so GoalMet keeps its old value until the next PlayTime or
        /// DamageAmount set.
        /// </summary>
        public virtual void maxOut()
        {
            damageAmount = goalDamageAmount;
        }

        public virtual void saveState(BinaryWriter fs)
        {
            AnimNode.AddTextLine(fs, goalMet.ToString());
            AnimNode.AddTextLine(fs, playTime.ToString());
            AnimNode.AddTextLine(fs, damageAmount.ToString());
            AnimNode.AddTextLine(fs, isActive.ToString());
            AnimNode.AddTextLine(fs, shotsFired.ToString());
            AnimNode.AddTextLine(fs, shotsHit.ToString());
        }

        /// <summary>
        /// Reads the values in exactly the order saveState writes them.
        /// </summary>
        public virtual void loadState(BinaryReader sr)
        {
            goalMet = AnimNode.ReadBoolInternational(sr);
            playTime = AnimNode.ReadFloatInternational(sr);
            damageAmount = AnimNode.ReadFloatInternational(sr);
            isActive = AnimNode.ReadBoolInternational(sr);
            shotsFired = AnimNode.ReadIntInternational(sr);
            shotsHit = AnimNode.ReadIntInternational(sr);
        }

        /// <summary>
        /// Returns the raw damage total, not a fraction of the goal.
        /// </summary>
        public float calcProgress()
        {
            return damageAmount;
        }

    }
}
