using System;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Graphics;


namespace GameplayDefs
{
#if WINDOWS || XBOX
    [LevEditClass]
    public class DinoBase : Enemy
    {
        public bool IsPlayerFriend
        {
            get { return this.isPlayerFriend; }
        }

        [LevEditBool]
        public bool HasArmor
        {
            get { return this.hasArmor; }
            set { this.hasArmor = value; }
        }

        [LevEditGameObjLink]
        public int RangeLink
        {
            get { return this.rangeLink; }
            set { this.rangeLink = value; }
        }


        [LevEditBool]
        public bool EatingPlants
        {
            get { return this.eatingPlants; }
            set { this.eatingPlants = value; }
        }


        public override void Initialize(Level newLevel, Vector2 startPos, String objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public virtual Joint getHelmetAttachJoint()
        {
            return GetJoint(this.helmetAttachJoint);
        }



        public virtual void HasArmorPostLoad()
        {
            if (this.hasArmor)
            {
                this.setLightColor(new Vector3(1, -1, -1));
            }
        }

        public override void PostLoad()
        {
            base.PostLoad();

            this.health = this.healthMax;
            if (this.hasArmor)
            {
                this.setLightColor(new Vector3(1, -1, -1));
            }

            this.rangeVol = ConnectVolume(this.rangeLink);

            this.objToAttack = this.GetHero();
        }

        public virtual void SpawnInGameplay(ManyList newManyList, Vector2 newPos,
                Vector2 startVel, int newThreadIndex)
        {
            manyList = newManyList;
            this.Reset();
            this.HitFlagsOverride = 0;
            this.CurrentState = STATES.FALLING;
            this.ClearGround();
            this.groundInfo.GroundTimer = realFallTime;
            this.Pos = newPos;
            this.oldPos = this.Pos;
            this.vel = Vector2.Zero;
            this.health = this.healthMax;
            this.dead = false;
            this.Angle = 0;
            this.CollOn = true;
            this.RefreshSkel(newThreadIndex);
            this.Alpha = 1;

            this.attackHitFlags = defAttackHitFlags;
            this.HitFlagsOverride = 0;
            this.objToAttack = this.GetHero();
        }

        public void setLightColor(Vector3 newJointColor)
        {
            if (this.armorLights != null)
            {
                foreach (int i in this.armorLights)
                {
                    Joint temp = GetJoint(i);
                    if (temp != null)
                    {
                        temp.Tint = newJointColor;
                    }
                }
            }
        }

        public virtual void SetAsFriend()
        {
            this.isPlayerFriend = true;
            this.attackHitFlags = 16;
            this.isEnemy = false;
            this.setLightColor(new Vector3(-1, 1, -1));
            this.HitFlagsOverride = 33;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (this.helmet != null)
            {
                if (this.helmet.ReadyForCleanUp())
                {
                    this.helmet.CleanUp();
                    this.helmet = null;

                    if (this.isEnemy)
                    {
                        if (!this.IsDead())
                        {
                            this.CurrentState = STATES.KNOCK_BACK;
                            this.SetAsFriend();

                            ElectricSpawnSparks.LaunchGroupSpread(8, this.MidGameAccess, 
                                FxSparkLists.thisObj, this.Pos, 150,
                                MathHelper.TwoPi, Vector2.UnitY, new Vector2(1.5f), Color.White, 1);
                            FlashObj.LaunchGroupSpread(1, this.MidGameAccess,
                                FxSparkLists.thisObj, this.Pos, 3, 6, 600, Color.LightBlue);
                        }
                    }
                }
                else
                {
                    this.RefreshSkel(newThreadIndex);
                    this.helmet.Update(frameTime, newThreadIndex);
                }
            }
        }


        protected void FindNewEnemy()
        {
            GameCollList allObjects = this.level.GameCollListAccess;
            GameCollNode curNode = allObjects.head;

            float bestDist = 1500;
            float curDist = bestDist;
            GameObj objFound = null;

            bool viableTarget;
            while (curNode != null)
            {
                if (curNode.gameObj != null)
                {
                    if (curNode.gameObj is Enemy)
                    {
                        if (!curNode.gameObj.IsDead())
                        {
                            if (curNode.gameObj != this)
                            {
                                viableTarget = false;
                                if (curNode.gameObj is DinoBase)
                                {
                                    DinoBase nodeDino = (DinoBase)curNode.gameObj;
                                    if (nodeDino.isEnemy)
                                    {
                                        if (!(nodeDino.eatingPlants))
                                        {
                                            if (!(nodeDino is Longi))
                                            {
                                                if (!(nodeDino is Spino && this is Spino))
                                                {
                                                    viableTarget = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (curNode.gameObj is DinoArmorBase)
                                {
                                }
                                else
                                {
                                    viableTarget = true;
                                }

                                if (viableTarget)
                                {
                                    curDist = Vector2.Distance(this.Pos, curNode.gameObj.Pos);
                                    if (curDist < bestDist)
                                    {
                                        bestDist = curDist;
                                        objFound = curNode.gameObj;
                                    }
                                }
                            }
                        }
                    }
                }

                curNode = curNode.next;
            }

            if (objFound != null)
            {
                this.SetObjToAttack(objFound);
            }
        }


        public override void PostUpdate(FrameTime frameTime)
        {
            base.PostUpdate(frameTime);

            if (this.helmet != null)
            {
                if (!this.helmet.IsDead())
                {
                    this.helmet.PostUpdate(frameTime);
                }
            }
        }

        public override bool ViableTarget()
        {
            if (this.isPlayerFriend)
            {
                return false;
            }
            else
            {
                return base.ViableTarget();
            }
        }

        public override void PlaySpawnEffect()
        {
            ElectricSpawnSparks.LaunchGroupSpread(8, this.MidGameAccess,
                        FxSparkLists.thisObj,
                        this.Pos, 400, MathHelper.TwoPi, Vector2.UnitY, new Vector2(3.0f, 3.0f), Color.White);
            FlashObj.LaunchGroupSpread(1, this.MidGameAccess,
                        FxSparkLists.thisObj,
                        this.Pos, 8, 12, 400, Color.White);
            this.PlaySound("SpawnEffect");
        }


        public override void SetObjToAttack(GameObj newDamager)
        {
            if (newDamager != this && newDamager != null)
            {
                if (!newDamager.IsDead())
                {
                    if (newDamager is Enemy)
                    {
                        this.ObjToAttack = newDamager;
                    }
                }
            }
        }


        public void updateTarget()
        {
            if (this.currentTarget == null || this.currentTarget.IsDead() || this.currentTarget.Deleted ||
                !this.currentTarget.Updated)
            {
                if (this.objToAttack == null || this.objToAttack.Deleted || this.objToAttack.IsDead())
                {
                    this.ObjToAttack = this.GetHero();
                }
            }

            this.currentTarget = this.objToAttack;
        }

        public Vector2 getTarget()
        {
            if (this.currentTarget == null)
                return this.Pos;
            else if (this.currentTarget is HeroObj)
            {
                return ((HeroObj)this.currentTarget).PosSam;
                
            }
            return this.currentTarget.Pos;
        }





        public override void QuickSave(BinaryWriter fs)
        {
            base.QuickSave(fs);

            AnimNode.AddTextLine(fs, this.hasArmor.ToString());
            AnimNode.AddTextLine(fs, this.isPlayerFriend.ToString());
            AnimNode.AddTextLine(fs, this.isEnemy.ToString());
            AnimNode.AddTextLine(fs, this.eatingPlants.ToString());

            int targetIndex = -1;
            if (this.currentTarget != null)
            {
                targetIndex = this.currentTarget.id;
            }
            AnimNode.AddTextLine(fs, targetIndex.ToString());
        }

        public override void QuickLoad(BinaryReader sr)
        {
            base.QuickLoad(sr);

            this.hasArmor = AnimNode.ReadBool(sr);
            this.isPlayerFriend = AnimNode.ReadBool(sr);
            this.isEnemy = AnimNode.ReadBool(sr);
            this.eatingPlants = AnimNode.ReadBool(sr);
            int targetIndex = AnimNode.ReadIntInternational(sr);
            this.level.FindGameObj(targetIndex, ref this.currentTarget);

            if (!dead)
            {
                this.HasArmorPostLoad();
            }

            if (this.isPlayerFriend)
            {
                this.SetAsFriend();
                if (this.helmet != null)
                {
                    this.helmet.CleanUp();
                    this.helmet = null;
                }
            }

            this.objToAttack = null;
            if (this.isPlayerFriend)
            {
                this.FindNewEnemy();
            }
            else
            {
                this.objToAttack = this.GetHero();
            }
        }

        public override void InstantDeath(GameObj damager, int newThreadIndex)
        {
            InstantDeathBase(damager, newThreadIndex);
        }



        protected float playSpeed = 1.3f;
        protected float playSpeedDef = 1.3f;
        protected int helmetAttachJoint = 0;

        protected bool isEnemy = true;
        protected bool isPlayerFriend = false;
        protected bool hasArmor = false;
        protected GameObj currentTarget = null;
        protected DinoArmorBase helmet = null;

        protected int[] armorLights = null;
        protected int armorJointId = 189;

        protected int attackHitFlags = defAttackHitFlags;
        protected static int defAttackHitFlags = 17;

        protected Volume rangeVol = null;
        protected int rangeLink = -1;

        protected bool eatingPlants = false;

        protected int collHeadId = 55;
        protected int collNeckId = 6;

        protected static float realFallTime = 500;
    }
#endif
}
