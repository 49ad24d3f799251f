/*
 * A small ground creature that dies from any hit wanders on its own and runs away from the hero.
 * Each Update applies gravity, moves the creature, and then runs CollTest, which casts a vertical
 * ray for ground and a horizontal ray for walls and jumppads. A state machine follows: IDLE waits
 * on a sniff timer and then either sniffs (STAND) or runs in a random direction. It switches to
 * RUN away from the hero whenever the hero is within 200 units. RUN lasts until its timer is ready
 * and the hero is far enough away. oldPos must be saved before each move because CollTest casts
 * its rays from it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


[LevEditClass]
public class Longi : DinoBase
{
    override public void Initialize( Level newLevel, Vector2 startPos, string objName )
    {
        base.Initialize( newLevel, startPos, objName );

        drawNodeName = "";
        gameplayName = "monsters\\longi";

        // Health starts at 3, but DamageHit sets it to 0 on any hit to a living creature.
        healthMax = 3.0f;
        health = healthMax;
    }

    override public void PostLoad()
    {
        // The 0.25 scale shrinks the collision rays: the foot ray becomes 40 × 0.25 = 10 units and
        // the forward ray 140 × 0.25 = 35 units.
        UniformScale = 0.25f;
        base.PostLoad();

        CurrentState = STATES.INIT;

        CollOn = true;

        // Seeds the start point of CollTest's rays for the first frame.
        oldPos = Pos;
    }

    protected enum ANIMS
    {
        IDLE,
        SNIFF,
        GET_HIT,
        RUN,
        DIE
    };


    /// <summary>
    /// Distance to the hero below which the creature flees.
    /// </summary>
    float playerSafeDist = 200.0f;
    float runningSpeed = 0.15f;  // per msec
    float jumpVel = 0.25f;  // per msec

    DelayTimer runTime = new DelayTimer( 500.0f );
    DelayTimer sniffTimer = new DelayTimer( 3000.0f );
    /// <summary>
    /// At least 5000 ms pass between wall jumps; between jumps, a wall hit in RUN turns the
    /// creature around instead.
    /// </summary>
    DelayTimer jumpTimer = new DelayTimer(5000.0f);


    void CollTest()
    {
        // collision test for being on the ground

        CollSharedInfo shared = CollSharedInfo.collShared[updateThreadIndex];

        // first determining the int direction that you should be moving
        Vector2 start1 = oldPos;
        // Positive Y is up here, since gravity subtracts from vel.Y: a rising creature casts
        // upward, anything else casts downward.
        int dirY = vel.Y > 0 ? 1 : -1;
        Vector2 end1 = Pos + dirY*footDownTestLen * UniformScale * Vector2.UnitY;

        shared.generalCollHit.Reset();

        debugDraw.DrawLine(start1, end1, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, start1, end1, shared.generalCollHit))
        {
            // A jumppad hit launches the creature and skips the rest of the test, including the
            // forward ray.
            if (shared.generalCollHit.HitObj is Jumppad && IsDead() == false )
            {
                Jumppad pad = (Jumppad)shared.generalCollHit.HitObj;
                pad.JumpedOn();

                StartJumpPad(shared.generalCollHit.normal);
                return;
            }
            if (shared.generalCollHit.collNode != null)
            {
                // Ground flagged MakesGround always counts; MakesGroundAndSticks counts only if
                // the ray started outside it and the creature is not rising.
                if ((shared.generalCollHit.collNode.HitFlags & AnimNode.hitFlag_MakesGround) != 0 ||
                    ((shared.generalCollHit.collNode.HitFlags & AnimNode.hitFlag_MakesGroundAndSticks) != 0 && !shared.generalCollHit.startInside && vel.Y <= 0))
                {
                    // now all the way down to 1 pixel from the collision

                    Vector2 offset = shared.generalCollHit.pos - end1;
                    // Starting inside geometry restores the previous position instead of snapping
                    // to the hit.
                    if (shared.generalCollHit.startInside)
                    {
                        Pos = oldPos;
                    }
                    else
                    {
                        Pos = pos + offset - Vector2.UnitY;
                    }

                    vel.Y = 0;
                    if (!groundInfo.OnGround)
                    {
                        // Landing is registered only when the creature falls onto ground while not
                        // already on it; a living creature also drops back to IDLE, which zeroes
                        // its velocity.
                        if (dirY < 0)
                        {
                            if (IsDead() == false)
                            {
                                CurrentState = STATES.IDLE;
                            }
                            NewGround(shared.generalCollHit.HitObj, shared.generalCollHit.pos, shared.generalCollHit.normal, true, shared.generalCollHit.collNode.HitFlags);
                        }
                    }
                }
            }
        }
        else
        {
            // When the ray hits nothing, the ground is dropped only after GroundTimer passes
            // realFallTime.
            if (groundInfo.GroundTimer > realFallTime && groundInfo.OnGround)
            {
                ClearGround();
            }
        }

        
        /// just straight forward
        start1 = oldPos;
        // dirY is reused here as the horizontal sign; with no horizontal speed, the facing
        // direction is used.
        dirY = vel.X > 0 ? 1 : -1;
        if (vel.X == 0)
        {
            dirY = facingDirX;
        }

        end1 = Pos + forwardTestLen * dirY * UniformScale * Vector2.UnitX;

        shared.generalCollHit.Reset();

        debugDraw.DrawLine(start1, end1, Vector3.UnitZ);
        if (level.LineCollFull(this, envCollFlags, start1, end1, shared.generalCollHit))
        {
            if (!shared.generalCollHit.startInside && shared.generalCollHit.collNode != null && (shared.generalCollHit.collNode.HitFlags & AnimNode.hitFlag_MakesGround) != 0)
            {
                Vector2 offset = shared.generalCollHit.pos - end1;
                Pos = pos + offset - Vector2.UnitX;
                // Only a wall in the direction of both travel and facing stops the creature.
                if ((vel.X > 0 && facingDirX > 0) || (vel.X < 0 && facingDirX < 0))
                {
                    vel.X = 0;
                    if (state == STATES.RUN)
                    {
                        // In RUN on the ground, the creature jumps the wall if jumpTimer is ready
                        // and turns around otherwise.
                        if (jumpTimer.isReady())
                        {
                            if (groundInfo.OnGround)
                            {
                                vel.Y += jumpVel;
                                jumpTimer.reset();
                            }
                        }
                        else
                        {
                            if (groundInfo.OnGround)
                            {
                                FacingDirX = -FacingDirX;
                            }
                        }
                    }
                }
            }
        }
        
        
    }

    public static int footDownTestLenVar = 15;
    protected float footDownTestLen = 40.0f;

    static float forwardTestLen = 140.0f;

    /// <summary>
    /// Each state entry sets up its animation and speed and clears stateTime. STAND and IDLE
    /// stop all movement, including vertical.
    /// </summary>
    public override STATES CurrentState
    {
        get
        {
            return state;
        }
        set
        {
            STATES saveCurrentState = state;
            state = value;

            switch (state)
            {
                case STATES.INIT:
                    break;
                case STATES.STAND:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.SNIFF, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
                case STATES.IDLE:
                    vel = Vector2.Zero;
                    PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, playSpeedDef);
                    // The sniff timer is re-randomized on each IDLE entry so the wait times vary.
                    sniffTimer.RandomizeInternalTimer(MidGame.Rand);
                    break;
                case STATES.RUN:
                    PlayAnim((int)ANIMS.RUN, AnimBlend.defaultBlendTime, playSpeedDef * 1.5f);
                    break;
                case STATES.DIE:
                    PlayAnim((int)ANIMS.DIE, AnimBlend.defaultBlendTime, playSpeedDef);
                    break;
            }
            stateTime = 0;
        }
    }

    /// <summary>
    /// Returns false when the hero is closer than playerSafeDist, and true otherwise or when there
    /// is no hero.
    /// </summary>
    protected bool checkPlayerDistance()
    {
        HeroObj player = GetHero();
        if (player != null)
        {
            Vector2 diff = Pos - player.PosSam;
            if (diff.Length() < playerSafeDist)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns 1 when the creature is right of the hero and -1 when it is at or left of the hero,
    /// so running that way widens the gap; returns 1 when there is no hero.
    /// </summary>
    protected int awayFromPlayer()
    {
        HeroObj player = GetHero();
        if (player != null)
        {
            if (Pos.X > player.PosSam.X)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        return 1;
    }

    override public void Update( FrameTime frameTime, int newThreadIndex )
    {
        stateTime += frameTime.GetStep();

        base.Update( frameTime, newThreadIndex);

        jumpTimer.update(frameTime);

        if (!IsDead())
        {

            // Gravity is 0.001 per ms²: a 16 ms frame lowers vel.Y by 0.016.
            vel.Y -= 0.001f * frameTime.GetStep();

            // oldPos is saved before the move, because CollTest casts from it to the new position.
            oldPos = Pos;
            Pos = Pos + vel * frameTime.GetStep();

            CollTest();

            GatherCollExtents(newThreadIndex);

        }

        switch (state)
        {
            case STATES.INIT:
                // INIT lasts a single update before IDLE takes over.
                CurrentState = STATES.IDLE;
                break;
            case STATES.IDLE:
                {
                    // Fleeing is checked first, but the sniff timer still updates in this frame
                    // and can choose another state.
                    if (!checkPlayerDistance())
                    {
                        FacingDirX = awayFromPlayer();
                        CurrentState = STATES.RUN;
                    }

                    sniffTimer.update(frameTime);
                    if (sniffTimer.isReady())
                    {
                        // Next(10) < 2 gives a 2 in 10 chance to sniff; otherwise the creature
                        // runs for a random time in the direction 1 - 2 × Next(2), which is 1 or
                        // -1.
                        if( MidGame.Rand.Next( 10 ) < 2 )
                        {
                            CurrentState = STATES.STAND;
                        }
                        else
                        {
                            runTime.RandomizeInternalTimer(MidGame.Rand);
                            FacingDirX = 1 - 2 * MidGame.Rand.Next(2);
                            CurrentState = STATES.RUN;
                        }
                    }
                }
                break;
            case STATES.STAND:
                if (AnimDone())
                {
                    CurrentState = STATES.IDLE;
                }
                break;
            case STATES.RUN:
                runTime.update(frameTime);
                if (runTime.isReady())
                {
                    // When runTime is ready, a safe distance ends the run; otherwise the creature
                    // keeps fleeing.
                    if (checkPlayerDistance())
                    {
                        CurrentState = STATES.IDLE;
                        break;
                    }
                    else
                    {
                        FacingDirX = awayFromPlayer();
                    }
                }

                // Horizontal speed is set again every frame, after CollTest may have zeroed it at
                // a wall.
                vel.X = facingDirX * runningSpeed;

                break;
            case STATES.MELEE:
                break;
            case STATES.DIE:
                break;
            case STATES.STAND_NEW:
                break;
        }
    }

    override public bool DamageHit(DamageInfo damage)
    {
        // Any hit kills: the damager is recorded, health goes to 0 and DIE starts before the base
        // handler runs.
        SetObjToAttack(damage.damager);
        if (!IsDead())
        {
            health = 0;
            CurrentState = STATES.DIE;
        }
        return base.DamageHit(damage);
    }
}
