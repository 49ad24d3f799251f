/*
 * This beacon ends the game instead of loading another level, and it reuses BossBeacon's links,
 * fields and damage handling. Triggering it also gives the player a gold gun if none is gold yet.
 * Entering MOVIE_WAIT counts a win, unlocks an achievement and starts a quick save. Once no movie
 * is playing, Update advances scrollAmount and Draw renders the scrolling credits from it. When
 * the last credit has scrolled away, Draw switches to MOVIE_WARP, whose timer then exits the game.
 * Update calls doLowUpdate so that BossBeacon's own state machine never runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


[LevEditClass]
public class FinalBossBeacon : BossBeacon
{
    /// <summary>
    /// Must be linked, because MOVIE_WAIT calls activate on it directly once the credits start.
    /// </summary>
    protected int creditsFightTriggerLink = -1;
    [LevEditGameObjLink]
    public int CreditsFightTriggerLink { get { return creditsFightTriggerLink; } set { creditsFightTriggerLink = value; } }


    protected GameObj creditsFightTriggerObj = null;

    static float playSpeed = 1.0f;

    /// <summary>
    /// Set in Update when the credits start and read by Draw; nothing in this class clears it.
    /// </summary>
    public bool rollCredits = false;

    /// <summary>
    /// Credit scroll offset in world units; it grows by 0.05 per ms, which is 50 per second, while
    /// the credits run.
    /// </summary>
    float scrollAmount = 0.0f;

    public override STATES CurrentState
    {
        get
        {
            return base.CurrentState;
        }
        set
        {

            // Here base is BossBeacon's setter, which already resets stateTime and applies the
            // same INIT, FLY, IDLE and DIE settings; this switch repeats them and adds MOVIE_WAIT.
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

                    PlayAnim(healthThresholdIndex,
                              0,
                              playSpeed);

                    break;
                case STATES.MOVIE_WAIT: // going to the ending credits movie.
                    {
                        // Entering MOVIE_WAIT at the end of DIE counts the game as beaten.
                        onBeatGame();
                    }
                    
                    break;
                case STATES.DIE:
                    DrawOn = true;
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

    /// <summary>
    /// Acts only when no gold gun is on. It finds the gun with the most progress, resets the
    /// experience of every other gun, makes the chosen gun gold, enables one-hit kills and saves
    /// the persistent data.
    /// </summary>
    void UnlockFirstGoldenGun()
    {
        int numGoldGunsOn = 0;

        for (int i = 0; i < MidGame.heroPersist.goldGuns.Length; i++)
        {
            if (MidGame.heroPersist.goldGuns[i])
            {
                numGoldGunsOn++;
            }
        }

        if (numGoldGunsOn == 0)
        {
            // find the best potential golded gun
            int bestInd = 0;
            for (int i = 0; i < MidGame.heroPersist.gunExperience.Length; i++)
            {
                // The strict comparison keeps the earliest gun on ties: progress values 0.2, 0.7
                // and 0.7 give bestInd 1.
                if (MidGame.heroPersist.gunExperience[i].calcProgress() > MidGame.heroPersist.gunExperience[bestInd].calcProgress())
                {
                    bestInd = i;
                }
            }

            for (int i = 0; i < MidGame.heroPersist.gunExperience.Length; i++)
            {
                if (bestInd != i)
                {
                    MidGame.heroPersist.gunExperience[i].reset();
                }
            }
            // bestInd indexes gunExperience, so GetGunPossibleIndex maps it to the hero's matching
            // gun.
            GetHero().gunsPossible[GetHero().GetGunPossibleIndex(bestInd)].goGold();

            MidGame.oneHitKillsPossible = true;
            MidGameAccess.SavePersistData();
        }

    }


    public void onBeatGame()
    {
        // Increments the persistent beat-game counter and unlocks an achievement through the Steam
        // wrapper.
        MidGame.heroPersist.BeatGameCount = MidGame.heroPersist.BeatGameCount+1;
        MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_GETTING_SERIOUS);

        MidGameAccess.QuickSaveGameDataStart();  // the player spent a while on the level that doesn't look like its over, saving in case of crash
    }


    public override void PostLoad()
    {
        base.PostLoad();

        creditsFightTriggerObj = ConnectVolume(creditsFightTriggerLink);
    }

    override public void Update(FrameTime frameTime, int newThreadIndex)
    {
        // Runs Enemy's update through doLowUpdate; the cases below mirror BossBeacon's except
        // INIT, MOVIE_WAIT and MOVIE_WARP.
        doLowUpdate(frameTime, newThreadIndex);

        stateTime += frameTime.GetStep();

        switch (state)
        {
            case STATES.INIT:
                if (triggerObj.IsDead())
                {
                    TriggerOn(0);
                    FlashObj.LaunchGroupSpread(1, MidGameAccess, this, Pos, 3.0f, 40, 500, Color.LightCyan);
                    // The unlock runs together with the trigger, and UnlockFirstGoldenGun does
                    // nothing if any gold gun is already on.
                    UnlockFirstGoldenGun();
                }
                break;
            case STATES.FLY:
                Pos = Pos + vel * frameTime.GetStep();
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
            case STATES.MOVIE_WAIT:
                if (stateTime <= flyTime)
                {
                    Pos = Pos + vel * frameTime.GetStep();
                }

                // After 1000 ms with no movie playing, each frame re-activates the credits trigger
                // and advances the scroll; Draw then decides when to move on to MOVIE_WARP.
                if (stateTime > 1000 &&
                    MidGame.MoviePlaying == false &&
                        MidGame.NonHeroMoviePlaying == false)
                {
                    A_U = true;

                    creditsFightTriggerObj.activate();

                    rollCredits = true;

                    scrollAmount += frameTime.GetStep() * 0.05f;
                }
                break;
            case STATES.DIE:
                SetVolume();

                explodetimer.update(frameTime.GetStep());
                if (explodetimer.isReady())
                {
                    explodetimer.reset();

                    FlashObj.LaunchGroupSpread(1, MidGameAccess, this, Pos + MathHelp.RandVector2(level.Rand, 300.0f), 3.0f, 20, 500, Color.LightCyan);
                    BananaExplosion.MakeBananaExplosionDuringGame(pos + MathHelp.RandVector2(level.Rand, 300.0f), (GameObj)this, Vector2.Zero, newThreadIndex, 0);

                    MidGameAccess.CamShakeAndControllerVibration(MidGame.Rand,
                                                               0.5f, 10.0f, 300,
                                                               5, 5, 300);
                }

                if (AnimDone())
                {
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
            case STATES.MOVIE_WARP:
                if (stateTime > waitChangeLevelTime)
                {
                    A_U = true;
                    SetAlwaysUpdateLayers(true);

                    // After waitChangeLevelTime the game exits instead of changing level, and the
                    // return skips GatherCollExtents.
                    MidGameAccess.ExitGame(0);
                    
                    return;
                }
                break;
        }

        GatherCollExtents(newThreadIndex);
    }


    /// <summary>
    /// Draws the credits only in MOVIE_WAIT once rollCredits is set, each credit in its own sprite
    /// batch, and fades each one by its scrolled height.
    /// </summary>
    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        base.Draw(graphics, ddraw, camInfo);

        if (state == STATES.MOVIE_WAIT &&
            rollCredits)
        {
            // The hero stays temporarily invincible on every frame in which the credits are drawn.
            GetHero().HeroPersistAccess.TempInvincibleTurnOn();

            List<CreditObj> creditsToRender = CreditsMenu.Credits;

            Vector2 widthHeightCache = Vector2.Zero;
            Vector2 widthHeightTotal = Vector2.Zero;

            Vector2 worldTranslate = MenuBase.translateAboutCenter(Vector2.Zero, MidGameAccess);
            // Credits are placed relative to the screen centre, 200 units lower.
            worldTranslate.Y = worldTranslate.Y + 200;

            BitmapFont fontToUse = LowGame.fonts[4];
            // to stop things from breaking when alpha is used
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
            float currHeight = 0;
            for (int i = 0; i < creditsToRender.Count; i++)
            {
                // Each credit sits at the summed heights of the credits before it, minus the
                // scroll: a credit that starts at 300 is at y = 100 once scrollAmount reaches 200.
                Vector2 gameSpacePos = new Vector2(0.0f, currHeight - scrollAmount);

                currHeight += creditsToRender[i].Height;

                // Alpha changes by 10 on each drawn frame, so the fade speed follows the frame
                // rate.
                if ((gameSpacePos.Y > -100 && gameSpacePos.Y < 0))
                {
                    // fade in
                    creditsToRender[i].Alpha = creditsToRender[i].Alpha + 10;
                }
                if (gameSpacePos.Y < -400)
                {
                    // fade out
                    creditsToRender[i].Alpha = creditsToRender[i].Alpha - 10;
                }
                // Only the last credit passing -500 ends the roll; it switches to MOVIE_WARP,
                // whose timer then exits the game.
                if (gameSpacePos.Y < -500)
                {
                    // trigger movie
                    if (i == creditsToRender.Count - 1)  // only do it on the last one
                        CurrentState = STATES.MOVIE_WARP;
                }

                creditsToRender[i].draw( fontToUse, gameSpacePos + worldTranslate );
            }

            // The batch is ended and restarted again so that later drawing starts in a fresh
            // batch.
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
        }
    }

    public override void QuickLoad( System.IO.BinaryReader sr )
    {
        base.QuickLoad( sr );

        // Restores the update flags that MOVIE_WAIT and MOVIE_WARP set during play, so the credits
        // and the exit keep running after a quick load.
        if( state == STATES.MOVIE_WAIT || state == STATES.MOVIE_WARP )
        {
            A_U = true;
            SetAlwaysUpdateLayers( true );
        }
    }
}
