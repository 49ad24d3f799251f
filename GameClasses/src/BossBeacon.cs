/*
 * A boss-fight beacon enemy stays hidden until its linked trigger object dies or something stands
 * on it. It then flies from the trigger's position to a target position and idles while it takes
 * damage. When it dies it plays a death sequence that hands off to a movie and a level change.
 * Update runs a state machine through INIT, FLY, IDLE, DIE, MOVIE_WAIT, MOVIE_WARP and DEAD, and
 * the CurrentState setter sets visibility, collision and animation on each entry. DamageHit only
 * sets flags and states that Update acts on. PostLoad must resolve the links before the beacon is
 * triggered, and a looping cue's volume follows camera distance in IDLE and DIE.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

[LevEditClass]
public class BossBeacon : Enemy
{
    /// <summary>
    /// Milliseconds the DIE state waits after the death animation ends before the movie starts, and
    /// that MOVIE_WARP waits before changing level.
    /// </summary>
    protected static float waitChangeLevelTime = 1500;

    static float playSpeed = 1.0f;

    /// <summary>
    /// Looping cue started in TriggerOn and QuickLoad; StartMoveSound, ExitedUpdateRange,
    /// LevelDestroy and the step from DIE to MOVIE_WAIT stop it.
    /// </summary>
    protected Cue moveSound;

    /// <summary>
    /// IDLE, IDLE_BREAK1 and IDLE_BREAK2 are ordered so that healthThresholdIndex 0, 1 and 2 select
    /// them directly as the idle animation.
    /// </summary>
    protected enum ANIMS
    {
        IDLE,
        IDLE_BREAK1,
        IDLE_BREAK2,
        DIE,
        GETHIT_LAYER
    }
    /// <summary>
    /// Link to the object whose death, checked in INIT, starts the beacon; TriggerOn also uses its
    /// position as the start of the flight.
    /// </summary>
    protected int triggerLink = -1;

    [LevEditGameObjLink]
    public int TargetBossLink { get { return triggerLink; } set { triggerLink = value; } }

    /// <summary>
    /// End point of the flight; its distance from the trigger object sets flyTime.
    /// </summary>
    protected int targetPosLink = -1;
    [LevEditGameObjLink]
    public int TargetPosLink { get { return targetPosLink; } set { targetPosLink = value; } }

    /// <summary>
    /// Volume whose changeLevel is called from MOVIE_WARP; if it is unlinked, the beacon ends in
    /// DEAD without a level change.
    /// </summary>
    protected int targetLoadVolumeLink = -1;
    [LevEditGameObjLink]
    public int LoadLevelVolumeLink { get { return targetLoadVolumeLink; } set { targetLoadVolumeLink = value; } }

    /// <summary>
    /// Must resolve to a MovieDirectorVolume, because the end of DIE calls ForceOn on it directly.
    /// </summary>
    protected int postMovieDirLink = -1;
    [LevEditGameObjLink]
    public int PostMovieDirLink { get { return postMovieDirLink; } set { postMovieDirLink = value; } }

    /// <summary>
    /// Optional object that is removed when the death sequence ends; the beacon then drifts toward
    /// it for 3000 ms.
    /// </summary>
    protected int postMovieDeleteObjLink = -1;
    [LevEditGameObjLink]
    public int PostMovieDeleteObjLink { get { return postMovieDeleteObjLink; } set { postMovieDeleteObjLink = value; } }

    protected GameObj triggerObj = null;
    protected GameObj targetPosObj = null;

    protected LoadLevelVolume targetLoadVolume = null;

    protected Vector2 postMoviePos = Vector2.Zero;

    protected MovieDirectorVolume postMovieDirObj = null;
    protected GameObj postMovieDeleteObj = null;

    /// <summary>
    /// Fractions of healthMax at which the beacon enters its next break stage; with healthMax 100
    /// the thresholds are 65 and 35 health.
    /// </summary>
    static float[] helpSpawnTriggerHealthPercentage = new float[] { 0.65f, 0.35f }; // helpSpawnTriggerHealth
    
    protected bool makeExplosion = false;
    protected float lastExplodeHealth = 0; // don't want to make the same explosion twice
    /// <summary>
    /// Starts as a fraction and PostLoad turns it into an amount of health: 0.1 × 100 = 10.
    /// </summary>
    protected float explodeSegment = 0.1f;

    /// <summary>
    /// Number of health thresholds crossed so far, from 0 to 2; the IDLE entry also uses it as the
    /// animation index.
    /// </summary>
    protected int healthThresholdIndex = 0;  

    /// <summary>
    /// Gap in ms between death explosions in the DIE state.
    /// </summary>
    protected DelayTimer explodetimer = new DelayTimer(100.0f);

    protected float flyTime = 0.0f;

    protected bool hasTeleported = false;

    /// <summary>
    /// At this speed a 500-unit flight takes 2000 ms.
    /// </summary>
    static float flySpeed = 0.25f; // per milisecond


    override public STATES CurrentState
    {
        get
        {
            return base.CurrentState;
        }
        set
        {

            // The base setter runs first and state is read afterwards; each entry restarts
            // stateTime, which FLY, DIE and the movie states measure their waits against.
            base.CurrentState = value;
            
            stateTime = 0;

            switch (state)
            {
                case STATES.INIT:
                    DrawOn = false;
                    CollOn = false;
                    break;
                case STATES.FLY:
                    DrawOn = true;
                    CollOn = true;

                    PlayAnim((int)ANIMS.IDLE,
                              0,
                              playSpeed);

                    break;
                case STATES.IDLE:
                    DrawOn = true;
                    CollOn = true;

                    // Plays IDLE, IDLE_BREAK1 or IDLE_BREAK2, depending on how many health
                    // thresholds have been crossed.
                    PlayAnim(healthThresholdIndex,
                              0,
                              playSpeed);

                    break;
                case STATES.DIE:
                    DrawOn = true;
                    // Once dead is set, DamageHit skips all of its own state changes and returns
                    // false.
                    dead = true;
                    health = 0;

                    PlayAnim((int)ANIMS.DIE,
                              0,
                              playSpeed);

                    CollOn = false;
                    break;
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        drawNodeName = "hero\\beacon";
        gameplayName = "hero\\beacon";
    }

    public override void PostLoad()
    {
        base.PostLoad();

        CollOn = true;

        // TriggerOn and Update read triggerObj and targetPosObj directly, so both links must be
        // set.
        triggerObj = ConnectObj(triggerLink);

        targetPosObj = ConnectObj(targetPosLink);

        targetLoadVolume = (LoadLevelVolume)ConnectObj(targetLoadVolumeLink);

        // Starting in INIT hides the beacon and turns off its collision until it is triggered.
        CurrentState = STATES.INIT;

        A_U = true;

        // Health is set to 100 after base.PostLoad; the explosion spacing and the thresholds are
        // computed from it.
        healthMax = 100;
        health = healthMax;
        lastExplodeHealth = health;
        explodeSegment = health * explodeSegment;

        postMovieDirObj = (MovieDirectorVolume)ConnectObj( postMovieDirLink );
        postMovieDeleteObj = ConnectObj( postMovieDeleteObjLink );

        if( postMovieDeleteObj != null )
        {
            postMoviePos = postMovieDeleteObj.Pos;
        }
        else
        {
            postMoviePos = Pos;
        }
    }

    override public void ExitedUpdateRange()
    {
        base.ExitedUpdateRange();

        // Stops the looping cue so it does not keep playing once the beacon leaves the update
        // range or the level is torn down.
        StopSound( ref moveSound );
    }

    override public void LevelDestroy()
    {
        base.LevelDestroy();

        StopSound( ref moveSound );
    }


    /// <summary>
    /// Scales the cue between defaultVolume at soundDistSquared or farther and full volume at the
    /// camera. Example: with defaultVolume 0.2 and the beacon at half the maximum squared distance,
    /// the volume is 0.2 + 0.5 × 0.8 = 0.6.
    /// </summary>
    protected void SetVolume()
    {
        Vector2 camPos = -CamAccess.Pos;

        if (moveSound != null)
        {
            distSquaredToTarget =
                Vector2.DistanceSquared( camPos, Pos);

            if (distSquaredToTarget > soundDistSquared)
            {
                distSquaredToTarget = soundDistSquared;
            }

            float percentToMaxDistance = distSquaredToTarget / soundDistSquared;

            float range = (1.0f - percentToMaxDistance) * (1.0f - defaultVolume);

            moveSound.SetVariable("setVolume", defaultVolume + range);
        }
    }

    /// <summary>
    /// Anything that starts standing on the beacon fires the same trigger as the linked object's
    /// death; TriggerOn ignores it unless the state is INIT.
    /// </summary>
    override public void GroundForObjStart(GameObj newGuyStandingOnMe)
    {
        TriggerOn(0);
    }

    /// <summary>
    /// Returns false for damage that is not positive, and also when the beacon is invincible or
    /// dead. Otherwise it applies the damage and either enters DIE, or requests an explosion,
    /// advances the break stage and plays the hit layer; both of these paths return true.
    /// </summary>
    override public bool DamageHit(DamageInfo damage)
    {
        if (damage.amount <= 0)
        {
            return false;
        }

        Vector2 normal = Vector2.UnitY;
        if (damage.hitColl != null)
        {
            normal = damage.hitPos - damage.hitColl.Pos;
        }
        else
        {
            normal = damage.hitPos - Pos;
        }
        normal.Normalize();

        if (!invincible)
        {
            base.DamageHit(damage);

            // Captured before DamageReduceBloodCheck so the threshold test can compare health
            // before and after this hit.
            float oldHealth = health;

            if (MidGame.videoCaptureModeOn)
            {
                // no change to health
            }
            else
                DamageReduceBloodCheck(damage.amount);

            if (!dead)
            {
                if (health <= 0)
                {
                    CurrentState = STATES.DIE;
                    return true;
                }
                else
                {
                    // Example: with lastExplodeHealth 100 and explodeSegment 10, a hit that leaves
                    // health at 89 sets the flag; the IDLE branch of Update launches the effects
                    // and clears it.
                    if (lastExplodeHealth - health > explodeSegment)
                    {
                        makeExplosion = true; // made this way because this can be during collision checking time
                    }

                    // Example: a drop from 70 to 60 crosses 0.65 × 100 = 65, so the index goes
                    // from 0 to 1 and re-entering IDLE switches to IDLE_BREAK1; at index 2 no
                    // further thresholds are checked.
                    if (healthThresholdIndex < helpSpawnTriggerHealthPercentage.Length)
                    {
                        float trigger = helpSpawnTriggerHealthPercentage[healthThresholdIndex] * healthMax;
                        if (oldHealth > trigger && health <= trigger)
                        {
                            healthThresholdIndex++;

                            CurrentState = STATES.IDLE;
                        }

                    }

                    PlayLayeredAnim((int)ANIMS.GETHIT_LAYER,
                                     AnimBlend.defaultBlendTime,
                                     playSpeed);
                    return true;
                }
            }
        }

        return false;
    }

    

    /// <summary>
    /// Stopping first keeps two cues from stacking. The loop starts muted and SetVolume raises it
    /// in each IDLE and DIE update, so it stays silent during FLY.
    /// </summary>
    protected void StartMoveSound()
    {
        StopSound( ref moveSound );

        moveSound = PlaySoundFull( "Beacon_Loop" );

        moveSound.SetVariable("setVolume", 0.0f);
    }

    /// <summary>
    /// Acts only in INIT. It snaps the beacon to the trigger and aims vel at the target at
    /// flySpeed; the flight time is distance over speed, so 500 units take 2000 ms.
    /// </summary>
    override public void TriggerOn(int number)
    {
        if (state == STATES.INIT)
        {
            CurrentState = STATES.FLY;          

            StartMoveSound();

            vel = targetPosObj.Pos - triggerObj.Pos;
            Pos = triggerObj.Pos;

            // If the trigger and the target share a position, vel stays zero and flyTime keeps its
            // old value, which is 0 at first, so FLY ends on the next update.
            if (vel != Vector2.Zero)
            {
                vel.Normalize();
                vel = flySpeed * vel;
                flyTime = (Pos - targetPosObj.Pos).Length() / flySpeed;
            }

            activate();
        }
    }

    /// <summary>
    /// Runs only the base class update and skips this class's state machine; FinalBossBeacon.Update
    /// calls it in place of base.Update.
    /// </summary>
    protected void doLowUpdate(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);
    }

    override public void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        // Milliseconds since the last state entry, because the CurrentState setter zeroes
        // stateTime.
        stateTime += frameTime.GetStep();

        switch (state)
        {
            case STATES.INIT:
                if (triggerObj.IsDead())
                {
                    // TriggerOn moves the beacon onto the trigger object before the flash is
                    // launched at Pos.
                    TriggerOn(0);
                    FlashObj.LaunchGroupSpread(1, MidGameAccess, this, Pos, 3.0f, 40, 500, Color.LightCyan);
                }
                break;
            case STATES.FLY:
                Pos = Pos + vel * frameTime.GetStep();
                // Arrival is judged by time, not position: after flyTime ms at flySpeed the beacon
                // has covered the computed distance.
                if (flyTime <= stateTime)
                {
                    CurrentState = STATES.IDLE;
                }
                break;
            case STATES.IDLE:
                SetVolume();

                if (makeExplosion)
                {
                    FlashObj.LaunchGroupSpread(1, MidGameAccess, this, Pos + MathHelp.RandVector2(level.Rand, 300.0f), 3.0f, 20, 500, Color.LightCyan);
                    BananaExplosion.MakeBananaExplosionDuringGame(pos + MathHelp.RandVector2(level.Rand, 300.0f), (GameObj)this, Vector2.Zero, newThreadIndex, 0);
                    makeExplosion = false;
                }
                break;
            case STATES.DIE:
                SetVolume();

                // The 100 ms timer repeats while the beacon is dying; each tick launches a flash,
                // an explosion at random offsets within 300 units and a camera shake.
                explodetimer.update(frameTime.GetStep());
                if (explodetimer.isReady())
                {
                    explodetimer.reset();

                    FlashObj.LaunchGroupSpread(1, MidGameAccess, this, Pos + MathHelp.RandVector2(level.Rand, 300.0f), 3.0f, 20, 500, Color.LightCyan);
                    BananaExplosion.MakeBananaExplosionDuringGame(pos + MathHelp.RandVector2(level.Rand, 300.0f), (GameObj)this, Vector2.Zero, newThreadIndex, 0);

                    MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand,
                                                               0.5f,10.0f,300,                              
                                                               5,5,300);
                }

                if (AnimDone())
                {
                    // The movie starts only when the death animation has finished and more than
                    // 1500 ms have passed in DIE.
                    if (stateTime > waitChangeLevelTime)
                    {
                        postMovieDirObj.ForceOn();

                        if (postMovieDeleteObj != null)
                        {
                            postMovieDeleteObj.CollOn = false;
                            postMovieDeleteObj.Die();

                            vel = postMovieDeleteObj.Pos - Pos;
                            if (vel != Vector2.Zero)
                            {
                                flyTime = 3000;
                                // Spreads the trip over 3000 ms: a 600-unit gap gives 0.2 units
                                // per ms, which MOVIE_WAIT applies while stateTime is at most
                                // flyTime.
                                vel = vel / flyTime;
                            }
                        }
                        else
                        {
                            vel = Vector2.Zero;
                        }


                        CurrentState = STATES.MOVIE_WAIT;

                        if (moveSound != null)
                        {
                            StopSound(ref moveSound);
                        }
                    }
                }
                break;
            case STATES.MOVIE_WAIT:
                if (stateTime <= flyTime)
                {
                    Pos = Pos + vel * frameTime.GetStep();
                }

                // Waits at least 1000 ms, and until no movie is playing, before warping.
                if (stateTime > 1000 &&
                    MidGame.MoviePlaying == false &&
                        MidGame.NonHeroMoviePlaying == false)
                {
                    CurrentState = STATES.MOVIE_WARP;

                    if (targetLoadVolume != null)
                    {
                        // The hero teleport effect is started only once. stateTime is reset
                        // again so MOVIE_WARP waits its full time after it.
                        if (!hasTeleported)
                        {
                            hasTeleported = true;
                            if (GetHero().IsDead() == false) // if the hero is already dead, this really isn't necessary, the animation will crash on the update
                            {
                                stateTime = 0;
                                GetHero().teleportEffect();
                            }
                        }
                    }
                }
                break;
            case STATES.MOVIE_WARP:
                if (stateTime > waitChangeLevelTime)
                {
                    HeroObj player = GetHero();
                    if (player.IsDead() == false)
                    {
                        if (targetLoadVolume != null)
                        {
                            // The hero's current health becomes its maximum before changeLevel
                            // runs.
                            player.HealthMax = player.Health;
                            targetLoadVolume.changeLevel();
                        }
                    }
                    // DEAD has no case in this switch, so the beacon does nothing more after this.
                    CurrentState = STATES.DEAD;
                }
                break;
        }

        // Collision extents are gathered after the state logic so they use this frame's final
        // position.
        GatherCollExtents(newThreadIndex);
    }

    public override void QuickLoad( System.IO.BinaryReader sr )
    {
        base.QuickLoad( sr );

        // The restored health becomes the new reference point for explosion spacing.
        lastExplodeHealth = health;

        // Restarts the looping cue muted.
        StartMoveSound();

        // In any post-death state the linked object is removed again, as the death sequence does
        // during play, so the loaded level matches.
        if( (state == STATES.DIE ||
            state == STATES.MOVIE_WAIT ||
            state == STATES.MOVIE_WARP)
            && postMovieDeleteObj != null )
        {
            postMovieDeleteObj.CollOn = false;
            postMovieDeleteObj.Die();
        }
    }
}
