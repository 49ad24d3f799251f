/*
 * A lava tile that plays its animation at a slightly random speed and offset. It also provides a
 * static helper that deals damage proportional to the frame time through the per-thread collision
 * info.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameClasses
{
    [LevEditClass]
    public class Lava : GameObj
    {
        /// <summary>
        /// Base animation speed. PostLoad adds up to 15% of it, giving a rate in [0.5, 0.575).
        /// </summary>
        private static float playSpeed = 0.5f;
        /// <summary>
        /// Damage per unit of timeStep; for example, a step of 16 deals 0.08.
        /// </summary>
        private static float damageAmount = 0.005f;
        protected float randSpeedAdd = 0.15f;

        public Lava()
            : base()
        { }

        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);

            drawNodeName = "";

            gameplayName = "environment\\lava";
        }

        public override void PostLoad()
        {
            base.PostLoad();

            float speedAdd = playSpeed * randSpeedAdd * (float)level.Rand.NextDouble();

            this.PlayAnim(0, 0, playSpeed + speedAdd);
            // Starts the animation at a random frame, so neighbouring lava tiles are out of step.
            RandomizeAnimFrameHalf();

            GatherCollExtents(LowGame.loadingThreadIndex);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
        }

        /// <summary>
        /// Uses the collision info for the given update thread, so each thread works with its own
        /// info; the damage is STATIC style and is applied to damagedObject through DamageHit.
        /// </summary>
        public static void HurtThing(int updateThreadIndex, Vector2 hitPos, Vector2 hitNormal,
            GameObj damagedObject, GameObj damager, float timeStep)
        {
            CollSharedInfo coll = CollSharedInfo.collShared[updateThreadIndex];
            // Clears the shared hit record before filling the damage info.
            coll.generalCollHit.Reset();
            coll.damageInfo.Setup( damageAmount * timeStep, hitPos, hitNormal,
                damager.DrawNode.CollNodes.CollStart, DamageInfo.Style.STATIC,
                damager );
            damagedObject.DamageHit( coll.damageInfo );
        }
    }
}
