/*
 * Simulates a hero grenade. Pooled instances are fired with a charge that raises their speed, size
 * and explosion damage. In flight they fall under gravity and spin, and each update sweeps a line
 * from the old position to the new one. Fence hits use the inherited BounceShot. Live enemies,
 * enemy shots or lava cause an explosion plus direct damage, and any other hit bounces with
 * damping. A grenade that outlives flyTime explodes where it is.
 */
using Microsoft.Xna.Framework;

public class HeroGrenade:HeroShot
{
    /// <summary>
    /// Added to vel once per update, scaled by the hero time step, so the fall speed keeps growing
    /// while in flight.
    /// </summary>
    protected Vector2 gravityVec = new Vector2(0,-0.0015F);
    /// <summary>
    /// Shared pool of grenades for every shooter. It stays null until SpawnShotList first runs.
    /// </summary>
    public static ManyList shotList = null;
    private static int preMakeShotList=15;

    static private float bounceDamp=.8f;
    static private float spinSpeedMax=-.02f;
    float spinSpeed=0;
    static private float chargeSpeed=.5f;
    static private float scaleStart=.15f;
    static private float scaleCharge=.15f;
    float chargeAmount=0;

    public enum ANIMS { FLY=0,HIT};
    public enum STATES {FLY=0,HIT};
    public override int CurrentState 
    { 
        get 
        { 
            return base.CurrentState; 
        }
        set 
        {
            base.CurrentState = value;

            switch ( currentState )
            {
                case (int)STATES.FLY:
                    PlayAnim((int)ANIMS.FLY, 0f, 1);
                    // Random.Next excludes its upper bound, so the fly animation starts on a frame
                    // from 1 to FrameEnd - 2.
                    currentClipData.frameNum = level.Rand.Next(1, currentClipData.animClip.FrameEnd - 1);
                    break;
                case (int)STATES.HIT:

                    break;
            }
        }
    }
    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        
        gameplayName = "shots\\hero_grenade";

        damageAmount =1;
        damageStyle = DamageInfo.Style.BULLET;

        flySpeed = .7f;
        flyTime = 2000;
        usesJumpPad = true;

        gunType =(int)HeroGun.GUN_LIST.GRENADELAUNCHER;
    }
    public static void SpawnShotList(GameObj obj, GameLayer useLayer)
    {
        // The pool is built only once; later calls leave the existing shotList as it is.
        if (shotList == null)
        {
            shotList = new ManyList();
            for(int i=0;i<preMakeShotList;i++)
                SpawnShot(shotList, obj, useLayer);
            
            // Puts every prebuilt grenade into the pool's dead state, the same state Die returns a
            // used grenade to.
            shotList.DieAll();
        }
    }
    static void SpawnShot(ManyList newManyList, GameObj obj,GameLayer useLayer)
    {
        // Reuses a pooled grenade when one is free. A new object is spawned and linked into the
        // pool only when GetNew returns null.
        HeroGrenade newObj=(HeroGrenade)shotList.GetNew();
        if (newObj==null)
        {
            newObj = (HeroGrenade)SpawnObj("HeroGrenade", obj, obj, obj.Pos, 0, obj.Scale, 1, 1, obj.LevelAccess,useLayer,GameObj.AddStyle.IN_SPECIFIC_LAYER);
            newObj.ManyNode = shotList.AddNewObj(newObj);
            newObj.ManyListAccess = newManyList;

            obj.ASSERT(obj.DepthFull == 0.0f, "DepthFull is not zero for this shot--probably an object in the wrong layer.");
        }        
        newObj.Maker = obj;
    }
    void CalcSpinSpeed()
    {
        // NextDouble is in [0, 1), so with spinSpeedMax at -0.02 the result lies in (-0.02, 0].
        // Moving left flips it positive.
        spinSpeed= spinSpeedMax * (float)level.Rand.NextDouble();
        if (vel.X < 0)
            spinSpeed=-spinSpeed;            
    }
    public void Fire(ManyList newManyList, Vector2 newPos, int newFaceX, int newFaceY,float newChargeAmount, Vector2 newDir, int newThreadIndex)
    {
        // The base call sets vel from flySpeed alone. The lines below then replace it with the
        // charged speed.
        base.Fire(newManyList, newPos, newFaceX, newFaceY, newDir, newThreadIndex);
        CurrentState = (int)STATES.FLY;

        chargeAmount=newChargeAmount;

        // With flySpeed 0.7 and chargeSpeed 0.5, a charge of 1 gives speed 1.2 along newDir, and a
        // charge of 0 gives 0.7.
        vel=( flySpeed +chargeSpeed*chargeAmount)*newDir;
        Angle = MathHelp.VectorToAng(vel);

        AddOwnerVelocity();
        // Size runs from 0.15 at no charge to 0.30 at a charge of 1, before CheckGoldenScale
        // adjusts it.
        UniformScale=CheckGoldenScale( scaleStart+chargeAmount*scaleCharge);

        RefreshSkel(newThreadIndex);

        CalcSpinSpeed();

        // The launch spin is 30 percent of a bounce spin. Each later bounce recalculates the full
        // spin.
        spinSpeed=.3f*spinSpeed;
        // Seeds oldPos with the hero's position. This is the fallback if the first sweep starts
        // inside solid geometry.
        oldPos=GetHero().Pos;
    }
    Vector2 oldPos;
    protected void BounceUsual(ref CollSharedInfo cInfo)
    {
        // A zero normal would make both the push-out and the reflection do nothing, so straight up
        // is used instead.
        if (cInfo.generalCollHit.normal==Vector2.Zero)
            cInfo.generalCollHit.normal=Vector2.UnitY;
        Pos=cInfo.generalCollHit.pos+cInfo.generalCollHit.normal;
        // Clearing ownerVel stops the shooter's velocity from carrying on after a bounce. vel
        // keeps 80 percent of its reflected value.
        ownerVel=Vector2.Zero;
        vel = bounceDamp * MathHelp.ReflectVector(vel, cInfo.generalCollHit.normal);
        SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj, cInfo.generalCollHit.pos, .3f, cInfo.generalCollHit.normal, Vector2.One, true, Color.White);
        CalcSpinSpeed();
        PlaySound("shotHit");
    }

    bool TimeOutCheck(int newThreadIndex)
    {
        if (currentStateTime > flyTime)
        {
            // Once time in the current state passes flyTime (2000 from Initialize), the grenade
            // explodes with charge-scaled damage and dies. The true result tells Update to stop.
            HeroGrenadeExplosion boom = HeroGrenadeExplosion.MakeDuringGameplay(Pos, chargeAmount * HeroGrenadeExplosion.chargeDamage, GetHero(), Vector2.Zero, newThreadIndex);

            this.Die();
            return true;
        }
        return false;
    }


    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        float timeStepMod =frameTime.GetStepHeroMod();
        

        base.Update(frameTime, newThreadIndex);

        switch (currentState)
        {
            case (int)STATES.FLY:
                Angle += spinSpeed * timeStepMod;
                Vector2 testLocStart = Pos;

                vel += gravityVec * timeStepMod;
                // ownerVel moves the grenade but is kept apart from vel, so a bounce can drop it
                // without touching the grenade's own speed.
                Pos += (vel + ownerVel) * timeStepMod;

                Vector2 testLoc = Pos;

                // Collision scratch data is kept per update thread and cleared before each test.
                CollSharedInfo cInfo = CollSharedInfo.collShared[updateThreadIndex];

                cInfo.generalCollHit.Reset();

                // Sweeps from the position before this move to the one after, so a fast grenade
                // cannot skip past thin geometry between updates.
                if (bulletColl && level.LineCollFull(this, defaultHitFlags, testLocStart, testLoc, cInfo.generalCollHit))
                {
                    //might just hit its bounce material..
                    if ((cInfo.generalCollHit.collNode.HitFlags & CollNode.FENCE)!=0)
                    {
                        // After a fence bounce the code falls through to the timeout check and the
                        // oldPos update.
                        BounceShot(ref cInfo,timeStepMod);
                        CalcSpinSpeed();
                    }
                    else 
                    {
                        Vector2 hitLoc=cInfo.generalCollHit.pos;
                        GameObj hitObj = (GameObj)cInfo.generalCollHit.gameObj;

                        if (cInfo.generalCollHit.startInside && (cInfo.generalCollHit.collNode.HitFlags & CollNode.SOLID) != 0)
                        {
                            // A sweep that starts inside solid geometry puts the grenade back
                            // where the last update left it. If that also times out, the grenade
                            // has already exploded and died.
                            Pos = oldPos;
                            if (TimeOutCheck(newThreadIndex))
                                return;

                        }

                        
                        
                        // A null hitObj, as with plain level geometry, fails every is test, so
                        // IsDead is only called on a real object.
                        if ((hitObj is Enemy ||
                             hitObj is EnemyShot||
                             hitObj is Lava) && !hitObj.IsDead())
                        {
                            HeroGrenadeExplosion boom = HeroGrenadeExplosion.MakeDuringGameplay(Pos, chargeAmount * HeroGrenadeExplosion.chargeDamage, GetHero(), Vector2.Zero, newThreadIndex);
                            if (hitObj is Enemy)
                            {
                                // Only enemy hits are counted in the stats at gunExperience index
                                // 6, using the same damage figure as the explosion.
                                MidGame.heroPersist.gunExperience[6].DamageAmount+= (chargeAmount * HeroGrenadeExplosion.chargeDamage);
                                MidGame.heroPersist.gunExperience[6].ShotsHit++;
                            }
                            if (cInfo.generalCollHit.collNode.HitMaterial==CollNode.HitMaterialEnum.FLESH)
                            {
                                BloodHit.LaunchGroupSpread(3, hitObj.MidGameAccess, FxSparkLists.thisObj, hitLoc, .3F, Vector2.UnitY, new Vector2(1,1), 0);
                                BloodSpew.LaunchGroupSpread(4, hitObj.MidGameAccess, FxSparkLists.thisObj, hitLoc, MathHelper.TwoPi, Vector2.UnitY, new Vector2(1.4f, 1.4f), 1, 0);
                            }

                            // If boom is null, no direct damage is dealt, but the grenade still
                            // dies.
                            if (boom!=null)
                                boom.DamageDirectlyObj(hitObj, cInfo);


                            this.Die();
                        }
                        else
                        {
                            BounceUsual(ref cInfo);
                        }
                        

                        // Returning after any non-fence hit skips the timeout check and the oldPos
                        // update below.
                        return;
                    }
                    
                }

                TimeOutCheck(newThreadIndex);
                break;
            case (int)STATES.HIT:
                
                this.Die();
                
                break;
                

        }
        // Reached only when no hit ended the update early.
        oldPos = Pos;
    }

}
