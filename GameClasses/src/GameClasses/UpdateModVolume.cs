/*
 * Level-editor volume that, while the player is inside it, sets the camera's UpdateModifier to
 * this volume's value. An optional linked trigger object is resolved in PostLoad; while that
 * object is inactive, the volume does nothing. Leaving the volume does not restore the old
 * modifier.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameClasses
{
[LevEditClass]
public class UpdateModVolume : Volume
{
	[LevEditFloat()]
	public float UpdateModifier
	{
		get { return updateModifier; }
		set { updateModifier = value; }
	}

	[LevEditGameObjLink()]
	public int TriggerLink
	{
		get { return triggerLink; }
		set { triggerLink = value; }
	}

	/// <summary>
	/// Values of zero or less are never applied to the camera.
	/// </summary>
	protected float updateModifier = 1.0f;
	protected int triggerLink = -1;
	protected GameObj triggerObj = null;

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );
	}

	public override void PostLoad()
	{
		base.PostLoad();

		// When this yields null, the volume is active at all times.
		triggerObj = ConnectObj( triggerLink );
	}

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		base.Update( frameTime, newThreadIndex );

		// test if volume has been triggered
		if ( triggerObj != null )
		{
			if ( triggerObj.isActive() == false )
				return;
		}

		if ( PlayerInVolume( this, true, true ) )
		{
			// Example: a modifier of 0.5 sets the camera's UpdateModifier to 0.5 on every frame
			// the player is inside.
			if ( updateModifier > 0.0f )
				CamAccess.UpdateModifier = updateModifier;
		}
	}

}

}
