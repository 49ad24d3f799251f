/*
 * A movie actor that throws sparks from two joints on a timer and blows itself up partway through
 * its big-cheer animation. Update and EndedSection both run the explosion check. The dead flag
 * makes sure the explosion, the gore effects and Die happen only once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GameClasses
{
    [LevEditClass]
    public class MovieActorFemi:MovieActor
    {
        enum ANIMS
        {
            IDLE,
            CHEER,
            BIG_CHEER,
        }
        bool dead = false;
        static Vector2 sparkScale = new Vector2(.3f, .3f);
        static int[] sparksJointId = {460, 461}; // the hair joints Femikaze sparks from
        /// <summary>
        /// Sparks launch each time this timer reports ready, and the timer is reset right away.
        /// </summary>
        DelayTimer sparksTimer = new DelayTimer(100);

        private void UpdateSparks(float timeStep)
        {
            sparksTimer.update(timeStep);
            if (sparksTimer.isReady())
            {
                sparksTimer.reset();
                for (int i = 0; i < sparksJointId.Length; i++)
                {
                    Joint otherJoint = GetJoint(sparksJointId[i]);
                    Vector2 sparkPos = otherJoint.DrawPos;
                    float angle = otherJoint.drawInfo.angle;
                    // When facing left the joint angle is mirrored, so an angle of 0.5 becomes
                    // -0.5-π.
                    if (facingDirX < 0)
                    {
                        angle = -angle - (float)Math.PI;
                    }
                    SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, sparkPos, .2f, MathHelp.AngToVector(angle), sparkScale + MathHelp.RandVector2(level.Rand, .1f), true, Color.White);
                }
            }
        }

        /// <summary>
        /// The kamikaze explosion always happens; the bone chunks, blood and flash appear only when
        /// gore is allowed.
        /// </summary>
        protected void DoExplode(int newThreadIndex)
        {
            KamikazeExplosion.MakeKamikazeExplosionDuringGame(Pos, this, Vector2.Zero, newThreadIndex);

            if (MidGame.allowGoreChunks)
            {
                BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, Vector2.UnitY, new Vector2(1, 1), 1, .5f, 2, .5f, Color.White);
                BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, Vector2.Zero, new Vector2(1, 1), 1, .5f, 3, .3f, Color.White);
                BoneChunks.LaunchGroupSpread(2, this, MidGameAccess, FxSparkLists.thisObj, Pos, 3, Vector2.UnitY, new Vector2(.8f, .8f), 1, .5f, 12, .4f, Color.White);
                BloodHit.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, .3f, Vector2.UnitY, new Vector2(1), 0);
                BloodSpew.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 6.283185f, Vector2.UnitY, new Vector2(1.4f), 1, 0);
                FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2, 5, 300, Color.White);
            }
        }

        /// <summary>
        /// Runs the same explosion check when a section ends, so the check does not depend on
        /// Update alone.
        /// </summary>
        public override void EndedSection(int newThreadIndex)
        {
            base.EndedSection(newThreadIndex);
            ExplodeCheck(newThreadIndex);
        }

        private void ExplodeCheck(int newThreadIndex)
        {
            // dead blocks a second explosion, and objects already marked deleted are skipped.
            if (!dead && !deleted)
            {
                if (CurrentAnimIndex() == (int)ANIMS.BIG_CHEER)
                {
                    // Fires on the frame the BIG_CHEER animation passes frame 10.
                    if (JustPastFrame(10))
                    {
                        dead = true;
                        DoExplode(newThreadIndex);
                        Die();
                    }
                }
            }
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            UpdateSparks(frameTime.GetStep());
            ExplodeCheck(newThreadIndex);
        }

        public MovieActorFemi() 
        { }
    }
}
