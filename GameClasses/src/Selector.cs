/*
 * A menu marker that places two SelectorEnd children at equal distances either side of a chosen
 * point, keeping them as private children rather than adding them to the level. PostLoad must run
 * before setPosition or Update, because both use the two ends and those are created only in
 * PostLoad. The Selector turns off its own collision and draws with the "rectVol" node. Each
 * frame, Update updates both ends and then itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[LevEditClass]
public class Selector : GameObj {

private bool hidden = true;

private SelectorEnd leftSelector;
private SelectorEnd rightSelector;

protected float spaceBetween;


public override void Initialize(Level newLevel, Vector2 startPos,
									string objName)
{
	base.Initialize( newLevel, startPos, objName );
	CollOn = false;
	drawNodeName = "rectVol";
}


public void hide() {
	hidden = true;
}
/// <summary>
/// Centres the pair on newPos with spaceBetween between them. For example, newPos (100, 50) and
/// spaceBetween 20 put the left end at (90, 50) and the right end at (110, 50).
/// </summary>
public void setPosition(Vector2 newPos, float newSpaceBetween) {
	spaceBetween = newSpaceBetween;
	leftSelector.offset = rightSelector.offset = newPos;
	leftSelector.offset += new Vector2(-spaceBetween / 2, 0);
	rightSelector.offset += new Vector2(spaceBetween / 2, 0);
	hidden = false;
}

public override void PostLoad()
{
	base.PostLoad();
	// The two spawns differ only in the first of the two numeric arguments, -1 here and 1 for the
	// right end. Both spawns use scale 4 * Scale.
	leftSelector = (SelectorEnd)SpawnObj( "SelectorEnd",
	                                     this, this,
	                                     "Selector", "Selector",
	                                     Vector2.Zero,
	                                     this.Angle, 4 * this.Scale,
	                                     -1, 1,
	                                     level, this.Layer,
	                                     AddStyle.DONT_ADD );
	rightSelector  = (SelectorEnd)SpawnObj( "SelectorEnd",
	                                       this, this,
	                                       "Selector", "Selector",
	                                       Vector2.Zero,
	                                       this.Angle, 4 * this.Scale,
	                                       1, 1,
	                                       level, this.Layer,
	                                       AddStyle.DONT_ADD );
}

public override void Update(FrameTime frameTime, int newThreadIndex)
{
	leftSelector.Update( frameTime, newThreadIndex );
	rightSelector.Update( frameTime, newThreadIndex );
	base.Update(frameTime, newThreadIndex);
	
}
public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw,
							CamInfo camInfo)
{
	if(!hidden) {

	}
	base.Draw( graphics, ddraw, camInfo );
}


} //end main class
