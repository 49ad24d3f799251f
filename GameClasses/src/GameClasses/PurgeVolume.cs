/*
 * A level volume that, once the hero is inside, tells the Gnarr, Dino, Marsh, worm and Chimputee
 * spawners to kill everything tied to this volume. An optional linked object acts as a gate: while
 * that object exists and is inactive, the volume ignores the hero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class PurgeVolume : Volume
    {
        protected int triggerLink = -1;

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }

        protected GameObj triggerObj = null;

        public bool active = false;
        
        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();
            // Resolves the editor link into triggerObj. When triggerObj ends up null, Update
            // applies no gate.
            level.FindGameObj(triggerLink, ref triggerObj);
        }

        /// <summary>
        /// Each spawner is told which volume purges it, so only the monsters tied to this volume
        /// are killed.
        /// </summary>
        public override void activate()
        {
            base.activate();
            SpawnerGnarr.DieAllPurgeVolume(this);
            SpawnerDino.DieAllPurgeVolume(this);
            SpawnerMarsh.DieAllPurgeVolume(this);
            WormSpawner.DieAllPurgeVolume(this);
            SpawnerChimputee.DieAllPurgeVolume(this);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // Only an untriggered volume tests the gate and the hero.
            if (triggered == false)
            {
                if (triggerObj != null)
                {
                    if (triggerObj.isActive() == false)
                    { 
                        return;
                    }
                }
                // Both flags passed here are false, unlike the dialog volume's check, which passes
                // true for both.
                if (PlayerInVolume(this, false, false))
                {
                    activate();
                }
            }
        }

        /// <summary>
        /// Editor-only colour for this volume's collision outline and centre point.
        /// </summary>
        static Vector3 debugMemColor = new Vector3(1.0f,.5f,.4f);
        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            CollNode.collNodeColor = debugMemColor;
            editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
            ddraw.DrawPoint(editorDrawNode.DrawPos, 20.0f, debugMemColor);
        }

        public PurgeVolume()
        { }
    }
}
