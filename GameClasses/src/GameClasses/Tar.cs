/*
 * Animated tar hazard. PostLoad starts animation 0 at a slightly random speed, randomizes the
 * starting frame and gathers collision extents. The static HurtThing applies knockback damage
 * scaled by the time step, using per-thread shared collision records.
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
public class Tar : GameObj
{
	protected float randSpeedAdd = 0.15f;
	
	private static float playSpeed = 0.2f;
	private static float damageAmount = 0.005f;

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );

		drawNodeName = string.Empty;
		gameplayName = "environment\\tar";
	}

	public override void PostLoad()
	{
		base.PostLoad();

		// playSpeed × 0.15 × [0,1) adds 0 to 0.03, so the speed falls in [0.2, 0.23).
		float randSpeed = playSpeed * randSpeedAdd * (float)level.Rand.NextDouble();

		PlayAnim( 0, 0.0f, playSpeed + randSpeed );
		RandomizeAnimFrameHalf();

		GatherCollExtents( LowGame.loadingThreadIndex );
	}

	public override void Update( FrameTime frameTime, int newThreadIndex )
	{
		base.Update( frameTime, newThreadIndex );
	}

	public static void HurtThing( int updateThreadIndex, Vector2 hitPos, Vector2 hitNormal, GameObj damagedObject, GameObj damager, float timeStep )
	{
		// Do the damage!
		CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];
		// Each update thread has its own shared record, selected by updateThreadIndex, and it is
		// reset before use.
		shared.generalCollHit.Reset();
		// Damage grows with timeStep. Example: a timeStep of 16 gives 0.005 × 16 = 0.08 per call.
		// The damager must have a DrawNode with CollNodes.
		shared.damageInfo.Setup( damageAmount * timeStep, hitPos, hitNormal, damager.DrawNode.CollNodes.CollStart, 
														 DamageInfo.Style.KNOCKBACK, damager );
		damagedObject.DamageHit( shared.damageInfo );
	}
}

}
