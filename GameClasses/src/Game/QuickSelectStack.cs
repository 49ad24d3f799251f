/*
 * Draws and hit-tests one column of the hero's quick-select guns as a clickable menu button.
 * PostLoad builds GunStack.stackMax icon boxes and one connector between each adjacent pair. The
 * Offset setter then lays these out upward from the button's offset, one boxHeight apart. Each
 * Update re-reads the hero's quick-select entry for stackNumber and copies its gun types into the
 * icons and into refStack, which Draw uses to decide which connectors to show. Clicking writes
 * stackNumber into the parent QuickSelectMenu's gunToDo, and Draw lights the column whose number
 * matches it.
 */
namespace Game
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class QuickSelectStack : ButtonBase
    {
        private Texture2D bigBackground = null;
        public int stackNumber;
        protected GSGunIconBoxWAmmo[] stack;//actual image of the gun
        protected GSConnector[] connectors;//black connectors between the guns
        /// <summary>
        /// Holds -1 for an empty slot, otherwise the type from WeaponStack.getGunType; Draw reads
        /// it to hide connectors.
        /// </summary>
        protected int[] refStack;//placeholder for equiped gun type
        protected int startIndex;
        /// <summary>
        /// Shared by every stack: layout, hit-testing, getGunAtPos and the background height all
        /// scale from it.
        /// </summary>
        public static float boxHeight = 60f;//height for each stack piece
        public GunStack currentStack;

        public override Vector2 Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                base.Offset = value;
                this.offset = value;
                // The guard lets Offset be assigned before PostLoad has created the icons; the
                // connector loop relies on connectors existing whenever stack does.
                if (this.stack == null)
                {
                    return;
                }
                // Box i sits (i+1) box heights above offset, and connector i sits half a box
                // higher, between box i and box i+1. With boxHeight 60 and offset.Y 500, box 0 is
                // at 440, box 1 at 380 and connector 0 at 410.
                for (int i = 0; i < GunStack.stackMax; i++)
                {
                    this.stack[i].Pos = new Vector2(this.offset.X, this.offset.Y - (((float)(i + 1)) * boxHeight));
                }
                for (int i = 0; i < this.connectors.Length; i++)
                {
                    this.connectors[i].Pos = new Vector2(this.offset.X, this.offset.Y - (((float)(i + 1.5f)) * boxHeight));
                }
            }
        }

        /// <summary>
        /// Spawns without adding to the level (DONT_ADD), then sets the parent and position and
        /// binds the click event to this instance's doOnClick.
        /// </summary>
        public static QuickSelectStack buttonFactory(MenuBase newParent, int newStackNumber, Vector2 newOffset)
        {
            QuickSelectStack ss = (QuickSelectStack)GameObj.SpawnObj("Game.QuickSelectStack", newParent, newParent, Vector2.Zero, 0f, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);
            ss.setParent(newParent);
            ss.Offset = newOffset;
            ss.stackNumber = newStackNumber;
            ss.onClick += ss.doOnClick;
            return ss;
        }

        public override bool cursorInBounds(Vector2 cPos)
        {
            // Accepts a region inventoryBoxWidth wide, centred on offset.X, reaching from offset.Y
            // up by stackMax*(boxHeight+1), so it is one unit per box taller than the icon column.
            if (cPos.Y < this.offset.Y - (float)GunStack.stackMax * (boxHeight + 1f))
                return false;
            if (cPos.Y > this.offset.Y)
                return false;
            if (cPos.X > this.offset.X + GunStackMenu.inventoryBoxWidth / 2f)
                return false;
            if (cPos.X < this.offset.X - GunStackMenu.inventoryBoxWidth / 2f)
                return false;
            return true;
        }

        public void unFold()
        {
            // Sets each icon's OldPos to the Pos of box 0, collapsing every icon's previous
            // position onto the bottom box.
            for (int i = 0; i < this.stack.Length; ++i)
            {
                this.stack[i].OldPos = this.stack[0].Pos;
            }
        }


        /// <summary>
        /// Marks this column as the parent menu's selected stack; the cast requires the parent to
        /// be a QuickSelectMenu.
        /// </summary>
        public void doOnClick()
        {
            ((QuickSelectMenu)parentMenu).gunToDo = stackNumber;
        }

        public override Vector2 getCursorPos()
        {
            // Shifts cursorPos by offset measured from the viewport centre, with the vertical term
            // taken as centre minus offset.Y, so its sign is flipped.
            return cursorPos + new Vector2(offset.X - MidGameAccess.graphics.GraphicsDevice.Viewport.Width / 2,
                                                    MidGameAccess.graphics.GraphicsDevice.Viewport.Height / 2 - offset.Y);
        }

        public override void PostLoad()
        {
            stack = new GSGunIconBoxWAmmo[GunStack.stackMax];
            refStack = new int[GunStack.stackMax];
            // Loaded only when this instance has no texture yet; the field belongs to each
            // instance, not to the class.
            if(bigBackground == null)
            {
                bigBackground = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\quickselect_stackbox");
            }
            for (int i = 0; i < GunStack.stackMax; i++)
            {
                stack[i] = new GSGunIconBoxWAmmo();
                stack[i].LoadContent(MidGameAccess.Content, MidGameAccess);
                stack[i].LaunchInternal(this, Offset);
                // Icon and refStack both start empty (-1) until updateStack fills them.
                stack[i].SetGunType(-1);
                stack[i].drawBackSeparate = true;
                refStack[i] = -1;
            }
            // One fewer connector than boxes: connector i joins box i and box i+1.
            connectors = new GSConnector[GunStack.stackMax - 1];
            for (int i = 0; i < connectors.Length; ++i)
            {
                connectors[i] = new GSConnector();
                connectors[i].LoadContent(MidGameAccess.Content, MidGameAccess);
                connectors[i].LaunchInternal(this, Offset);
            }
        }
        public void unset()
        {
        }

        public override void onGainFocus()
        {
            base.onGainFocus();
        }
        public void updateStack()
        {
            HeroObj h = GetHero();
            if (h == null)
            {
                return;
            }
            // Requires gunArray to have at least stackMax entries. A value of -1 or below leaves
            // the slot empty; any other value is converted to a gun type by
            // WeaponStack.getGunType.
            int[] gArA = h.HeroPersistAccess.gunsQuickselect[stackNumber].gunArray;
            for (int i = 0; i < GunStack.stackMax; i++)
            {
                if (gArA[i] > -1)
                {
                    stack[i].SetGunType(WeaponStack.getGunType(gArA[i]));
                    refStack[i] = WeaponStack.getGunType(gArA[i]);
                }
                else
                {
                    stack[i].SetGunType(-1);
                    refStack[i] = -1;
                }
            }
        }
        private int getGunAtPos(Vector2 target)
        {
            // Maps a point to a box by its distance above offset. With boxHeight 60, a point 120
            // above offset gives floor((120-30)/60) = 1, so box i owns distances from 60i+30 up to
            // 60i+90. Results are clamped into 0..stackMax-1.
            int ret = (int)Math.Floor((double)((offset.Y - target.Y - (boxHeight / 2)) / boxHeight));
            if (ret < 0)
                ret = 0;
            if (ret >= GunStack.stackMax)
                ret = GunStack.stackMax - 1;
            return ret;
        }
        public override void resetValues()
        {
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            HeroObj hero = GetHero();
            if (hero == null)
            {
                return;
            }
            // currentStack mirrors the hero's entry every frame; updateStack looks the hero up
            // again on its own.
            currentStack = hero.HeroPersistAccess.gunsQuickselect[stackNumber];
            updateStack();
            for (int i = 0; i < stack.Length; ++i)
            {
                stack[i].Update(frameTime, hero, newThreadIndex);
            }
            for (int i = 0; i < connectors.Length; ++i)
            {
                connectors[i].Update(frameTime, newThreadIndex);
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            AdjustForCamera(menuScale, camInfo);
            Color topCol = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            // The initial grey is always replaced: the selected column draws opaque white, and the
            // others draw dark grey (50) at alpha 100.
            if (((QuickSelectMenu)parentMenu).gunToDo == stackNumber)
            {
                topCol.A = 255;
                byte val = 255;
                topCol.B = topCol.G = topCol.R = val;
            }
            else
            {
                topCol.A = 100;
                byte val = 50;
                topCol.B = topCol.G = topCol.R = val;
            }
            // The background is stackMax boxes tall and reaches from half a box past the last box
            // down to offset.Y - boxHeight/2, half a box below box 0. It is widened by
            // spaceBetweenBoxes.
            int newHeight = (int)(boxHeight * GunStack.stackMax);
            LowGame.spriteBatch.Draw(bigBackground, new Rectangle((int)(offset.X - (GunStackMenu.inventoryBoxWidth / 2)),
                (int)(offset.Y - newHeight  - (boxHeight / 2)), (int)(GunStackMenu.inventoryBoxWidth + GunStackMenu.spaceBetweenBoxes), 
                newHeight), topCol);
            // Every back is queued before any icon, so in draw order the icons lie over all backs.
            foreach (GSGunIconBoxWAmmo g in stack)
            {
                g.drawBack(LowGame.spriteBatch, camInfo);
            }
            foreach (GSGunIconBoxWAmmo g in stack)
            {
                g.Draw(LowGame.spriteBatch, camInfo);
            }

            for (int i = 0; i < connectors.Length; ++i)
            {
                // A connector is hidden when the slot above it, i+1, is empty; slot i is not
                // checked.
                if (refStack[i + 1] == -1)
                {
                    continue;
                }
                connectors[i].Draw(LowGame.spriteBatch, camInfo);
            }
        }

        public static int getGunType(int j)
        {
            // Converts an index to a type by floor division: with maxGunsPerType 4, index 9 gives
            // 2. Negative indices floor downward, so -1 gives -1.
            return (int)Math.Floor((float)j / (float)HeroObj.maxGunsPerType);
        }
    }
}
