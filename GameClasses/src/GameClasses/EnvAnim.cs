/*
 * Places a looping environment animation in a level and lets the level editor preview it live. At
 * load, PostLoad calls PlayIdle, which starts the chosen clip at a slightly randomised speed and
 * frame, so that copies of the same object do not animate in step. LiveUpdateOn borrows the
 * editor's draw node, saves its root joint's alpha and tint, and loads the clips if needed.
 * LiveUpdateOff must follow: it restores those values and drops the clips and node, so the next
 * preview loads them again.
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
  public class EnvAnim : GameObj
  {
      protected int animIndex = 0;
      [LevEditInt()]
      public int AnimIndex
      {
          get { return animIndex; }
          set { animIndex = value; }
      }

      protected float playSpeed = 1;
      [LevEditFloat]
      public float PlaySpeed
      {
          get { return playSpeed; }
          set { playSpeed = value; }
      }


      /// <summary>
      /// Fraction of playSpeed that may be added at random. For example, playSpeed 1 and 0.15 give
      /// a speed between 1.0 and 1.15.
      /// </summary>
      protected float randSpeedAdd = 0.15f;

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
        PlayIdle();

    }

    public virtual void PlayIdle()
    {
        // NextDouble lies in [0,1), so speedAdd lies in [0, playSpeed * randSpeedAdd).
        float speedAdd = (playSpeed * randSpeedAdd * (float)level.Rand.NextDouble());
        PlayAnim(animIndex, 0, (playSpeed + speedAdd));
        // Applied after PlayAnim so the offset lands on the clip just started.
        RandomizeAnimFrame();
    }

    public override void LiveUpdateOn(MidGame useMidGame, ObjScene editorDrawNode) 
    {
        base.LiveUpdateOn(useMidGame, editorDrawNode);
        // The preview animates the editor's own node, so its root joint state is saved first and
        // put back in LiveUpdateOff.
        drawNode = editorDrawNode;

        editorAlpha = ((AnimNode)drawNode.Skel.JointStart).Alpha;
        editorTint = ((AnimNode)drawNode.Skel.JointStart).Tint;

        // Clips are loaded only once per preview, because LiveUpdateOff sets animClips back to
        // null.
        if (animClips == null)
        {
            LoadAnimations(useMidGame, null);
        }

        // An AnimIndex set in the editor outside the loaded clip range just leaves the preview
        // unanimated.
        if (animIndex >= 0 && animIndex < animClips.Length)
        {
            PlayAnim(animIndex, 0, playSpeed);
        }
    }

    float editorAlpha;
    Vector3 editorTint;

    public override void LiveUpdateOff()
    {
        base.LiveUpdateOff();
        ((AnimNode)drawNode.Skel.JointStart).Alpha = editorAlpha;
        ((AnimNode)drawNode.Skel.JointStart).Tint = editorTint;
        if (animClips != null)
        {
            // The reference pose channels are detached before refPose is cleared, so the editor
            // node is no longer tied to this object's clips.
            drawNode.Skel.DisconnectRefChannels(refPose);
            refPose = null;
            animClips = null;
            drawNode = null;
        }
    }

    public override void EditorLiveUpdate(FrameTime frameTime)
    {
        // The editor preview runs the normal update on thread index 0.
        Update(frameTime, 0);
    }

    public override void EditorDraw(LowObj editObj, ObjScene editorDrawNode, Vector2 layerPos, float layerDepth, float layerDepthY,
        GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo, ref Vector2 editDrawPos, 
        bool drawOn, bool depthOn)
    {
        base.EditorDraw(editObj, editorDrawNode, layerPos, layerDepth, layerDepthY, graphics, ddraw, camInfo, ref editDrawPos, drawOn, depthOn);

    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
    }
  }


}
