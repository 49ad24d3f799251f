/*
 * The hub of a wheel built from eight HamsterWheelSection objects taken from their pool in
 * PostLoad. In normal mode, Update pins every section to the hub and fans them out as the unfold
 * timer runs. While dropping or exploding, the hub falls under gravity. Dropping sections stay
 * pinned to it, while exploding sections update on their own. The Dropping and Unfolding setters
 * and explode() switch modes, and setParentHamster passes the boss to every section. QuickSave and
 * QuickLoad keep the flags and then each section, in array order.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace GameClasses
{
    [LevEditClass]
    public class HamsterWheelCenter : Enemy
    {
   
        private float maxHealth = 10;
        /// <summary>
        /// Works with the π/4 step in Update: 8 × π/4 fans the sections over a full circle.
        /// </summary>
        private int nofSections = 8;
        private HamsterWheelSection[] sections;


        private HamsterBoss parentHamster = null;
        protected bool dropping = false;
        protected bool unfolding = false;
        DelayTimer unfoldTimer = new DelayTimer(1000);
        protected bool exploding = false;
        protected static int rocketCount = 3;

        public HamsterWheelCenter() : base() { }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "";
            gameplayName = "monsters\\hamsterwheelmiddle";
            health = maxHealth;  // must init health here so layer-sorting uses it
        }

        /// <summary>
        /// Any assignment zeroes velocity. Starting a drop also cancels exploding and restarts the
        /// unfold timer.
        /// </summary>
        public bool Dropping 
        {
            get { return dropping; }
            set
            {
                vel = Vector2.Zero;
                dropping = value;

                if (dropping)
                {
                    exploding = false;
                    unfoldTimer.reset();
                }
            }
        }
        
        /// <summary>
        /// Any assignment zeroes velocity. Starting resets the unfold timer, and stopping calls
        /// readyUp on it instead.
        /// </summary>
        public bool Unfolding
        {
            get { return unfolding; }
            set
            {
                
                vel = Vector2.Zero;
                unfolding = value;

                if (!unfolding)
                    unfoldTimer.readyUp();
                else
                    unfoldTimer.reset();
            }
        }

        /// <summary>
        /// Needs the sections array built in PostLoad.
        /// </summary>
        public void setParentHamster(HamsterBoss newParentHamster)
        {
            parentHamster = newParentHamster;

            for (int s = 0; s < nofSections; s++)
                sections[s].setParentHamster(parentHamster);
        }



        public override void PostLoad()
        {
            base.PostLoad();

            unfoldTimer.reset();


            // The section pool must exist before sections are taken from it.
            HamsterWheelSection.SpawnObjList(this, layer);

            sections = new HamsterWheelSection[nofSections];
            for (int s = 0; s < nofSections; s++)
            {
                sections[s] = (HamsterWheelSection)HamsterWheelSection.ObjListAccess.GetNew();
                sections[s].UniformScale = HamsterBoss.wheelScale;
                sections[s].Reset();
            }

            A_U = true;
        }
        public float UnfoldPercent
        {
            get { return unfoldTimer.percentDone(); }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            
            // Unfolding only advances while the wheel is neither exploding nor dropping.
            if (!exploding && !dropping)
            {
                if (unfolding)
                    unfoldTimer.update(frameTime);

                for (int s = 0; s < nofSections; s++)
                {
                    sections[s].Pos = Pos;
                    // Section s sits at s × π/4 × unfold progress. For s = 2 at 50% progress, that
                    // is angle + π/4, and at full progress each section is 45° past the previous
                    // one.
                    sections[s].Angle = angle + s * (float)Math.PI / 4.0f * unfoldTimer.percentDone();
                    sections[s].Update(frameTime, newThreadIndex);
                }
            }
            else
            { 
                // Velocity is advanced before position, so the gravity for this step already moves
                // the hub.
                vel += gravityVec * frameTime.GetStep();
                Pos += vel * frameTime.GetStep();

                for (int s = 0; s < nofSections; s++)
                {
                    // Only a drop keeps sections pinned to the hub; after explode() they move
                    // independently.
                    if (dropping)
                    { 
                        sections[s].Pos = Pos;
                        sections[s].Angle = angle;
                    }
                
                    sections[s].Update(frameTime, newThreadIndex);
                }
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Sections are drawn before the hub, so the hub appears over them.
            for (int i = 0; i < nofSections; i++)
                sections[i].Draw(graphics, ddraw, camInfo);

            base.Draw(graphics, ddraw, camInfo);
        }

        public void explode()
        {
            exploding = true;
            // Collision is turned off so the exploding hub stops colliding.
            CollOn = false;

            for (int s = 0; s < nofSections; s++)
                sections[s].explode();
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            // Clears the section pool statics together with this hub.
            LevelDestroyStatic();
        }


        public static void LevelDestroyStatic()
        {
            HamsterWheelSection.LevelDestroyStatic();
        }


        public override void DebugDraw(DebugDraw ddraw)
        {
            base.DebugDraw(ddraw);
            for (int s = 0; s < nofSections; s++)
                sections[s].DebugDraw(ddraw);
        }
        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);
            // exploding
            write(fs, exploding);
            write(fs, dropping);
            write(fs, unfolding);

            // Sections are saved in array order. Null entries are skipped both here and in
            // QuickLoad.
            for (int e = 0; e < sections.Length; e++ )
                if (sections[e] != null)
                    sections[e].QuickSave(fs);
            
        }
        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);
            read(sr, ref exploding);
            read(sr, ref dropping);

            bool bTemp = false;
            read(sr, ref bTemp);
            // Unfold timer progress is not saved; setting the property restarts or readies the
            // timer and zeroes velocity.
            Unfolding = bTemp;

            for (int e = 0; e < sections.Length; e++)
            {
                if (sections[e] != null)
                { 
                    int dupSlot = -1;
                    string dupName = string.Empty;

                    // An id record comes before each section's data. It is read and discarded, and
                    // each section is restored by its array position instead.
                    loadId(sr, ref dupSlot, ref dupName);
                    sections[e].QuickLoad(sr);
                }
            }
            

        }



    }
}
