/*
 * A level-editor platform that moves back and forth along a chain of linked volumes. PostLoad
 * connects the start volume, places the platform on it and chooses the first target. If the speed
 * is zero or the start has no neighbour, currLinkVolume is null and the platform stays still.
 * Update moves the platform at a constant velocity until the leg's travel time runs out, then
 * makes the target the current volume and chooses the next target, reversing at either end of the
 * chain. A second cap object spawned in PostLoad is moved to the platform's position each moving
 * frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
	/// <summary>
	/// This level object uses the links to move along a path.
	/// </summary>
	[LevEditClass()]
    public class MovingPlatform : GameObj
    {
        private enum ANIMS
        {
			IDLE,
        };

        private enum STATES
        {
			IDLE,
        };

        private LinkVolume currLinkVolume;
        private LinkVolume targetVolume;
        private LinkVolume startLinkVolume;
        static float playSpeed = 1.0f;

        [LevEditFloat()]
        public float TravelSpeed
        {
            get { return travelSpeed; }
            set { travelSpeed = value; }
        }
        private float travelSpeed = 0.3f;
        private float travelTime = 0;
        // if true, then we move in the direction of next, else we move in direction of prev till reached then switch.
        private bool goToNext = true;
        private int startLinkVolLink = -1;

        [LevEditGameObjLink()]
        public int StartLinkVolLink
        {
            get { return startLinkVolLink; }
            set { startLinkVolLink = value; }
        }
        private Vector2 vel = Vector2.Zero;

        private MovingPlatform.STATES currentState;

        protected float currentStateTime = 0;
        public float CurrentStateTime
        {
            get { return currentStateTime; }
        }

        private MovingPlatform.STATES CurrentState
        {
            get { return currentState; }

            set
            {
                currentState = value;
                currentStateTime = 0;

                switch (currentState)
                {
                    case MovingPlatform.STATES.IDLE:
                        PlayAnim((int)MovingPlatform.ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeed);
                        break;
                }
            }
        }

        GameObj foregroundPlatform = null;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
			base.Initialize(newLevel, startPos, objName);

			drawNodeName = "ground\\movingplatform";
        }

        /// <summary>After all objects have been loaded, give a chance to get connections, etc. </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            // A link that does not resolve leaves the platform where the editor placed it.
            startLinkVolume = (LinkVolume)ConnectVolume(startLinkVolLink);
            if (startLinkVolume != null)
            {
                // If the link is broken or missing, don't change the position from where it's set inside the editor.
                Pos = startLinkVolume.Pos;
            }
            currLinkVolume = startLinkVolume;
            // Any one of these cases means there is no leg to travel, so the null current volume
            // keeps Update from moving the platform.
            if (travelSpeed == 0 || currLinkVolume == null || (currLinkVolume.PrevLinkVolume == null && currLinkVolume.NextLinkVolume == null))
            {
                currLinkVolume = null;
            }
            else
            {
                FindNewTargetVolume();
                SetNextVolume();
            }

            CurrentState = MovingPlatform.STATES.IDLE;
            HeroObj hero = GetHero();

            // The cap object is appended at the end of the same layer and is moved along with the
            // platform in Update.
            foregroundPlatform = SpawnObj("GameObj", this, this, "obstacles\\platform1cap", "", pos, Angle, Scale, 1, 1, level, layer, AddStyle.LIST_END);
        }


        private void FindNewTargetVolume()
        {
            if ( goToNext )
            {
                targetVolume = currLinkVolume.NextLinkVolume;
            }
            else
            {
                targetVolume = currLinkVolume.PrevLinkVolume;
            }

            // At the end of the chain the direction flips and the opposite neighbour is tried; if
            // that is also null, targetVolume stays null and SetNextVolume stops the platform.
            if (targetVolume == null)
            {
                goToNext = !goToNext;
                if ( goToNext)
                {
                    targetVolume = currLinkVolume.NextLinkVolume;
                }
                else
                {
                    targetVolume = currLinkVolume.PrevLinkVolume;
                }
            }

        }

        private void SetNextVolume()
        {
            if (targetVolume != null)
            {
                currentStateTime = 0;
                float distance = Vector2.Distance(targetVolume.Pos, currLinkVolume.Pos);
                // Travel time is distance over speed; a 300-unit leg at speed 0.3 takes 1000 time
                // units, and vel has length 0.3, so the leg covers about 300 units.
                travelTime = distance / travelSpeed;
                vel = targetVolume.Pos - currLinkVolume.Pos;
                // Two volumes at the same position give a zero velocity and a zero travel time, so
                // the platform moves on to the next leg in the following frame.
                if (vel != Vector2.Zero)
                {
                    vel.Normalize();
                    vel *= travelSpeed;
                }
            }
            else
            {
                currLinkVolume = null;
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            
            currentStateTime += frameTime.GetStep();

            if (currLinkVolume != null)
            {
                // On arrival the position is not snapped to the target; it keeps whatever the last
                // step reached.
                if (currentStateTime > travelTime)
                {
                    currLinkVolume = targetVolume;
                    FindNewTargetVolume();
                    SetNextVolume();
                }
                else
                {
                    Pos += vel * frameTime.GetStep();

                    if (currentClipData == null)
                    {
                        // The skeleton is refreshed by hand when no animation clip is playing,
                        // after the position changes.
                        drawNode.Skel.UpdateTree(0, 0, 0, currentAnimBlend, newThreadIndex);
                    }
                    if (foregroundPlatform != null)
                    {
                        foregroundPlatform.Pos = Pos;
                        foregroundPlatform.DrawNode.Skel.UpdateTree(0, 0, 0, currentAnimBlend, updateThreadIndex);
                    }
                }

			}

            GatherCollExtents(newThreadIndex);
        }

        public override void PostUpdate(FrameTime frameTime)
        {
            base.PostUpdate(frameTime);
        }

    }
}
