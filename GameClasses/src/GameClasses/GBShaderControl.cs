/*
 * Holds one BloomComponent in static state and blends its six numeric bloom values from a start
 * snapshot toward a goal over a set time. LoadSettings takes the snapshot, records the goal and
 * restarts the clock; each Update then advances the clock and either interpolates linearly or,
 * once the time is reached, copies the goal exactly, clears it and raises OnSetComplete.
 * Initialize must run before LoadSettings or Update, because both dereference the stored
 * component. InitializeSeparate puts a preset on some other component and leaves all of this state
 * alone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    public static class GBShaderControl
    {
        /* Singleton to hold the BloomComponent, all changes to shader can only go through this
         * means that we can only have one shader active at once.
         */
        private static BloomComponent bloomComponent;

        //keep track of any settings animations
        private static float settingsAnimationCurrentTime;
        /// <summary>
        /// Blend length in the same units as FrameTime.GetStep; zero means the goal is applied on
        /// the next Update.
        /// </summary>
        private static float settingsAnimationGoalTime;
        /// <summary>
        /// Target of the running blend; null means no blend is active and Update changes nothing.
        /// </summary>
        private static BloomSettings settingsGoal;
        /// <summary>
        /// Taken on every LoadSettings, so each blend starts from the values current at that call.
        /// </summary>
        private static BloomSettings settingsStart;
        /// <summary>
        /// Stored by ChangeDefaultSettings and only exposed through SettingsDefault.
        /// </summary>
        private static BloomSettings settingsDefault;

        //event - used when the settings changed have gone as far as they are going to go
        public static event EventHandler OnSetComplete;

        public static void InitializeSeparate(BloomComponent bloom, int setIndex)
        {
            if (bloom.Settings == null)
            {
                bloom.Settings = new BloomSettings("", 0, 0, 0, 0, 0, 0, false);
            }

            // Assigns the preset object itself to the given component.
            bloom.Settings = BloomSettings.PresetSettings[setIndex];
        }

        public static void Initialize(BloomComponent bloom)
        {
            bloomComponent = bloom;
            settingsAnimationCurrentTime = 0;
            settingsAnimationGoalTime = 0;
            settingsGoal = null;


            if (bloomComponent.Settings == null)
            {
                bloomComponent.Settings = new BloomSettings("", 0, 0, 0, 0, 0, 0, false);
            }
            // With a time of 0 the first Update finds current time >= 0 and applies preset 4
            // outright.
            LoadSettings(BloomSettings.PresetSettings[4], 0);

        }

        public static void ChangeDefaultSettings(BloomSettings settings)
        {
            settingsDefault = settings;
            LoadSettings(settings, 0);
        }

        public static BloomSettings SettingsDefault
        {
            get { return settingsDefault; }
        }

        public static void Update(FrameTime time)
        {
            //animate the settings change
            settingsAnimationCurrentTime += time.GetStep();
            // A zero goal time ends the blend on the very first Update after LoadSettings.
            if (settingsAnimationCurrentTime >= settingsAnimationGoalTime && settingsGoal != null)
            {
                //end
                settingsAnimationCurrentTime = 0;
                // Both times are cleared and settingsGoal is released below, so this branch runs once
                // per goal and OnSetComplete fires once.
                settingsAnimationGoalTime = 0;
                // Only the six numeric fields are written; allowBloomPass of the live settings
                // keeps whatever value it had.
                bloomComponent.Settings.BloomThreshold = settingsGoal.BloomThreshold;
                bloomComponent.Settings.BlurAmount = settingsGoal.BlurAmount;
                bloomComponent.Settings.BloomIntensity = settingsGoal.BloomIntensity;
                bloomComponent.Settings.BaseIntensity = settingsGoal.BaseIntensity;
                bloomComponent.Settings.BloomSaturation = settingsGoal.BloomSaturation;
                bloomComponent.Settings.BaseSaturation = settingsGoal.BaseSaturation;
                settingsGoal = null;

                // Handlers receive a null sender because the class is static.
                if (OnSetComplete != null) OnSetComplete(null, EventArgs.Empty);
                
            }
            else if (settingsGoal != null && settingsStart != null)
            {
                // This branch runs only while current time is below the goal time, so the ratio
                // stays under 1. Example: goal time 1000 and current 250 give 0.25, so a threshold
                // blending from 0.2 toward 0.6 becomes 0.3.
                float timeRatio = settingsAnimationCurrentTime / settingsAnimationGoalTime;

                bloomComponent.Settings.BloomThreshold = settingsStart.BloomThreshold + 
                    (settingsGoal.BloomThreshold - settingsStart.BloomThreshold) * timeRatio;
                bloomComponent.Settings.BlurAmount = settingsStart.BlurAmount +
                    (settingsGoal.BlurAmount - settingsStart.BlurAmount) * timeRatio;
                bloomComponent.Settings.BloomIntensity = settingsStart.BloomIntensity +
                    (settingsGoal.BloomIntensity - settingsStart.BloomIntensity) * timeRatio;
                bloomComponent.Settings.BaseIntensity = settingsStart.BaseIntensity +
                    (settingsGoal.BaseIntensity - settingsStart.BaseIntensity) * timeRatio;
                bloomComponent.Settings.BloomSaturation = settingsStart.BloomSaturation +
                    (settingsGoal.BloomSaturation - settingsStart.BloomSaturation) * timeRatio;
                bloomComponent.Settings.BaseSaturation = settingsStart.BaseSaturation +
                    (settingsGoal.BaseSaturation - settingsStart.BaseSaturation) * timeRatio;
            }
        }

        public static void LoadSettings(BloomSettings settings, float time)
        {
            // Copies the current values into a new object, so the start of the blend stays fixed
            // while Update writes into the live settings; a call made mid-blend therefore starts
            // from the partly blended values.
            settingsStart = new BloomSettings("start", bloomComponent.Settings.BloomThreshold, 
                bloomComponent.Settings.BlurAmount,
                bloomComponent.Settings.BloomIntensity,
                bloomComponent.Settings.BaseIntensity,
                bloomComponent.Settings.BloomSaturation,
                bloomComponent.Settings.BaseSaturation,
                bloomComponent.Settings.allowBloomPass);
            settingsGoal = settings;
            
            
            // Resetting the clock here means a new LoadSettings call replaces any running blend
            // rather than queuing behind it.
            settingsAnimationCurrentTime = 0;
            settingsAnimationGoalTime = time;


        }
    }
}
