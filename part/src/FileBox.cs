/*
 * Lets the user pick a file path from the keyboard: keys build a name fragment that is matched as
 * a prefix against the current folder's files with the chosen extension and against its
 * subdirectories. The folder is startFilePath plus partialPath, and the name is partialFile.
 * Up/Down cycle matching files, PageUp/PageDown cycle directories, Tab or Right completes a match
 * or enters a directory, and Left or ".." climbs a level. Update must run every frame, since it
 * finds new key presses by comparing with the previous frame. Callers run Start, then poll
 * PathReady or Accepted.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
public class FileBox : TBox
{
    private string partialFile;
    private string partialPath;
    protected string startFilePath;
	/// <summary>
	/// Keys held during the previous Update; a key acts only on the frame it first appears, so
	/// holding it down does not repeat.
	/// </summary>
	private Keys [] oldPressedKeys;
    /// <summary>
    /// Set when Enter confirms a nonblank name that passes the existence check; only Start clears
    /// it.
    /// </summary>
    private bool pathReady = false;
    /// <summary>
    /// Vertical spacing between this box, the Accept box under it and the Cancel box under that.
    /// </summary>
    static float subY = 30;
    /// <summary>
    /// Which match list drives the displayed text; Draw also uppercases the path while dirChange is
    /// set.
    /// </summary>
    private bool fileChange = true;
    private bool dirChange = false;
    /// <summary>
    /// Indexes into the current match lists. They are wrapped or clamped on each refresh because
    /// the lists change as the name is edited.
    /// </summary>
    private int dirIndex = 0;
    private int fileIndex = 0;
    static Vector3 partialFileColor = new Vector3(0, 1, 1);
    /// <summary>
    /// File currently highlighted by Up/Down, kept apart from the typed name; it is emptied
    /// whenever a directory is shown.
    /// </summary>
    private string possibleFileName = "";
    private TBox acceptBox;
    private TBox cancelBox;
    /// <summary>
    /// Stored without a dot and used in the search pattern name + "*." + fileExt, so the default
    /// "*" matches any extension.
    /// </summary>
    protected string fileExt = "*";
    /// <summary>
    /// When true, both Enter and Accepted require the chosen file to exist.
    /// </summary>
    public bool testFileExits = false;
    /// <summary>
    /// When true, shown paths are relative to startFilePath; otherwise they start from the full
    /// folder path.
    /// </summary>
    public bool drawPartialOnly = true;
    /// <summary>
    /// When true, climbing stops at startFilePath; when false it can go up to the drive root.
    /// </summary>
    public bool startRestricted = true;
    public bool PathReady 
    {
        get { return pathReady; }
        set { pathReady = value; }
    }
    public bool Accepted
    {
        get 
        {
            // Has a side effect: a successful read turns inputParent off, so reading it once on
            // acceptance ends input.
            if (acceptBox.ON && !(testFileExits && !File.Exists(FullFilePath)))
            {
                inputParent.ON = false;
                return true;
            }
            return false;
        }
    }
    public string FileExt
    {
        get { return fileExt; }
        set
        {
            // A new extension makes the typed name invalid, so the name is emptied and the text
            // reset to a bare backslash.
            if (fileExt != value)
            {
                partialFile = "";
                Text = "\\";
                fileExt = value;
            }
        }
    }
    public string PartialPath
    {
        get { return partialPath; }
        set { partialPath = value; }
    }
    public string PartialPathName
    {//this gets
        get
        {
            // Strips the leading backslash of partialPath; "\maps" with "x.map" gives
            // "maps\x.map", and an empty path with "x.map" gives "x.map".
            string str =  partialPath + "\\" + partialFile;
            if (str.Length > 0 && str[0] == '\\')
            {
                return str.Remove(0, 1);
            }
            return str;
        }
        set
        {//this sets
            // Splits at the last backslash: "maps\lvl\x.map" gives file "\x.map", partialPath
            // "\maps\lvl" (a leading backslash is added) and partialFile "x.map". A value with no
            // backslash becomes the file name alone.
            string str = value;
            string dirName = Path.GetDirectoryName(str);
            int slashIndex = str.LastIndexOf('\\');
            if (slashIndex < 0)
            {
                partialPath = "";
                partialFile = str;
            }
            else
            {
                string file = str.Substring(slashIndex);
                int pathLength = str.LastIndexOf(file);
                partialPath = str.Remove(pathLength, file.Length);
                if (partialPath.Length > 0 && partialPath[0] != '\\')
                {
                    partialPath = "\\" + partialPath;
                }
                if (file.Length > 0 && file[0] == '\\')
                {
                    partialFile = file.Remove(0, 1);
                }
                else
                {
                    partialFile = file;
                }
            }
            string dir;
            if (drawPartialOnly)
                dir = PartialPath + "\\" + partialFile;
            else
                dir = FullPath + "\\" + partialFile;

            Text = dir.ToLower();
        }
    }
    public string PartialPathNameNoExt
    {//this gets
        get
        {
            string file = Path.GetFileNameWithoutExtension(partialFile);
            string str = partialPath + "\\" + file;
            if (str.Length > 0 && str[0] == '\\')
            {
                return str.Remove(0, 1);
            }
            return str;
        }
        
    }
    public string PossiblePathNameNoExt
    {//this gets
        get
        {
            string file = Path.GetFileNameWithoutExtension(possibleFileName);
            string str = partialPath + "\\" + file;
            if (str.Length > 0 && str[0] == '\\')
            {
                return str.Remove(0, 1);
            }
            return str;
        }

    }
    public string FileName
    {
        get { return partialFile; }
        set { partialFile = value; }
    }
    public string FullPath
    {
        get
        {
            // Joins by plain concatenation, so partialPath must be empty or start with a backslash
            // and have no trailing one.
            return startFilePath + partialPath;
        }
    }
    public string FullFilePath
    {
        get
        {
            return FullPath + "\\" + partialFile;
        }
    }
    public string StartFilePath
    {
        get { return startFilePath; }
        set { startFilePath = value; }
    }
    public FileBox(string newFilePath, string newFileName, string newFileExt,
        Vector2 newPos, Vector3 newColor, BitmapFont newFont, BEffect newSquare):
        base("", newPos, newColor, newFont, newSquare)
    {

        takeMouse = false;
        partialFile = "";
        partialPath = "";
        // Normalizes the start folder to an absolute path, so relative arguments resolve against
        // the process's current directory.
        newFilePath = Path.GetFullPath(newFilePath);
        if (newFilePath != "")
        {
            startFilePath = newFilePath;
        }
        if (newFileExt != "")
        {
            fileExt = newFileExt;
        }
        
        string dir;
        if (drawPartialOnly)
        {
            dir = partialPath + "\\";
        }
        else
        {
            dir = FullPath + "\\";
        }

        if (newFileName != "")
        {
            // Uses newFileExt as given: name "level1" with "map" gives "level1.map" and the text
            // "\level1.map".
            partialFile = partialFile + newFileName + "." + newFileExt;
            dir += partialFile;
        }
        else
        {
            partialFile = "";
        }
        Text = dir.ToLower();

        acceptBox = new TBox("Accept", new Vector2(0, 0), TBox.buttonColor, newFont, newSquare);
        cancelBox = new TBox("Cancel", new Vector2(0, 0), TBox.buttonColor, newFont, newSquare);
        Child = acceptBox;
        cancelBox.Parent = this;
        // Seeds key memory with keys already down, so a key held while the box opens is not typed
        // into it.
        oldPressedKeys = Keyboard.GetState().GetPressedKeys();
    }
    public void Start()
    {
        // Clears the results of a previous session so PathReady and the buttons start false and
        // both lists restart at their first entry.
        pathReady = false;
        acceptBox.ON = false;
        cancelBox.ON = false;
        dirIndex = 0;
        fileIndex = 0;
        fileChange = true;
    }
    public void End()
    {
        inputParent.ON = false;
    }
    private void GoBackDir(ref bool clear)
    {
             
        bool atBottom = (partialPath == "");
        // && binds tighter than ||, so nothing moves either at the start folder while restricted
        // or at a drive root in any mode.
        if (startRestricted && atBottom || Path.GetPathRoot(FullPath) == FullPath)
        {
        }
        else
        {
            // lastSegment keeps its backslash: with FullPath "C:\game\maps\lvl" and partialPath
            // "\maps\lvl" it is "\lvl", leaving "\maps". When partialPath does not hold it, as
            // when partialPath is empty, startFilePath itself moves to its parent.
            string path = FullPath;
            string dirPath = Path.GetDirectoryName(FullPath);
            int slashIndex = path.LastIndexOf('\\');
            string lastSegment = path.Substring(slashIndex);
            int pathLength = partialPath.LastIndexOf(lastSegment);
            if (pathLength >= 0)
                partialPath = partialPath.Remove(pathLength, lastSegment.Length);
            else
                startFilePath = dirPath;

        }
        // Always asks the caller to empty the typed name, even when no level was climbed.
        clear = true;
    }
    private void SetProperExt()
    {
        // Rebuilds the name with fileExt: "lvl.txt" or "lvl" with fileExt "map" both become
        // "lvl.map".
        if (fileExt != "" && partialFile != "")
        {
            string oldFileExt = Path.GetExtension(partialFile);
            if (oldFileExt != fileExt)
            {
                string oldFileNameNoExt = Path.GetFileNameWithoutExtension(partialFile);
                partialFile = oldFileNameNoExt + "." + fileExt;
            }
        }
    }
    public override bool Update(GameMouse gameMouse)
    {
        // The Accept and Cancel boxes are updated before keys are read, so a Cancel click ends
        // input this frame; that path does not set the return value.
        base.Update(gameMouse);

        acceptBox.Update(gameMouse);
        cancelBox.Update(gameMouse);

        bool somethingHappened = false;
        if (cancelBox.ON)
        {
            End();
        }

		Keys [] pressedKeys = Keyboard.GetState().GetPressedKeys();
		if (pressedKeys.Length > 0)
		{
			for (int pressIndex = 0; pressIndex < pressedKeys.Length; pressIndex++)
			{
                // Stays true only when this key was not down on the previous frame.
                bool foundSameKey = true;
	        	for (int oldPressIndex = 0; oldPressIndex < oldPressedKeys.Length; oldPressIndex++)
				{
					if (pressedKeys[pressIndex] == oldPressedKeys[oldPressIndex])
					{
						foundSameKey = false;
					}
				}

				if (foundSameKey)
				{
                    bool clear = false;
                    bool somethingChanged = false;
                    // ".." climbs a level. Any other nonblank name gets the proper extension and
                    // marks the path ready, unless the existence check fails.
                    if (pressedKeys[pressIndex] == Keys.Enter)
                    {
                        somethingChanged = true;
                        if (partialFile == "..")
                        {
                            GoBackDir(ref clear);
                        }
                        else if (partialFile != "" && partialFile != " ")
                        {
                            SetProperExt();
                            if (!testFileExits || File.Exists(FullFilePath))
                            {
                                pathReady = true;
                            }
                        }
                    }
                    else if (pressedKeys[pressIndex] == Keys.Escape)
                    {
                        End();
                        somethingHappened = true;
                    }
                    else if (pressedKeys[pressIndex] == Keys.Delete)
                    {
                        clear = true;
                        somethingChanged = true;
                    }
                    else if (pressedKeys[pressIndex] == Keys.Up || pressedKeys[pressIndex] == Keys.Down)
                    {
                        fileChange = true;
                        dirChange = false;
                        somethingChanged = true;
                    }
                    else if (pressedKeys[pressIndex] == Keys.PageUp || pressedKeys[pressIndex] == Keys.PageDown)
                    {
                        dirChange = true;
                        fileChange = false;
                        somethingChanged = true;
                    }
                    else if (pressedKeys[pressIndex] == Keys.Left)
                    {
                        // With an empty name Left climbs a level; otherwise it only clears the
                        // name and stays in the folder.
                        if (partialFile == "")
                        {
                            GoBackDir(ref clear);
                        }
                        else
                        {
                            clear = true;
                        }
                        somethingChanged = true;
                    }
                    else if (pressedKeys[pressIndex] == Keys.Right || pressedKeys[pressIndex] == Keys.Tab)
                    {
                        // Adds no text; it only triggers the refresh below, where Tab and Right
                        // complete a file name or enter a directory.
                        somethingChanged = true;
                    }

                    else if ((Keyboard.GetState().IsKeyDown(Keys.RightShift) || Keyboard.GetState().IsKeyDown(Keys.LeftShift)) && pressedKeys[pressIndex] == Keys.OemMinus)
                    {
                        // Shift combinations are tested before the ignore list, which would
                        // otherwise swallow OemMinus, and Shift+8 comes before the digit range.
                        somethingChanged = true;
                        partialFile += "_";
                    }
                    else if ((Keyboard.GetState().IsKeyDown(Keys.RightShift) || Keyboard.GetState().IsKeyDown(Keys.LeftShift)) && pressedKeys[pressIndex] == Keys.D8)
                    {
                        somethingChanged = true;
                        partialFile += "*";
                    }
                    else if (pressedKeys[pressIndex] == Keys.OemComma || pressedKeys[pressIndex] == Keys.OemSemicolon
                        || pressedKeys[pressIndex] == Keys.OemQuotes || pressedKeys[pressIndex] == Keys.OemMinus
                        || pressedKeys[pressIndex] == Keys.OemPlus || pressedKeys[pressIndex] == Keys.LeftWindows
                        || pressedKeys[pressIndex] == Keys.RightWindows || pressedKeys[pressIndex] == Keys.LeftAlt
                        || pressedKeys[pressIndex] == Keys.LeftControl || pressedKeys[pressIndex] == Keys.RightAlt
                        || pressedKeys[pressIndex] == Keys.RightControl
                        || pressedKeys[pressIndex] == Keys.RightShift || pressedKeys[pressIndex] == Keys.LeftShift
                        || pressedKeys[pressIndex] == Keys.CapsLock || pressedKeys[pressIndex] == Keys.Home
						|| pressedKeys[pressIndex] == Keys.Insert || pressedKeys[pressIndex] == Keys.NumLock
						|| pressedKeys[pressIndex] == Keys.OemCloseBrackets || pressedKeys[pressIndex] == Keys.OemOpenBrackets
						|| pressedKeys[pressIndex] == Keys.Scroll
                        || pressedKeys[pressIndex] == Keys.Print || pressedKeys[pressIndex] == Keys.PrintScreen
                        || pressedKeys[pressIndex] == Keys.End
                        )
                    {
                    }
                    else if ((int)pressedKeys[pressIndex] >= (int)Keys.D0 && (int)pressedKeys[pressIndex] <= (int)Keys.D9)
                    {
                        somethingChanged = true;
                        // D0 to D9 are consecutive enum values, so Keys.D7 minus Keys.D0 yields 7.
                        int digit = (int)pressedKeys[pressIndex] - (int)Keys.D0;
                        partialFile += digit.ToString();
                    }
                    else if (pressedKeys[pressIndex] == Keys.Space)
                    {
                        somethingChanged = true;
                        partialFile += " ";
                    }
					else if (pressedKeys[pressIndex] == Keys.OemQuestion)
					{
					}
					else if (pressedKeys[pressIndex] == Keys.OemPipe)
					{
					}
                    else if (pressedKeys[pressIndex] == Keys.OemPeriod)
                    {
                        somethingChanged = true;
                        partialFile += ".";
                    }
                    else if (pressedKeys[pressIndex] == Keys.Back)
                    {
                        somethingChanged = true;
                        // Backspace on an empty name changes nothing but still refreshes the
                        // lists.
                        int pLength = partialFile.Length;
                        if (pLength > 0)
                            partialFile = partialFile.Remove(pLength - 1, 1);
                    }
                    else
                    {
                        somethingChanged = true;
                        // Appends the key's enum name, so Keys.A adds "A" and a function key adds
                        // its name such as "F1".
                        partialFile += pressedKeys[pressIndex].ToString();
                    }
                    if (somethingChanged)
                    {
                        somethingHappened = true;
                        // Both lists come from the name as it stands before any clear requested
                        // this frame, in the folder after any climb.
                        DirectoryInfo dirInfo = new DirectoryInfo(FullPath);
                        Console.Write(FullPath);
                        Console.WriteLine();
                        // Nothing below runs for a missing folder, so the requested clear of the
                        // name is skipped there too.
                        if (Directory.Exists(FullPath))
                        {
                            FileInfo[] files = dirInfo.GetFiles(partialFile + "*." + fileExt);
                            DirectoryInfo[] dirs = dirInfo.GetDirectories(partialFile + "*");
                            
                            // Reset first because the directory list may have shrunk since the
                            // last refresh.
                            if (dirIndex < 0)
                                dirIndex = dirs.Length - 1;
                            else if (dirIndex >= dirs.Length)
                                dirIndex = 0;
                            
                            if (files.Length > 0)
                            {
                                if (pressedKeys[pressIndex] == Keys.Up)
                                {
                                    // Wraps both ways: with 3 matches, Up from index 0 gives -1
                                    // and then 2.
                                    fileIndex--;
                                    if (fileIndex >= files.Length)
                                    {
                                        fileIndex = 0;
                                    }
                                    else if (fileIndex < 0)
                                    {
                                        fileIndex = files.Length - 1;
                                    }

                                    fileChange = true;
                                    dirChange = false;

                                }
                                else if (pressedKeys[pressIndex] == Keys.Down)
                                {
                                    fileIndex++;
                                    if (fileIndex >= files.Length)
                                    {
                                        fileIndex = 0;
                                    }
                                    else if (fileIndex < 0)
                                    {
                                        fileIndex = files.Length - 1;
                                    }
                                    fileChange = true;
                                    dirChange = false;
                                }
                                else
                                {
                                    // Other keys only clamp the index. Unless only the directory
                                    // list is active, they switch to file mode, and Tab or Right
                                    // replaces the typed name with the highlighted file.
                                    if (fileIndex >= files.Length)
                                    {
                                        fileIndex = 0;
                                    }
                                    else if (fileIndex < 0)
                                    {
                                        fileIndex = files.Length - 1;
                                    }
                                    if (!(!fileChange && dirChange))
                                    {
                                        fileChange = true;
                                        if (pressedKeys[pressIndex] == Keys.Tab || pressedKeys[pressIndex] == Keys.Right)
                                        {
                                            partialFile = files[fileIndex].Name;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // With no matching files the display cannot follow the file list.
                                fileChange = false;
                            }

                            if (fileChange)
                            {
                                string dir;
                                if (drawPartialOnly)
                                    dir = PartialPath + "\\" + files[fileIndex].Name;
                                else
                                    dir = FullPath + "\\" + files[fileIndex].Name;

                                // Kept apart from partialFile, so highlighting a file does not
                                // change the typed name until it is completed.
                                possibleFileName = files[fileIndex].Name;
                                Text = dir.ToLower();

                                for (int i = 0; i < files.Length; i++)
                                {
                                    Console.Write(files[i].Name);
                                    Console.WriteLine();
                                }
                            }

                            if (dirs.Length > 0)
                            {
                                // Both PageUp and PageDown wrap around the list and take the
                                // display over from files.
                                if (pressedKeys[pressIndex] == Keys.PageUp)
                                {
                                    dirIndex--;
                                    if (dirIndex < 0)
                                        dirIndex = dirs.Length - 1;
                                    dirChange = true;
                                    fileChange = false;
                                }
                                else if (pressedKeys[pressIndex] == Keys.PageDown)
                                {
                                    dirIndex++;
                                    if (dirIndex >= dirs.Length)
                                        dirIndex = 0;
                                    dirChange = true;
                                    fileChange = false;
                                }
                                else
                                {
                                    // Clamps to the last directory rather than wrapping, and
                                    // forces directory mode so the clamped choice is shown.
                                    if (dirIndex >= dirs.Length)
                                    {
                                        dirIndex = dirs.Length - 1;
                                        dirChange = true;
                                    }
                                    if (dirChange)
                                    {
                                        if (pressedKeys[pressIndex] == Keys.Tab || pressedKeys[pressIndex] == Keys.Right)
                                        {
                                            dirChange = true;
                                            // Uses culture-sensitive ordering: with name "ma" and
                                            // directory "maps" the first Tab fills in "maps", and
                                            // the next Tab, where the names compare equal, enters
                                            // it and empties the name.
                                            if (String.Compare(partialFile, dirs[dirIndex].Name) >= 0)
                                            {
                                                partialPath += "\\" + dirs[dirIndex].Name;

                                                string dir;
                                                if (drawPartialOnly)
                                                    dir = PartialPath; 
                                                else
                                                    dir = FullPath;

                                                possibleFileName = "";
                                                Text = dir.ToUpper();
                                                partialFile = "";

                                                dirChange = false;
                                            }
                                            else
                                            {
                                                partialFile = dirs[dirIndex].Name;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                dirChange = false;
                            }
                            //change directory text
                            if (dirChange)
                            {
                                // Directories are shown in upper case so they stand apart from
                                // lowercased files.
                                string dir;
                                if (drawPartialOnly)
                                    dir = PartialPath + "\\" + dirs[dirIndex].Name;
                                else
                                    dir = FullPath + "\\" + dirs[dirIndex].Name;

                                possibleFileName = "";
                                Text = dir.ToUpper();

                                for (int i = 0; i < dirs.Length; i++)
                                {
                                    Console.Write(dirs[i].Name);
                                    Console.WriteLine();
                                }
                            }

                            // Runs after the lists were built, so the cleared name only affects
                            // the text shown when neither list is active and the next refresh.
                            if (clear)
                            {
                                partialFile = "";
                            }
                            //change full text
                            if (!fileChange && !dirChange)
                            {
                                // With neither list active, the display falls back to the typed
                                // name.
                                string dir;
                                if (drawPartialOnly)
                                    dir = PartialPath + "\\" + partialFile;
                                else
                                    dir = FullPath + "\\" + partialFile;
                                Text = dir.ToLower();

                            }

                        }
                    }

				}
    		}
		}
		// Stored even when nothing is pressed, so a released key counts as new when next pressed.
		oldPressedKeys = pressedKeys;

        // True after Escape or after any key that changed the name, index or mode.
        return somethingHappened;
    }
    public override void Draw(GraphicsDeviceManager graphics, GameMouse gameMouse)
    {
        base.Draw(graphics, gameMouse);

        Vector2 txtPos = PosToScreen(graphics) ;

        string str;
        if (drawPartialOnly)
        {
            str = partialPath + "\\" + partialFile;
        }
        else
        {
            str = FullPath + "\\" + partialFile;
        }


		// Case marks the mode: upper case while browsing directories, lower case otherwise.
		if(dirChange)
			str = str.ToUpper();
		else
			str = str.ToLower();

        font.DrawString(str, txtPos, new Color(partialFileColor), 0, 1, Vector2.Zero);

        BEffect.ResetGraphics(graphics);




        // Stacks the Accept and Cancel boxes below this box, each subY lower than the one above,
        // before they are drawn.
        acceptBox.Pos = new Vector2(Pos.X, Pos.Y + subY);
        acceptBox.Draw(graphics, gameMouse);
        cancelBox.Pos = new Vector2(acceptBox.Pos.X, acceptBox.Pos.Y + subY);
        cancelBox.Draw(graphics, gameMouse);
    }
}
