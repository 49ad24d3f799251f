using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// The collision group of a draw node: its children are the CollNodes, CollStart the first.
/// File block: a line with the node count, then each node as CollNode.Save writes it.
/// </summary>
public class CollGroup : AnimNode
{
    public CollGroup(string nodeName) : base(nodeName)
    {
    }

    public CollNode CollStart
    {
        get { return (CollNode)StartChild; }
    }

    public void Save(FileStream fs, float fileVersion)
    {
        int count = 0;
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            count++;
        }
        AddTextLine(fs, count.ToString());
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).Save(fs);
        }
    }

    public void Load(ByteArray sr, float version, TBox.ONCallback onCollAdjust, ContentManager contentMan)
    {
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            CollNode node = new CollNode();
            Child = node;
            node.Load(sr);
            if (node.nodeBox != null)
            {
                node.nodeBox.onCallback = onCollAdjust;
            }
        }
    }

    /// <summary>
    /// Takes the source's nodes: nodes this group already has are overwritten in order, missing
    /// ones are added.
    /// </summary>
    public void Copy(CollGroup source)
    {
        AnimNode mine = StartChild;
        for (AnimNode node = source.StartChild; node != null; node = node.Next)
        {
            CollNode target = (CollNode)mine;
            if (target == null)
            {
                target = new CollNode();
                Child = target;
            }
            else
            {
                mine = mine.Next;
            }
            target.Copy((CollNode)node);
        }
    }

    /// <summary>
    /// After a joint is deleted: binds every node again by its joint id, so nodes of the deleted
    /// joint stay free where they are.
    /// </summary>
    public void DeleteUnbind()
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).Rebind();
        }
    }

    public void OverrideHitFlags(int newHitFlags)
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).hitFlags = newHitFlags;
        }
    }

    public void AddHitFlags(int newHitFlags)
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).hitFlags |= newHitFlags;
        }
    }

    public void RemoveHitFlags(int removeHitFlags)
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).hitFlags &= ~removeHitFlags;
        }
    }

    public override void DebugDraw(DebugDraw ddraw)
    {
        DrawNodes(ddraw);
    }

    public override void DebugDrawGame(DebugDraw ddraw)
    {
        DrawNodes(ddraw);
    }

    public override void DebugDrawLevEditor(DebugDraw ddraw)
    {
        DrawNodes(ddraw);
    }

    private void DrawNodes(DebugDraw ddraw)
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).DebugDrawShape(ddraw, CollNode.collNodeColor);
        }
    }
}
