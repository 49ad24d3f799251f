/*
 * Makes a level object stay hidden and idle until a linked trigger fires, then shows it and loops
 * randomly chosen animations. PostLoad connects the trigger link and, if the link resolves, enters
 * the waiting state. Update checks the trigger each frame while waiting. After that, it picks a
 * new random animation from the first MaxAnims indices whenever the current one ends. QuickSave
 * and QuickLoad store the waiting flag and reapply it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

[LevEditClass]
public class PhoenixSecret : GameObj
{
    protected float currentStateTime = 0;
    protected int triggerLink = -1;
    protected GameObj triggerObj = null;
    bool waitingState = false;
    protected bool startOn = false;
    int maxAnims = 2;
    float playSpeed = 1;

    [LevEditGameObjLink]
    public int TriggerLink
        {
        get { return triggerLink; }
        set { triggerLink = value; }
        }

    [LevEditBool]
    public bool StartOn
        {
        get { return startOn; }
        set { startOn = value; }
        }

    [LevEditInt]
    public int MaxAnims
        {
        get { return maxAnims; }
        set { maxAnims = value; }
        }

    [LevEditFloat]
    public float PlaySpeed
        {
        get { return playSpeed; }
        set { playSpeed = value; }
        }
    public override void Initialize( Level newLevel, Vector2 startPos, String objName )
    {
        base.Initialize( newLevel, startPos, objName );
        drawNodeName = "";
        gameplayName = @"environment\phoenix";
        }

    public override void PostLoad()
    {
        base.PostLoad();
        // Editor placement rules: objects with depth cannot collide, and colliding objects need an
        // update distance of at least 1000.
        ASSERT( ( depthFull == 0 ) || ( collOn == false ), "Collision can't be turned on for objects with depth" );
        ASSERT( ( updateDist >= 1000 ) || ( collOn == false ), "Update dist must be greater than 1000 for coll objects" );

        // With no linked object the secret never waits, so it is shown and animating from load.
        triggerObj = ConnectObj( triggerLink );
        //If we are turned off by a parent, set state to waiting.
        if ( triggerObj != null )
            {
            WaitingStateOn();
            }

        GatherCollExtents( loadingThreadIndex );
        PlayAnim( 0, AnimBlend.defaultBlendTime, playSpeed );

        }
    /// <summary>
    /// The object stays visible while waiting only if StartOn is set.
    /// </summary>
    void WaitingStateOn()
    {
        waitingState = true;

        if ( !startOn )
            DrawOn = false;
        }

    void WaitingStateOff()
        {
        waitingState = false;
        DrawOn = true;

        }

    public override void Update( FrameTime frameTime, int newThreadIndex )
        {
        base.Update( frameTime, newThreadIndex );

        if ( waitingState )
            {
            bool powerUp = false;
            // A linked Spawner counts as triggered once its MaxSpawned drops to zero or below. Any
            // other linked object counts as triggered when isActive returns true.
            if ( triggerObj is Spawner )
                {
                Spawner spawner = ( Spawner )triggerObj;
                if ( spawner.MaxSpawned <= 0 )
                    {
                    powerUp = true;
                    }
                }
            else if ( triggerObj.isActive() )
                powerUp = true;

            if ( powerUp )
                {
                WaitingStateOff();
                GatherCollExtents( newThreadIndex );
                // Rand.Next(maxAnims) returns an index from 0 to maxAnims - 1, so the default of 2
                // picks animation 0 or 1.
                int newAnim = level.Rand.Next( maxAnims );

                PlayAnim( newAnim, AnimBlend.defaultBlendTime, playSpeed );

                }
            }
        else
            {
            if ( AnimDone() )
                {
                
                int newAnim = level.Rand.Next( maxAnims );

                PlayAnim( newAnim, AnimBlend.defaultBlendTime, playSpeed );
                }

            // Collision extents are refreshed each frame only when collision is on and the draw
            // node has collision nodes, so they follow the animation.
            if ( collOn && drawNode.CollNodes.CollStart != null )
                GatherCollExtents( newThreadIndex );



            }

        }

    public override void QuickSave( System.IO.BinaryWriter fs )
        {
        saveId( fs );
        // Writes the flag as text, and QuickLoad reads it back with ReadBool, so the two must stay
        // in the same order.
        AnimNode.AddTextLine( fs, waitingState.ToString() );

        }

    public override void QuickLoad( System.IO.BinaryReader sr )
        {
        base.QuickLoad( sr );

        waitingState = AnimNode.ReadBool( sr );

        if ( waitingState )
            {
            WaitingStateOn();
            }
        else
            {
            WaitingStateOff();
            }

        GatherCollExtents( loadingThreadIndex );
        }
    }
