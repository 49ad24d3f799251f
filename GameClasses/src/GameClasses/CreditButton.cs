/*
 * Menu button carrying an optional target menu. buttonFactory spawns it by class name through
 * GameObj.SpawnObj with AddStyle.DONT_ADD, attaches it to the given parent menu, places it at the
 * given position and names it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class CreditButton : ButtonBase
    {
        public MenuBase changeToMenu = null;

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        public static CreditButton buttonFactory(
            MenuBase newParent,
            string name,
            Vector2 newPos)
        {
            // The parent menu fills both owner arguments and supplies the level and layer;
            // position starts at zero with unit scale until the lines below set it.
            CreditButton newButton = (CreditButton)GameObj.SpawnObj("GameClasses.CreditButton",
                newParent, newParent, Vector2.Zero,
                0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer,
                GameObj.AddStyle.DONT_ADD);
            newButton.setParent(newParent);

            newButton.offset = newPos;
            newButton.Pos = newPos;

            newButton.name = name;

            return newButton;
        }
    }
}
