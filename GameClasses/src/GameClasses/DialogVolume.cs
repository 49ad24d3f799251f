using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// Editor-placeable volume: the first time the hero walks in, it becomes the current dialog
    /// volume and its repeater plays its next dialog line.
    /// </summary>
    [LevEditClass]
    public class DialogVolume:Volume
    {
        DialogRepeater dialogRepeater = new DialogRepeater("DialogVolume", DialogController.SCENE_NAME.INTRO_FIRST_ENCOUNTER, DialogController.SCENE_NAME.INTRO_APPROACHING_DOORWAY, 1, 0, 0);

        public DialogVolume()
        { }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (!triggered && PlayerInVolume(this, true, true))
            {
                triggered = true;
                DialogController.StartNewDialogVolume(this);
                dialogRepeater.PlayDialogRequest(this);
            }
        }
    }
}
