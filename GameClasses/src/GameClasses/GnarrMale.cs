/*
 * Uses the same pooling and shared draw-node scheme as the female gnarr, for males. A static pool
 * of 100 instances is pre-spawned and marked dead, then handed out by GetNew. A static reference
 * is filled by the first PostLoad, and each spawn copies its collision nodes. Both PostLoad and
 * SpawnInGameplay remove blood, so a reused instance starts its new life without it.
 * LevelDestroyStatic clears the pool, the shared reference and the gnarr live count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass( Folder = "Monster" )]
    public class GnarrMale : GnarrBase
    {
        static ObjScene staticDrawNodeReference = null;
        static ManyList objList = null;
        static int preMakeObjList = 100;

        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            base.Initialize( newLevel, startPos, objName );

            drawNodeName = "";
            gameplayName = "monsters\\gnarr_female";
            // Health starts full at 8 on each Initialize.
            healthMax = 8;
            health = healthMax;
        }

        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Only the first male to finish loading fills the shared reference. Its drawNode
            // becomes the source that every later spawn copies from.
            if( staticDrawNodeReference == null )
            {
                if( staticDrawNodeReference == null )
                {
                    staticDrawNodeReference = new ObjScene( MidGameAccess, "drawNode" );
                }

                // Create a reference draw node. This way all instances don't have to load their own seperate batch of draw node and anim assets.
                staticDrawNodeReference.Copy( drawNode, level.ContentMan, LowGame.loadingThreadIndex );

            }

            RemoveBlood();
        }

        public override void SpawnInGameplay( ManyList newManyList, Vector2 newPos, Vector2 startVel, int newThreadIndex )
        {
            base.SpawnInGameplay( newManyList, newPos, startVel, newThreadIndex );
            drawNode.CopyCollNodes( staticDrawNodeReference );
            // Pooled males come back through here after dying, so blood is cleared again at each
            // spawn, not only at load.
            RemoveBlood();
        }

        public override void LevelDestroy()
        {
            // Static cleanup comes first, so one male's level teardown empties the class-wide pool
            // before the instance's own teardown.
            LevelDestroyStatic( );
            targetAttackObj = null;
            base.LevelDestroy();
        }

        public static void LevelDestroyStatic()
        {
            if( staticDrawNodeReference != null )
            {
                // Don't need a destroy since just the anims and nodes were created we can just delete them.
                staticDrawNodeReference = null;
            }
            destroyObjList();
            // clear gnarr
            GnarrBase.gnarrLiveCount = 0;

        }


        public static void SpawnObjList( GameObj obj, GameLayer useLayer )
        {
            if( objList == null )
            {
                objList = new ManyList();

                // Builds all 100 males in one pass, each spawned at the maker's position in
                // useLayer.
                for( int i = 0; i < preMakeObjList; i++ )
                {
                    SpawnObjForList( objList, obj, useLayer );
                }

                objList.DieAll();
            }
        }

        static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
        {
            // Null means no free male is available. Only then is one spawned, added to objList and
            // tied to newManyList.
            GnarrMale monster = (GnarrMale)objList.GetNew();

            if( monster == null )
            {
                monster = (GnarrMale)SpawnObj( "GameClasses.GnarrMale", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER );

                monster.ManyNode = objList.AddNewObj( monster );
                monster.ManyListAccess = newManyList;

                obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
            }
            monster.Maker = obj;
        }

        public static void destroyObjList()
        {
            if( objList != null )
            {
                // DieAll runs before the reference is dropped, so pooled males are marked dead
                // rather than left live.
                objList.DieAll();
                objList = null;
            }
        }

        public static void DieAll( )
        {
            if( objList != null )
            {
                objList.DieAll();
            }
        }
    }
}
