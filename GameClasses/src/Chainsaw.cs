/*
 * Makes the hero's chainsaw a hitscan melee gun. Each FireShot call traces a line from the gun's
 * position to just past its tip joint and damages whatever the level's line test reports. It also
 * records shots and hits in the hero's persistent gun experience, and spawns blood, spark, decal
 * and camera-shake effects chosen from the target's blood type and hit material. A separate sound
 * state machine, advanced in Update from the gun's current state, chains begin-fire, fire,
 * end-fire and idle cues through a single loopingSound handle. Stowing, player death, level
 * teardown and StopAllSounds each stop that handle.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

public class Chainsaw : HeroGun
{
    /// <summary>
    /// Copied into the inherited refireTime in PostLoad; being static, one value is shared by every
    /// chainsaw instance.
    /// </summary>
    static public float refireTimeGun = 100;
    /// <summary>
    /// Joint index used as the blade tip for the hit line; PostLoad also sets ownerExitJointId to
    /// the same index 2.
    /// </summary>
    static int tipJointId = 2;
    /// <summary>
    /// Base damage for each FireShot that connects, before the golden multiplier; for example 3.0
    /// with the golden flag set becomes 3.0 times HeroShot.goldenDamageMult.
    /// </summary>
    float damageAmount = 3.0f;
    DamageInfo.Style damageStyle = DamageInfo.Style.CHAINSAW;

    /// <summary>
    /// Single handle for the chainsaw cue now playing; every transition calls StopSound on it
    /// before assigning a new cue, so the previous cue is stopped before a new one is assigned.
    /// </summary>
    Microsoft.Xna.Framework.Audio.Cue loopingSound;

    /// <summary>
    /// Runs the base transition first, then resets the sound machine so the next Update picks a
    /// fresh cue; only PULLING_OUT and STOWED are handled here, and other states leave soundState
    /// as it is.
    /// </summary>
    public override HeroGun.STATES CurrentState
    {
        set
        {
            base.CurrentState = value;

            switch (currentState)
            {
                // Only the state flag is cleared here, leaving any cue still playing; the next
                // Update sees NONE and stops that cue before starting a new one.
                case HeroGun.STATES.PULLING_OUT:
                    soundState = SOUNDSTATE.NONE;
                    break;
                // Stowing also stops the cue outright, since Update might not run again for a
                // stowed gun's state.
                case HeroGun.STATES.STOWED:
                    StopSound(ref loopingSound);
                    soundState = SOUNDSTATE.NONE;
                    break;
            }
        }
    }

    /// <summary>
    /// Records which cue loopingSound holds; together with currentState it selects the next
    /// transition in Update.
    /// </summary>
    SOUNDSTATE soundState = SOUNDSTATE.NONE;

    public override Joint GetTipJoint()
    {
        return GetJoint(tipJointId);
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        // Sets this gun's identity after the base setup: the infinite-ammo flag, stacker joint 20,
        // and the CHAINSAW gun type that indexes goldGuns and gunExperience in the methods below.
        base.Initialize(newLevel, startPos, objName);
        gameplayName = "hero\\chainsawgun";
        drawNodeName = "hero\\chainsawgun";
        inifiniteAmmo = true;
        stackerJointId = 20;
        gunType = GUN_LIST.CHAINSAW;
    }

    public override void PlayerDied()
    {
        // Stops the chainsaw cue on death without touching soundState.
        StopSound(ref loopingSound);
    }
    
    public override void LevelDestroy()
    {
        // The static MPistolShot list is killed and then set to null, and the null check lets this
        // run safely when the list was never created or was already cleared.
        if (MPistolShot.shotList != null)
        {
            MPistolShot.shotList.DieAll();
            MPistolShot.shotList = null;
        }
        StopSound(ref loopingSound);
        base.LevelDestroy();
    }

    public override void StopAllSounds()
    {
        StopSound(ref loopingSound);
    }

    public override void PostLoad()
    {
        // refireTime and ownerExitJointId are assigned after base.PostLoad, so they replace any
        // values the base sets there.
        base.PostLoad();

        MPistolShot.SpawnShotList(this, layer);
        refireTime = refireTimeGun;
        ownerExitJointId = 2;
    }

    public override void PlayShootAnim()
    {
 	    base.PlayShootAnim();
        // After the base shoot animation starts, jumps to a random frame in [0, GetFrameMax())
        // because NextDouble returns values below 1.
        SetAnimFrame((float)level.Rand.NextDouble() * GetFrameMax());
    }


    public float CheckGoldenDamage(float damageCheck)
    {
        // Multiplies by HeroShot.goldenDamageMult when this gun's goldGuns flag is set, otherwise
        // returns the input unchanged; with the flag off, 3.0 stays 3.0.
        return damageCheck * (MidGame.heroPersist.goldGuns[(int)gunType] ? HeroShot.goldenDamageMult : 1.0f);
    }

    public float CheckGoldenScale(float startScale)
    {
        // Same golden check as CheckGoldenDamage, reusing goldenDamageMult as the scale factor.
        return startScale * (MidGame.heroPersist.goldGuns[(int)gunType] ? HeroShot.goldenDamageMult : 1.0f);
    }

    /// <summary>
    /// One sweep of the blade: no projectile is spawned; a line test from the gun to the tip
    /// decides the hit, and damage and effects follow at once.
    /// </summary>
    public override void FireShot(int newThreadIndex)
    {
        Vector3 scale = Vector3.One;

        Joint tipJoint = GetTipJoint();
        float tipJointAngle = tipJoint.drawInfo.angle;
        // When facing left the joint angle is mirrored to π minus the angle so the line points the
        // way the gun faces; for example a tip angle of 0 becomes π, pointing left.
        if (facingDirX < 0)
        {
            tipJointAngle = -tipJoint.drawInfo.angle;
            tipJointAngle += (float)Math.PI;
        }
        else if (rightHand)
        {
        }

        // Direction from the tip angle; adding it to the tip position extends the line just past
        // the blade, and its negation aims the second set of sparks back toward the gun.
        Vector2 vAdjust = MathHelp.AngToVector(tipJointAngle);
        // Per-thread collision and damage scratch objects indexed by updateThreadIndex; Reset
        // clears results left by an earlier test on the same thread.
        CollSharedInfo info = CollSharedInfo.collShared[updateThreadIndex];
		info.generalCollHit.Reset();

        Vector2 collStart = Pos;
        Vector2 collEnd = tipJoint.DrawPos + vAdjust;
        // Counted on every call, hit or miss, so ShotsFired can grow faster than ShotsHit.
        MidGame.heroPersist.gunExperience[(int)gunType].ShotsFired += 1;
        // The line starts at the gun's own position, not at the tip, so anything between the gun
        // and the blade end can be hit.
        if (level.LineCollFull(this, HeroShot.defaultHitFlags, collStart, collEnd, info.generalCollHit))
        {
            float damageAdjusted = damageAmount;

            // Recomputed from damageAmount on each call, so the golden multiplier never compounds.
            damageAdjusted = CheckGoldenDamage(damageAmount);

            info.damageInfo.Setup(damageAdjusted, info.generalCollHit.pos,
                info.generalCollHit.normal, info.generalCollHit.collNode, damageStyle, this);
            GameObj shotObj = (GameObj)info.generalCollHit.gameObj;

            // Experience is credited only when DamageHit returns true, adding the golden-adjusted
            // amount.
            if (shotObj.DamageHit(info.damageInfo))
            {
                MidGame.heroPersist.gunExperience[(int)GUN_LIST.CHAINSAW].DamageAmount += damageAdjusted;
                MidGame.heroPersist.gunExperience[(int)GUN_LIST.CHAINSAW].ShotsHit += 1;
            }

            // All effects, the decal and the camera shake need a reported collision node; a hit
            // without one still deals damage but shows nothing.
            if (info.generalCollHit.collNode != null)
            {
                //Switch on Blood/Spark type of object
                MidGame.BLOOD_TYPE bloodType = shotObj.bloodMakeType;
                bool bloodOverridden = false;
                // Any global blood setting other than RED blocks the GREEN and WHITE branches but
                // not the SPARKS or FLESH tests; for example global GREEN with a GREEN target
                // falls through to the material check.
                if (MidGame.bloodType != MidGame.BLOOD_TYPE.RED)
                {
                    bloodType = MidGame.bloodType;
                    bloodOverridden = true;
                }
                if (!bloodOverridden && shotObj.bloodMakeType == MidGame.BLOOD_TYPE.GREEN)
                {
                    BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 1);
                    BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 1.0f, 1);
                    PlaySound("Splat");
                }
                else if (!bloodOverridden && shotObj.bloodMakeType == MidGame.BLOOD_TYPE.WHITE)
                {
                    BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                    BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0.5f, 2);
                    BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.5f, -info.generalCollHit.normal, Vector2.One, 2.0f, 4);
                    PlaySound("Splat");
                }
                else if (shotObj.bloodMakeType == MidGame.BLOOD_TYPE.SPARKS)
                {

                    // Spark-type targets get six sparks at scale 1.5 with a wider 0.6 spread,
                    // stronger than the three-spark default below.
                    Vector2 strongScale = new Vector2(1.5f, 1.5f);
                    SparkNormal.LaunchGroupSpread(6, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.6f, info.generalCollHit.normal, strongScale, true,
                        Color.White);
                    SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, strongScale, true,
                            Color.White);
                    PlaySound("Splat");
                }
                else if (info.generalCollHit.collNode.HitMaterial == CollNode.HitMaterialEnum.FLESH)
                {
                    // On flesh, objects whose blood type is NO_BLOOD get one small spew and hit
                    // instead of the three-group splash.
                    if (shotObj.bloodMakeType != MidGame.BLOOD_TYPE.NO_BLOOD)
                    {
                        BloodHit.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                        BloodSpew.LaunchGroupSpread(2, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0.5f, 0);
                        BloodSpew.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.5f, -info.generalCollHit.normal, Vector2.One, 2.0f, 0);
                        PlaySound("Splat");
                    }
                    else
                    {
                        BloodSpew.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, new Vector2(.4f,.4f), 0.3f, 0);
                        BloodHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, 0);
                        PlaySound("Splat");
                    }
                }
                else
                {
                    // Default for other materials: sparks at the hit point plus a second set at
                    // the line end aimed back along -vAdjust, with the shotHit cue instead of
                    // Splat.
                    SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
                        info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, true,
                        Color.White);
                    SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                            info.generalCollHit.pos, 0.3f, info.generalCollHit.normal, Vector2.One, true,
                            Color.White);
                    SparkNormal.LaunchGroupSpread(3, MidGameAccess, FxSparkLists.thisObj,
                        collEnd, 0.3f, -vAdjust, Vector2.One, true, Color.White);
                    SparkHit.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj,
                            collEnd, 0.3f, -vAdjust, Vector2.One, true, Color.White);
                    PlaySound("shotHit");
                }

                // The decal appears only on environment objects with a nonzero normal and never on
                // window material; its angle is the negated normal angle plus π/2.
                if (shotObj.isEnvObj && info.generalCollHit.normal != Vector2.Zero
                    && info.generalCollHit.collNode.HitMaterial != CollNode.HitMaterialEnum.WINDOW)
                {
                    BulletHole.Launch(MidGameAccess, FxDecalLists.thisObj,
                        info.generalCollHit.pos, -MathHelp.VectorToAng(info.generalCollHit.normal) + ((float)Math.PI / 2.0f), 
                        Vector2.One, Color.White);
                }

                // Shake and vibration run for every hit that reports a collision node, whatever
                // the material.
                MidGameAccess.CamShakeAndControllerVibration(LevelAccess.Rand, 0.25f, 5.0f, 100.0f, 3.0f, 3.0f, 100.0f);
            }
        }
    }


    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Advances the sound machine once per frame after the base update; states other than IDLE
        // and SHOOT leave the cue untouched.
        base.Update(frameTime, newThreadIndex);
        switch (currentState)
        {
            case HeroGun.STATES.IDLE:
                // From NONE the idle loop starts and from FIRING the end-fire cue plays; once an
                // end-fire or begin-fire cue stops playing, the idle loop takes over. Releasing
                // the trigger during begin-fire therefore lets that cue finish before idling.
                if (soundState == SOUNDSTATE.NONE)
                {
                    StopSound(ref loopingSound);
                    loopingSound = PlaySoundFull("csawIdle");
                    soundState = SOUNDSTATE.IDLE;
                }
                else if (soundState == SOUNDSTATE.FIRING)
                {
                    StopSound(ref loopingSound);
                    loopingSound = PlaySoundFull("csawEndFire");
                    soundState = SOUNDSTATE.ENDFIRE;
                }
                else if (soundState == SOUNDSTATE.ENDFIRE || soundState == SOUNDSTATE.BEGINFIRE)
                {
                    if (loopingSound != null && !loopingSound.IsPlaying)
                    {
                        StopSound(ref loopingSound);
                        loopingSound = PlaySoundFull("csawIdle");
                        soundState = SOUNDSTATE.IDLE;
                    }
                }
                break;
            case HeroGun.STATES.SHOOT:
                // Shooting from NONE, IDLE or ENDFIRE begins with the begin-fire cue, and the fire
                // loop starts only after that cue stops playing; while FIRING nothing changes.
                if (soundState == SOUNDSTATE.NONE || soundState == SOUNDSTATE.IDLE
                    || soundState == SOUNDSTATE.ENDFIRE)
                {
                    StopSound(ref loopingSound);
                    loopingSound = PlaySoundFull("csawBeginFire");
                    soundState = SOUNDSTATE.BEGINFIRE;
                }
                else if (soundState == SOUNDSTATE.BEGINFIRE)
                {
                    if (loopingSound != null && !loopingSound.IsPlaying)
                    {
                        StopSound(ref loopingSound);
                        loopingSound = PlaySoundFull("csawFire");
                        soundState = SOUNDSTATE.FIRING;
                    }
                }
                break;
        }
    }
}
