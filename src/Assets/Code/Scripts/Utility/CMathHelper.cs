/*
 * Holds static angle and geometry helpers. Angles are brought into [0, 360) by BaseAngle before
 * any range test, while the clamp functions return the caller's unnormalized angle or bound.
 * InterpolateFactor maps elapsed time to a 0-to-1 progress value with linear or eased curves.
 */
using UnityEngine;

public class CMathHelper
{
    public const float FLT_MAX = 1e+37F;

    /// <summary>
    /// Adds or subtracts 360 until the angle lies in [0, 360): -30 gives 330, and 725 gives 5. The
    /// loop count grows with the angle's size.
    /// </summary>
    public static float BaseAngle(float angle)
    {
        for (; angle < 0; angle += 360) ;
        for (; angle >= 360; angle -= 360) ;

        return angle;
    }


    /// <summary>
    /// When min is below max the range is plain; otherwise it wraps through 0. With min 300 and max
    /// 60, angle 100 lies outside: DeltaAngle gives -160 to min and -40 to max, so max is returned.
    /// A tie picks max. Equal bounds never count as outside.
    /// </summary>
    private static float ClampBaseAngleToRange(float b_angle, float b_min_angle, float b_max_angle, float angle, float min_angle, float max_angle)
    {
        bool simpleClamp = b_min_angle < b_max_angle;

        if ((simpleClamp && (b_angle < b_min_angle || b_angle > b_max_angle))
        || (!simpleClamp && b_angle < b_min_angle && b_angle > b_max_angle))
        {
            float minDA = Mathf.DeltaAngle(b_angle, b_min_angle);
            float maxDA = Mathf.DeltaAngle(b_angle, b_max_angle);
            if (Mathf.Abs(minDA) < Mathf.Abs(maxDA))
            {
                return min_angle;
            }
            else
            {
                return max_angle;
            }
        }
        return angle;
    }

    public static float ClampAngleToRange(float angle, float min_angle, float max_angle)
    {
        float b_angle = BaseAngle(angle);
        float b_min_angle = BaseAngle(min_angle);
        float b_max_angle = BaseAngle(max_angle);
        return ClampBaseAngleToRange(b_angle, b_min_angle, b_max_angle, angle, min_angle, max_angle);
    }

    /// <summary>
    /// The delta is compared with the forward distance to max (or, for a negative or zero delta,
    /// the backward distance to min), so a step that would sweep past a bound returns that bound.
    /// With angle 50, max 60 and delta 20, the forward distance is 10, so 60 is returned.
    /// </summary>
    public static float ClampChangingAngleToRange(float angle, float angle_delta, float min_angle, float max_angle)
    {
        float b_angle = BaseAngle(angle);
        float b_min_angle = BaseAngle(min_angle);
        float b_max_angle = BaseAngle(max_angle);

        if (angle_delta > 0)
        {
            float dd = Mathf.DeltaAngle(b_angle, b_max_angle);
            float bd = BaseAngle(dd);
            if (angle_delta > bd)
            {
                return max_angle;
            }
        }
        else
        {
            float dd = Mathf.DeltaAngle(b_angle, b_min_angle);
            float bd = BaseAngle(dd);
            // bd - 360 lies in (-360, 0] and is the signed backward distance to min; a zero delta
            // can never pass it.
            if (angle_delta < bd-360)
            {
                return min_angle;
            }
        }
        // No overshoot was found, so the moved angle gets the ordinary range clamp.
        return ClampBaseAngleToRange(BaseAngle(b_angle + angle_delta), b_min_angle, b_max_angle, angle + angle_delta, min_angle, max_angle);
    }


    /// <summary>
    /// Times at or past totaltime return 1 before any division, so a zero total with zero time also
    /// gives 1.
    /// </summary>
    public static float InterpolateFactor(float acttime, float totaltime, int dynamics)
    {
        if (acttime >= totaltime)
        {
            return 1f;
        }

        if (acttime <= 0f)
        {
            return 0f;
        }

        switch ((ERotationDynamics)dynamics)
        {
            case ERotationDynamics.DYN_MVREL:
                return InterpolateFactorDynamic(acttime, totaltime);
            // Quadratic ease-in for the first third, reaching 2/9 at T/3, then linear to 1. With T
            // = 3 and t = 2 the result is 2/9 + 7/9 * 0.5, about 0.611.
            case ERotationDynamics.DYN_FAST:
                {
                    float dynTime = totaltime / 2;
                    float dynUpper = totaltime / 3;
                    if (acttime < dynUpper)
                    {
                        return acttime * acttime / (dynTime * dynTime) / 2f;
                    }
                    else
                    {
                        float dynLowerFactor = dynUpper * dynUpper / (dynTime * dynTime) / 2f;
                        return dynLowerFactor + (1f - dynLowerFactor) * ((acttime - dynUpper) / (totaltime - dynUpper));
                    }
                }
            // Linear up to 7/9 over the first two thirds, then a quadratic ease-out mirroring the
            // fast curve, continuous at t = 2T/3.
            case ERotationDynamics.DYN_SLOW:
                {
                    float dynTime = totaltime / 2;
                    float dynUpper = totaltime / 3;
                    if (acttime > 2f * dynUpper)
                    {
                        acttime = totaltime - acttime;
                        return 1f - acttime * acttime / (dynTime * dynTime) / 2f;
                    }
                    else
                    {
                        float dynLowerFactor = 1f - (dynUpper * dynUpper / (dynTime * dynTime) / 2f);
                        return dynLowerFactor * (acttime / (totaltime - dynUpper));
                    }
                }
        }
        return acttime / totaltime;
    }

    /// <summary>
    /// Ease-in-out in three equal parts: quadratic up to 2/9, linear to 7/9, mirrored quadratic to
    /// 1. With T = 3 and t = 1.5 the middle part gives 2/9 + 5/9 * 0.5 = 0.5.
    /// </summary>
    private static float InterpolateFactorDynamic(float acttime, float alltime)
    {
        float dynTime = alltime / 2;
        float dynUpper = alltime / 3;

        if (acttime < dynUpper)
        {
            return acttime * acttime / (dynTime * dynTime) / 2f;
        }
        else if (acttime > 2 * dynUpper)
        {
            acttime = alltime - acttime;
            return 1f - (acttime * acttime / (dynTime * dynTime) / 2f);
        }

        float dynLowerFactor = dynUpper * dynUpper / (dynTime * dynTime) / 2f;
        float dynUpperFactor = 1f - (dynUpper * dynUpper / (dynTime * dynTime) / 2f);
        return dynLowerFactor + (dynUpperFactor - dynLowerFactor) * ((acttime - dynUpper) / (alltime - 2 * dynUpper));
    }


    /// <summary>
    /// Projects the point onto the line; the parameter works out to dot(dir, point - origin) /
    /// dot(dir, dir), so dir need not be unit length but must be non-zero. With origin 0, dir
    /// (2,0,0) and point (3,4,0), t = 1.5 and the distance is 4.
    /// </summary>
    public static float GetDistanceBetweenLineAndPoint(Vector3 lineOrigin, Vector3 lineDirection, Vector3 point)
    {
        float d = -Vector3.Dot(lineDirection, point);
        float t = -(Vector3.Dot(lineDirection, lineOrigin) + d) / Vector3.Dot(lineDirection, lineDirection);

        var pointOnLine = lineOrigin + lineDirection * t;
        return (point - pointOnLine).magnitude;
    }

    /// <summary>
    /// Checks whether a point is within a circle
    /// </summary>
    /// <returns>True if the point is within the circle, false otherwise</returns>
    /// <param name="pointPos">The screen position of the point</param>
    /// <param name="circlePos">The screen position of the center of the circle</param>
    /// <param name="circleRadius">The radius of the circle in screen units</param>
    public static bool IsPointInCircle(Vector2 pointPos, Vector3 circlePos, float circleRadius)
    {
        bool isInside = false;

        // Compares squared distances to avoid a square root; the circle's z is ignored, and points
        // on the edge count as inside.
        isInside = ((pointPos.x - circlePos.x) * (pointPos.x - circlePos.x)) + ((pointPos.y - circlePos.y) * (pointPos.y - circlePos.y)) <= (circleRadius * circleRadius);

        return isInside;
    }

    /// <summary>
    /// Gets the vector of a unit on a circle
    /// </summary>
    /// <returns>The unit vector</returns>
    /// <param name="angleDegrees">The angle the unit has in the circle (how far away from 0 degree)</param>
    /// <param name="radius">How far away the unit is from the center</param>
    public static Vector2 GetUnitOncircle(float angleDegrees, float radius)
    {
        float x = 0;
        float y = 0;
        float angleRadians = 0;

        //convert the angle to radians
        angleRadians = angleDegrees * Mathf.PI / 180.0f;
        // With 90 degrees and radius 2 the result is about (0, 2).
        x = radius * Mathf.Cos(angleRadians);
        y = radius * Mathf.Sin(angleRadians);

        Vector2 pos = new Vector2(x, y);

        return pos;
    }
}
