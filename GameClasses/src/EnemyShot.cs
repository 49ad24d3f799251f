/*
 * Serves as the base for enemy projectiles. It turns off stopping player shots and turns on jump
 * pad use. It adds the frame step to currentStateTime on each Update and records the position
 * after each PostUpdate. DamageHeroesByContact tests overlap against heroes through level.ObjColl
 * and, on the first hit, fills the thread's shared damage info and damages the hit object, guarded
 * by didDamage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

public class EnemyShot : Shot
{

    /// <summary>
    /// Attack collision masks; the NoEnv mask is the same set without 64.
    /// </summary>
    public static int attackCollFlags = CollNode.ALL_HERO | 64
                                    | 512       | 2048
                                    | 1024;

    public static int attackCollFlagsNoEnv = CollNode.ALL_HERO
        | 512 | 2048 | 1024;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

        stopsPlayerShots = false;
    }


    public override void PostLoad()
    {
        base.PostLoad();
        
        oldPos = Pos;

        usesJumpPad = true;
    }



    public override void Update(FrameTime frameTime, int newThreadIndex)
    {
        base.Update(frameTime, newThreadIndex);

        currentStateTime += frameTime.GetStep();
    }






    public void DamageHeroesByContact(int testFlags, int newThreadIndex)
    {
        DamageHeroesByContactInternal(testFlags, newThreadIndex);

    }

    /// <summary>
    /// This overload passes CollNode.ALL_ENEMY as the test flags.
    /// </summary>
    public void DamageHeroesByContact(int newThreadIndex)
    {
        DamageHeroesByContactInternal(CollNode.ALL_ENEMY, newThreadIndex);
    }

    public void DamageHeroesByContactInternal(int testFlags, int newThreadIndex)
    {

        if (!didDamage)
        {
            // Per-thread collision scratch data; it is reset before the query so an earlier hit is
            // not read.
            CollSharedInfo thread = CollSharedInfo.collShared[newThreadIndex];

            thread.generalCollHit.Reset();
            level.ObjColl
           (this, CollNode.ALL_HERO, testFlags, thread.generalCollHit);

            if (thread.generalCollHit.hit)
            {
                // Hit a hero -> don't need a pos to hit
                thread.damageInfo.Setup
                (
                    damageAmount,
                    thread.generalCollHit.pos,
                    thread.generalCollHit.normal,
                    thread.generalCollHit.collNode,
                    DamageInfo.Style.BULLET,
                    this
                );

                thread.generalCollHit.gameObj.DamageHit(thread.damageInfo);

                // Set only on a hit, so a shot that overlaps nothing keeps testing on later calls,
                // and one that has hit damages nothing more.
                didDamage = true;
            }
        }
    }

    public override bool CanTakeDamage()
    {
        return true;
    }

    public override void PostUpdate(FrameTime frameTime)
    {
        base.PostUpdate(frameTime);

        // Taken after the update so oldPos holds the position from the end of the previous frame.
        oldPos = Pos;
    }

    protected bool didDamage = false;

    protected Vector2 oldPos = Vector2.Zero;
}
