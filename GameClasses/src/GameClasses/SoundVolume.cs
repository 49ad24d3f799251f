/*
 * Level volume that plays a named sound, either as a loop whose volume is updated every frame or
 * as a one-shot played once. A linked object found in PostLoad can gate it. By default, the sound
 * plays when there is no linked object or the linked object is active. With TurnsOffWithTrigger
 * set, the sound plays while the linked object is inactive and stops once it becomes active.
 * Nothing starts while the base triggered flag is set. The cue is stopped on level teardown and on
 * leaving the update range.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    // A volume 
    [LevEditClass]
    public class SoundVolume : Volume
    {
        protected int triggerLink = -1;
        protected GameObj triggerObj = null;

        string soundName = "";

        protected bool doLoop = true;

        protected bool turnsOffWithTrigger = false;

        static Vector3 debugMemColor = new Vector3(1.0f, 1.0f, 0.3f);

        // only used when not looping
        bool playedSound = false;

        /// <summary>
        /// Holds the cue of the current sound for both looping and one-shot sounds; PlayLoopSound
        /// starts nothing while it is set.
        /// </summary>
        Cue loopSound = null;

        public bool active = false;

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        [LevEditString]
        public string SoundName
        {
            get { return soundName; }
            set { soundName = value; }
        }

        [LevEditBool]
        public bool DoLoop
        {
            get { return doLoop; }
            set { doLoop = value; }
        }

        [LevEditBool]
        public bool TurnsOffWithTrigger
        {
            get { return turnsOffWithTrigger; }
            set { turnsOffWithTrigger = value; }
        }

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Resolves the editor link to an object after load; without a linked object, the
            // default mode plays whenever the volume updates.
            triggerObj = ConnectObj(triggerLink);
        }

        public override void LevelDestroy()
        {
            StopSound(ref loopSound);

            base.LevelDestroy();
        }

        public override void ExitedUpdateRange()
        {
            base.ExitedUpdateRange();

            StopSound(ref loopSound);
        }

        public override void activate()
        {
             base.activate();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (!triggered)
            {
                // With no linked object, this mode neither starts nor stops the sound.
                if (turnsOffWithTrigger)
                {
                    // get turned off when trigger turned on
                    if (triggerObj != null)
                    {
                        if (triggerObj.isActive())
                        {
                            StopSound(ref loopSound);
                        }
                        else
                        {
                            // plays loop if it hasn't yet started
                            PlayLoopSound();

                            if (doLoop)
                            {
                                SetVolume(ref loopSound);
                            }
                        }
                    }
                }
                else
                {
                    // The null test lets unlinked volumes play as soon as they update.
                    if (triggerObj == null || (triggerObj != null &&
                        triggerObj.isActive()))
                    {
                        // plays loop if it hasn't yet started
                        PlayLoopSound();

                        if (doLoop)
                        {
                            SetVolume(ref loopSound);
                        }
                    }
                }
            }
        }

        // starts the loop sound playing if it hasn't yet
        private void PlayLoopSound()
        {
            if (loopSound == null)
            {
                // A loop may start whenever no cue is held; a one-shot starts only if it has never
                // played.
                if (doLoop || !playedSound)
                {
                    loopSound = PlaySoundFull(soundName);

                    if (doLoop)
                    {
                        // Looping cues start at a setVolume of 0, and SetVolume adjusts them on
                        // each update after that.
                        loopSound.SetVariable("setVolume", 0); // setVolume instead of volume
                    }       
                    else
                    {
                        // Set as soon as the one-shot starts, so later updates do not replay it;
                        // QuickSave keeps the flag so a quick load does not replay it either.
                        playedSound = true;
                    }
                }
            }
        }

        public override void DebugDrawLevEditor(ObjScene editorDrawNode,
            DebugDraw ddraw)
        {
            ObjScene objScene = editorDrawNode;

            // collNodeColor is static on CollNode, so setting it colors the collision outline
            // drawn next.
            CollNode.collNodeColor = debugMemColor;

            ((AnimNode)objScene.CollNodes).DebugDrawLevEditor(ddraw);

            ddraw.DrawPoint(((AnimNode)objScene).DrawPos, 20, debugMemColor);
        }

        public override void QuickSave(BinaryWriter fs)
        {
            saveId(fs);

            // playedSound is written after the id, and QuickLoad reads it back after
            // base.QuickLoad, so the two orders must stay in step.
            AnimNode.WriteBool(fs, playedSound);
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);

            playedSound = AnimNode.ReadBool(sr);
        }
    }
}
