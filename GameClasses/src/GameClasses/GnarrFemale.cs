/*
 * Pools GnarrFemale monsters in a static ManyList and shares one static draw-node reference across
 * all instances. SpawnObjList pre-spawns the pool once and marks every entry dead, so later spawns
 * can reuse entries through GetNew. The first PostLoad fills the shared reference, and
 * SpawnInGameplay copies collision nodes from it, so PostLoad must run before any spawn.
 * LevelDestroy drops both statics and resets the shared gnarr live count. DieAllPurgeVolume purges
 * live females that have moved too far from the hero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass( Folder = "Monster" )]
    public class GnarrFemale : GnarrBase
    {
        static ObjScene staticDrawNodeReference = null;
        static ManyList objList = null;
        /// <summary>
        /// Number of females created when the pool is first built.
        /// </summary>
        static int preMakeObjList = 1;

        public static ManyList ObjListAccess
        {
            get { return objList; }
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Only the first instance to finish loading fills the reference. Later instances skip
            // the copy and rely on the shared data.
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
            // Takes collision nodes from the shared reference rather than loading its own. This
            // needs a prior PostLoad to have set that reference.
            drawNode.CopyCollNodes( staticDrawNodeReference );
        }

        public override void LevelDestroy()
        {
            // The static teardown runs from an instance, so destroying any one female clears the
            // pool and shared reference for the whole class.
            LevelDestroyStatic();
            targetAttackObj = null;
            base.LevelDestroy();

            // clear gnarr
            GnarrBase.gnarrLiveCount = 0;
        }

        public static void LevelDestroyStatic()
        {
            if( staticDrawNodeReference != null )
            {
                // Don't need a destroy since just the anims and nodes were created we can just delete them.
                staticDrawNodeReference = null;
            }

            destroyObjList();
        }


        public static void SpawnObjList( GameObj obj, GameLayer useLayer )
        {
            if( objList == null )
            {
                objList = new ManyList();

                for( int i = 0; i < preMakeObjList; i++ )
                {
                    SpawnObjForList( objList, obj, useLayer );
                }

                // Marks the freshly spawned objects dead, so they stay idle until GetNew hands
                // them out.
                objList.DieAll();
            }
        }

        static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
        {
            // GetNew returns an idle pooled object, or null when none is free, and only then is a
            // new one spawned and registered. The static objList is used here; newManyList is only
            // recorded as the object's owning list.
            GnarrFemale monster = (GnarrFemale)objList.GetNew();

            if( monster == null )
            {
                monster = (GnarrFemale)SpawnObj( "GameClasses.GnarrFemale", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER );

                monster.ManyNode = objList.AddNewObj( monster );
                monster.ManyListAccess = newManyList;

                obj.ASSERT( obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer." );
            }

            // Set on both reused and new objects, so the maker always reflects the latest caller.
            monster.Maker = obj;
        }

        public static void destroyObjList()
        {
            if( objList != null )
            {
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

        public static void DieAllPurgeVolume( GameObj objCheck )
        {
            // get main char
            HeroObj hero = objCheck.GetHero();
            // Walks the live list from its head. objList must already exist, since it is not
            // checked for null here.
            GameObjLinkNode current = objList.Live.head;
            float dist = 0.0f;

            while( current != null )
            {
                if( current.obj != null )
                {
                    dist = Vector2.Distance( hero.Pos, current.obj.Pos );
                    // Example: with the hero at (0,0) and a female at (300,400), dist is 500, and
                    // she is purged whenever 500 is at least GnarrBase.purgeDist.
                    if( dist >= GnarrBase.purgeDist )
                    {
                        GnarrFemale toPurge = (GnarrFemale)current.obj;
                        toPurge.DieByPurge();
                    }
                }
                current = current.next;
            }
        }
    }
}
