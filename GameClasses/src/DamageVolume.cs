/*
 * A level-editor volume that checks for a colliding hero-type object on a fixed timer and deals it
 * a blunt kill hit of DamageAmount, which defaults to 1000. Its safe-spot link, set in the editor
 * as an index, is turned into a Volume reference in PostLoad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


[LevEditClass]
public class DamageVolume : Volume
{
    private Volume safeSpotVol = null;
    protected int safeSpotLink = -1;
    protected bool isOnCeiling = false;

    protected float damageAmount;
    [LevEditFloat]
    public float DamageAmount
    {
        get { return damageAmount; }
        set { damageAmount = value; }
    }

    public Volume SafeSpotVol
    {
        get { return safeSpotVol; }
    }

    [LevEditGameObjLink]
    public int SafeSpotLink
    {
        get { return safeSpotLink; }
        set { safeSpotLink = value; }
    }

    [LevEditBool]
    public bool IsOnCeiling
    {
        get { return isOnCeiling; }
        set { isOnCeiling = value; }
    }


    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        CollOn = true;
        DrawNodeName = @"rectVol";
        damageAmount = 1000f;
    }

    public override void PostLoad()
    {
        base.PostLoad();
        // Turns the editor link index held in safeSpotLink into the linked volume object.
        safeSpotVol = ConnectVolume(safeSpotLink);
    }



    static Vector3 debugDamageVolColor = new Vector3(1, 0, 0);
    /// <summary>
    /// This is the interval between damage checks, in frame-step units. The timer starts at 0, so
    /// the first check runs on the first update with a positive step, and after that every 50
    /// units.
    /// </summary>
    static float damageTime = 50;
    private float damageTimer = 0;
    
    public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
    {
        CollNode.collNodeColor = debugDamageVolColor;
        editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
        ddraw.DrawPoint(editorDrawNode.DrawPos, 10, debugDamageVolColor);
    }

    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        // A DamageAmount of zero or less switches the damage checks off entirely.
        if (damageAmount > 0)
        {
            damageTimer -= frameTime.GetStep();
            if (damageTimer < 0)
            {
                damageTimer = damageTime;

                // Uses the collision scratch data for this update thread rather than one shared
                // hit record.
                CollSharedInfo perThread = CollSharedInfo.collShared[updateThreadIndex];

                perThread.generalCollHit.Reset();
                if (level.ObjColl(this, collFlags, CollNode.ALL_HIT_FLAGS, perThread.generalCollHit))
                {
                    // The hit normal is replaced by the volume's up axis rotated by its angle, so
                    // the reported direction follows the volume's rotation, not the contact.
                    perThread.generalCollHit.normal =
                        MathHelp.RotateVector(Vector2.UnitY, angle);

                    perThread.damageInfo.Setup(damageAmount, perThread.generalCollHit.HitObj.Pos,
            perThread.generalCollHit.normal,
                        perThread.generalCollHit.collNode,
                        DamageInfo.Style.BLUNT_KILL, this);
                    perThread.generalCollHit.HitObj.DamageHit(perThread.damageInfo);
                }
            }
        }
    }

    //Collision related stuff:

    // Only certain objects should be able to take damage from this volume
    static int collFlags = (CollNode.ALL_HERO | 16);
}
