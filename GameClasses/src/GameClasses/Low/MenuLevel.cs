/*
 * Level that keeps a reference to the MenuTitle object found while its objects are post-loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses.Low
{
    public class MenuLevel : Level
    {
        protected MenuTitle menuTitle;
        public MenuTitle MenuTitleAccess { get { return menuTitle; } }

        #region Constructor, Destructor

        public MenuLevel()
        {
        }
        #endregion

        public override void PostLoad()
        {
            base.PostLoad();
        }

        protected override void RecursivePostLoadCallback(GameObj gameObj)
        {
            base.RecursivePostLoadCallback(gameObj);

            // Checked for every object visited. The last MenuTitle found is kept, and the field
            // stays null if there is none.
            if (gameObj is MenuTitle)
            {
                menuTitle = (MenuTitle)gameObj;
            }
        }
    }
}
