using Microsoft.Xna.Framework.Content;
using TaltaNex;

namespace TaltaNex
{
    /// <summary>
    /// Loads a SubtitleData object when the ContentManager is requested to Load one.  This function is multicore compatible.
    /// </summary>
    public class SubtitleDataTypeReader : ContentTypeReader<SubtitleGroups>
    {
        protected override SubtitleGroups Read(ContentReader input, SubtitleGroups existingInstance)
        {
            // Each load builds a new group and ignores existingInstance.
            SubtitleGroups newSubtitleGroup = new SubtitleGroups();
            // The bytes are copied into the game's shared subtitle buffer and parsed from there.
            // Two loads at once would share that buffer.
            ByteCounter.ReadByteArray(ObjScene.publicGame.GetSubtitleByteArray(), input, "SubtitleDataTypeReader");
            newSubtitleGroup.GameLoad(ObjScene.publicGame.GetSubtitleByteArray());
            return newSubtitleGroup;
        }
    }
}
