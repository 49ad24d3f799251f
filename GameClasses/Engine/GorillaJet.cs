/// <summary>
/// One of the gorilla boss's jets: the joints of the jet and of its flame, whether it burns, and
/// its health. Hits lower Health; at 0 the boss turns the jet off, and its chimps repair it by
/// repairAmount a swipe until it is back at maxHealth and turns on again.
/// </summary>
public class GorillaJet
{
    // The code gives no values: a jet takes 100 damage to go out and four repairs to light again.
    public static float maxHealth = 100;
    public static float repairAmount = 25;

    public int JetLimb, FlameLimb;
    public bool JetOn;
    public float Health;

    /// <summary>
    /// Jets start lit at full health, as the boss counts all of them on (jetsOn = nofJets).
    /// </summary>
    public GorillaJet(int jetLimb, int flameLimb, CloudberryKingdom.GorillaBoss owner)
    {
        JetLimb = jetLimb;
        FlameLimb = flameLimb;
        JetOn = true;
        Health = maxHealth;
    }
}
