/*
 * Evaluates a point on a cubic Hermite curve through a list of corners, where corner i sits at
 * time i*1000. Each tangent is half the span between a corner's two neighbours, and mirrored
 * virtual points are used past both ends. Two static fields cache the last segment and time, so
 * calls with rising time resume the search from there. InitNewSpline resets that cache before a
 * new path is used.
 */
using UnityEngine;

public static class CSpline
{
    static int s_LastSplineTime = 0;
    static int s_LastSplineKey = 0;

    public static void InitNewSpline()
	{
        s_LastSplineKey = 0;
        s_LastSplineTime = 0;
	}

	public static Vector3 GetSplinePoint(Vector3[] pathCorners, int totalTime, int time)
    {
        int key;
		var lastp = pathCorners.Length - 1;
		if (pathCorners.Length > 1)
        {
            if (time <= 0)
            {
                return pathCorners[0];
            }
            if (time >= totalTime)
            {
                return pathCorners[lastp];
            }

			var p1 = pathCorners[0] - (pathCorners[1] - pathCorners[0]);
            var p4 = pathCorners[lastp] + (pathCorners[lastp] - pathCorners[lastp - 1]);

            // The cache is reused only when time moved forward since the previous call; otherwise
            // the search restarts at corner 0.
            if (time > s_LastSplineTime && s_LastSplineTime < totalTime)
                key = s_LastSplineKey;
            else
                key = 0;

            for (int i = key; i <= lastp; i++)
            {
                if (i * 1000 == time)
                {
                    return pathCorners[i];
                }

				if (i*1000 > time)
				{
					// The loop stops at the first corner past time, and stepping back one selects
					// the segment that contains time. For example, time 2500 stops at i=3 and
					// evaluates segment 2 to 3 with t=0.5.
					if (i > 0)
						i -= 1;

					s_LastSplineKey = i;
					s_LastSplineTime = time;

					Vector3 v01;
					if (i == 0)
					{
						v01 = p1;
					}
					else
					{
						v01 = pathCorners[i - 1];
					}

					var v11 = pathCorners[i];
					var v12 = pathCorners[i + 1];
					Vector3 v13;
					if (i == lastp - 1)
					{
						v13 = p4;
					}
					else
					{
						v13 = pathCorners[i + 2];
					}

					var start = i*1000;
					var end = (i + 1)*1000;

					if (i == 0)
					{
						// We don't support time buffer at the begin right now
						var elapsed = end - start;
						start += elapsed;
						end += elapsed;
						time += elapsed;
					}

					var t = (float) (time - start)/(end - start);

					var t3 = t*t*t;
					var t2 = t*t;

					var xx = v11.x*(2*t3 - 3*t2 + 1) +
						v12.x*(3*t2 - 2*t3) +
						CountKg(v01.x, v11.x, v12.x)*(t3 - 2*t2 + t) +
						CountKg(v11.x, v12.x, v13.x)*(t3 - t2);

					var yy = v11.y*(2*t3 - 3*t2 + 1) +
						v12.y*(3*t2 - 2*t3) +
						CountKg(v01.y, v11.y, v12.y)*(t3 - 2*t2 + t) +
						CountKg(v11.y, v12.y, v13.y)*(t3 - t2);

					var zz = v11.z*(2*t3 - 3*t2 + 1) +
						v12.z*(3*t2 - 2*t3) +
						CountKg(v01.z, v11.z, v12.z)*(t3 - 2*t2 + t) +
						CountKg(v11.z, v12.z, v13.z)*(t3 - t2);

					return new Vector3(xx, yy, zz);
				}
            }

            // must never reach here, intended as error checking
            s_LastSplineKey = 0;
            // This point is reached when time lies past the last corner's slot but below
            // totalTime. The cache is reset and Vector3.zero is returned. An empty array returns
            // Vector3.zero as well.
            s_LastSplineTime = 0;
        }
        else if (pathCorners.Length == 1)
        {
            return pathCorners[0];
        }

        // Nothing calculated, jump back to the center
        return Vector3.zero;
    }

    static float CountKg(float p1, float p2, float p3)
    {
        // This equals (p3 - p1)/2: for 0, 2 and 6 the tangent is 3.
        return (p2 - p1) / 2.0f + (p3 - p2) / 2.0f;
    }
}
