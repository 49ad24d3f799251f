/*
 * Holds an animated actor for scripted sequences. It plays clip 0 when loaded and lets other code
 * switch clips through PlayAnimSpec, with a small random speed-up and a random start frame.
 * EndedSection is an empty virtual hook that subclasses can fill in.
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
  public class MovieActor : GameObj
  {

      protected float playSpeed = 1;
      [LevEditFloat]
      public float PlaySpeed
      {
          get { return playSpeed; }
          set { playSpeed = value; }
      }

      // used only in editor.
      public override void Initialize(Level newLevel, Vector2 startPos, string objName)
      {
          base.Initialize(newLevel, startPos, objName);
          drawNodeName = string.Empty;
          gameplayName = "environment\\sand_sun";
      }

      public override void PostLoad()
      {
          base.PostLoad();
          PlayAnim(0, AnimBlend.defaultBlendTime, playSpeed);
      }

      float animRange = 0.1f;
      float animRangeHalf = 0.05f;

      public void PlayAnimSpec(int animIndex)
      {
          // The speed lies between playSpeed + 0.05 and playSpeed + 0.15. For example, playSpeed 1
          // gives 1.05 to 1.15.
          PlayAnim(animIndex, AnimBlend.defaultBlendTime, playSpeed + (animRange * (float)level.Rand.NextDouble() + animRangeHalf));
          RandomizeAnimFrame();
      }

      /// <summary>
      /// Empty here, so calling it has no effect unless a subclass overrides it.
      /// </summary>
      public virtual void EndedSection(int newThreadIndex)
      {
      }

      public override void Update(FrameTime frameTime, int newThreadIndex)
      {
          base.Update(frameTime, newThreadIndex);
      }
  }


}
