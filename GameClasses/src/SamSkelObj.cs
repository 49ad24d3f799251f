using Microsoft.Xna.Framework;

public class SamSkelObj : GameObj
    {
	protected HeroObj ownerHero = null;

    public override HeroObj HeroOwner
    {
        get
        {
            return ownerHero;
        }
        // Sets both ownerHero and the base Owner, so generic ownership checks and the forwarding
        // calls refer to the same hero.
        set
        {
            ownerHero = value;
            Owner = value;
        }
    }

    public override void AddVelocity( Vector2 newVelocity )
        {
        ownerHero.AddVelocity( newVelocity );
        }

    public override Vector2 GetVelocity()
        {
        return ownerHero.GetVelocity();
        }

    public override void Update( FrameTime frameTime, int newThreadIndex )
        {
        base.Update( frameTime, newThreadIndex );
        // Copies the hero's position before gathering collision extents, so collision matches the
        // hero's current position.
        Pos = ownerHero.Pos;
        GatherCollExtents( newThreadIndex );

        }

    public override bool DamageHit( DamageInfo damage )
        {
        return ownerHero.DamageHit( damage );

        }
    }
