/*
 * Level-editor volume that runs a scripted camera sequence. A start is requested when the player
 * enters the volume or when TriggerOn is called, and it can be held back by a trigger object or an
 * object that must be gone first. In ON it walks a chain of MovieInfoVolume nodes through
 * NextMovieInfoVolume. For each node it moves the camera focus toward the node, or follows an
 * attached object, for travelTime. It then waits, can drive the hero toward the node, fades the
 * screen and shows dialog. When the chain ends it can change level and goes to OFF_WAIT until the
 * HUD dialog ends. Leaving OFF_WAIT restores the camera.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class MovieDirectorVolume : Volume
    {
        public enum ACTORS
        {
            SAM,
            GENERAL,
            OTHER1,
            OTHER2,
            OTHER3,
            ALL_ENEMIES
        }

        /// <summary>
        /// Resolved from startMovieInfoLink in PostLoad. It becomes the first target each time the
        /// state enters ON.
        /// </summary>
        MovieInfoVolume startMovieInfoVolume = null;
        [LevEditGameObjLink]
        public int StartMovieInfoLink
        {
            get { return startMovieInfoLink; }
            set { startMovieInfoLink = value; }
        }
        /// <summary>
        /// -1 is the unset default for this link id and the other link ids below.
        /// </summary>
        protected int startMovieInfoLink = -1;

        // start this move once triggered
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        protected int triggerLink = -1;
        /// <summary>
        /// Resolved in PostLoad. While it is set and inactive, the OFF state does nothing, and even
        /// a TriggerOn request stays pending.
        /// </summary>
        protected GameObj triggerObj = null;

        // start this move when that other object is gone
        [LevEditGameObjLink]
        public int StartWhenGoneLink
        {
            get { return startWhenGoneLink; }
            set { startWhenGoneLink = value; }
        }
        /// <summary>
        /// When startWhenGoneLink is set, entering the volume starts the movie only once this
        /// object is null, deleted or dead.
        /// </summary>
        private GameObj startWhenGoneObj = null;
        protected int startWhenGoneLink = -1;

        [LevEditBool]
        public bool PlayOnce
        {
            get { return playOnce; }
            set { playOnce = value; }
        }
        protected bool playOnce = true;

        [LevEditInt]
        public int TalkingIndex
        {
            get { return talkingIndex; }
            set { talkingIndex = value; }
        }
        /// <summary>
        /// Sent to the HUD on every ON frame. A node replaces it only when the node's own index is
        /// not -1, so dialog carries over nodes that set none.
        /// </summary>
        private int talkingIndex = -1;

        public int OverlayTextIndex
        {
            get { return overlayTextIndex; }
            set { overlayTextIndex = value; }
        }
        /// <summary>
        /// Copied from every node, including -1, which shows no overlay message.
        /// </summary>
        private int overlayTextIndex = -1;

        [LevEditGameObjLink]
        public int LoadLevelVolumeLink
        {
            get { return targetLoadVolumeLink; }
            set { targetLoadVolumeLink = value; }
        }
        protected int targetLoadVolumeLink = -1;
        /// <summary>
        /// Its changeLevel runs when the node chain ends with the hero alive, or when a forced
        /// fade-out completes.
        /// </summary>
        protected LoadLevelVolume targetLoadVolume = null;

        [LevEditBool]
        public bool DoForceFadeOut
        {
            get { return doForceFadeOut; }
            set { doForceFadeOut = value; }
        }
        /// <summary>
        /// Gates ForceFadeOut; while this is false, that call does nothing.
        /// </summary>
        protected bool doForceFadeOut = false;

        /// <summary>
        /// PostLoad fills slots 1 to 4 from the actor links; slot 0 is not assigned there.
        /// </summary>
        public MovieActor[] movieActors = new MovieActor[5];

        [LevEditGameObjLink]
        public int MovieActorLink1
        {
            get { return movieActorLink1; }
            set { movieActorLink1 = value; }
        }
        protected int movieActorLink1 = -1;

        [LevEditGameObjLink]
        public int MovieActorLink2
        {
            get { return movieActorLink2; }
            set { movieActorLink2 = value; }
        }
        protected int movieActorLink2 = -1;

        [LevEditGameObjLink]
        public int MovieActorLink3
        {
            get { return movieActorLink3; }
            set { movieActorLink3 = value; }
        }
        protected int movieActorLink3 = -1;

        [LevEditGameObjLink]
        public int MovieActorLink4
        {
            get { return movieActorLink4; }
            set { movieActorLink4 = value; }
        }
        protected int movieActorLink4 = -1;

        /// <summary>
        /// Taken from the current node. While it exists and isn't deleted, the camera focus follows
        /// it instead of moving in a straight line.
        /// </summary>
        GameObj attachObj = null;
        protected int attachJointId = -1;

        private enum STATES
        {
            OFF,
            OFF_WAIT,
            ON,
            ON_CHANGED_LEVEL
        }
        STATES CurrentState
        {
            get { return currentState; }
            set
            {
                // Once triggered is set, a request to enter ON is dropped and the state stays as
                // it was, so the sequence cannot start again while triggered stays true.
                if( value == STATES.ON )
                {
                    if( triggered )
                    {
                        triggered = true;
                        return;
                    }
                }
                // Leaving OFF_WAIT, whatever the new state is, ends the movie. It clears the movie
                // flag and the dialog, relocks the zoom saved on entry, and calls ForceZoomMin
                // when that zoom is below levelZoomMin.
                if( currentState == STATES.OFF_WAIT )
                {
                    MidGame.MoviePlaying = false;
                    A_U = false;
                    CamAccess.UnlockGameZoom();
                    MidGame.SetCamNoLowPriority();
                    HudObj.staticHud.ClearTalkingWhole();
                    if( oldZoom > 0f )
                    {
                        CamAccess.LockGameZoom( oldZoom );
                        if( oldZoom < CamAccess.levelZoomMin )
                            CamAccess.ForceZoomMin( oldZoom );
                    }
                }
                currentState = value;
                // Entering ON saves the current zoom for the restore above, stops the hero, starts
                // the camera focus at this volume's position and loads the first node.
                if( currentState == STATES.ON )
                {
                    oldZoom = CamAccess.Zoom;
                    GetHero().RemoveAllVelocity();
                    MidGame.MoviePlaying = true;
                    triggered = true;
                    A_U = true;
                    focusPos = this.Pos;
                    targetMovieInfoVolume = startMovieInfoVolume;
                    if( targetMovieInfoVolume != null )
                        SetNewTarget();
                    if( zoom != -1f )
                    {
                        CamAccess.Zoom = zoom;
                    }
                }
            }
        }
        STATES currentState = STATES.OFF;
        /// <summary>
        /// Restored on leaving OFF_WAIT, but only when it is above 0.
        /// </summary>
        float oldZoom = 1f;

        /// <summary>
        /// -1 leaves the camera zoom alone; any positive value is relocked on every ON frame.
        /// </summary>
        float zoom = -1f;
        Vector2 focusPos = Vector2.Zero;
        float travelTime = 0f;
        float waitTime = 0f;

        float driveTime = 0f;
        /// <summary>
        /// Kept so that Update can turn the remaining drive time into a fraction done.
        /// </summary>
        float driveTimeStart = 0f;
        Vector2 driveTimeStartHero = Vector2.Zero;
        float driveSpeed = 0f;

        bool forceFadeOut = false;

        /// <summary>
        /// Focus velocity toward the current node, per unit of frame step.
        /// </summary>
        Vector2 moveSpeed = Vector2.Zero;
        MovieInfoVolume lastMovieInfoVolume = null;
        MovieInfoVolume targetMovieInfoVolume = null;

        /// <summary>
        /// Set by TriggerOn or by the player entering the volume, and consumed in the OFF state.
        /// </summary>
        bool startOnInUpdate = false;

        /// <summary>
        /// Fade timing: darknessTime counts up from 0, darknessEndTime is the fade length, and
        /// darknessStartTime delays a fade-in.
        /// </summary>
        float darknessStartTime = 0f;
        float darknessEndTime = 0f;
        float darknessTime = 0f;
        bool fadeIn = false;
        bool fadeOut = false;

        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            base.Initialize( newLevel, startPos, objName );
        }

        public override void PostLoad()
        {
            base.PostLoad();
            startMovieInfoVolume = (MovieInfoVolume)ConnectVolume( startMovieInfoLink );
            movieActors[1] = (MovieActor)ConnectObj( movieActorLink1 );
            movieActors[2] = (MovieActor)ConnectObj( movieActorLink2 );
            movieActors[3] = (MovieActor)ConnectObj( movieActorLink3 );
            movieActors[4] = (MovieActor)ConnectObj( movieActorLink4 );
            startWhenGoneObj = ConnectObj( startWhenGoneLink );
            level.FindGameObj( this.triggerLink, ref triggerObj );
            targetLoadVolume = (LoadLevelVolume)ConnectObj( targetLoadVolumeLink );
        }

        public override void TriggerOn(int number)
        {
            // Only requests a start. The OFF state in Update acts on it, subject to triggerObj and
            // triggered.
            startOnInUpdate = true;
        }

        public override void TriggerOff(int number)
        {
        }

        /// <summary>
        /// Loads the timings and presentation of targetMovieInfoVolume, which must not be null. It
        /// resets the travel, wait and drive timers, so it is called only on entering ON and when a
        /// node finishes.
        /// </summary>
        void SetNewTarget()
        {
            travelTime = targetMovieInfoVolume.TravelTime;
            waitTime = targetMovieInfoVolume.WaitTime;
            driveTime = targetMovieInfoVolume.DriveTime;
            driveTimeStart = driveTime;
            driveTimeStartHero = GetHero().PosSam;
            driveSpeed = targetMovieInfoVolume.DriveSpeed;

            // A forced fade-out that is in progress keeps its own fade settings across later
            // nodes.
            if( !forceFadeOut )
            {
                darknessEndTime = targetMovieInfoVolume.FadeTime;
                darknessTime = 0f;
                fadeIn = targetMovieInfoVolume.FadeIn;
                fadeOut = targetMovieInfoVolume.FadeOut;
                if( fadeIn )
                {
                    // A fade-in holds full black, then clears over the last FadeTime of the node.
                    // For example, travel 2000, wait 1000 and fade 500 give a start of 2500, so
                    // alpha stays 1 until 2500 and reaches 0 at 3000.
                    darknessStartTime = travelTime + waitTime - darknessEndTime;
                }
                else
                {
                    darknessStartTime = 0f;
                }
            }
            zoom = targetMovieInfoVolume.Zoom;
            Vector2 diff = targetMovieInfoVolume.Pos - focusPos;
            // Chosen so that the focus lands on the node exactly as travelTime runs out. For
            // example, a difference of (300, 0) over 1000 moves 0.3 per unit of step.
            moveSpeed = diff / travelTime;
            if( targetMovieInfoVolume.HitBrakes )
            {
                GetHero().RemoveAllVelocity();
            }
            if( targetMovieInfoVolume.TalkingIndex != -1 )
            {
                this.talkingIndex = targetMovieInfoVolume.TalkingIndex;
            }
            this.overlayTextIndex = targetMovieInfoVolume.OverlayTextIndex;
            this.attachObj = ConnectObj( targetMovieInfoVolume.AttachObjLink );
            this.attachJointId = targetMovieInfoVolume.AttachJointId;
            // An overlay message also stops the hero's sounds.
            if( overlayTextIndex != -1 )
            {
                HudObj.staticHud.DoMovieMessage( overlayTextIndex, false );
                GetHero().StopAllSounds();
            }
        }

        public bool InUse()
        {
            return currentState == STATES.ON;
        }

        public override void Update( FrameTime frameTime, int newThreadIndex )
        {
            base.Update( frameTime, newThreadIndex );
            // Frames with a speedMod of 0 or less skip the whole state machine, so every timer
            // freezes.
            if( frameTime.speedMod > 0f )
            {
            switch( currentState )
            {
                case STATES.OFF:
                    if( triggerObj != null )
                    {
                        // An inactive trigger object blocks the start entirely and leaves any
                        // pending request for a later frame.
                        if( !triggerObj.isActive() )
                            break;
                    }
                    HeroObj guy = GetHero();
                    if( guy != null && !guy.IsDead() && this.PlayerInVolume( this, true, true ) )
                    {
                        if( startWhenGoneLink != -1 )
                        {
                            if( startWhenGoneObj == null || startWhenGoneObj.Deleted || startWhenGoneObj.IsDead() )
                                startOnInUpdate = true;
                        }
                        else
                        {
                            startOnInUpdate = true;
                        }
                    }
                    if( startOnInUpdate )
                    {
                        // A volume that is already triggered never restarts from here.
                        if( !triggered )
                        {
                            startOnInUpdate = false;
                            CurrentState = STATES.ON;
                        }
                    }
                    break;
                case STATES.ON:
                    // Pushed on every frame while the movie is on, with this volume as the owner.
                    HudObj.staticHud.SetTalkingWhole( talkingIndex, updateThreadIndex, this );
                    bool moveEnd = false;
                    if( targetMovieInfoVolume == null )
                    {
                        moveEnd = true;
                    }
                    else
                    {
                        // Driving runs alongside travel and wait. The node only advances once all
                        // three timers are spent.
                        if( driveTime > 0f )
                        {
                            driveTime -= frameTime.GetStep();
                            guy = GetHero();
                            guy.DriveMovie( driveSpeed );
                            // Fraction of the drive done. With 1000 in total and 250 left it is
                            // 0.75, which puts the hero's X three quarters of the way from its
                            // starting X to the node's X; Y is left to the hero.
                            float lerper = 1f - ( driveTime / driveTimeStart );
                            Vector2 newPos = Vector2.Lerp( driveTimeStartHero, targetMovieInfoVolume.Pos, lerper );
                            guy.PosSam = new Vector2( newPos.X, guy.PosSam.Y );
                        }
                        else
                        {
                            GetHero().RemoveAllVelocityMovie();
                        }
                        // The phases run one after another: travel, then wait, then advancing to
                        // the next node.
                        if( travelTime > 0f )
                        {
                            if( attachObj != null && !attachObj.Deleted )
                            {
                                if( attachJointId == -1 )
                                {
                                    focusPos = attachObj.Pos;
                                }
                                else
                                {
                                    Joint jointer = attachObj.GetJoint( attachJointId );
                                    focusPos = jointer.DrawPos;
                                }
                            }
                            else
                            {
                                focusPos = focusPos + moveSpeed * frameTime.GetStep();
                            }
                            travelTime -= frameTime.GetStep();
                        }
                        else if( waitTime > 0f )
                        {
                            waitTime -= frameTime.GetStep();
                        }
                        else if( driveTime <= 0f )
                        {
                            lastMovieInfoVolume = targetMovieInfoVolume;
                            targetMovieInfoVolume = targetMovieInfoVolume.NextMovieInfoVolume;
                            if( targetMovieInfoVolume == null )
                            {
                                moveEnd = true;
                            }
                            else
                            {
                                SetNewTarget();
                            }
                        }

                        // A darknessEndTime of 0 means this node has no fade, and the HUD fade is
                        // held at 0.
                        if( darknessEndTime > 0f )
                        {
                            darknessTime += frameTime.GetStep();
                            float alpha = 0f;
                            if( fadeOut )
                            {
                                alpha = MathHelper.Lerp( 0f, 1f, darknessTime / darknessEndTime );
                                // Only a forced fade-out acts when the fade completes. It changes
                                // level, holds full black and parks the volume in
                                // ON_CHANGED_LEVEL, which has no case in Update. The break skips
                                // this frame's camera updates, and the OFF_WAIT cleanup does not
                                // run.
                                if( darknessTime > darknessEndTime && forceFadeOut )
                                {
                                    if( targetLoadVolume != null )
                                        targetLoadVolume.changeLevel();
                                    HudObj.staticHud.FadeAlpha = 1f;
                                    CurrentState = STATES.ON_CHANGED_LEVEL;
                                    break;
                                }
                            }
                            else if( fadeIn )
                            {
                                if( darknessTime > darknessStartTime )
                                {
                                    alpha = MathHelper.Lerp( 1f, 0f, ( darknessTime - darknessStartTime ) / darknessEndTime );
                                }
                                else
                                {
                                    alpha = 1f;
                                }
                            }
                            HudObj.staticHud.FadeAlpha = alpha;
                        }
                        else
                        {
                            HudObj.staticHud.FadeAlpha = 0f;
                        }

                        // Each ON frame points the camera at focusPos with the special-focus flag
                        // and relocks any positive zoom.
                        MidGame.cameraFlags = 1;
                        ConsiderForViewFlags( focusPos, MidGame.CAM_FLAGS.SPECIAL_FOCUS );
                        if( zoom > 0f )
                        {
                            CamAccess.LockGameZoom( zoom );
                            if( zoom < CamAccess.levelZoomMin )
                                CamAccess.ForceZoomMin( zoom );
                        }
                    }
                    if( moveEnd )
                    {
                        // A dead hero ends the movie without changing level.
                        if( !GetHero().IsDead() && targetLoadVolume != null )
                        {
                            targetLoadVolume.changeLevel();
                        }
                        CurrentState = STATES.OFF_WAIT;
                        break;
                    }
                    break;
                case STATES.OFF_WAIT:
                    // Waits for the HUD dialog to finish before turning off, and turning off runs
                    // the cleanup in the CurrentState setter.
                    if( !HudObj.staticHud.TalkingWholeActive )
                        CurrentState = STATES.OFF;
                    break;
            }
            }
        }

        public void ForceOn()
        {
            // Requests a start in the same way as TriggerOn, so the same OFF-state conditions
            // still apply.
            TriggerOn( 0 );
            A_U = true;
            SetAlwaysUpdateLayers( true );
        }

        public void ForceEnd()
        {
            // Goes through OFF_WAIT, so the cleanup still waits for the dialog to end.
            if( currentState == STATES.ON )
                CurrentState = STATES.OFF_WAIT;
        }

        public void ForceFadeOut()
        {
            // Only an active movie on a volume with doForceFadeOut set can be faded out. The fade
            // takes 1000 units of step from alpha 0, and after that Update changes level.
            if( doForceFadeOut && currentState == STATES.ON )
            {
                forceFadeOut = true;
                fadeOut = true;
                darknessStartTime = 0f;
                darknessTime = 0f;
                darknessEndTime = 1000f;
            }
        }

        public override  void QuickSave(System.IO.BinaryWriter fs)
        {
            // The write order here must match the read order in QuickLoad.
            saveId(fs);
 	        GameObj.write(fs, (int)CurrentState);
            saveDataForQuickloadNoDraw(fs);
            AnimNode.WriteBool(fs, triggered);
        }

        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            base.QuickLoad(sr);
 	        int state = 0;
            GameObj.read(sr, ref state);
            // Assigning through the property runs the setter's side effects. triggered is restored
            // only afterwards, so the setter sees the flag as it was before loading.
            CurrentState = (STATES)state;
            CurrentState = (STATES)state;
            loadDataForQuickloadNoDraw(sr);
            triggered = AnimNode.ReadBool(sr);
        }
    }
}
