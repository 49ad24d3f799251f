/*
 * Tracks damage that builds up toward a threshold and drains away over time, so a caller can ask
 * whether enough damage has landed recently. addDamage adds to the total and caps it at the
 * threshold. update subtracts decayRate for every 1000 step units and never goes below zero.
 * isReady and percentDone then report progress against the threshold.
 */
namespace CloudberryKingdom
{
    public class DamageTimeTracker
    {
        float damage;
        public float Damage { get { return damage; } set { damage = value; } }

        float damageThresh, decay;
        public DamageTimeTracker(float damageThresh, float decayRate)
        {
            this.damageThresh = damageThresh;
            decay = decayRate;
        }

        public void update(FrameTime frameTime) { update(frameTime.GetStep()); }
        public void update(float amount)
        {
            // The drain is scaled by amount/1000; for example, decayRate 5 with a step of 200
            // removes 1 damage.
            damage -= decay * (amount / 1000f);
            if (damage <= 0)
                damage = 0;
        }

        public bool isReady()
        {
            if (damage >= damageThresh)
                return true;
            return false;
        }
        public void reset() { damage = 0; }
        public void addDamage(float amount)
        {
            damage += amount;

            if (damage > damageThresh)
                damage = damageThresh;
        }

        public float percentDone()
        {
            if (damageThresh <= 0)
                return 0;
            else if (damage >= damageThresh)
                return 1f;
            else
                return damage / damageThresh;
        }
    }
}
