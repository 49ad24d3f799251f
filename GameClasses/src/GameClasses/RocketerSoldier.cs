/*
 * Defines a soldier monster that fires pooled rockets at the hero and keeps its own static pool of
 * soldiers. Initialize sets the shared SoldierBase shot delay and this soldier's stats. PostLoad
 * builds the rocket pool. fireGun takes a free rocket from that pool and fires it from the launch
 * joint toward the hero. aimArm turns the shoulder joint toward the current target.
 * LevelDestroyStatic tears down the rocket pool and then the soldier pool.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameClasses
{
    [LevEditClass( Folder = "Monster" )]
    public class RocketerSoldier : SoldierBase
    {
        static int rocketLaunchJoint = 270;
        protected static int shoulderJoint = 9;
        protected static int gunJointId = 12;
        protected static ManyList objList = null;
        static int preMakeObjList = 20;


        public override void Initialize( Level newLevel, Vector2 startPos, string objName )
        {
            // shotDelay is static on SoldierBase, so this 4000 applies to every soldier type, not
            // only rocketers. It is set before base.Initialize runs.
            SoldierBase.shotDelay = 4000.0f;

            base.Initialize( newLevel, startPos, objName );

            drawNodeName = "";
            gameplayName = "monsters\\rocketer";
            healthMax = 3.0f;
            health = healthMax;

            canMelee = true;

            gunShootFrame = 6.0f;
        }

        public override void PostLoad()
        {
            base.PostLoad();

            // Only the first soldier to load builds the RocketerShot pool, in that soldier's
            // layer. Later calls find the pool already made.
            RocketerShot.SpawnObjList( this, layer );
        }

        public void aimArm( int newThreadIndex )
        {
            Joint joint = GetJoint( shoulderJoint );
            // With no target, the shoulder keeps its current angle.
            if( objToAttack != null )
            {
                // Angle from the shoulder to the target; for a left-facing soldier it is mirrored
                // to π − angle before the joint is reprocessed.
                float attackAng = MathHelp.VectorToAng( objToAttack.Pos - joint.DrawPos );

                if( FacingDirX < 0 )
                {
                    attackAng = (float)Math.PI - attackAng;
                }
                joint.drawInfo.angle = attackAng;
                ReprocessJoint( joint, newThreadIndex );
            }
        }

        public override void fireGun( int newThreadIndex )
        {
            ManyList manyList = RocketerShot.ObjListAccess;
            RocketerShot shot = null;

            // GetNew yields null once all 20 rockets are live, and then no rocket is fired and no
            // sound plays.
            shot = (RocketerShot)manyList.GetNew();
            if( shot != null )
            {
                shot.Maker = this;
                shot.UpdateDead = false;
                Vector3 tintColor = Vector3.One;

                Joint joint = GetJoint( rocketLaunchJoint );
                Vector2 shootPos = joint.DrawPos;
                Vector2 dashDir = Vector2.UnitX * (float)facingDirX;
                // The rocket aims from the launch joint toward the hero's position;
                // RocketerShot.Fire normalizes this direction.
                dashDir = GetHero().Pos - shootPos;

                shot.Fire( manyList, shootPos, facingDirX, 1, dashDir, newThreadIndex );

                PlaySound( "FireRocketman" );
            }
        }

        public override void LevelDestroy()
        {
            // Instance teardown also clears both static pools, so destroying one soldier ends
            // pooling for all soldiers.
            base.LevelDestroy();
            LevelDestroyStatic();
        }

        public static void LevelDestroyStatic()
        {
            RocketerShot.LevelDestroyStatic();
            destroyObjList(  );
        }

        #region PoolStuff


        public static ManyList ObjListAccess
        {
            get { return objList; }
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

                objList.DieAll();
            }
        }

        static void SpawnObjForList( ManyList newManyList, GameObj obj, GameLayer useLayer )
        {
            RocketerSoldier monster = (RocketerSoldier)objList.GetNew();

            if( monster == null )
            {
                monster = (RocketerSoldier)SpawnObj( "GameClasses.RocketerSoldier", obj, obj, obj.Pos, 0.0f, obj.Scale, 1, 1, obj.LevelAccess, useLayer, AddStyle.IN_SPECIFIC_LAYER );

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
                objList.DieAll();
                // objList is set to null before LevelDestroyStatic, which calls back into
                // destroyObjList. That second call sees null and returns, ending the cycle.
                objList = null;

                LevelDestroyStatic();
            }
        }
        #endregion
    }
}
