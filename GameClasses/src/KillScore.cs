/*
 * Score record for a most-kills value. It saves the base type tag and then the count as a text
 * line, reads them back in the same order, and shows the count followed by " Kills".
 */
using System.IO;


public class KillScore:ScoreBase
{
    public int MostKills
    {
        get { return mostKills; }
        set { mostKills = value; }
    }
    protected int mostKills = 0;

    public KillScore()
    {
        scoreType = (int)ScoreBase.ScoreTypes.KILLS;
    }
    public override void saveState(BinaryWriter fs)
    {
        base.saveState(fs);
        AnimNode.AddTextLine(fs, mostKills.ToString());
    }
    public override void loadState(BinaryReader sr)
    {
        base.loadState(sr);
        mostKills =AnimNode.ReadIntInternational(sr);
    }
    public override string displayScore()
    {
        return mostKills.ToString() + " Kills";
    }
}
