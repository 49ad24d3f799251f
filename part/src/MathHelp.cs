/*
 * Static helpers for 2D and 3D vector and angle math on XNA types. Angles are in radians, and
 * VectorToAng maps every direction into [0, 2pi). ConvertAngle maps most inputs into that range,
 * and VectorAngDiff and OrientJointAngle build on it. The random helpers draw from a
 * caller-supplied Random, so the caller controls seeding.
 */
using System;
using Microsoft.Xna.Framework;

public static class MathHelp
{
    public static Vector2 Hermite(Vector2 source, Vector2 sourceTan, Vector2 blendTo, Vector2 blendToTan, float blendAmount)
    {
        // Each axis is blended on its own by MathHelper.Hermite, so blendAmount 0 gives source and
        // 1 gives blendTo.
        Vector2 blendVec = new Vector2(MathHelper.Hermite(source.X, sourceTan.X, blendTo.X, blendToTan.X, blendAmount), MathHelper.Hermite(source.Y, sourceTan.Y, blendTo.Y, blendToTan.Y, blendAmount));
        return blendVec;
    }

    public static Vector3 Hermite(Vector3 source, Vector3 sourceTan, Vector3 blendTo, Vector3 blendToTan, float blendAmount)
    {
        Vector3 blendVec = new Vector3(MathHelper.Hermite(source.X, sourceTan.X, blendTo.X, blendToTan.X, blendAmount),
                                        MathHelper.Hermite(source.Y, sourceTan.Y, blendTo.Y, blendToTan.Y, blendAmount),
                                        MathHelper.Hermite(source.Z, sourceTan.Z, blendTo.Z, blendToTan.Z, blendAmount));
        return blendVec;
    }

    public static float Decel(float speed, float eTime, float decel)
    {
        float tempS = speed;
        float dir = 1;
        // A speed of exactly 0 counts as positive, so it is pushed negative and then clamped back
        // to 0.
        if (tempS < 0)
        {
            dir = -1;
        }

        // The change always opposes the current sign. For example, speed 5, eTime 0.1 and decel
        // 100 give deltaD -10 and speed -5, which the checks below clamp to 0 instead of reversing
        // direction.
        float deltaD = -dir * eTime * decel;

        speed += deltaD;
        if (dir > 0 && speed < 0)
        {
            speed = 0;
        }
        else if (dir < 0 && speed > 0)
        {
            speed = 0;
        }

        return speed;
    }

    public static Vector2 GetPointOnLine(Vector2 startPos, Vector2 endPos, float t)
    {
        Vector2 distVec = endPos - startPos;
        // t 0 gives startPos and t 1 gives endPos; values outside [0, 1] extend past the ends.
        return t * distVec + startPos;
    }

    public static void Mirror(ref Vector2 sourcePos, Vector2 pivot, Vector2 mirrorScale)
    {
        // Shifting to the pivot, scaling, then shifting back mirrors about the pivot. For example,
        // (5,2) with pivot (3,0) and scale (-1,1) becomes (1,2).
        sourcePos.X -= pivot.X;
        sourcePos.Y -= pivot.Y;

        sourcePos.X *= mirrorScale.X;
        sourcePos.Y *= mirrorScale.Y;

        sourcePos.X += pivot.X;
        sourcePos.Y += pivot.Y;
    }

    public static Vector2 RoundVector2(Vector2 inVec)
    {
        // The int cast truncates toward zero, so 2.9 becomes 2 and -1.7 becomes -1.
        return new Vector2((int)inVec.X, (int)inVec.Y);
    }

    public static Vector2 RandVector2(Random rand, float range)
    {
        // Each component lies in [-range/2, range/2).
        Vector2 randVec = new Vector2((float)rand.NextDouble() * range - .5f * range, (float)rand.NextDouble() * range - .5f * range);

        return randVec;
    }

    public static Vector2 RandVector2Max(Random rand, float range)
    {
        Vector2 randVec = new Vector2((float)rand.NextDouble() * 1 - .5f, (float)rand.NextDouble() * 1 - .5f);

        // Normalizing a zero vector would divide by zero, so a zero draw is returned as zero.
        if (randVec != Vector2.Zero)
        {
            randVec.Normalize();
            randVec *= range;
        }

        return randVec; 
    }

    public static Vector2 RandVector2Norm(Random rand)
    {
        Vector2 randVec = new Vector2((float)rand.NextDouble() * 1 - .5f, (float)rand.NextDouble() * 1 - .5f);

        if (randVec != Vector2.Zero)
        {
            randVec.Normalize();
        }

        return randVec;
    }

    public static Vector2 RotateVector(Vector2 vec, float ang)
    {
        // The vector is rebuilt from its polar form with the angle increased by ang, keeping its
        // length.
        float oAng = (float)Math.Atan2(vec.Y, vec.X);

        ang += oAng;

        float mag = vec.Length();

        vec.X = mag * (float)Math.Cos(ang);
        vec.Y = mag * (float)Math.Sin(ang);

        return vec; 
    }

    public static Vector2 AngToVector(float ang)
    {
        Vector2 vec;

        vec.X = (float)Math.Cos(ang);
        vec.Y = (float)Math.Sin(ang);

        return vec;
    }

    public static float VectorToAng(Vector2 dir)
    {
        double ang = Math.Atan2(dir.Y, dir.X);
        // Atan2 returns (-pi, pi]; negatives gain 2pi, so -pi/2 becomes 3pi/2.
        ang = ang < 0 ? Math.PI * 2 + ang : ang;

        return (float)ang;
    }

        public static float OrientJointAngle(float jointAng, float newAng, float orientSpeed, float orientAngleDeadRange, float timeStep)
        {
            float upSpeed = 0;

            // The first two branches catch targets across the 0/2pi seam. For example, joint 6.0
            // and target 0.2 turn upward through 2pi instead of back down.
            if (newAng < (float)Math.PI / 2 && jointAng >= 3 * (float)Math.PI / 2)
            {
                upSpeed = orientSpeed;
            }
            else if (jointAng < (float)Math.PI / 2 && newAng >= 3 * (float)Math.PI / 2)
            {
                upSpeed = -orientSpeed;
            }
            else
            {
                // Inside ±orientAngleDeadRange of the target, upSpeed stays 0 and the joint holds
                // still.
                if (jointAng < newAng - orientAngleDeadRange)
                {
                    upSpeed = orientSpeed;
                }
                else
                {
                    if (jointAng > newAng + orientAngleDeadRange)
                    {
                        upSpeed = -orientSpeed;
                    }
                }
            }

            jointAng += upSpeed * timeStep;

            // Only one wrap is applied, so this relies on upSpeed * timeStep staying under 2pi.
            if (jointAng < 0)
            { jointAng += MathHelper.TwoPi; }
            else
            {
                if (jointAng > MathHelper.TwoPi)
                {
                    jointAng -= MathHelper.TwoPi;
                }
            }
            return jointAng;
        }

        public static float VectorAngDiff(Vector2 dir1, Vector2 dir2)
        {
            double ang1 = VectorToAng(dir1);
            // Angles below pi are lifted by 2pi, putting both into [pi, 3pi).
            ang1 = ang1 < Math.PI ? ang1 + Math.PI * 2 : ang1;

            double ang2 = VectorToAng(dir2);
            ang2 = ang2 < Math.PI ? ang2 + Math.PI * 2 : ang2;

            // The lift moves the wrap to pi, so angles on either side of it, e.g. 3.0 and 3.3,
            // come out 2pi apart less their gap; the shorter way round is taken.
            double diffAng = Math.Abs(ang1 - ang2);
            diffAng = diffAng > Math.PI ? Math.PI * 2 - diffAng : diffAng;

            return (float)diffAng;
        }

    public static double ConvertAngle(double checkAng)
    {
        double ang = checkAng;
        // C# % keeps the dividend's sign, so -1 stays -1 here and becomes about 5.28 below; exact
        // negative multiples of 2pi come out as 2pi.
        ang %= Math.PI * 2;

        if (checkAng < 0)
        {
            ang = Math.PI * 2 + ang;
        }

        return ang;
    }

    public static Vector2 ReflectVector(Vector2 incident, Vector2 normal)
    {
        // This assumes a unit-length normal. For example, incident (1,-1) with normal (0,1) gives
        // (1,1).
        Vector2 reflectVec = incident - 2 * normal * Vector2.Dot(incident, normal);

        return reflectVec;

    }

}
