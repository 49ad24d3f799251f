/*
 * Holds a draw node's text nodes as a flat list of children, and writes, reads, copies and draws
 * them. Save writes the text block with a count and then each node's fields in list order. Load
 * reads the fields back in that same order, appends each node, binds it by joint id and, given a
 * callback, links an editor box. Draw runs all nodes between one PreDrawString and PostDrawString
 * pair.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// The text nodes of a draw node, drawn over its quads.
///
/// Text block of a draw-node file: text count, then for each: id, name, bound joint id (-1
/// free), font index, the text, Pos.X, Pos.Y, Angle, Scale.X, Scale.Y, Tint.X, Tint.Y, Tint.Z,
/// Alpha.
/// </summary>
public class TextGroup : AnimNode
{
    public TextGroup(string nodeName) : base(nodeName)
    {
    }

    public AnimNode TextStart
    {
        get { return startChild; }
    }

    public void Save(FileStream fs, float fileVersion)
    {
        // The count must come before the nodes, so the list is walked once just to count it; an
        // empty group writes only 0.
        int count = 0;
        for (AnimNode node = startChild; node != null; node = node.Next)
        {
            ++count;
        }
        AddTextLine(fs, count.ToString());
        // Every child is cast to TextNode, so the group may hold text nodes only.
        for (TextNode node = (TextNode)startChild; node != null; node = (TextNode)node.Next)
        {
            AddTextLine(fs, node.id.ToString());
            AddTextLine(fs, node.NodeName);
            AddTextLine(fs, node.BindJointId.ToString());
            AddTextLine(fs, node.fontIndex.ToString());
            AddTextLine(fs, node.text);
            AddTextLine(fs, node.Pos.X.ToString());
            AddTextLine(fs, node.Pos.Y.ToString());
            AddTextLine(fs, node.Angle.ToString());
            AddTextLine(fs, node.Scale.X.ToString());
            AddTextLine(fs, node.Scale.Y.ToString());
            AddTextLine(fs, node.Tint.X.ToString());
            AddTextLine(fs, node.Tint.Y.ToString());
            AddTextLine(fs, node.Tint.Z.ToString());
            AddTextLine(fs, node.Alpha.ToString());
        }
    }

    public void Load(ByteArray sr, float version, TBox.ONCallback onTextAdjust, ContentManager contentMan)
    {
        ClearChildren();
        // Fields are read in exactly the order Save writes them; one missing or extra line shifts
        // every later value.
        int count = ReadInt(sr);
        for (int i = 0; i < count; i++)
        {
            int nodeId = ReadInt(sr);
            TextNode node = new TextNode(ReadString(sr));
            node.id = nodeId;
            // The joint id is held until the node is in the group and then handed to BindTo.
            int jointId = ReadInt(sr);
            node.fontIndex = ReadInt(sr);
            node.text = ReadString(sr);
            node.Pos = new Vector2(ReadFloat(sr), ReadFloat(sr));
            node.Angle = ReadFloat(sr);
            node.Scale = new Vector2(ReadFloat(sr), ReadFloat(sr));
            node.Tint = new Vector3(ReadFloat(sr), ReadFloat(sr), ReadFloat(sr));
            node.Alpha = ReadFloat(sr);

            Child = node;
            node.BindTo(jointId);
            // With a null callback no editor box is linked.
            if (onTextAdjust != null)
            {
                LinkEditorBox(this, node, onTextAdjust);
            }
        }
    }

    public void Copy(TextGroup source)
    {
        // Existing nodes are dropped first, so a copy replaces the group rather than adding to it.
        ClearChildren();
        for (TextNode sourceNode = (TextNode)source.startChild; sourceNode != null; sourceNode = (TextNode)sourceNode.Next)
        {
            TextNode node = new TextNode(sourceNode.NodeName);
            node.CopyValues(sourceNode);
            Child = node;
            // Each copy binds to the same joint id as its source node.
            node.BindTo(sourceNode.BindJointId);
        }
    }

    public void DeleteUnbind()
    {
        RecursiveDeleteUnbind(startChild);
    }

    public override void Draw(GraphicsDeviceManager graphics, CamInfo camInfo)
    {
        // An empty group skips the string begin and end pair entirely.
        if (startChild != null)
        {
            Quad.PreDrawString(graphics);
            for (AnimNode node = startChild; node != null; node = node.Next)
            {
                node.Draw(graphics, camInfo);
            }
            Quad.PostDrawString(graphics);
        }
    }
}
