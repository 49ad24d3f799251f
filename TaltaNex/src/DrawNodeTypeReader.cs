using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TaltaNex
{
    // This class is used to read files into the *TypeWriter* at runtime
    // MUST MATCH POSITIONS WITH *DrawNodeTypeWriter.cs* class file!!!
    // TRead is the nodes type.
    public class DrawNodeTypeReader : ContentTypeReader<ObjScene>
    {
        /// <summary>
        /// The scene is built before any bytes are read, so its constructor only sees the static
        /// game and content manager, not this asset's data.
        /// </summary>
        protected override ObjScene Read(ContentReader input, ObjScene existingInstance)
        {
            ObjScene scene = new ObjScene(ObjScene.publicGame, "");

            // The shared draw-node buffer is filled here and read straight after; two loads at
            // once would overwrite each other's bytes.
            ByteCounter.ReadByteArray(
                ObjScene.publicGame.GetDrawNodeByteArray(),
                input,
                "DrawNodeTypeReader");

            scene.Load(ObjScene.publicGame.GetDrawNodeByteArray(), ObjScene.CurrentContentMan);
            
            return scene;
        }
    }
}
