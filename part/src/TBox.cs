/*
 * TBox is a clickable text label drawn over a background rectangle, and it is also a node in a
 * tree linked through child, next, prev and parent references. Giving a node a child creates an
 * extra TBox called the expander. The expander's on state decides whether the static walkers
 * UpdateTTree, PostUpdateTTree, UpdateTTreePosY and DrawTTree descend into that node's children. A
 * click only records the wanted state in turnOnWait; the next Update applies it through ON, which
 * fires onCallback, so the visible change comes one update later. Hit tests read the positions set
 * by the layout walkers, which also set the shared static updateHeight that the update walkers use
 * as a screen cutoff.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class TBox
{
    /// <summary>
    /// Invoked by the ON setter with the new state after it has been applied; ONnoCallback never
    /// invokes it.
    /// </summary>
    public delegate bool ONCallback(bool onValue, TBox box);
    public ONCallback onCallback;

    protected FileBox inputBox;
    protected TBox inputParent;
    /// <summary>
    /// While this box is ON, Update and Draw hand over to the assigned FileBox, and the setter
    /// points that FileBox's inputParent back here.
    /// </summary>
    public FileBox InputBox
    {
        get { return inputBox; }
        set
        {
            inputBox = value;
            inputBox.inputParent = this;
        }
    }

    /// <summary>
    /// Shared by every box: the layout and draw walkers overwrite it with the viewport height each
    /// call, and the update walkers use it as the lower visible limit.
    /// </summary>
    private static float updateHeight = 600.0f;
    //tree

    //[expander[child...]]
    private TBox expander;
    private static string expanderClosed = "++";
    private static string expanderOpen = "---";
    /// <summary>
    /// Set only on expander boxes, pointing back at the node whose children they reveal;
    /// ToggleExpander uses a non-null value to recognise an expander.
    /// </summary>
    protected TBox expandee;
    //only child nodes
    protected TBox next;
    protected TBox prev;
    //only root node
    protected TBox child;
    protected TBox parent;

    public TBox Expander
    {
        get { return expander; }
    }
    public TBox Next
    {
        get { return next; }
        set
        {
            // A null value is ignored, so this setter cannot clear the link; the new sibling takes
            // this box's parent and back-links to it through prev.
            if (value != null)
            {
                next = value;
                next.parent = parent;
                next.prev = this;
            }
        }
    }
    /// <summary>
    /// Follows next links to the last sibling, for example A-&gt;B-&gt;C returns C; recursion depth
    /// grows with the length of the list.
    /// </summary>
    private TBox RecursiveFindNextEnd(TBox box)
    {
        if (box.next == null)
            return box;
        else
            return RecursiveFindNextEnd(box.next);
    }
    public void SetLastNext(TBox newBox)
    {
        TBox end = RecursiveFindNextEnd(this);
        // Going through the Next setter gives the appended box the same parent as the rest of the
        // chain.
        end.Next = newBox;
    }

    public TBox Prev
    {
        get { return prev; }
    }
    public TBox Child
    {
        get { return child; }
        set
        {
            // The expander is created only the first time a child is set, at this box's Pos with
            // the closed text, sharing font and back square; its turnOnWait copies autoExpand, so
            // an auto-expanding node opens on the expander's next Update.
            if (value != null)
            {
                child = value;
                child.parent = this;

                if (expander == null)
                {
                    expander = new TBox(expanderClosed, Pos, TextColor, font, backSquare);
                    expander.expandee = this;
                    expander.turnOnWait = autoExpand;
                }
            }
        }
    }
    public TBox Parent
    {
        get { return parent; }
        set { parent = value; }
    }

    // tree helper functions (don't forget about cycles!)

    //delete self
    public void Delete()
    {
        //update parent
        if (parent != null && parent.child == this)
        {
            // A first child hands the parent's child pointer to its next sibling; any other node
            // is bypassed through its prev.
            parent.child = next;
        }
        else if (prev != null)
        {
            //only matters for non-root
            prev.next = next;
        }

        //if next
        if (next != null)
            next.prev = prev;

        //if last child, clear expander
        if (parent != null && parent.expander != null && parent.child == null)
            parent.expander = null;

        //with all links gone, we're free
        parent = null;
        // Only sibling and parent links are cleared; the child link stays, so the removed node
        // keeps its own subtree.
        prev = null;
        next = null;
    }

    //insert another node in between parent/child
    public void Insert(TBox newChild)
    {
        // Places newChild directly before this box; parent must be non-null, and when this box is
        // the first child, newChild becomes the parent's first child.
        if (parent.child == this)
        {
            parent.child = newChild;
            prev = newChild;
            newChild.next = this;
            newChild.parent = parent;
        }
        else
        {
            if (prev != null)
                prev.next = newChild;
            newChild.prev = prev;
            newChild.next = this;
            prev = newChild;
            newChild.parent = parent;
        }
    }
    //insert another node in between next/self
    public void InsertAfter(TBox newChild)
    {
        // Splices newChild between this box and its old next, and newChild inherits this box's
        // parent.
        if (next != null)
            next.prev = newChild;
        newChild.next = next;
        next = newChild;
        newChild.prev = this;
        newChild.parent = parent;
    }

    //tree functions

    // -------------
    protected BitmapFont font;
    public BitmapFont Font
    {
        get { return font; }
    }

    protected Vector2 halfSize;
    protected Vector2 boxPos;
    protected BEffect backSquare;
    protected float pixelWidth;

    public bool turnOnWait;
    protected bool turnedOn;
    private bool mouseOver;

    private Vector3 backColor;

    protected string text;
    protected Vector2 pos;
    private Vector3 textColor;

    /// <summary>
    /// Captured at the start of every active Update before any pending change is applied.
    /// OnThisFrame is then true from the Update that switches the box on until the following
    /// Update: a release in frame 1 sets turnOnWait, frame 2 sets oldOn=false then ON=true, and
    /// frame 3 sets oldOn=true.
    /// </summary>
    private bool oldOn = false;
    public bool OldON
    {
        get { return oldOn; }
    }
    public bool OnThisFrame()
    {
        return (oldOn == false && ON);
    }

    protected bool autoExpand = false;
    public bool AutoExpand
    {
        get { return autoExpand; }
        set
        {
            // Pushes the value to an existing expander so it opens or closes on its next Update;
            // expanders created later pick it up in the Child setter.
            autoExpand = value;

            if (expander != null)
            {
                expander.turnOnWait = autoExpand;
            }
        }
    }
    private void ONInternal(bool value)
    {
        // turnOnWait is set too, so the pending-state check in Update does not flip the box
        // straight back.
        turnedOn = value;
        turnOnWait = value;

        // With onExpands set, switching a parent node also switches its expander and relabels it;
        // otherwise ToggleExpander only has an effect when this box is an expander itself.
        if (expander != null && onExpands == true)
        {
            expander.ON = value;

            if (turnedOn == true)
                expander.Text = expanderOpen;
            else
                expander.Text = expanderClosed;
        }
        else
        {
            ToggleExpander();
        }
    }
    public bool onExpands = false;
    public virtual bool ON
    {
        get { return turnedOn; }
        set
        {
            // Nothing happens when the value is unchanged, so the callback fires only on real
            // transitions and sees the updated state.
            if (turnedOn != value)
            {
                ONInternal(value);

                if (onCallback != null)
                {
                    onCallback(turnedOn, this);
                }
            }
        }
    }
    public bool ONnoCallback
    {
        get { return turnedOn; }
        set
        {
            if (turnedOn != value)
            {
                ONInternal(value);
            }
        }
    }

    protected bool active = true;
    /// <summary>
    /// Applies the flag to the node, its whole child subtree and every sibling after it, expanders
    /// included. For example, with A-&gt;B-&gt;C, setting B inactive also deactivates C and their
    /// subtrees but leaves A.
    /// </summary>
    private static void RecursiveSetActive(TBox node, bool value)
    {
        if (node.child != null)
            RecursiveSetActive(node.child, value);
        if (node.next != null)
            RecursiveSetActive(node.next, value);

        node.active = value;

        if (node.expander != null)
            node.expander.active = value;
    }
    public bool Active
    {
        get { return active; }
        set
        {
            // The comparison uses only this node's flag, so when it already matches, descendants
            // holding a different flag are not touched.
            if (value != active)
            {
                RecursiveSetActive(this, value);
            }
        }
    }

    protected bool objHidden = false;
    public bool ObjHidden
    {
        get { return objHidden; }
        set
        {
            objHidden = value;
        }
    }
    protected bool objNoDepth = false;
    public bool ObjNoDepth
    {
        get { return objNoDepth; }
        set
        {
            objNoDepth = value;
        }
    }

    //draw color for background box
    public Vector3 BackColor
    {
        get { return backColor; }
        set
        {
            backColor = value;
        }
    }
    public virtual string Text
    {
        get { return text; }
        set
        {
            text = value;
            if (font != null)
            {
                // Half the measured text width becomes pixelWidth, and the buffers pad halfSize.
                // For example, a width of 40 and a LineHeight of 16 give pixelWidth 20 and
                // halfSize (23, 9).
                pixelWidth = 0.5f * font.MeasureString(text);
                halfSize = new Vector2(pixelWidth + widthBuffer, 0.5f * font.LineHeight + heightBuffer);
            }
            Pos = pos;
        }
    }
    public Vector2 Pos
    {
        get { return pos; }
        set
        {
            // boxPos mirrors pos; the hit tests and the back box read boxPos.
            pos = value;
            // Adjust box pos
            boxPos = pos;
        }
    }
    public float BoxWidth
    {
        // Returns half the text width, not the full width.
        get { return pixelWidth; }
    }

    public Vector3 TextColor
    {
        get { return textColor; }
        set
        {
            textColor = value;
        }
    }

    // Optional family params

    public bool takeMouse = true;
    protected float scrollAmount = 0.0f;

    public TBox(string newText, Vector2 newPos, Vector3 newColor, BitmapFont newFont, BEffect newSquare)
    {
        // The font is assigned before Text so the first Text assignment can measure the string.
        font = newFont;
        turnOnWait = false;
        turnedOn = false;

        mouseOver = false;

        Text = newText;
        Pos = newPos;
        TextColor = newColor;

        backSquare = newSquare;
        BackColor = new Vector3(0.05f, 0.05f, 0.05f);
    }

    public Vector2 PosToScreen(GraphicsDeviceManager graphics)
    {
        return pos;
    }
    public static Vector2 PosToScreen(GraphicsDeviceManager graphics,
        Vector2 drawPos)
    {
        return drawPos;
    }
    public static Vector2 PosToScreen(GraphicsDeviceManager graphics,
        Vector2 drawPos, Vector2 camPos, float camZoom)
    {
        //adjust for world <--> screen differences
        //add cam pos, mod by zoom,
        drawPos += camPos;
        // The camera offset is added before zooming: drawPos (10,20), camPos (5,0) and zoom 2 give
        // (30,40).
        drawPos *= camZoom;

        return drawPos;
    }

    //mostly left/right checks
    public bool MouseHitX(GameMouse gameMouse)
    {
        //check if inside me
        if (!(gameMouse.pos.X + 2.0f * gameMouse.halfSize.X < boxPos.X ||
            gameMouse.pos.X > 2.0f * halfSize.X + boxPos.X))
        {
            // boxPos is treated as the top-left corner with size 2*halfSize, and the mouse is a
            // rectangle of size 2*mouse.halfSize. The spans overlap unless one lies wholly beyond
            // the other, and touching edges count: a box spanning X 100-146 hits a mouse spanning
            // 90-100.
            return true;
        }
        else
            return false;
    }
    //full check
    public bool MouseHit(GameMouse gameMouse)
    {
        //check if inside me
        if (!(gameMouse.pos.X + 2.0f * gameMouse.halfSize.X < boxPos.X ||
            gameMouse.pos.X > 2.0f * halfSize.X + boxPos.X ||
            gameMouse.pos.Y + 2.0f * gameMouse.halfSize.Y < boxPos.Y ||
            gameMouse.pos.Y > 2.0f * halfSize.Y + boxPos.Y))
        {
            // Same overlap test as MouseHitX with the vertical spans added.
            return true;
        }
        else
            return false;
    }

    //convenience for expanders
    private void ToggleExpander()
    {
        // Only expander boxes relabel themselves to match their on state.
        if (expandee != null)
        {
            if (turnedOn == true)
                Text = expanderOpen;
            else
                Text = expanderClosed;
        }
    }

    public virtual bool Update(GameMouse gameMouse)
    {
        // The result is true when the state changed or the mouse is over the box even without a
        // click; an inactive box does nothing and returns false.
        bool result = false;

        if (Active)
        {
            oldOn = ON;

            //delegate to input box if need be
            if (inputBox != null && ON)
            {
                result |= inputBox.Update(gameMouse);
            }

            // Wait for turning off/on
            if (turnedOn != turnOnWait)
            {
                // A pending state is applied through ON, so onCallback fires here, one Update
                // after the click that requested it.
                ON = turnOnWait;

                if (inputBox != null)
                {
                    // The input box is restarted on every state change, whether the box turned on
                    // or off.
                    inputBox.Start();
                }

                ToggleExpander();

                // Flag it
                result = true;
            }


            if (takeMouse)
            {
                mouseOver = MouseHit(gameMouse);

                // Flip bit
                if (mouseOver)
                {
                    if (gameMouse.LeftReleased())
                    {
                        // A release toggles the pending state against the current one; the flip is
                        // applied on the next Update.
                        turnOnWait = !turnedOn;
                    }

                    // Flag it
                    result = true;
                }
            }
        }

        return result;
    }
    /// <summary>
    /// The base version does nothing and returns false; PostUpdateTTree calls it for each visited
    /// node.
    /// </summary>
    public virtual bool PostUpdate(GameMouse gameMouse)
    {
        return false;
    }
    protected void DrawBackBox(GraphicsDeviceManager graphics)
    {
        // The effect's own position is zeroed, and placement comes from boxPos passed to Draw.
        backSquare.Pos = Vector2.Zero;

        backSquare.HalfSize = halfSize;
        if (mouseOver)
            backSquare.color = mouseOverColor;
        else
            backSquare.color = backColor;
        backSquare.Draw(graphics, boxPos, 1.0f);

        //inner square
        backSquare.HalfSize = new Vector2(pixelWidth, 0.5f * font.LineHeight);
        // The inner rectangle exactly covers the text, so the hover tint shows only in the buffer
        // border around it.
        backSquare.color = backColor;
        backSquare.Draw(graphics, boxPos, 1.0f);
    }

    /// <summary>
    /// Each row is LineHeight + 5 tall, and children are indented by LineHeight - 10: with
    /// LineHeight 16, rows are 21 apart and each child level moves 6 pixels right.
    /// </summary>
    private static float TTreeHeightBuffer = 5.0f;
    private static float TTreeWidthBuffer = -10.0f;
    protected static float TTreeExpanderXSub = 2;
    public virtual void Draw(GraphicsDeviceManager graphics, GameMouse gameMouse)
    {
        Color color;

        // An on box with an input box draws the input box at its own position instead of itself.
        if (inputBox != null && ON)
        {
            inputBox.Pos = Pos;
            inputBox.Draw(graphics, gameMouse);
        }
        else
        {
            DrawBackBox(graphics);

            // Colour priority is inactive, then hidden, then no-depth, then on, then off.
            if (!Active)          //inactive
                color = new Color(inactiveColor);
            else if (ObjHidden)   //hidden
                color = new Color(objHiddenColor);
            else if (ObjNoDepth)   //no depth
                color = new Color(objNoDepthColor);
            else if (turnedOn)     //on
                color = new Color(onColor);
            else                  //off
                color = new Color(textColor);

            Vector2 drawPos = PosToScreen(graphics);
            font.DrawString(text, drawPos, color, 0.0f, 1.0f, Vector2.Zero);

            // A hidden or no-depth box that is on redraws its first character in onColor, so its
            // on state still shows.
            if ((ObjHidden || ObjNoDepth) && Active && turnedOn)
            {
                color = new Color(onColor);

                font.DrawString(text.Substring(0, 1), drawPos, color,
                    0.0f, 1.0f, Vector2.Zero);
            }

            BEffect.ResetGraphics(graphics);
        }
    }

    //only update recursively
    public static bool UpdateTTree(GameMouse gameMouse, TBox node)
    {
        // Returns true if any visited node reported a change or hover.
        bool result = false;

        if (node != null)
        {
            TBox expander = node.Expander;

            if (expander != null)
            {
                // The expander is updated before its node even when the node lies below the
                // cutoff, so expanding still works there.
                expander.Update(gameMouse);
            }

            if (node.Pos.Y < updateHeight)
                result |= node.Update(gameMouse);

            // Children are visited only while the expander is on; collapsed subtrees get no
            // updates.
            if (expander != null && expander.ON && node.Child != null)
            {
                result |= UpdateTTree(gameMouse, node.Child);
            }

            if (node.Next != null)
            {
                result |= UpdateTTree(gameMouse, node.Next);
            }
        }

        return result;
    }
    public static bool PostUpdateTTree(GameMouse gameMouse, TBox node)
    {
        bool result = false;

        // An inactive node, or one above -updateHeight, ends the walk at once, so its later
        // siblings are skipped too.
        if (node != null && node.Active && node.Pos.Y > -updateHeight)
        {
            TBox expander = node.Expander;

            if (expander != null)
            {
                expander.PostUpdate(gameMouse);
            }

            if (node.Pos.Y < updateHeight)
                result |= node.PostUpdate(gameMouse);

            if (expander != null && expander.ON && node.Child != null)
            {
                result |= PostUpdateTTree(gameMouse, node.Child);
            }

            if (node.Next != null)
            {
                result |= PostUpdateTTree(gameMouse, node.Next);
            }
        }

        return result;
    }
    //can do Draw/mouse stuffs first
    public static void UpdateTTreePosY(GraphicsDeviceManager graphics, GameMouse gameMouse,
        TBox node, float drawPosX, ref float drawPosY)
    {
        TBox expander = node.Expander;

        if (expander != null)
        {
            // The expander sits to the left of its node by one line height plus TTreeExpanderXSub.
            expander.Pos = new Vector2(drawPosX - node.font.LineHeight - TTreeExpanderXSub, drawPosY);
        }
        node.Pos = new Vector2(drawPosX, drawPosY);
        updateHeight = graphics.GraphicsDevice.Viewport.Height;

        drawPosY += node.font.LineHeight + TTreeHeightBuffer;

        if (expander != null && expander.ON && node.Child != null)
        {
            //draw children, offset x
            float addAmt = node.font.LineHeight + TTreeWidthBuffer;
            drawPosX += addAmt;
            UpdateTTreePosY(graphics, gameMouse, node.Child, drawPosX, ref drawPosY);
            // drawPosX is restored so the following siblings line up with this node rather than
            // with its children.
            drawPosX -= addAmt;
        }

        if (node.Next != null)
        {
            //draw siblings, keep same x
            UpdateTTreePosY(graphics, gameMouse, node.Next, drawPosX, ref drawPosY);
        }
    }
    public static void DrawTTree(GraphicsDeviceManager graphics, GameMouse gameMouse,
        TBox node, float drawPosX, ref float drawPosY)
    {
        TBox expander = node.Expander;

        if (expander != null)
        {
            //draw 
            expander.Pos = new Vector2(drawPosX - node.font.LineHeight - TTreeExpanderXSub, drawPosY);
            expander.Draw(graphics, gameMouse);
        }
        node.Pos = new Vector2(drawPosX, drawPosY);
        updateHeight = graphics.GraphicsDevice.Viewport.Height;

        //don't draw if offscreen
        if (node.Pos.Y > 0.0f)
        {
            if (node.Pos.Y < updateHeight)
            {
                node.Draw(graphics, gameMouse);
            }
        }

        drawPosY += node.font.LineHeight + TTreeHeightBuffer;

        if (expander != null && expander.ON && node.Child != null)
        {
            //draw children, offset x
            float addAmt = node.font.LineHeight + TTreeWidthBuffer;
            drawPosX += addAmt;
            DrawTTree(graphics, gameMouse, node.Child, drawPosX, ref drawPosY);
            drawPosX -= addAmt;
        }

        if (node.Next != null)
        {
            //draw siblings, keep same x
            DrawTTree(graphics, gameMouse, node.Next, drawPosX, ref drawPosY);
        }
    }

    public static void GetScrollRange(TBox node, GameMouse gameMouse, ref Vector2 getPos, ref Vector2 getHalfSize)
    {
        // The scroll region is a vertical strip aligned with the node's box, starting at Y 0, with
        // half-height updateHeight.
        getPos = new Vector2(node.boxPos.X, 0.0f);
        getHalfSize = new Vector2(node.halfSize.X, updateHeight);
    }
    public static bool InScrollRange(TBox node, GameMouse gameMouse)
    {
        // Only horizontal overlap is checked, so the mouse may be anywhere vertically within the
        // node's column.
        if (node.Active && node.MouseHitX(gameMouse))
        {
            return true;
        }
        else
            return false;
    }
    public void ResetScroll()
    {
        if (scrollAmount != 0.0f)
        {
            // Takes the accumulated offset back off this node's Pos only.
            Pos = new Vector2(pos.X, pos.Y - scrollAmount);
            scrollAmount = 0.0f;
        }
    }

    private static float scrollWheelMod = -0.13f;
    private static float scrollKeySpeed = 0.4f;
    public static float scrollHomeSpeed = 1.0f;
    public static Keys scrollDownKey = Keys.OemOpenBrackets;
    public static Keys scrollUpKey = Keys.OemCloseBrackets;
    static public bool ScrollTBox(TBox node, GameMouse gameMouse, float frameTime)
    {
        int amount;

        if (InScrollRange(node, gameMouse))
        {
            // The wheel value is scaled by 0.13 and truncated: a delta of 120 gives 15.6, which
            // becomes 15.
            amount = (int)(-scrollWheelMod * gameMouse.ScrollWheel());

            if (amount == 0)
            {
                // Keys are read only when the wheel gives zero. The up key adds 0.4*frameTime, so
                // a frameTime of 16 gives 6, and any frameTime below 2.5 truncates to 0.
                if (Keyboard.GetState().IsKeyDown(scrollUpKey))
                {
                    amount = (int)(scrollKeySpeed * frameTime);
                }
                else if (Keyboard.GetState().IsKeyDown(scrollDownKey))
                {
                    amount = (int)(-scrollKeySpeed * frameTime);
                }
            }

            if (amount != 0)
            {
                // scrollAmount keeps the running offset so ResetScroll can undo it; only this
                // node's Pos moves.
                node.scrollAmount += amount;
                node.Pos = new Vector2(node.Pos.X, node.Pos.Y + amount);


                return true;
            }
        }

        return false;
    }

    public static Vector3 buttonColor = new Vector3(0.5f, 0.5f, 0.5f);
    public static Vector3 inactiveColor = new Vector3(0.25f, 0.25f, 0.25f);
    public static Vector3 objHiddenColor = new Vector3(0.25f, 0.25f, 0.35f);
    public static Vector3 objNoDepthColor = new Vector3(0.35f, 0.35f, 0.1f);
    public static Vector3 pathColor = new Vector3(1.0f, 1.0f, 0.0f);
    public static Vector3 scrollBoxOutlineColor = new Vector3(0.0f, 0.3f, 0.0f);
    protected static Vector3 onColor = new Vector3(1.0f, 1.0f, 1.0f);
    protected static Vector3 trueColor = new Vector3(0f, 1.0f, 0f);
    protected static Vector3 mouseOverColor = new Vector3(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Padding added around the text when computing halfSize, which sets the width of the hover
    /// border.
    /// </summary>
    protected static float heightBuffer = 1.0f;
    protected static float widthBuffer = 3.0f;

    public static Keys listFindKey = Keys.Space;

    public static Keys expanderToggleKey = Keys.Tab;
    /// <summary>
    /// Searches in pre-order (the node, then its children, then its later siblings), ignoring
    /// whether a subtree is expanded, and stops filling once onNode is set; a non-null onNode
    /// passed in is never replaced.
    /// </summary>
    public static void RecursiveFindFirstON(TBox node, ref TBox onNode)
    {
        if (node.ON && onNode == null)
            onNode = node;
        if (node.child != null && onNode == null)
            RecursiveFindFirstON(node.child, ref onNode);
        if (node.next != null && onNode == null)
            RecursiveFindFirstON(node.next, ref onNode);
    }
}
