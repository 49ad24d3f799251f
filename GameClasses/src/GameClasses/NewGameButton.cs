/*
 * A menu button for one level. The factory stores a level index and two callbacks supplied by the
 * owning menu. A click calls the start callback with that index. GetName asks the lock callback on
 * every call, so a locked level shows the locked text instead of its name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    [LevEditClass]
    public class NewGameButton : ButtonBase
    {
        /// <summary>
        /// Signature of the owner's handler that starts the level at the given index.
        /// </summary>
        public delegate void startGame(int indexNumber);
        /// <summary>
        /// Signature of the owner's check; true means the level is not yet available.
        /// </summary>
        public delegate bool isLocked(int indexNumber);
        protected startGame startGameMethod;
        isLocked isLockedMethod;
        protected int levelIndex;

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }
        
        public int LevelIndex
        {
            get { return levelIndex; }
        }

        /// <summary>
        /// Spawns with DONT_ADD, so the button appears only after the parent menu adds it. The
        /// name, both callbacks and the index are fixed here, and the same position is used for
        /// both offset and Pos.
        /// </summary>
        public static NewGameButton buttonFactory(MenuBase newParent, String name, Vector2 newPos, int newLevelIndex, startGame newStartGameMethod, isLocked checkIsLockedMethod)
        {
            NewGameButton newButton = (NewGameButton)GameObj.SpawnObj("GameClasses.NewGameButton", newParent, newParent,
            Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);
            newButton.setParent(newParent);
            newButton.startGameMethod = newStartGameMethod;
            newButton.isLockedMethod = checkIsLockedMethod;
            // Added with +=, so this handler runs alongside any other onClick handlers.
            newButton.onClick += newButton.callStartGame;
            newButton.levelIndex = newLevelIndex;
            newButton.offset = newPos;
            newButton.Pos = newPos;
            newButton.name = name;
            return newButton;
        }

        public override void onGainFocus()
        {
            base.onGainFocus();
        }

        public void callStartGame()
        {
            startGameMethod(levelIndex);
        }

        /// <summary>
        /// Checked on every call, so unlocking a level changes the text without rebuilding the
        /// button.
        /// </summary>
        public override string GetName()
        {
            if (isLockedMethod(levelIndex))
                return GameClasses.StringsMore.OptionLocked;
            else
                return name;
        }
    }
}
