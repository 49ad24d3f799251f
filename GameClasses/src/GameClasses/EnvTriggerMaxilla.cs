/*
 * Environment trigger that, when it leaves its waiting state, also stops being drawn and stops
 * colliding.
 */
using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;


namespace GameClasses
{
    [LevEditClass]
    public class EnvTriggerMaxilla : EnvTriggerObj
    {
        public override void WaitingStateOff()
        {
            waitingState = false;
            DrawOn = false;
            CollOn = false;
        }
    }
}
