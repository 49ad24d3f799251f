/*
 * Animated selector marker that rescales and repositions itself against the camera on every draw.
 * This keeps it at a fixed screen offset and size. PostLoad starts animation 0, with the play
 * speed multiplied by facingDirX.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* Animated selector marker, kept at a fixed screen offset regardless of the camera.*/
[LevEditClass]
public class SelectorEnd : GameObj
{
	/* Fields/Properties
	===========================================================*/
	private static float menuScale = 0.75f; // The scale of this object when displayed in the menu
	private static float playSpeed = 0.8f;
	private static float blendSpeed = 50;

	public Vector2 offset = new Vector2();

	/* Methods
	===========================================================*/
	public override void Initialize(Level newLevel, Vector2 startPos, string objName)
	{
		drawNodeName = "Selector";
		gameplayName = "Selector";

		base.Initialize(newLevel, startPos, objName);

		this.CollOn = false;
		this.A_U = true;
	}

	public override void PostLoad()
	{
		base.PostLoad();

		this.PlayAnim(0, SelectorEnd.blendSpeed, SelectorEnd.playSpeed * facingDirX);
	}

	public override void Update(FrameTime frameTime, int newThreadIndex)
	{
		base.Update(frameTime, newThreadIndex);

		// Collision extents are regathered after each base update.
		GatherCollExtents(newThreadIndex);
	}

	public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
	{
		this.AdjustForCamera(SelectorEnd.menuScale, camInfo);

		base.Draw(graphics, ddraw, camInfo);
	}

	protected void AdjustForCamera(float menuScale, CamInfo camInfo)
	{
		this.UniformScale = (menuScale / camInfo.Zoom);
		// Dividing by zoom cancels camera scaling. At zoom 2 with offset (100,50), the position is
		// (50,25) minus the camera position.
		this.Pos = (offset / camInfo.Zoom) - camInfo.Pos;
		this.ForceAnimRefresh(this.updateThreadIndex);
	}
}
