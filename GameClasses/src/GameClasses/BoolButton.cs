/*
 * A menu button that shows and flips a boolean held elsewhere, which it reaches only through a
 * getter delegate and a setter delegate. buttonFactory spawns it without adding it to the level,
 * wires its click to toggle and caches the current value. toggle flips the cache, pushes the new
 * value through the setter and plays a sound. Draw builds the checkbox label from the live getter
 * value.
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
    public class BoolButton:ButtonBase
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        // postload
        public override void PostLoad()
        {
            base.PostLoad();
        }

        public override void resetValues()
        {
            // toggle flips this cached copy instead of re-reading the getter, so this brings the
            // cache back in line with the getter when the value may have changed elsewhere.
            targetBool = BoolGetter();
        }
        
        static private bool tempBool = false;
        /// <summary>
        /// Static pair that matches the theGetter and theSetter signatures, backed by tempBool.
        /// </summary>
        static public bool tempGetter() { return tempBool; }
        static public void tempSetter(bool newtemp) { tempBool = newtemp; }

        private   bool             targetBool;
        private   theSetter        BoolSetter;
        private   theGetter        BoolGetter;

        public MenuBase  changeToMenu = null;

        static public BoolButton buttonFactory(MenuBase newParent, string name, string newDesc, 
            Vector2 newPos, BoolButton.theSetter setr, BoolButton.theGetter getr)
        {
            BoolButton newButt = (BoolButton)GameObj.SpawnObj("GameClasses.BoolButton",
                newParent, newParent, Vector2.Zero, 0, Vector2.One, 1, 1, newParent.LevelAccess,
                newParent.Layer, GameObj.AddStyle.DONT_ADD);

            newButt.setParent(newParent);
            newButt.description = newDesc;
            newButt.onClick += newButt.toggle;

            newButt.BoolGetter = getr;
            newButt.BoolSetter = setr;
            newButt.offset = newPos;
            newButt.Pos = newPos;
            newButt.name = name;

            newButt.targetBool = getr();

            return newButt;
        }

        public delegate bool theGetter();
        public delegate void theSetter(bool value);

        public void toggle()
        {
            targetBool = !targetBool;
            BoolSetter(targetBool);

            if (targetBool)
            { PlaySound("MenuSelectNew"); }
            else
            { PlaySound("MenuBack"); }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            string curName = name;

            string checkAdd = " [ ]";
            if (BoolGetter())
            { checkAdd = " [x]"; }
            // The checkbox is appended only for the base draw, and the name is restored afterwards
            // so the stored name never keeps the suffix. For example, a name of "Subtitles" with
            // the getter returning true draws as "Subtitles [x]".
            name += checkAdd;

            base.Draw(graphics, ddraw, camInfo);

            name = curName;
        }

    }
}
