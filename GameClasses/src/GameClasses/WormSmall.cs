/*
 * Small worm variant that tunes inherited Worm values and keeps static pool and draw-node helpers.
 * Initialize sets health, scale, speeds and attack values. PostLoad caches one copy of the draw
 * node per level, and LevelDestroy clears the static state before the base teardown. SpawnObjList
 * prebuilds a pool of 10 dead worms; DieAll kills the live ones, and DieAllPurgeVolume walks the
 * live list measuring each worm's distance to the hero.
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
public class WormSmall : Worm
{

	static ObjScene staticDrawNodeReference = null;
	static ManyList objList = null;
	/// <summary>
	/// Number of worms SpawnObjList prebuilds (10).
	/// </summary>
	static int preMakeObjList = 10;

	public static ManyList ObjListAccess
	{
		get { return objList; }
	}

	public override void Initialize( Level newLevel, Vector2 startPos, string objName )
	{
		base.Initialize( newLevel, startPos, objName );

		drawNodeName = "";
		gameplayName = "monsters\\meatwormbaby";

		healthMax = 6.0f;
		health = healthMax;
		// Marks this as the small variant and scales it to 0.3.
		wormScale = 0.3f;
		smallWorm = true;

		// wormbosswalker members
		diveSwipeDamage = 10.0f;
		diveSwipeTestDistanceX = 120.0f;

		// wormwithhead members
		chunksLaunched = 1;
		chunksScale = 0.7f;

		// worm members
		playSpeedBase = 1.8f;
		playSpeedRun = 2.8f;

		walkSpeed = 0.03f;
		walkSpeedBase = 0.25f;
		walkSpeedAdd = 0.01f;

		playSpeedEmerge = 2.0f;	// usually 1.5
	}

	public override void PostLoad()
	{
		base.PostLoad();

		// Only the first WormSmall to load in a level fills the shared copy.
		if ( staticDrawNodeReference == null )
		{
			if ( staticDrawNodeReference == null )
			{
				staticDrawNodeReference = new ObjScene( MidGameAccess, "drawNode" );
			}

			staticDrawNodeReference.Copy( drawNode, level.ContentMan, LowGame.loadingThreadIndex );
		}
	}

	public override void LevelDestroy()
	{
		// Static state is cleared first; this also kills the pooled worms through destroyObjList.
		LevelDestroyStatic();
		base.LevelDestroy();
	}

	public static void LevelDestroyStatic()
	{
		if ( staticDrawNodeReference != null ) {
			staticDrawNodeReference = null;
		}

		// Safe to reach more than once: once objList is null, destroyObjList does nothing.
		destroyObjList();
	}

	public static void SpawnObjList( GameObj obj, GameLayer useLayer )
	{

		if ( objList == null )
		{
			objList = new ManyList();

			// Each pass reuses a free pooled worm or spawns a new one. The DieAll that follows
			// leaves them all dead and ready for GetNew.
			for ( int x = 0; x < preMakeObjList; x++ )
			{
				SpawnObjForList( objList, obj, useLayer );
			}

			objList.DieAll();
		}
	}

	private static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
	{
     // Reads the static objList; newManyList is only stored on newly spawned worms.
     WormSmall pot = (WormSmall)objList.GetNew();
      
			if ( pot == null )
			{
				pot = (WormSmall)GameObj.SpawnObj( "GameClasses.WormSmall", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1,	obj.LevelAccess, useLayer, GameObj.AddStyle.IN_SPECIFIC_LAYER );
				pot.ManyNode = objList.AddNewObj( pot );
				pot.ManyListAccess = newManyList;

				obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
			}

		pot.Maker = obj;
	}

	public static void destroyObjList()
	{
		if ( objList != null )
		{
			objList.DieAll();
			objList = null;
		}
	}

	public static void DieAll()
	{
		if ( objList != null )
		{
			objList.DieAll();
		}
	}

	public static void DieAllPurgeVolume( GameObj objCheck )
	{
		HeroObj hero = objCheck.GetHero();
		// objList must exist, because its Live list is read without a null check.
		GameObjLinkNode node = objList.Live.head;
		float dist = 0.0f;

		while ( node != null )
		{
			if ( node.obj != null )
			{
				dist = Vector2.Distance( hero.Pos, node.obj.Pos );
				if ( dist >= GnarrBase.purgeDist )
				{
					WormSmall worm = (WormSmall)( node.obj );
				}
			}

			node = node.next;
		}
	}
}

}
