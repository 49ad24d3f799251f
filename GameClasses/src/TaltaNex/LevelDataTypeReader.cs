using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TaltaNex
{
    /// <summary>
    /// Content pipeline reader that turns a packed level asset into a Level by filling the shared
    /// level byte buffer and handing it to GameLoad.
    /// </summary>
    public class LevelDataTypeReader : ContentTypeReader<Level>
    {
        protected override Level Read(ContentReader input, Level existingInstance)
        {
            Level newLevel = new Level();
            
            //read the level data from the ContentReader
            ByteCounter.ReadByteArray(ObjScene.publicGame.GetLevelByteArray(), input, "LevelDataTypeReader");
            newLevel.GameLoad(ObjScene.publicGame.GetLevelByteArray());

            //return the level for use in the game
            return newLevel;
        } 
    }

    public class ActionLevelDataTypeReader : ContentTypeReader<ActionLevel>
    {
        protected override ActionLevel Read(ContentReader input, ActionLevel existingInstance)
        {
            // The stored name drops the "levels\\" folder prefix, so a level asset under that
            // folder is known by its bare name.
            string levelName = input.AssetName;
            levelName = levelName.Replace("levels\\", "");

            ActionLevel newLevel = new ActionLevel();
            newLevel.Name = levelName;

            //read the level data from the ContentReader
            ByteCounter.ReadByteArray(ObjScene.publicGame.GetLevelByteArray(), input, "ActionLevelDataTypeReader");
            newLevel.GameLoad(ObjScene.publicGame.GetLevelByteArray());

            //return the level for use in the game
            return newLevel;
        }
    }

    public class MenuLevelDataTypeReader : ContentTypeReader<MenuLevel>
    {
        protected override MenuLevel Read(ContentReader input, MenuLevel existingInstance)
        {
            MenuLevel newLevel = new MenuLevel();
            // Unlike ActionLevel, the menu level keeps the full asset name, folder prefix
            // included.
            newLevel.Name = input.AssetName;

            //read the level data from the ContentReader
            ByteCounter.ReadByteArray(ObjScene.publicGame.GetLevelByteArray(), input, "MenuLevelDataTypeReader");
            newLevel.GameLoad(ObjScene.publicGame.GetLevelByteArray());

            //return the level for use in the game
            return newLevel;
        }
    }
}
