using Microsoft.Xna.Framework;

public class GameObjLinkNode
{
    public GameObj obj;
    /// <summary>
    /// Links let an object be moved between lists without searching.
    /// </summary>
    public GameObjLinkNode prev = null, next = null; // in theory we don't need to link, since each obj is only in one list at a time
    public int num=0;

    public bool isLiving = false;

    public GameObjLinkNode( GameObj newObj )
    {
        obj = newObj;
        num = 0;
        prev = null;
        next = null;

        isLiving = false;
    }
}
