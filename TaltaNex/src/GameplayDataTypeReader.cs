using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TaltaNex
{
    // This class is used to read files into the *TypeWriter* at runtime
    // MUST MATCH POSITIONS WITH *GameplayDataTypeWriter.cs* class file!!!
    // TRead is the nodes type.
    public class GameplayDataTypeReader : ContentTypeReader<GameplayData>
    {
        /// <summary>
        /// GameplayData loads through a shared byte buffer held on the game, so ObjScene.publicGame
        /// must be set before this content type is requested.
        /// </summary>
        protected override GameplayData Read(ContentReader input, GameplayData existingInstance)
        {
            GameplayData gameplayData = new GameplayData();

            // The buffer is reused for every gameplay asset, so Load must run before the next read
            // refills it.
            ByteCounter.ReadByteArray(
                ObjScene.publicGame.GetGameplayByteArray(),
                input,
                "GameplayDataTypeReader");
          
            gameplayData.Load(ObjScene.publicGame.GetGameplayByteArray(), GameplayData.CurrentContentMan);              

            return gameplayData;
        }
    }
}
