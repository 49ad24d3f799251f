/*
 * Keeps one shared achievement object. SpawnStatic creates it once under a given owner, and its
 * PostLoad builds 30 achievement sprites and fills the static achievements array from
 * Achievement's parallel tables.
 */
using Microsoft.Xna.Framework;

namespace DALSATIX.SteamFacade
{
	public class SteamStuff : GameObj
	{
        public static SteamStuff staticThis;

        /// <summary>
        /// Once staticThis is set, later calls do nothing, whatever owner they pass.
        /// </summary>
        public static void SpawnStatic(GameObj newOwner)
        {
            if (staticThis == null)
            {
                staticThis = (SteamStuff)SpawnObj("DALSATIX.SteamFacade.SteamStuff", newOwner,
                    newOwner, Vector2.Zero, 0, Vector2.One, 1, 1,
                    newOwner.LevelAccess,
                    newOwner.Layer, AddStyle.DONT_ADD);
            }
        }

        private AchievementSprite[] sprites = null;
        public static Achievement[] achievements = new Achievement[30];

        public override void PostLoad()
        {
            base.PostLoad();

            sprites = new AchievementSprite[30];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = new AchievementSprite(i);
                // Requires MidGameAccess to be an XNA Game, because the cast is what supplies its
                // content manager.
                sprites[i].LoadContent(((Microsoft.Xna.Framework.Game)MidGameAccess).Content, MidGameAccess);
                sprites[i].LaunchInternal(this, Vector2.Zero);
            }

            for (int i = 0; i < achievements.Length; i++)
            {
                // Indexing the array writes each struct element in place; copying the element to a
                // local variable first would lose these values.
                achievements[i].achIndex = (ACH_INDEX)i;
                achievements[i].apiName = Achievement.apiNames[i];
                achievements[i].displayName = Achievement.displayNames[i];
                achievements[i].description = Achievement.descriptions[i];
            }

        }
	}
}
