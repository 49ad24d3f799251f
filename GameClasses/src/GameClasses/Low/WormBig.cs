using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameClasses.Low
{
    // WARNING - don't use ManyObjs for WormBigs! 
    // Use ManyLists instead, like Glimpses. Otherwise, ManyObjs won't destroy WormBigs when you restart a level
    // And issues can arise.

    [LevEditClass]
    public class WormBig : Worm
    {
        static ObjScene staticDrawNodeReference = null;

        static ManyList objList = null;
        static int preMakeObjList = 10;

        public static ManyList ObjListAccess { get { return objList; } }

        public override void PostLoad()
        {
            base.PostLoad();

            // The shared scene is built once per level as a copy of the first instance's drawNode;
            // every instance keeps the drawNode it loaded itself.
            if (staticDrawNodeReference == null)
            {
                if (staticDrawNodeReference == null)
                {
                    // Load the whole thing:
                    staticDrawNodeReference = new ObjScene((LowGame)MidGameAccess, "drawNode");
                }

                staticDrawNodeReference.Copy(drawNode, level.ContentMan, LowGame.loadingThreadIndex);
            }
        }

        public override void LevelDestroy()
        {
            LevelDestroyStatic();
            base.LevelDestroy();
        }
        /// <summary>
        /// Clears the shared scene and the pool so the next level builds them fresh instead of
        /// reusing objects from the destroyed level.
        /// </summary>
        public static void LevelDestroyStatic()
        {
            if (staticDrawNodeReference != null)
            {
                staticDrawNodeReference = null;
            }

            destroyObjList();
        }

        /// <summary>
        /// Builds the pool only when none exists: makes preMakeObjList worms up front, then kills
        /// them all so they sit ready for reuse.
        /// </summary>
        public static void SpawnObjList(GameObj obj, GameLayer useLayer)
        {
            if (objList == null)
            {
                objList = new ManyList();

                for (int i = 0; i < preMakeObjList; i++)
                {
                    SpawnObjForList(objList, obj, useLayer);
                }

                objList.DieAll();
            }
        }

        /// <summary>
        /// Takes a free worm from the pool, or spawns and registers a new one when GetNew returns
        /// null; either way the maker is set to obj.
        /// </summary>
        static void SpawnObjForList(ManyList newManyList, GameObj obj, GameLayer useLayer)
        {
            WormBig shot = (WormBig)objList.GetNew();

            if (shot == null)
            {
                shot = (WormBig)SpawnObj("GameClasses.Low.WormBig", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER);
                shot.ManyNode = objList.AddNewObj(shot);
                shot.ManyListAccess = newManyList;
                // The pooled worm is expected at depth zero in its layer; any other depth points
                // to an object placed in the wrong layer.
                obj.ASSERT(obj.DepthFull == 0, "DepthFull is not zero for this shot--probably an object in the wrong layer."); // Depth should be zero for this shot, or there may not be enough depths in the layer (and, there is some other potential problem?)
            }

            shot.Maker = obj;
        }

        static public void destroyObjList()
        {
            if (objList != null)
            {
                objList.DieAll();
                objList = null;
            }
        }

        public static void DieAll()
        {
            if (objList != null)
                objList.DieAll();
        }
        
        /// <summary>
        /// Walks the live list and measures each worm's distance from the hero against
        /// GnarrBase.purgeDist. Expects objList to exist and the hero to be found.
        /// </summary>
        public static void DieAllPurgeVolume(GameObj objCheck)
        {
            HeroObj theHero = objCheck.GetHero();

            GameObjLinkNode temp = objList.Live.head;
            float distToPurge = 0;
            while (temp != null)
            {
                if (temp.obj != null)
                {
                    distToPurge = Vector2.Distance(theHero.Pos, temp.obj.Pos);
                    if (distToPurge >= GnarrBase.purgeDist)
                    {
                        WormBig theObj = (WormBig)temp.obj;
                    }
                }
                temp = temp.next;
            }
        }
    }
}
