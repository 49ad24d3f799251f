/*
 * Keeps a level object hidden and without collision, or shown if StartOn is set, until a linked
 * object fires, then reveals it and plays its trigger clip. PostLoad links the trigger object and,
 * if one is found, enters the waiting state. Each Update in that state tests the link: a Spawner
 * counts once its MaxSpawned has fallen to zero or below, and any other object counts once it is
 * active. An optional delay counts down first. Then WaitingStateOff turns drawing and collision
 * on, and the trigger clip and optional spawn effect play. Waiting and trigger sounds fire on
 * frame 2 of the current clip. QuickSave and QuickLoad store the state and animation as text
 * lines.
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
  public class EnvTriggerObj : GameObj
  {
      protected int triggerLink = -1;
      protected GameObj triggerObj = null;
      /// <summary>
      /// True only while the linked object has not yet fired. With no link found, the object never
      /// waits and behaves as already triggered.
      /// </summary>
      protected bool waitingState = false;

      protected bool startOn = false;
      protected bool leaveOn = false;
      protected bool playSpawnEffect = false;

      [LevEditGameObjLink()]
      public int TriggerLink
      {
          get { return triggerLink; }
          set { triggerLink = value; }
      }

      [LevEditBool]
      public bool StartOn
      {
          get { return startOn; }
          set { startOn = value; }
      }
 

      [LevEditBool]
      public bool LeaveOn
      {
          get { return leaveOn; }
          set { leaveOn = value; }
      }

      [LevEditBool()]
      public bool PlaySpawnEffectLaunch
      {
          get { return playSpawnEffect; }
          set { playSpawnEffect = value; }
      }


      /// <summary>
      /// Counts down in place once the trigger fires, so the set delay is used up and is not reset
      /// afterwards.
      /// </summary>
      private float triggerTime = 0;
      [LevEditFloat()]
      public float triggerTimeMS
      {
          get { return triggerTime; }
          set { triggerTime = value; }
      }

      private float playSpeed = 1;
      [LevEditFloat()]
      public float PlaySpeed
      {
          get { return playSpeed; }
          set { playSpeed = value; }
      }

      int beforeTriggerAnim = -1;
      [LevEditInt()]
      public int BeforeTriggerAnim
      {
          get { return beforeTriggerAnim; }
          set { beforeTriggerAnim = value; }
      }


      int triggerAnim = -1;
      [LevEditInt()]
      public int TriggerAnim
      {
          get { return triggerAnim; }
          set { triggerAnim = value; }
      }

      Cue waitingSound = null;

      string waitingSoundName = "";
      [LevEditString()]
      public string WaitingSoundName
      {
          get { return waitingSoundName; }
          set { waitingSoundName = value; }
      }

      Cue triggerSound = null;

      string triggerSoundName = "";
      [LevEditString()]
      public string TriggerSoundName
      {
          get { return triggerSoundName; }
          set { triggerSoundName = value; }
      }



      // used only in editor.
      public override void Initialize(Level newLevel, Vector2 startPos, string objName) 
      {
          base.Initialize(newLevel, startPos, objName);
          drawNodeName = "tempground";
      }

      public override void PostLoad()
      {
          base.PostLoad();
          // Collision extents are gathered in 2D, so collision is rejected when the object has
          // depth.
          ASSERT(depthFull == 0 || !collOn, "Collision can't be turned on for objects with depth");
          ASSERT(updateDist >= 1000 || !collOn, "Update dist must be greater than 1000 for coll objects");
          triggerObj = ConnectObj(triggerLink);
          if (triggerObj != null)
          {
              WaitingStateOn();
          }

          // Collision extents are gathered after the waiting state may have turned collision off.
          GatherCollExtents(loadingThreadIndex);

          if (beforeTriggerAnim > -1)
          {
              PlayAnim(beforeTriggerAnim, AnimBlend.defaultBlendTime, playSpeed);
          }
      }

      public virtual void WaitingStateOn()
      {
          waitingState = true;
          // With StartOn the object stays visible and solid while it waits.
          if (!startOn)
          {
              DrawOn = false;
              CollOn = false;
          }
      }

      public virtual void WaitingStateOff()
      {
          waitingState = false;
          // Drawing and collision are both switched on when the wait ends, whatever StartOn says.
          DrawOn = true;
          CollOn = true;
          if (startOn)
          {
              // draw on means show.
          }
          else
          {
              if (!leaveOn)
              {
                  DrawOn = drawOn;
              }
              // draw off - will dissapper.
          }

          // With LeaveOn the trigger clip starts here as well, so it also plays when QuickLoad
          // restores a finished trigger.
          if (leaveOn)
          {
              StartTriggerAnim();
          }
      }

      private void StartTriggerAnim()
      {
          // Does nothing if no trigger clip is set or the clips have not been loaded.
          if (triggerAnim > -1 && animClips != null)
          {
              PlayAnim(triggerAnim, AnimBlend.defaultBlendTime, playSpeed);
          }

      }

      public override void Update(FrameTime frameTime, int newThreadIndex)
      {
          base.Update(frameTime, newThreadIndex);

          if (waitingState)
          {
              bool trigger = false;
              if (triggerObj is Spawner)
              {
                  Spawner spawner = (Spawner)triggerObj;
                  if (spawner.MaxSpawned <= 0)
                  {
                      trigger = true;
                  }
              }
              else
              {
                  // This branch uses triggerObj without a null check, so waitingState must only be
                  // set when a link exists.
                  if (triggerObj.isActive())
                  {
                      trigger = true;
                  }
              }

              if (trigger)
              {
                  // some objects given a delay for the trigger.
                  if (triggerTime > 0)
                  {
                      // For example, 500 ms with 16 ms steps fires on about the 32nd step after
                      // the condition first holds.
                      triggerTime -= frameTime.GetStep();
                  }

                  if (triggerTime <= 0)
                  {
                      WaitingStateOff();
                      // Collision has just been switched on, so its extents are gathered again
                      // before use.
                      GatherCollExtents(newThreadIndex);
                      if (playSpawnEffect)
                      {
                          PlaySpawnEffect();
                      }
                      StartTriggerAnim();
                  }
              }
              else
              {
                  // wait sound.
                  if (animClips != null && JustPastFrame(2))
                  {
                      // waiting sound
                      if (waitingSoundName != string.Empty)
                      {
                          waitingSound = PlaySoundFull(waitingSoundName);
                          SetVolume(ref waitingSound);
                      }
                  }
              }
          }
          else
          {
              if (animClips != null && JustPastFrame(2))
              {
                  // play sound.
                  if (triggerSoundName != string.Empty)
                  {
                      triggerSound = PlaySoundFull(triggerSoundName);
                      SetVolume(ref triggerSound);
                  }
              }

              // After triggering, the extents are refreshed on every update while collision is on
              // and the draw node has collision nodes.
              if (collOn && drawNode.CollNodes.CollStart != null)
              {
                  GatherCollExtents(newThreadIndex);
              }
          }

      }


      public override void QuickSave(System.IO.BinaryWriter fs)
      {
          saveId(fs);

          // Text lines written in order: waiting flag, animation frame, play speed, clip index.
          // QuickLoad reads them back in that order.
          AnimNode.AddTextLine(fs, waitingState.ToString());
         
          // write anim frame
          // write frame speed - can be modified by countdown timers
          // write index - it also can be modified.
          if (currentClipData == null)
          {
              // With no clip playing, zeros are written so the record keeps the same shape. On
              // load this gives clip 0 at speed 0.
              float extraSpace = 0;
              AnimNode.AddTextLine(fs, extraSpace.ToString());
              AnimNode.AddTextLine(fs, extraSpace.ToString());
              int index = 0;
              AnimNode.AddTextLine(fs, index.ToString());
          }
          else
          {
              AnimNode.AddTextLine(fs, GetAnimFrame().ToString());
              AnimNode.AddTextLine(fs, currentClipData.playSpeed.ToString());
              AnimNode.AddTextLine(fs, CurrentAnimIndex().ToString());
          }
      }

      public override void QuickLoad(System.IO.BinaryReader sr)
      {
          base.QuickLoad(sr);
          
          // WaitingStateOn or WaitingStateOff is run again so that drawing and collision match the
          // saved state.
          waitingState = AnimNode.ReadBool(sr);
          if (waitingState)
          {
              WaitingStateOn();
          }
          else
          {
              WaitingStateOff();
          }

          float animFrame = AnimNode.ReadFloatInternational(sr);
          float playSpeed = AnimNode.ReadFloatInternational(sr);
          int animIndex = AnimNode.ReadIntInternational(sr);
          if (drawNode != null && animClips != null)
          {
              if (animIndex > -1 && animIndex < animClips.Length)
              {
                  // The clip is restarted with no blend before SetAnimFrame, because the frame
                  // applies to the clip that is current.
                  PlayAnim(animIndex, 0, playSpeed);
              }
              if (currentClipData != null)
              {
                  SetAnimFrame(animFrame);
              }
          }

          GatherCollExtents(loadingThreadIndex);
      }



  }


}
