/*
 * Drives the camera while the bounds volume (a linked object, or this volume itself) is active. It
 * can ask the view to consider this position, with or without special-focus camera flags, lock the
 * view to this X or Y, and lock the game zoom. A linked trigger object that is inactive suspends
 * all of this and releases the zoom. Per-frame state undoes each effect once it stops applying:
 * the zoom lock is released on the first frame nothing took it, special flags are reset the next
 * frame, and leaving a considered area starts a timed fast-follow. Nothing runs while a movie
 * plays.
 */
using Microsoft.Xna.Framework;

namespace GameClasses
{
    /// <summary>
    /// for WorldBlocks that control camera position/zoom.
    /// </summary>
    [LevEditClass]
    public class CamVolume : Volume
    {
        bool zoomSet = false;       //this is set by the first volume that takes control of the zoom.

        protected float zoom = -1.0f;
        [LevEditFloat]
        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        protected bool considerForView = false;
        [LevEditBool]
        public bool ConsiderForView
        {
            get { return considerForView; }
            set { considerForView = value; }
        }

        protected bool considerForViewOnly = false;
        [LevEditBool]
        public bool ConsiderForViewOnly
        {
            get { return considerForViewOnly; }
            set { considerForViewOnly = value; }
        }

        /// <summary>
        /// Shared by every CamVolume; fastCamTimer is compared against it after each frame's step
        /// is added.
        /// </summary>
        static float fastCamTime = 2000; //2 sec
        GameObj cameraBoundsVol = null;
        protected int cameraBoundsLink = -1;
        [LevEditGameObjLink]
        public int CameraBoundsLink
        {
            get { return cameraBoundsLink; }
            set { cameraBoundsLink = value; }
        }

        protected bool lockToX = false;
        [LevEditBool]
        public bool LockToX
        {
            get { return lockToX; }
            set { lockToX = value; }
        }

        protected bool lockToY = false;
        [LevEditBool]
        public bool LockToY
        {
            get { return lockToY; }
            set { lockToY = value; }
        }

        protected int triggerLink = -1;
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        protected GameObj triggerObj = null;    //the player must be hitting this to enable

        bool specialFlagsSet = false;    //set to true by a volume that sets the view special flags

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Only positive links are looked up, so both the default -1 and 0 leave the volume
            // bounding itself.
            if (cameraBoundsLink > 0)
            {
                cameraBoundsVol = ConnectObj(cameraBoundsLink);
            }

            //if there's no connected volume, connect to self.
            if (cameraBoundsVol == null)
            {
                // A failed lookup also lands here, so cameraBoundsVol is non-null after PostLoad
                // and Update can call isActive on it without a check.
                cameraBoundsVol = this;
            }

            triggerObj = ConnectObj(triggerLink);
        }

        bool active = true;
        bool considerActive = false;
        bool fastCamActive = false;
        float fastCamTimer = 0;
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            // Returning before anything else means fastCamTimer does not advance and no lock is
            // released for the length of the movie.
            if (MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying) return;
            base.Update(frameTime, newThreadIndex);

            if (triggerObj != null)
            {
                // When a trigger object is linked and inactive, any zoom lock this volume holds is
                // released, then this returns before anything else runs.
                if (!triggerObj.isActive())
                {
                    if (zoomSet)
                    {
                        zoomSet = false;
                        CamAccess.UnlockGameZoom();
                    }
                    return;
                }
            }

            // Special-focus flags set last frame are replaced by NO_LOW_PRIORITY here. If the
            // volume still applies, the branch below sets SPECIAL_FOCUS again, so the flags
            // persist only while it keeps applying frame after frame.
            if (specialFlagsSet)
            {
                MidGame.cameraFlags = (int)MidGame.CAM_FLAGS.NO_LOW_PRIORITY;
                specialFlagsSet = false;
            }
            {
                // zoomTaken lives for one frame while zoomSet survives between frames. Comparing
                // the two below detects the first frame on which this volume stopped supplying a
                // zoom.
                bool zoomTaken = false;

                bool cameraBoundsWasActive = false;
                if (active)
                {
                    if (cameraBoundsVol.isActive())
                    {
                        if (considerForViewOnly)
                        {
                            //wasn't looked at, and should be
                            considerActive = true;
                            cameraBoundsWasActive = true;
                            MidGame.cameraFlags = (int)MidGame.CAM_FLAGS.SPECIAL_FOCUS;
                            specialFlagsSet = true;
                            ConsiderForViewFlags(Pos, MidGame.CAM_FLAGS.SPECIAL_FOCUS);
                        }
                        else if (considerForView)
                        {
                            //wasn't looked at, and should be
                            considerActive = true;
                            cameraBoundsWasActive = true;
                            ConsiderForViewNormal(Pos);
                        }

                        // If both locks are set, only the X lock is applied.
                        if (lockToX)
                            CamAccess.LockViewX(Pos.X);
                        else if (lockToY)
                        {
                            CamAccess.LockViewY(Pos.Y);
                        }

                        // The default zoom of -1, or any value not above zero, means this volume
                        // never touches the zoom.
                        if (zoom > 0)
                        {
                            zoomTaken = true;
                            zoomSet = true;
                            CamAccess.LockGameZoom(zoom);
                            // When the requested zoom is under levelZoomMin, ForceZoomMin is also
                            // called with it; for example, a zoom of 0.5 with a level minimum of
                            // 0.8 lowers the minimum to 0.5.
                            if (zoom < CamAccess.levelZoomMin)
                                CamAccess.ForceZoomMin(zoom);
                        }
                    }
                    if (cameraBoundsVol == this)
                    {
                        //if no linked volume was found, use self
                        triggered = PlayerInVolume(this, true, true);
                    }
                }

                // considerActive is cleared here, so this fires once on the first inactive frame
                // after the volume has been active. It starts the fast-follow window.
                if (considerActive && !cameraBoundsWasActive)
                {
                    considerActive = false;
                    fastCamActive = true;
                    fastCamTimer = 0;
                }
                // Fast follow is requested every frame until the accumulated step exceeds
                // fastCamTime. With steps of 16, the timer reaches 2016 on the 126th frame, which
                // still calls SetFastFollow before the window closes.
                if (fastCamActive)
                {
                    CamAccess.SetFastFollow();
                    fastCamTimer += frameTime.GetStep();
                    if (fastCamTimer > fastCamTime)
                    {
                        fastCamActive = false;
                    }
                }

                // A volume that keeps supplying a zoom holds the lock across frames. The first
                // frame it stops, the lock is released, and for a consider-only volume its special
                // camera flags are undone as well.
                if (zoomSet && !zoomTaken)
                {
                    zoomSet = false;
                    CamAccess.UnlockGameZoom();
                    if (considerForViewOnly)
                    {
                        MidGame.SetCamNoLowPriority();
                        specialFlagsSet = false;
                    }
                }
            }
        }
    }
}
