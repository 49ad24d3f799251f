/*
 * A menu button that applies the chosen screen resolution when clicked. A parent menu creates it
 * through buttonFactory, which spawns it outside the level, ties its click to applyRes and places
 * it at the given position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class ApplyResButton : ButtonBase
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
        /// Builds a button owned by the parent menu and not added to the level. Its label is always
        /// the apply-resolution string.
        /// </summary>
        public static ApplyResButton buttonFactory(MenuBase newParent, Vector2 newPos)
        {
            ApplyResButton button = (ApplyResButton)GameObj.SpawnObj("GameClasses.ApplyResButton", newParent, newParent,
                Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);

            button.setParent(newParent);
            // The handler is bound to this button's own instance, so each button built here
            // applies the resolution on its own click.
            button.onClick += new BasicEvent(button.applyRes);

            button.offset = newPos;
            button.Pos = newPos;

            button.name = StringsMore.ApplyResolution;
            return button;
        }

        public void applyRes()
        {
            // Hands the work to the video settings menu, passing this object's game instance.
            MenuSettingsVideo.setResolutionReal(MidGameAccess);
        }
    }
}
