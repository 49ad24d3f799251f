/*
 * Editor-placeable trigger volume. After the base Volume handling, it activates itself when
 * triggered on and deactivates when triggered off. It also holds a name string that the editor can
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    [LevEditClass]
    public class BossVolume : Volume
    {
        string name = "";

        public override void TriggerOn(int number)
        {
            base.TriggerOn(number);

            activate();
        }

        public override void TriggerOff(int number)
        {
            base.TriggerOff(number);

            deactivate();
        }
       
        [LevEditString()]
        public string Name
        {
            set
            {
                name = (string)value;
            }
            get { return name; }
        }

    }
}
