using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Describes one save slot: its index, level name, date and type (quick or auto save).
/// Quick saves and auto saves are loaded through MidGame.
/// </summary>
public class QuickSave
{
    /// <summary>
    /// QUICK and AUTO pick the load path in load(); SECRET falls through to the quick load.
    /// </summary>
    public enum SAVE_TYPE
    {
        QUICK,
        AUTO,
        SECRET,
    };


    protected int indexNumber; // which save in the index was used
    protected string levelName;
    protected DateTime saveDate;
    protected float saveVersion; // for making sure the game we are loading up is the correct version
    protected int levelNum; // depricated
    public int SaveIndex { get { return indexNumber;} }
    public float SaveVersion { get { return saveVersion; } }
    public DateTime SaveDate { get { return saveDate; } }

    protected bool autoSave = false;
    public string LevelName { get { return levelName; } }
    public int LevelNumber { get { return levelNum; } } // depricated
    /// <summary>
    /// Setting true also switches saveType to AUTO. Setting false leaves saveType as it was, so a
    /// slot once marked AUTO stays AUTO.
    /// </summary>
    public bool isAutoSave { get { return autoSave; } 
        set { if (value)saveType = SAVE_TYPE.AUTO; autoSave = value; } 
    }

    protected SAVE_TYPE saveType = SAVE_TYPE.QUICK;
    public SAVE_TYPE SaveType { set { saveType = value;} }

    public QuickSave(int newIndexNumber, string newLevelName, DateTime newSaveDate)
    {
        indexNumber = newIndexNumber;
        levelName = newLevelName;
        saveDate = newSaveDate;
    }

    public QuickSave(int newIndexNumber, string newLevelName, bool newAutoSave)
    {
        indexNumber = newIndexNumber;
        levelName = newLevelName;
        saveDate = DateTime.Now;
        this.isAutoSave = newAutoSave;
    }

    public QuickSave(int newIndexNumber, SAVE_TYPE  newSaveType) // new quicksave
    {
        indexNumber = newIndexNumber;
        levelName = string.Empty;
        saveDate = DateTime.Now;
        saveType = newSaveType;
    }

    /// <summary>
    /// Fields are read in a fixed order: version float, date string, level name. The writer must
    /// use the same order. The date string holds a Unix timestamp and is shown in local time. The
    /// reader is never closed here, so the stream stays open for the caller.
    /// </summary>
    public QuickSave(int newIndexNumber, Stream fs) // loading quicksave
    {        
        BinaryReader br = new BinaryReader(fs);
            
        // load if the session has been saved before
       saveVersion = AnimNode.ReadFloat(br);     
       
       string saveDateStr = AnimNode.ReadString(br);
       saveDate = MidGame.ConvertFromUnixTimestamp(double.Parse(saveDateStr)).ToLocalTime();

       levelName = AnimNode.ReadString(br);

       // find proper level number - depricated
       levelNum = NewGameMenu.findLevelNumByName(levelName);

       indexNumber = newIndexNumber;
    }
  
    /// <summary>
    /// Negated so newer saves sort first: a save made an hour later sorts ahead of the earlier one.
    /// Equal dates give 0.
    /// </summary>
    public static int compareQuickSaves(QuickSave save1, QuickSave save2) // for sorting by date
    {
        return -(DateTime.Compare(save1.SaveDate, save2.SaveDate));
    }

    public string displayName() // for quicksave finder scroll menu
    {
        return levelName + " : " + saveDate.ToShortTimeString() + " - " + saveDate.ToShortDateString();
    }

    /// <summary>
    /// LastQuickSave is set before loading, whether or not the load succeeds.
    /// </summary>
    public bool load(MidGame midGame)
    {
        midGame.LastQuickSave = this;
        switch (saveType)
        {
            case SAVE_TYPE.SECRET: // no longer used, but keeping in just in case
                break;

            case SAVE_TYPE.AUTO:
                return midGame.AutoLoadGameData(SaveIndex);
        }

        return midGame.QuickLoadGameData(SaveIndex);

        
    }
}
