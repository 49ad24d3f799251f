using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TaltaNex
{
    // This class is used to read files into the *TypeWriter* at runtime
    // MUST MATCH POSITIONS WITH *DrawNodeTypeWriter.cs* class file!!!
    // TRead is the nodes type.
    public class AnimTypeReader : ContentTypeReader<AnimClip>
    {
        /// <summary>
        /// The clip, skeleton and rest pose come from static fields, so publicListIndex, publicSkel
        /// and publicRefPose must be set before this asset is loaded.
        /// </summary>
        protected override AnimClip Read(ContentReader input, AnimClip existingInstance)
        {
            AnimClip clip = new AnimClip( AnimClip.publicListIndex );

            // The channel tree and the skeleton links are built before any bytes are read, so the
            // loaded keys have channels to land in.
            clip.BuildTree(
                ObjScene.publicRefPose,
                clip.ChannelList);

            AnimClip.publicSkel.ConnectToRefChannels(
                ObjScene.publicRefPose,
                clip.ChannelList);

            // The zeroed skeleton copy is taken before the clip data is loaded.
            AnimClip.publicSkel.CopyZeroSkel();

            ByteCounter.ReadByteArray(
                ObjScene.publicGame.GetAnimByteArray(),
                input,
                "AnimTypeReader");

            clip.LoadHeader(ObjScene.publicGame.GetAnimByteArray());

            clip.Load(
                ObjScene.publicGame.GetAnimByteArray(),
                AnimClip.publicSkel,
                AnimClip.CurrentContentMan);
            
            // Frame bounds are normalized only once the header and all keys are loaded.
            clip.NormalizeFrameBounds();
            
            return clip;
        }
    }
}
