using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

/// <summary>
/// Doubly linked list of pooled object nodes. A node belongs to at most one list at a time, and its
/// prev/next links belong to that list.
/// </summary>
public class GameObjLinkList
{
    public GameObjLinkNode head;
    public GameObjLinkNode tail;

    public GameObjLinkList()
    {
        head = null;
        tail = null;
    }

    //Used in WorldObj. This checks whether the obj is part of the current list.
    public bool ObjInList(GameObj checkObj)
    {
        if (checkObj == null)
        {
            return false;
        }
        else
        {
            // Matches by id rather than by reference, so a different object carrying the same id
            // also counts as in the list.
            for (GameObjLinkNode node = head; node != null; node = node.next)
            {
                if ((node.obj != null) && (node.obj.id == checkObj.id))
                {
                    return true;
                }
            }

            return false;
        }
    }

    #region Spawn a new object and link

    //Called by spawnObj. This is the creator of new objs in ManyList.
    //Every object that starts off the game is made this way, and needs to be
    //added permanently so no extra spawning goes on
    //at the start of the game and causes some sort of slow down.
    public GameObjLinkNode AddNewObj(GameObj newObj, int currentMade)
    {
        // num records how many objects the pool had made before this one, so the first object gets
        // 0, the next 1, and so on.
        GameObjLinkNode newNode = new GameObjLinkNode(newObj);
        newNode.num = currentMade;
        AddOldNode(newNode);

        return newNode;
    }

    #endregion

    #region Add pre-existing node to list

    //Add the node to the end of the linked list, adding the necessary links so that
    //node doesn't point at the tail of dead nor head.
    public GameObjLinkNode AddOldNode(GameObjLinkNode node)
    {
        // An empty list has both ends null, so the first node becomes both head and tail.
        if (head == null)
        {
            head = node;
            tail = node;
        }
        else
        {
            // The node's own next is not cleared here. Callers must pass a node that is already
            // unlinked, as Remove leaves it, or the old chain would trail after the new tail.
            tail.next = node;
            node.prev = tail;
            tail = node;
        }

        return node;
    }

    #endregion

    #region Remove node

    //Take node out of the linked list it is in. It's next and prev are deleted too
    //as is appropriate for having a single node not be in a linked list. This doesn't 
    //do any management of the objects with the nodes.
    //It is called by Transfer, so that nodes that get transferred
    //don't end up pointing at the wrong thing
    public bool Remove(GameObjLinkNode node)
    {
        if (node != null)
        {
            // When the head is removed, the new head keeps its prev pointing at the removed node,
            // and tail is not updated. Removing the only node therefore leaves tail pointing at
            // the detached node.
            if (head == node)
            {
                head = head.next;
                node.prev = null;
                node.next = null;
            }
            else
            {
                if (node == tail)
                {
                    tail = node.prev;
                }

                // Both neighbours are patched so the list closes over the hole, whether the node
                // sits in the middle or at the end.
                if (node.next != null)
                {
                    node.next.prev = node.prev;
                }

                // Nothing checks that the node belongs to this list. A node from another list
                // would have its neighbours relinked there, while this list's head and tail stay
                // untouched.
                if (node.prev != null)
                {
                    node.prev.next = node.next;
                }

                node.prev = null;
                node.next = null;
            }

            return true;
        }
        else
            return false;
    }

    #endregion

    #region Empty whole list

    public void RemoveAll()
    {
        // Each pass detaches the current head, so the loop ends once the chain is used up.
        while (head != null)
        {
            Remove(head);
        }
    }

    #endregion
}

/// <summary>
/// Stack of playing looping cues, capped at max. cueIndex is the top slot, and -1 means no cue is
/// held.
/// </summary>
public class LoopingCues
{
    protected int max;
    private int cueIndex;
    protected string cueName;

    private Cue[] cues;

    public int CueIndex
    {
        get { return cueIndex; }
    }

    public int Max
    {
        get { return max; }
    }

    public LoopingCues(int newMax, string newCueName)
    {
        max = newMax;
        cues = new Cue[max];
        cueName = newCueName;
        // Starting at -1 lets the first NewSound fill slot 0.
        cueIndex = -1;
    }

    public void NewSound(GameObj parent)
    {
        // Once max cues are held, further requests are dropped silently. For example, with max 3,
        // a fourth call plays nothing.
        if (cueIndex < (max - 1) && (!parent.MidGameAccess.debugSoundOn))
        {
            cueIndex += 1;
            cues[cueIndex] = parent.PlaySoundFull(cueName);
        }
    }

    public void DeleteSound()
    {
        if (cueIndex >= 0)
        {
            // Only the most recently started cue is stopped, last in first out. Its array slot is
            // left holding the stopped cue until it is overwritten.
            cues[cueIndex].Stop(AudioStopOptions.AsAuthored);
            cueIndex -= 1;
        }
    }
}

/// <summary>
/// Pool of game objects split into a live list, which is updated and drawn, and a dead list, which
/// is kept for reuse without new allocation.
/// </summary>
public class ManyList
{
    private GameObjLinkList live;
    private GameObjLinkList dead;
    /// <summary>
    /// currentMade counts every object ever created and never goes down. currentLiving tracks how
    /// many nodes are flagged as living.
    /// </summary>
    protected int currentMade = 0;
    protected int currentLiving = 0;

    //For switching out to dead from statics.
    public int CurrentMade
    {
        get { return currentMade; }
    }

    public int CurrentLiving
    {
        get { return currentLiving; }
    }

    public GameObjLinkList Live
    {
        get { return live; }
    }

    public GameObjLinkList Dead
    {
        get { return dead; }
    }

    //Any object that acts using this should be called if it can affect the player or other
    //enemies.
    //ObjList in Livelist is used for all App.access to live objs while objList in deadlist is for app.access
    //to dead objs
    public ManyList()
    {
        currentMade = 0;
        live = new GameObjLinkList();
        dead = new GameObjLinkList();
    }

    #region Activate Obj
    //This takes an object off of the head of the dead
    //list and transfers it to the end of the live list.
    //If there is no dead node, no object is given back.
    public GameObj GetNew()
    {
        if (dead.head != null)
        {
            // The head is captured before Transfer because Transfer changes dead.head.
            GameObjLinkNode node = dead.head;
            Transfer(dead.head, dead, live);
            node.isLiving = true;
            currentLiving++;
            return node.obj;
        }
        else
            return null;
    }

    public void toggleToLive(GameObjLinkNode node)
    {
        // The given node is moved from dead to live only when it is not already living. The
        // counter and flag below act on the same node.
        if (!node.isLiving)
        {
            Transfer(node, dead, live);
            currentLiving++;
        }
        node.isLiving = true;
    }

    public GameObj GetNew(bool forceGet)
    {
        if (dead.head != null)
        {
            return GetNew();
        }
        else if (forceGet)
        {
            // With no dead object to reuse, this hands back the oldest live object without moving
            // it. It fails if the live list is also empty.
            GameObjLinkNode node = live.head;
            return node.obj;
        }
        else
            return null;
    }

    #endregion

    #region Die methods

    public void Die(GameObjLinkNode node)
    {
        // Reference checks guard against dying twice and against nodes that belong to another
        // pool. Either case returns before the counter changes.
        if (objInList(node.obj, Dead))
            return;

        if (!objInList(node.obj, Live))
            return;

        // This only raises an assertion. The transfer and decrement still run afterwards.
        if (currentLiving <= 0)
        {
            if (node.obj != null)
                node.obj.ASSERT(false, "ManyList currentLiving will be below 0.");
        }

        Transfer(node, live, dead);      //Take them out of live and add them to dead
        node.isLiving = false;
        currentLiving--;
    }

    //Damages all objects in this and kills them.
    public void DamageAllObjs(int damage, GameObj damager, int newThreadIndex)
    {
        CollSharedInfo collInfo = CollSharedInfo.collShared[newThreadIndex];

        // Each live object gets a bomb-style hit with upward normal, reusing the per-thread shared
        // DamageInfo. The next node is read before the hit, so if DamageHit moves the node to
        // dead, iteration still continues along the live list.
        GameObjLinkNode next;
        for (GameObjLinkNode node = live.head; node != null; node = next)
        {
            next = node.next;
            collInfo.damageInfo.Setup((float)damage, node.obj.Pos,
                     Vector2.UnitY, collInfo.generalCollHit.collNode,
                     DamageInfo.Style.BOMB, damager);
            node.obj.DamageHit(collInfo.damageInfo);
        }
    }

    public void DieAll()
    {
        GameObjLinkNode node = live.head;

        // This relies on each object's Die removing its node from live.head. If that does not
        // happen, the loop never ends.
        while (live.head != null)
        {
            node = live.head;
            node.obj.Die();
        }

        // The counter is forced to 0 even if the Die calls already decremented it.
        currentLiving = 0;
    }

    #endregion

    #region New Obj Method

    //The making of a brand new obj. A new GameObjLinkNode and all that comes with it. It must be added to the list properly.
    public GameObjLinkNode AddNewObj(GameObj newObj)
    {
        // The index is taken before currentMade is incremented, so indices run 0, 1, 2, and so on.
        GameObjLinkNode newNode = live.AddNewObj(newObj, currentMade);
        currentMade++;
        currentLiving++;
        newNode.isLiving = true;

        return newNode;
    }

    #endregion

    #region transfer

    //Transfer a node from one list to the other. This retains information
    //Returns false if the node could not be removed from the sourceList.
    protected bool Transfer(GameObjLinkNode node, GameObjLinkList sourceList, GameObjLinkList destList)
    {
        //Remove takes the node out of the list and fixes the hole
        bool removeReturn = sourceList.Remove(node);

        // This branch changes nothing, since the value is already false.
        if (!removeReturn)
        {
            removeReturn = false;
        }
       
        //And then it is added to the other
        //This gets rid of its nextPointer and assigns the appropriate ones too
        destList.AddOldNode(node);

        // A null node has already been passed to AddOldNode above, so this check comes after it
        // has been used.
        if (node == null)
        {
            removeReturn = false;
        }

        return removeReturn;
    }

    #endregion

    #region life cycle methods

    //Unlike the rest of the methods in here, we don't use dead list methods.
    //It is assumed that all objects that are to be drawn and updated are live.

    //Draw and update is to access all live objs to call all their draw/update methods.
    public void ObjDraw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        for (GameObjLinkNode node = live.head; node != null; node = node.next)
        {
            node.obj.Draw(graphics, ddraw, camInfo);
        }
    }

    public void ObjUpdate(FrameTime frameTime, int newThreadIndex)
    {
        GameObjLinkNode next;
        for (GameObjLinkNode node = live.head; node != null; node = next)
        {
            next = node.next;
            node.obj.Update(frameTime, newThreadIndex);
        }
    }

    public static bool objInList(GameObj findObj, GameObjLinkList list)
    {
        for (GameObjLinkNode node = list.head; node != null; node = node.next)
        {
            if (node.obj == findObj)
            {
                return true;
            }
        }

        return false;
    }

    public bool objInManylist(GameObj findObj)
    {
        if (objInList(findObj, Live))
        {
            return true;
        }
        else if (objInList(findObj, Dead))
        {
            return true;
        }
        else
            return false;
    }
    #endregion

    #region post update method

    public void ObjPostUpdate(FrameTime frameTime)
    {
        for (GameObjLinkNode node = live.head; node != null; node = node.next)
        {
            node.obj.PostUpdate(frameTime);
        }
    }

    #endregion

    #region delete method

    //Delete of a many list is to access all the objects in both lists and to delete them.
    //This calls the individual deletes of the objects.
    public void ObjDelete()
    {
        for (GameObjLinkNode node = live.head; node != null; node = node.next)
        {
            if (node.obj != null)
            {
                node.obj.Delete();
                node.obj = null;
            }
        }
        live.RemoveAll();
        live = null;
        for (GameObjLinkNode node = dead.head; node != null; node = node.next)
        {
            if (node.obj != null)
            {
                node.obj.Delete();
                node.obj = null;
            }
        }
        dead.RemoveAll();
        dead = null;
    }

    #endregion
}
