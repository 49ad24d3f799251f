/*
 * A menu button bound to one QuickSave. setQuicksave sets its label and click action, and a click
 * only moves the parent menu into LOAD_WAIT. The parent later calls loadQuickSave to do the actual
 * load. Draw writes either the save's name or its level name plus time and date. It records the
 * text position in lastDrawPos, which cursorInBounds uses for hit testing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
	[LevEditClass]
    public class QuickSaveButton : ButtonBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
            // Buttons are drawn at 0.8 size, and the cursor position is scaled to match.
            drawSize = 0.8f;
            cursorPos *= drawSize;
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        /// <summary>
        /// onClick is assigned, not added to, so reusing a pooled button for another save replaces
        /// its old action.
        /// </summary>
        public void setQuicksave(QuickSave newQuickSave)
        {
            quickSave = newQuickSave;
            name = quickSave.displayName();
            onClick = load;
        }

        /// <summary>
        /// Moves the parent to LOAD_WAIT only if it is not there already, so repeated clicks do not
        /// reset its state timer.
        /// </summary>
        public void load()
        {
            if (parentMenu != null)
            {
                if (parentMenu.CurrentState != MenuBase.STATES.LOAD_WAIT)
                {
                    parentMenu.CurrentState = MenuBase.STATES.LOAD_WAIT;
                }
            }
        }

        /// <summary>
        /// Returns the save's own load result; LoadQuickSaveMenu goes back to ACTIVE when this is
        /// false.
        /// </summary>
        public bool loadQuickSave()
        {
            return quickSave.load(MidGameAccess);
        }

        public static QuickSaveButton buttonFactory(MenuBase newParent)
        {
            QuickSaveButton newButton = (QuickSaveButton)GameObj.SpawnObj("GameClasses.QuickSaveButton", newParent, newParent,
            Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);
            newButton.setParent(newParent);
            return newButton;
        }

        /// <summary>
        /// The hit box is relative to the last drawn text position. It runs from 5*drawSize above
        /// to 20*drawSize below that point (-4 to +16 at size 0.8), and from 50 left to 300 right.
        /// </summary>
        public override bool cursorInBounds(Vector2 cPos)
        {
            float xPos = cPos.X;
            /*If it's not within the height of the button, then it's not within the button*/
            if (cPos.Y < lastDrawPos.Y - 5f * drawSize)
                return false;
            if (cPos.Y > lastDrawPos.Y + 20 * drawSize)
                return false;
            if (xPos < lastDrawPos.X - 50)
                return false;
            if (xPos > lastDrawPos.X + 300)
                return false;

            return true;
        }

        public MenuBase changeToMenu = null;
        protected QuickSave quickSave = null;
        bool overwriteName = false;
        
        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            float menuScaleRef = Scale.X;

            UniformScale = ButtonBase.menuScale;
            Pos = offset - camInfo.Pos;
            ForceAnimRefresh(updateThreadIndex);
            BitmapFont useFont = LowGame.fonts[4];
            Vector2 strSize = Vector2.Zero;

            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();

            // Auto saves, and buttons with no save, show the stored name; other saves show their
            // level name and save time.
            if (overwriteName || quickSave == null || (quickSave != null && quickSave.isAutoSave))
            {
                strSize = offset + new Vector2((float)(Scale.X * useFont.MeasureString(name) / 2), 0f);
                useFont.DrawStringShadowed(name, strSize, textColor, 0f, menuScaleRef);
            }
            else
            {
                // A level number outside the cosmetic name list draws nothing and leaves strSize
                // at zero, which is then used as lastDrawPos.
                if (quickSave.LevelNumber >= 0 && quickSave.LevelNumber < NewGameMenu.cosmeticNames.Length)
                {
                    string levelName = NewGameMenu.cosmeticNames[quickSave.LevelNumber];
                    strSize = offset + new Vector2((float)(Scale.X * useFont.MeasureString(levelName) / 2), 0f);
                    useFont.DrawStringShadowed(levelName, strSize, textColor, 0f, menuScaleRef);
                    Vector2 dateOffset = Vector2.Zero;
                    String dateString;
                    float dateOffsetMult;
                    float dateScaleMult;
                    dateString = quickSave.SaveDate.ToLocalTime().ToShortTimeString() + " - " + quickSave.SaveDate.ToShortDateString();
                    // The date is drawn at 0.7 of the menu scale, starting 300 to the right of the
                    // level name.
                    dateOffsetMult = Scale.X * 0.7f;
                    dateScaleMult = 300.0f;
                    dateOffset = offset + new Vector2(dateScaleMult + dateOffsetMult * useFont.MeasureString(dateString) / 2, 0f);
                    useFont.DrawStringShadowed(dateString, dateOffset, textColor, 0f, menuScaleRef * 0.7f);
                }
            }

            // Recorded after drawing so that the next cursorInBounds check uses this frame's text
            // position.
            lastDrawPos = strSize;

            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
        }
    }
}
