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
        ClearChildren();
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            CollNode node = CollNode.Load(this, sr);
            if (onCollAdjust != null)
            {
                LinkEditorBox(this, node, onCollAdjust);
            }
        }
    }

    /// <summary>
    /// Replaces the nodes by copies of the source's.
    /// </summary>
    public void Copy(CollGroup source)
    {
        ClearChildren();
        for (AnimNode node = source.StartChild; node != null; node = node.Next)
        {
            CollNode.Copy(this, (CollNode)node);
        }
    }

    /// <summary>
    /// After a joint is deleted, its nodes stay free where they are.
    /// </summary>
    public void DeleteUnbind()
    {
        RecursiveDeleteUnbind(StartChild);
    }

    /// <summary>
    /// Sets every node's flags; 0 gives each node its own flags back.
    /// </summary>
    public void OverrideHitFlags(int newHitFlags)
    {
        for (AnimNode node = StartChild; node != null; node = node.Next)
        {
            ((CollNode)node).hitFlags = newHitFlags != 0 ? newHitFlags : ((CollNode)node).ownHitFlags;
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
