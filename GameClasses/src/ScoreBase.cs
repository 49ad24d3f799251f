/*
 * Base score record, plus a loader that picks the subclass from a type tag. saveState writes the
 * tag first. factory reads that tag, creates KillScore, TimeScore or KillTimeScore as needed, and
 * lets loadState read the rest, which is why the base loadState reads nothing.
 */
using System.IO;

public class ScoreBase
{
    public enum ScoreTypes { NORMAL = 0, KILLS = 1, TIME = 2, KILL_TIME = 3};
    public int scoreType = (int)ScoreTypes.NORMAL;
    bool newHighScore = false;
    public bool NewHighScore
    {
        get { return newHighScore; }
        set { newHighScore = value; }
    }

    public ScoreBase()
    {
        scoreType = (int)ScoreTypes.NORMAL;
    }

    public static ScoreBase factory(BinaryReader rs)
    {
        ScoreBase newScore = new ScoreBase();
        int scoreType = AnimNode.ReadIntInternational(rs);

        // Unknown tags, including NORMAL, keep the plain ScoreBase. Any exception while loading
        // also yields a fresh plain ScoreBase.
        switch ((ScoreTypes)scoreType)
        {
            case ScoreTypes.KILLS:
                newScore = new KillScore();
                break;
            case ScoreTypes.TIME:
                newScore = new TimeScore();
                break;
            case ScoreTypes.KILL_TIME:
                newScore = new KillTimeScore();
                break;
        }

        try
        {
            newScore.loadState(rs);
        }
        catch
        {
            newScore = new ScoreBase();
        }
        return newScore;
    }
    
    public virtual void  saveState(BinaryWriter fs)
    {
        AnimNode.AddTextLine(fs, scoreType.ToString());
    }
    public virtual void  loadState(BinaryReader sr)
    {
        
    }
   
    public virtual string displayScore()
    {
        return string.Empty;
    }
}
