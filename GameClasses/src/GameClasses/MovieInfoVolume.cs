/*
 * Holds the editor-set values for one step of a cutscene chain: camera zoom, travel, wait and fade
 * timings, hero drive settings, overlay and talking indexes, and an attachment link with a joint
 * id. Each value is exposed through a property tagged with a LevEdit attribute whose kind (float,
 * bool, int or object link) matches the field. After load, PostLoad turns the integer link into a
 * reference to the next volume, so the chain can be walked one step at a time through
 * NextMovieInfoVolume.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    /// <summary>
    /// Level-editor step in a cutscene chain; the fields below are editable values read elsewhere,
    /// and this class only resolves its link to the next step.
    /// </summary>
    [LevEditClass]
    public class MovieInfoVolume : Volume
    {
        /// <summary>
        /// Assigned only in PostLoad, from whatever ConnectVolume returns for nextMovieInfoLink.
        /// </summary>
        MovieInfoVolume nextMovieInfoVolume = null;
        /// <summary>
        /// Defaults to -1 until the editor stores a link through NextMovieInfoLink.
        /// </summary>
        protected int nextMovieInfoLink = -1;

        // camera code
        protected float zoom = -1;
        /// <summary>
        /// Travel and wait both default to 1000 unless the level data overrides them.
        /// </summary>
        protected float travelTime = 1000;
        protected float waitTime = 1000;

        /// <summary>
        /// Fading is off by default: zero fade time with both fade flags false.
        /// </summary>
        protected float fadeTime = 0;
        protected bool fadeIn = false;
        protected bool fadeOut = false;
        
        // hero code
        protected float driveTime = 0;
        /// <summary>
        /// Unless edited, the hero drives at 0.25 and brakes at the end.
        /// </summary>
        protected float driveSpeed = 0.25f;
        protected bool hitBrakes = true;

        /// <summary>
        /// Stays -1 unless the editor sets it.
        /// </summary>
        int overlayTextIndex = -1;
        int talkingIndex = -1;

        /// <summary>
        /// Unlike nextMovieInfoLink, this link is never resolved to an object in this class; it
        /// stays a plain int.
        /// </summary>
        protected int attachObjLink = -1;
        /// <summary>
        /// Defaults to -1; this class only stores the joint id and never reads it.
        /// </summary>
        protected int attachJointId = -1;

        /// <summary>
        /// Null until PostLoad has resolved the link.
        /// </summary>
        public MovieInfoVolume NextMovieInfoVolume
        { get { return nextMovieInfoVolume; } }

        /// <summary>
        /// The editor stores the linked object as an int id; PostLoad converts it to the actual
        /// volume.
        /// </summary>
        [LevEditGameObjLink]
        public int NextMovieInfoLink
        {
            get { return nextMovieInfoLink; }
            set { nextMovieInfoLink = value; }
        }

        [LevEditFloat]
        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        [LevEditFloat]
        public float TravelTime
        {
            get { return travelTime; }
            set { travelTime = value; }
        }

        [LevEditFloat]
        public float WaitTime
        {
            get { return waitTime; }
            set { waitTime = value; }
        }

        [LevEditFloat]
        public float FadeTime
        {
            get { return fadeTime; }
            set { fadeTime = value; }
        }

        [LevEditBool]
        public bool FadeIn
        {
            get { return fadeIn; }
            set { fadeIn = value; }
        }

        [LevEditBool]
        public bool FadeOut
        {
            get { return fadeOut; }
            set { fadeOut = value; }
        }

        [LevEditFloat]
        public float DriveTime
        {
            get { return driveTime; }
            set { driveTime = value; }
        }

        [LevEditFloat]
        public float DriveSpeed
        {
            get { return driveSpeed; }
            set { driveSpeed = value; }
        }

        [LevEditBool]
        public bool HitBrakes
        {
            get { return hitBrakes; }
            set { hitBrakes = value; }
        }

        [LevEditInt]
        public int OverlayTextIndex
        {
            get { return overlayTextIndex; }
            set { overlayTextIndex = value; }
        }

        [LevEditInt]
        public int TalkingIndex
        {
            get { return talkingIndex; }
            set { talkingIndex = value; }
        }

        [LevEditGameObjLink]
        public int AttachObjLink
        {
            get { return attachObjLink; }
            set { attachObjLink = value; }
        }

        [LevEditInt]
        public int AttachJointId
        {
            get { return attachJointId; }
            set { attachJointId = value; }
        }

        public MovieInfoVolume()
        {
        }

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        /// <summary>
        /// The next-step link is resolved after base.PostLoad has run, so changing
        /// NextMovieInfoLink after load does not change NextMovieInfoVolume.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            // The cast throws if the linked object exists but is not a MovieInfoVolume.
            nextMovieInfoVolume = (MovieInfoVolume)
                ConnectVolume(nextMovieInfoLink);
        }

        /// <summary>
        /// Empty overrides leave triggering with no effect on this volume.
        /// </summary>
        public override void TriggerOn(int number)
        {
        }

        /// <summary>
        /// Like TriggerOn, this ignores the trigger number.
        /// </summary>
        public override void TriggerOff(int number)
        {
        }

        /// <summary>
        /// Adds no per-frame behaviour of its own; all updating happens in the base class.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }
    }
}
