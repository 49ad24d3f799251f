/*
 * A level volume that activates once the player is inside it, or when TriggerOn is called. An
 * optional linked object can gate it: the player check is skipped until that object is active.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    [LevEditClass]
    public class TriggerVolume : Volume
    {

        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set
            {
                triggerLink = value;
            }
        }

        [LevEditInt]
        public int Number
        {
            get { return number; }
            set { number = value; }
        }



        protected int triggerLink = -1;
        protected GameObj triggerObj = null;

        protected int number = 0;
        public bool active = false;

        /// <summary>
        /// Color used for the editor drawing of this volume.
        /// </summary>
        static Vector3 debugMemColor = new Vector3(1.0f, 0, 0.4f);


        public TriggerVolume() : base() { }


        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            triggerObj = ConnectObj(triggerLink);
        }
       


        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            // Checks only until the volume becomes active.
            if (!active)
            {
                if (triggerObj != null)
                    if (!triggerObj.isActive()) return;

                if (PlayerInVolume(this, false, false))
                    activate();
            }
        }

        /// <summary>
        /// The number argument is ignored; any call activates the volume.
        /// </summary>
        public override void TriggerOn(int number)
        {
            activate();
        }

        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            // collNodeColor is static, so the color also stays set for collision nodes drawn
            // afterwards.
            CollNode.collNodeColor = debugMemColor;
            editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);

            ddraw.DrawPoint(editorDrawNode.DrawPos, 20, debugMemColor);
        }
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            // Writes the object id followed by the triggered flag.
            saveId(fs);
            AnimNode.WriteBool(fs, triggered);
        }

        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            base.QuickLoad(sr);
            triggered = AnimNode.ReadBool(sr);
        }

    }





}
