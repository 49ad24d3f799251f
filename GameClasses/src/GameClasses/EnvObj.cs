/*
 * Environment object drawn from the "tempground" node and flagged as environment. After loading,
 * it asserts that colliding objects have no depth and an update distance of at least 1000. It then
 * gives colliding objects the wider update distance newUpdateDist and gathers its collision
 * extents on the loading thread.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass]
    public class EnvObj : GameObj
    {
        // bigger than normal so I can see it...
        public static float newUpdateDist = 1700; // normally 1400 - 2011/09/13

        public override void Initialize(Level newLevel,
            Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "tempground";
            isEnvObj = true;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            ASSERT(depthFull == 0 || collOn == false,
                "Collision can't be turned on for objects with depth");

            ASSERT(updateDist >= 1000 || collOn == false,
                "Update dist must be greater than 1000 for coll objects");

            if (collOn)
            {
                U_D = newUpdateDist;
            }
            GatherCollExtents(loadingThreadIndex);
        }
    }
}
