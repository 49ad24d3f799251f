/*
 * Repeats an environment animation at random points inside a linked volume, with a pause between
 * plays. PostLoad resolves the volume and turns TimeDelay into a random spread before base
 * PostLoad runs the first PlayIdle. After that, Update waits until the clip has finished, counts
 * down delayTimer, then moves the object to a fresh point in the volume and plays again.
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
  public class EnvAnimRange : EnvAnim
  {
      protected int rangeVolLink = -1;
      protected Volume rangeVol = null;

      [LevEditGameObjLink()]
      public int RangeVolLink
      {
          get { return rangeVolLink; }
          set { rangeVolLink = value; }
      }

      protected float timeDelay = 1000;
      [LevEditFloat]
      public float TimeDelay
      {
          get { return timeDelay; }
          set { timeDelay = value; }
      }
      /// <summary>
      /// Starts as a fraction and becomes milliseconds in PostLoad.
      /// </summary>
      private float delayTimerRange = 0.1f;
      private float delayTimer = 0;

    public override void PostLoad()
    {
        rangeVol = ConnectVolume(rangeVolLink);
        // TimeDelay 1000 gives a spread of 100, so each pause lies between 1000 and 1100.
        delayTimerRange = timeDelay * delayTimerRange;
        // Runs last, because base PostLoad calls PlayIdle, which needs rangeVol.
        base.PostLoad();
    }

    public override void PlayIdle()
    {
        // play anim around volume.
        Vector2 rndPos = rangeVol.GetRandomPoint();
        // Unlike the base PlayIdle, the frame is not randomised, so each play starts from frame 0.
        Pos = rndPos;
        float speedAdd = (playSpeed * randSpeedAdd * (float)level.Rand.NextDouble());
        PlayAnim(animIndex, 0, (playSpeed + speedAdd));

    }


    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
        // wait for delay, then trigger.
        if (AnimDone())
        {
            // The countdown starts at 0, so the first finished clip replays at once.
            delayTimer -= frameTime.GetStep();
            if (delayTimer <= 0)
            {
                delayTimer = timeDelay + (float)level.Rand.NextDouble() * delayTimerRange;
                PlayIdle();
            }
        }
    }
  }


}
