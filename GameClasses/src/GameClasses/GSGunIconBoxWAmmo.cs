/*
 * Gun icon box that draws a warning "!" over itself when the current gun's ammo is at or below a
 * fifth of its maximum.
 */
using System;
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
    public class GSGunIconBoxWAmmo : GSGunIconBox
    {
        /// <summary>
        /// This is a separate overload, not an override, so the ratio refreshes only when a caller
        /// passes the hero. With no gun selected, the last ratio is kept. For example, 3 of 20
        /// rounds gives 0.15, which shows the marker.
        /// </summary>
        public void Update(FrameTime frameTime, HeroObj hero, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (CurrentGun == -1)
                return;

            ammoAmount = (float)hero.HeroPersistAccess.gunAmmos[CurrentGun].Amount / (float)hero.HeroPersistAccess.gunAmmos[CurrentGun].Max;
        }

        public override void Draw(SpriteBatch batch, CamInfo camInfo)
        {
            base.Draw(batch, camInfo);

            if (ammoAmount <= 0.2f && currentGun > -1)
            {
                BitmapFont font = LowGame.fonts[4];
                // Ends the running batch so the text draws in its own default batch, then reopens
                // the usual batch through LowGame.SpriteBatchBegin.
                LowGame.spriteBatch.End();
                LowGame.spriteBatch.Begin();

                float scale = 1.0f;

                String text = "!";
                font.DrawStringShadowed(text, pos, new Color(1, 0.3f, 0.0f, 0.0f), 0, scale);
                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
            }
        }
        
        float ammoAmount = 0;
    }
}
