/*
 * Holds the data and static state for spoken dialog and subtitles. DialogLine pairs a speaker with
 * a subtitle and an audio cue name. The dialogLines table lists these lines so SCENE_NAME values
 * and DialogRepeater indices can pick one by position, and StartNewDialogLine plays it through the
 * single shared dialogCue. SubtitleGroups reads a binary subtitle asset into key-indexed
 * SubtitleGroup entries, and each entry reads its own SubtitlePart lines from the same stream in
 * turn. The constructor loads that asset into the static subtitleGroups, but only outside the
 * editor.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;


public class DialogLine
{
    public enum CHARACTER_TYPE
    {
        JAY,
        DROZO,
        SCOUT1,
        SCOUT2
    };
    public CHARACTER_TYPE characterType = CHARACTER_TYPE.JAY;
    public string subtitle;
    string audioName;
    public string AudioName
    {
        get { return audioName; }
    }
    public DialogLine(CHARACTER_TYPE newCharacterType, string newSubtitle, string newAudioName)
    {
        characterType = newCharacterType;
        subtitle = newSubtitle;
        audioName = newAudioName;
    }
}

//We use this for subtitles and dialog
public class SubtitlePart
{
    public string subtitle;

    //Is index into emotions and bust mesh
    int nameIndex;
    /// <summary>
    /// NameIndex reports 0 for every part; the index passed to the constructor is exposed through
    /// EmotionIndex.
    /// </summary>
    public int NameIndex
    {
        get { return 0; }
    }
    public int EmotionIndex
    {
        get { return nameIndex; }
    }
    public float displayTime;
    public SubtitlePart(string newSubtitle, int newNameIndex, float newDisplayTime)
    {
        subtitle = newSubtitle;
        nameIndex = newNameIndex;
        displayTime = newDisplayTime;
    }
}


public class SubtitleGroup
{
    string infoComment;
    string menuTitle;
    public SubtitlePart[] subtitles;
    //Use as temporary load variables
    static float msTimeMult = 1000;
    static int tempLoadLines = 32;
    static string[] tempStrs = new string[tempLoadLines];
    static int[] tempBustIndices = new int[tempLoadLines];
    static float[] tempDisplayTimes = new float[tempLoadLines];

    public SubtitleGroup()
    {

    }

    /// <summary>
    /// Reads records, each an int bust index, a float display time and a subtitle string, until an
    /// index below zero ends the list; that end marker has no time or string after it.
    /// </summary>
    public void GameLoad(ByteArray sr)
    {
        infoComment = AnimNode.ReadString(sr);
        menuTitle = AnimNode.ReadString(sr);
        int bustIndex = 0;
        int i = 0;
        int j = 0;
        do
        {
            bustIndex = AnimNode.ReadInt(sr);
            if (bustIndex > -1)
            {

                tempDisplayTimes[i] = AnimNode.ReadFloat(sr);
                tempStrs[i] = AnimNode.ReadString(sr);


                tempBustIndices[i] = bustIndex;
                i++;

            }

            j++;
            // j counts every record read, end marker included, so a group can hold at most 30
            // lines before the assert fires.
            LowObj.ASSERT_LOW(j < tempLoadLines, "Subtitle Group load past " + tempLoadLines + " lines, probably broken.");
        } while (bustIndex > -1);

        // With no lines, subtitles stays null rather than becoming an empty array.
        if (i > 0)
        {
            subtitles = new SubtitlePart[i];
            for (int p = 0; p < subtitles.Length; p++)
            {
                // Display times are scaled by 1000; e.g. 2.5 becomes 2500.
                subtitles[p] = new SubtitlePart(tempStrs[p],
                  tempBustIndices[p], msTimeMult * tempDisplayTimes[p]);
            }
        }
    }
}

public class SubtitleGroups
{
    SubtitleGroup[] list = null;
    public SubtitleGroup[] List
    {
        get { return list; }
    }
    public SubtitleGroups()
    { }

    public void GameLoad(ByteArray sr)
    {

        // The version is read only to move past it in the stream.
        float version = AnimNode.ReadFloat(sr);
        string tutorialName = AnimNode.ReadString(sr);
        // An empty first name is skipped and the next string is taken as the name.
        if (tutorialName == "")
            tutorialName = AnimNode.ReadString(sr);
        int countAmt = AnimNode.ReadInt(sr);
        int key = 0;
        // Keys from the stream index this array directly, so each key must lie in 0..countAmt-1
        // and appear only once.
        list = new SubtitleGroup[countAmt];

        string infoComment = AnimNode.ReadString(sr);

        int tries = 0;
        do
        {
            key = AnimNode.ReadInt(sr);
            if (key > -1)
            {
                LowObj.ASSERT_LOW(list[key] == null, "SubtitleGroup already allocated: " + key);
                list[key] = new SubtitleGroup();
                list[key].GameLoad(sr);
            }


            tries++;
            // The assert counts the end marker, so it allows countAmt groups plus the marker.
            LowObj.ASSERT_LOW(tries <= countAmt + 1, "SubtitleGroups load past " + countAmt + " groups.");
        } while (key > -1);
    }

}

public  class DialogGroup
{
    public string groupHeader;
    public DialogLine[] dialogLines = null;

    public DialogGroup(string newGroupHeader, DialogLine[] newLines)
    {
        groupHeader = newGroupHeader;
        dialogLines = newLines;
    }
}

public class DialogController
{
    //This is the one and only cue
    public static Cue dialogCue;

    public static DialogVolume currentDialogVolume = null;

    //Dialog Scene Names : these will be played by sve names
    public enum SCENE_NAME
    {
        INTRO_INITIAL_DESCENT,//0
        INTRO_FIRST_ENCOUNTER,//1
        INTRO_APPROACHING_DOORWAY,//2
    };

    public static int dialogGroupInt = 0;
    public static int dialogLineIndex = -1;

    public static SubtitleGroups subtitleGroups = null;

    /// <summary>
    /// Stops the cue at once and drops the active volume; the dialogCue reference itself is kept.
    /// </summary>
    public static void StopCurrentDialog()
    {
        if (dialogCue != null)
        {
            dialogCue.Stop(AudioStopOptions.Immediate);
        }
        if (currentDialogVolume != null)
        {
            currentDialogVolume = null;
        }
    }

    public static void StartNewDialogVolume(DialogVolume newVolume)
    {
        currentDialogVolume = newVolume;
    }

    /// <summary>
    /// newIndex picks from dialogLines, so it must be 0..2; entry 0 has an empty audio name and is
    /// rejected by the assert.
    /// </summary>
    public static void StartNewDialogLine(GameObj player, int newIndex)
    {
        // The previous line is stopped first so that only one dialog cue plays at a time.
        player.StopSound(ref dialogCue);
        dialogLineIndex = newIndex;
        DialogLine dialogLine = dialogLines[dialogLineIndex];
        player.ASSERT(dialogLine.AudioName != "", "DialogController: StartNewDialogLine: audioName is empty string");
        dialogCue = player.PlaySoundFull(dialogLine.AudioName);
    }

    public DialogController(MidGame newGame)
    {
        // In the editor the asset is not loaded, and subtitleGroups stays null.
        if(LowGame.isEditor == false)
        {
            string tutorialSubtitlesFile = newGame.GetLocalizedAssetName("subtitles");
            subtitleGroups = newGame.Content.Load<SubtitleGroups>(tutorialSubtitlesFile);
        }
    }

    /// <summary>
    /// Position matters: SCENE_NAME values and DialogRepeater indices index this array, so
    /// INTRO_FIRST_ENCOUNTER (1) plays intro_first_encounter.
    /// </summary>
    public static DialogLine[] dialogLines = new DialogLine[]    
    {
      new DialogLine(DialogLine.CHARACTER_TYPE.JAY, "", ""),
        //Intro
            new DialogLine(DialogLine.CHARACTER_TYPE.JAY,  "", "intro_first_encounter"),
            new DialogLine(DialogLine.CHARACTER_TYPE.JAY,  "", "Intro_Approaching_doorway"),
    };


}
