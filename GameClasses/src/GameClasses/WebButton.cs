/*
 * A menu button that opens a stored link when clicked. buttonFactory spawns it without adding it
 * to the level, parents it to a menu at the given offset, and points onClick at launchWebPage.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class WebButton : ButtonBase
    {
        String webLink = "";

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();
        }

        public static WebButton buttonFactory(MenuBase newParent, Vector2 newPos, String newWebLink, String newName)
        {
            WebButton result = (WebButton)GameObj.SpawnObj("GameClasses.WebButton", newParent, newParent, Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);
            result.setParent(newParent);
            result.offset = newPos;
            result.Pos = newPos;
            result.name = newName;
            result.webLink = newWebLink;
            // The click handler is bound to this instance, so each button opens its own link.
            result.onClick = result.launchWebPage;
            return result;
        }

        public void launchWebPage()
        {
            // Passes the link set by buttonFactory straight to Process.Start.
            System.Diagnostics.Process.Start(webLink);
        }


        public WebButton() { }

        
    }
}
