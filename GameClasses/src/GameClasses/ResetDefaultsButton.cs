/*
 * A button that, when clicked, tells its parent menu to restore default settings. buttonFactory
 * creates it, connects it to the parent, and hooks Resetter to the click event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class ResetDefaultsButton : ButtonBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        /// <summary>
        /// Spawns the button with DONT_ADD, wires its click to Resetter, and sets both offset and
        /// Pos to the given position.
        /// </summary>
        public static ResetDefaultsButton buttonFactory(MenuBase newParent, String name, String newDesc, Vector2 newPos)
        {
            ResetDefaultsButton button = (ResetDefaultsButton)GameObj.SpawnObj("GameClasses.ResetDefaultsButton", newParent, newParent,
                Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);

            button.setParent(newParent);
            button.description = newDesc;
            button.onClick += new BasicEvent(button.Resetter);

            button.offset = newPos;
            button.Pos = newPos;

            button.name = name;
            return button;
        }

        /// <summary>
        /// Does nothing when there is no parent menu.
        /// </summary>
        public void Resetter()
        {
            if (parentMenu != null)
            {
                parentMenu.SetDefaults();
            }
        }
    }
}
