/*
 * Shows an animated syrup surface and lets callers make splash effects on it at a limited rate.
 * PostLoad starts clip 0 at a slow, slightly randomised speed and a random frame, and gathers
 * collision extents. MakeSplash launches a syrup dust puff only when splashTimer is ready, and
 * Update advances that timer every step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
  [LevEditClass]
  public class Syrup : GameObj
  {
      /// <summary>
      /// Static, so every Syrup shares the same base speed. With randSpeedAdd 0.15 the speed lies
      /// between 0.2 and 0.23.
      /// </summary>
      static float playSpeed = .2f;
      protected float randSpeedAdd = 0.15f;

      // used only in editor.
      public override void Initialize(Level newLevel, Vector2 startPos, string objName)
      {
          base.Initialize(newLevel, startPos, objName);
          drawNodeName = string.Empty;
          gameplayName = "environment\\Syrup";
      }

      public override void PostLoad()
      {
          base.PostLoad();
          float speedAdd = (playSpeed * randSpeedAdd * (float)level.Rand.NextDouble());
          PlayAnim(0, 0, (playSpeed + speedAdd));
          RandomizeAnimFrameHalf();
          GatherCollExtents(LowGame.loadingThreadIndex);
      }

      /// <summary>
      /// Each instance has its own timer, so splashes are limited per syrup object, to one each
      /// time the 500 ms timer becomes ready.
      /// </summary>
      DelayTimer splashTimer = new DelayTimer(500);

      public void MakeSplash(Vector2 splashPos)
      {
          if (splashTimer.isReady())
          {
              // Calls that arrive before the timer is ready again are dropped, not queued.
              splashTimer.reset();
              DustPuff.LaunchSyrup(MidGameAccess, this, splashPos, Vector2.UnitY, new Vector2(.8f, .8f), 1.0f);
          }
      }

      public override void Update(FrameTime frameTime, int newThreadIndex)
      {
          base.Update(frameTime, newThreadIndex);
          splashTimer.update(frameTime.GetStep());
      }
  }


}
