using System;

public class GorillaJet
{
    public static float maxHealth, repairAmount;
    public int JetLimb, FlameLimb;
    public bool JetOn;
    public float Health;

    public GorillaJet(int jetLimb, int flameLimb, CloudberryKingdom.GorillaBoss owner) { throw new NotImplementedException("4"); }
}
