/*
 * Attaches an armor piece to a parent dino's helmet joint and lets it soak up damage until it
 * breaks. Every PostUpdate copies the joint's draw position, angle and scale, so the armor follows
 * the parent only after setParentDino has been called. DamageHit ignores the parent's own hits,
 * plays a break effect when health drops below half and a bigger one when health runs out. Update
 * also starts dying when the parent is missing or dead. ReadyForCleanUp reports when the destroyed
 * animation has finished, so CleanUp can then be called.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectMercury.GameClasses
{
    [LevEditClass]
    public class DinoArmorBase : Enemy
    {
        /// <summary>
        /// Each member is cast to int for PlayAnim and CurrentAnimIndex, so its position in the
        /// list is its animation index.
        /// </summary>
        protected enum ANIMS
        {
            GLOW,
            GETHIT_LAYER,
            DESTROYED,
        }

        /// <summary>
        /// Stays null until setParentDino is called, and Update kills the armor on any frame where
        /// it is still null.
        /// </summary>
        protected DinoBase parentDino;

        protected float playSpeed = 1.3f;
        protected float playSpeedDef = 1.3f;

        // this could also be placed in the editor...
        protected bool flipped = false;

        /// <summary>
        /// Fraction of healthMax at which the first break effect plays; with healthMax 3 the line
        /// sits at 1.5.
        /// </summary>
        private float sparkThreshold = .5f;


        public override void PostLoad()
        {
            base.PostLoad();
            // Health is refilled here because Initialize has already raised healthMax to 3.
            health = healthMax;
        }

        public void setParentDino(DinoBase newParent)
        {
            parentDino = newParent;
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            // Set after base.Initialize, so it replaces whatever value the base assigned.
            healthMax = 3;
        }

        public override void PostUpdate(FrameTime frameTime)
        {

            // Both the parent and its joint must exist; if either is missing, the armor keeps its
            // last pose.
            if (parentDino != null)
            {
                Joint parentJoint = parentDino.getHelmetAttachJoint();

                if (parentJoint != null)
                {
                    Pos = parentJoint.DrawPos;
                    Angle = parentJoint.drawInfo.angle;

                    Scale = parentJoint.drawInfo.scale;
                }
            }
            base.PostUpdate(frameTime);
        }

        public bool ReadyForCleanUp()
        {
            // The current-animation check means a finished GETHIT_LAYER animation does not count;
            // only the finished DESTROYED animation of a dead armor does.
            if(IsDead() && AnimDone() && CurrentAnimIndex() == (int)ANIMS.DESTROYED )
            {
                return true;
            }

            return false;
        }

        public void CleanUp()
        {
            Die(); 
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            if (!IsDead())
            {
                GatherCollExtents(newThreadIndex);
            }

            // This runs every frame once the parent is gone, but StartDying's dead flag makes it
            // act only once.
            if (parentDino == null || parentDino.IsDead())
            {
                StartDying();
            }
        }

        protected void StartDying()
        {
            if (!dead)
            {
                dead = true;
                PlayAnim((int)ANIMS.DESTROYED, AnimBlend.defaultBlendTime, 1);
                // Collision is switched off so the broken armor takes no further hits.
                CollOn = false;
                HeroObj.dinoSaveCount++;
                // The equality test fires the unlock once, at the moment the shared counter
                // reaches exactly 3.
                if (HeroObj.dinoSaveCount == 3)
                {
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_DINO_BEST_FRIEND);
                }
            }
        }

        public override bool DamageHit(DamageInfo damage)
        {
            // Hits from the parent, and hits after health is spent, return false without reaching
            // base.DamageHit.
            if (health > 0 && damage.damager != parentDino)
            {
                float oldHealth = health;
                health -= damage.amount;

                // Example: with healthMax 3 the threshold is 1.5, so a 2-point hit taking health
                // from 3 to 1 crosses it and launches the sparks once.
                float sparksStartHealth = sparkThreshold * healthMax;
                float sparksDoneHealth = ((sparkThreshold )) * healthMax;

                if ( (health < sparksStartHealth && oldHealth >= sparksStartHealth) ||
                    (health < sparksDoneHealth && oldHealth >= sparksDoneHealth))
                {
                    ElectricSpawnSparks.LaunchGroupSpread(4, MidGameAccess, FxSparkLists.thisObj, Pos, 80,
                        MathHelper.TwoPi, Vector2.UnitY, new Vector2(1.5f), Color.White, 1);

                    FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2, 4, 300, Color.LightBlue);

                    PlaySound("HelmetBreakStart");
                    
                }

                if(health <= 0)
                {
                    StartDying();
                    ElectricSpawnSparks.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj, Pos, 100, MathHelper.TwoPi,
                    Vector2.UnitY, new Vector2(1.5f), Color.White, 1);

                    FlashObj.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, 2, 4, 300, Color.LightBlue);


                    PlaySound("HelmetBreakFinal");
                }
                else
                {
                    // The hit-layer animation plays only on hits the armor survives.
                    PlayAnim((int)ANIMS.GETHIT_LAYER, AnimBlend.defaultBlendTime, 1);
                }
                
                return base.DamageHit(damage);
            }

            return false ;
        }


    }
}
