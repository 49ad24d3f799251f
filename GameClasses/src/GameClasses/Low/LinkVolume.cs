/*
 * Level-editor volume that links to a next and a previous LinkVolume and carries an editable speed
 * value. The links are stored as editor int ids and resolved into object references only in
 * PostLoad, so NextLinkVolume and PrevLinkVolume stay null before PostLoad runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses.Low
{
    [LevEditClass]
    public class LinkVolume : Volume
    {
        /// <summary>
        /// Only stored and exposed here, for other code to read.
        /// </summary>
        float speedModNext = 0;
        [LevEditFloat]
        public float SpeedModNext
        {
            get { return speedModNext; }
            set { speedModNext = value; }
        }

        /// <summary>
        /// −1 is the value when no link is set.
        /// </summary>
        int nextLinkVolumeLink = -1;   // Default val defined in XLEV
        LinkVolume nextLinkVolume = null;

        [LevEditGameObjLink]
        public int NextLinkVolumeLink { get { return nextLinkVolumeLink; } set { nextLinkVolumeLink = value; } }
        public LinkVolume NextLinkVolume { get { return nextLinkVolume; } }

        int prevLinkVolumeLink = -1;   // Default val defined in XLEV
        LinkVolume prevLinkVolume = null;

        [LevEditGameObjLink]
        public int PrevLinkVolumeLink { get { return prevLinkVolumeLink; } set { prevLinkVolumeLink = value; } }
        public LinkVolume PrevLinkVolume { get { return prevLinkVolume; } }

        #region Constructor, Destructor

        public LinkVolume()
        {
        }
        #endregion

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // The cast throws if ConnectVolume returns an object that is not a LinkVolume; a null
            // result stays null.
            nextLinkVolume = (LinkVolume)ConnectVolume(nextLinkVolumeLink);
            prevLinkVolume = (LinkVolume)ConnectVolume(prevLinkVolumeLink);
        }
    }
}
