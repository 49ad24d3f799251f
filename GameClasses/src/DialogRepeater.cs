/*
 * Steps through or randomly picks lines in a range of dialogLines each time a script asks, but
 * plays a line only every countTillPlay requests. After each pass through the range it can raise
 * that count, for a limited number of passes, so lines become rarer. Lines play through
 * DialogController.StartNewDialogLine, and progress is written and read back as labeled text lines
 * for save games.
 */
using Microsoft.Xna.Framework;

//this class is used for playing dialog in scripts - basically it incriments the index everytime its called of the dialog samples. This needs to be defined for every script/volume that it uses
public class DialogRepeater
{
    string name = "";
    public int index = 0;
    public int indexStart = 0;
    public int indexEnd = 0;
    public int requestCount = 0;
    public int countTillPlay = 1;
    public int loopCount = 0;
    public int loopHitCountInc = 0;
    public int loopHitCountIncTimes = 0;


    public DialogRepeater(string newName, DialogController.SCENE_NAME newStartIndex, DialogController.SCENE_NAME newEndIndex, int newCountTillPlay, int newLoopHitCountInc, int newLoopHitCountIncTimes)
    {
        name = newName;
        indexStart = (int)newStartIndex;
        indexEnd = (int)newEndIndex;
        // Random.Next leaves out its upper bound, so the first line falls between indexStart and
        // indexEnd - 1.
        index = MidGame.Rand.Next(indexStart, indexEnd);
        countTillPlay = newCountTillPlay;
        loopHitCountInc = newLoopHitCountInc;
        loopHitCountIncTimes = newLoopHitCountIncTimes;
    }

    //use with volume : plays the next dialog line when no dialog volume or no dialog is playing
    public void PlayDialogRequest(GameObj player)
    {
        requestCount++;
        // requestCount goes up even when dialog is already playing, so blocked requests still
        // count toward the next play.
        if (DialogController.currentDialogVolume == null || DialogController.dialogCue == null || DialogController.dialogCue.IsPlaying == false)
        {
            if (requestCount >= countTillPlay)
            {
                requestCount = 0;
                DialogController.StartNewDialogLine(player, index);
                index++;
                // Wrapping at indexEnd means this path plays indexStart through indexEnd - 1. The
                // first loopHitCountIncTimes - 1 wraps raise countTillPlay; e.g. countTillPlay 1,
                // increment 2 and times 3 give 3 after the first loop, 5 after the second, then it
                // stays at 5.
                if (index >= indexEnd)
                {
                    index = indexStart;
                    loopCount++;
                    if (loopCount < loopHitCountIncTimes)
                        countTillPlay += loopHitCountInc;
                }
            }
        }
    }

    public void PlayRandomDialog(GameObj player)
    {
        requestCount++;
        if (requestCount >= countTillPlay)
        {
            requestCount = 0;
            // diff counts both ends, so the pick lies in indexStart..indexEnd. Unlike
            // PlayDialogRequest, this plays even over a running line, which StartNewDialogLine
            // stops.
            int diff = indexEnd - indexStart + 1;
            index = player.LevelAccess.Rand.Next(diff) + indexStart;
            if (index > indexEnd)
            {
                index = indexEnd;
            }
           
            DialogController.StartNewDialogLine(player, index);
            // Here only a pick of the last line counts as a completed loop.
            if (index >= indexEnd)
            {
                index = indexStart;
                loopCount++;
                if (loopCount < loopHitCountIncTimes)
                    countTillPlay += loopHitCountInc;
            }
        }
    }

    /// <summary>
    /// Writes each value after a label line; LoadGameData skips the header and labels in the same
    /// order, so the two must change together. countTillPlay is not saved.
    /// </summary>
    public void SaveGameData(System.IO.Stream fs, MidGame midGame)
    {
        AnimNode.AddTextLine(fs, "dialog repeater " + name);
        AnimNode.AddTextLine(fs, "index");
        AnimNode.AddTextLine(fs, index.ToString());
        AnimNode.AddTextLine(fs, "loop count");
        AnimNode.AddTextLine(fs, loopCount.ToString());
        AnimNode.AddTextLine(fs, "request count");
        AnimNode.AddTextLine(fs, requestCount.ToString());

    }
    public void LoadGameData(System.IO.BinaryReader sr, MidGame midGame)
    {
        AnimNode.ReadString(sr);
        AnimNode.ReadString(sr);
        index = AnimNode.ReadIntInternational(sr);
        AnimNode.ReadString(sr);
        loopCount = AnimNode.ReadIntInternational(sr);
        AnimNode.ReadString(sr);
        requestCount = AnimNode.ReadIntInternational(sr);
    }
}
