/*
 * An editor-placeable Volume subclass with no members of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class VolumeSimple : Volume
{
}
