/*
 * Turns keyboard state, polled on each Update, into edits of a caller-owned text string for a box
 * that takes either free text or a numeric value. Update compares this call's pressed keys with
 * the previous call's, so each key acts only on the call where it goes down. It then appends,
 * removes or replaces characters according to the edit type. The caller reads StringReady to learn
 * that Enter confirmed the text and Exit to learn that Escape cancelled, and Start clears both
 * flags before a new edit.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

   
public class BoxInput
{
    /// <summary>
    /// STRING, FLOAT and ANGLE accept a period, but only STRING takes letters and symbols; INT,
    /// BOOL and GAMEOBJ_LINK respond only to digits, minus, backspace, delete, Enter and Escape.
    /// </summary>
    public enum EDIT_TYPE
    {
        STRING,
        FLOAT,
        INT,
        ANGLE,
        BOOL,
        GAMEOBJ_LINK
    }

    private bool exit = false;	// Was user requesting exit (e.g. escape key)

    /// <summary>
    /// Set by Enter once the text passes the edit type's check; the caller clears it through the
    /// setter or through Start.
    /// </summary>
    private bool strReady = false;

    private EDIT_TYPE editType;
 
    public bool Exit
    {
        get { return exit;  }
    }

    public bool StringReady
    {
        get { return strReady; }
        set { strReady = value; }
    }



    public BoxInput(EDIT_TYPE newEditType)
    {
        // Seeding with the keys already down means a key held while the box is created is not read
        // as a new press on the first Update.
        oldPressedKeys = Keyboard.GetState().GetPressedKeys();
        editType = newEditType;
    }
    

    public void Start()
    {
        strReady = false;
        exit = false;
    }

    public void End()
    {
        exit = true;
    }

    
    /// <summary>
    /// Keys down at the previous Update, used to detect new presses. It is replaced on every call,
    /// even when nothing is pressed, so releasing all keys lets the next press count again.
    /// </summary>
    Keys[] oldPressedKeys;

    /// <summary>
    /// Returns true when at least one newly pressed key was accepted this call; a lone Escape,
    /// ignored keys and held keys return false. inputText is edited in place through ref.
    /// </summary>
    public bool Update(GameMouse gameMouse, ref string inputText)
    {
        bool inputStarted = false;

        Keys[] pressedKeys = Keyboard.GetState().GetPressedKeys();
        if(pressedKeys.Length > 0)
        {
            bool gotValidEntry = false;
            // Shift is read once per call, so every new key in this call gets the same case and
            // symbol choice.
            bool shiftKey = Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift);
            for (int i = 0; i < pressedKeys.Length; i++)
            {
                bool isNewKey = true;
                // A key counts as new only if it was not down on the previous call; several new
                // keys are applied in the order GetPressedKeys lists them.
                for (int j = 0; j < oldPressedKeys.Length; j++)
                {
                    if(pressedKeys[i] == oldPressedKeys[j])
                    {
                        isNewKey = false;
                    }
                }
                if(isNewKey == true)
                {
                    if (pressedKeys[i] == Keys.Enter)
                    {   // Return/Enter
                        gotValidEntry = true;
                        if (editType == EDIT_TYPE.STRING)
                        {
                            strReady = true;
                        }
                        else
                        {
                            // Numeric types refuse to confirm an empty box or a lone minus, so a
                            // bare "-" is never reported as ready.
                            if (inputText.Length > 0)
                            {
                                if (inputText != "-")
                                {
                                    strReady = true;
                                }
                            }
                        }
                    }
                    else if (pressedKeys[i] == Keys.Escape)
                    {   // Escape key, cancel editing
                        End();
                    }
                    else if (pressedKeys[i] == Keys.Delete)
                    {   // Clears the text
                        if (editType == EDIT_TYPE.STRING)
                        {
                            inputText = "";
                        }
                        else
                        {
                            // Numeric boxes reset to "0" rather than to empty text, so a following
                            // minus still replaces it.
                            inputText = "0";
                        }
                        gotValidEntry = true;
                    }
                    else if (pressedKeys[i] == Keys.Up || pressedKeys[i] == Keys.Down)
                    {   // Do nothing
                    }
                    else if (pressedKeys[i] == Keys.PageUp || pressedKeys[i] == Keys.PageDown)
                    {   // Do nothing
                    }
                    else if (pressedKeys[i] == Keys.Left)
                    {   // Do nothing
                    }
                    else if (pressedKeys[i] == Keys.Right || pressedKeys[i] == Keys.Tab)
                    {   // Do nothing
                    }
                    else if (pressedKeys[i] == Keys.Back)
                    {
                        gotValidEntry = true;
                        int endPos = inputText.Length;
                        if (endPos > 0)
                        {
                            inputText = inputText.Remove(endPos - 1, 1);
                        }
                    }
                    else if (pressedKeys[i] == Keys.OemMinus && !shiftKey)
                    {   // Minus key
                        gotValidEntry = true;
                        // Minus only starts a number: empty or "0" text becomes "-", and any other
                        // text is left unchanged, though the key still counts as input, e.g. "5"
                        // stays "5".
                        if (inputText.Length == 0 || inputText == "0")
                        {
                            inputText = "-";
                        }
                    }
                    else if ((int)pressedKeys[i] >= 48 && (int)pressedKeys[i] <= 57)
                    {   // Numbers 0 to 9 (no numpad)
                        gotValidEntry = true;
                        // Top-row digit codes run in order, so subtracting the first code gives
                        // the digit: 55 - 48 = 7.
                        int keyChar = (int)pressedKeys[i] - 48;
                        inputText += keyChar.ToString();
                    }
                    else if (editType == EDIT_TYPE.FLOAT || editType == EDIT_TYPE.ANGLE || editType == EDIT_TYPE.STRING)
                    {
                        if (pressedKeys[i] == Keys.OemPeriod)
                        {   // Period sign

                            gotValidEntry = true;
                            // Only the first period is kept: "3.1" plus another period stays
                            // "3.1".
                            int instanceNumber = inputText.IndexOf(".");
                            if (instanceNumber < 0)
                            {
                                inputText += ".";
                            }
                        }
                        else if (editType == EDIT_TYPE.STRING)
                        {
                            if (pressedKeys[i] == Keys.CapsLock)
                            {   // Caps is handled by the ToString() function
                            }
                            else if (shiftKey && pressedKeys[i] == Keys.OemMinus)
                            {
                                // Reached only with Shift held, since the earlier minus branch
                                // takes the unshifted minus.
                                gotValidEntry = true;
                                inputText += "_";
                            }
                            else if (shiftKey && pressedKeys[i] == Keys.D8)
                            {
                                gotValidEntry = true;
                                inputText += "*";
                            }
                            else if (pressedKeys[i] == Keys.OemComma || pressedKeys[i] == Keys.OemSemicolon
                                    || pressedKeys[i] == Keys.OemQuotes || pressedKeys[i] == Keys.OemMinus
                                    || pressedKeys[i] == Keys.OemPlus || pressedKeys[i] == Keys.LeftWindows
                                    || pressedKeys[i] == Keys.RightWindows || pressedKeys[i] == Keys.LeftAlt
                                    || pressedKeys[i] == Keys.LeftControl || pressedKeys[i] == Keys.RightAlt
                                    || pressedKeys[i] == Keys.RightControl || pressedKeys[i] == Keys.RightShift
                                    || pressedKeys[i] == Keys.LeftShift || pressedKeys[i] == Keys.Home
                                    || pressedKeys[i] == Keys.End || pressedKeys[i] == Keys.PageDown
                                    || pressedKeys[i] == Keys.PageUp
                                    || ((int)pressedKeys[i] >= 112 && (int)pressedKeys[i] <= 123)
                                    || ((int)pressedKeys[i] >= 96 && (int)pressedKeys[i] <= 105)
                                    || pressedKeys[i] == Keys.OemClear
                                    || pressedKeys[i] == Keys.PrintScreen
                                    || pressedKeys[i] == Keys.Insert
                                    || pressedKeys[i] == Keys.Multiply
                                    || pressedKeys[i] == Keys.OemCloseBrackets
                                    || pressedKeys[i] == Keys.Scroll
                                    || pressedKeys[i] == Keys.NumLock
                                    || pressedKeys[i] == Keys.OemOpenBrackets
                                    || pressedKeys[i] == Keys.OemBackslash
                                    || pressedKeys[i] == Keys.Divide)
                            {   // So far, unused so do nothing

                            }
                            else if (pressedKeys[i] == Keys.Space)
                            {
                                gotValidEntry = true;
                                inputText += " ";
                            }
                            else if (pressedKeys[i] == Keys.OemQuestion)
                            {
                            }
                            else if (pressedKeys[i] == Keys.OemPipe)
                            {
                                gotValidEntry = true;
                                inputText += "\\";
                            }
                            else
                            {
                                gotValidEntry = true;
                                // Any key not filtered above appends its enum name, lowercased
                                // when Shift is up: Keys.A gives "a", or "A" with Shift.
                                string appendChar = pressedKeys[i].ToString();
                                if (!shiftKey)
                                {
                                    appendChar = appendChar.ToLower();
                                }

                                inputText += appendChar;
                            }
                        }
                    }
                }
            }
            // One accepted key is enough to report input for the call, even if others were
            // ignored.
            if (gotValidEntry == true)
            {
                inputStarted = true;
            }
        }
        oldPressedKeys = pressedKeys;

        return inputStarted;
    }

}
