/*
 * Measures real, unscaled time between calls to UpdateRealTimeDelta and rounds each delta to whole
 * milliseconds. The leftover fraction is carried into the next delta, and Init must run first to
 * set the starting time.
 */
using UnityEngine;

public static class CRealtimeTiming
{
    static float mTime;
    static float mActual;
    static float mDelta;

    public static void Init()
    {
        mTime = Time.realtimeSinceStartup;
    }

    public static float realTimeDelta
    {
        get
        {
            return mDelta;
        }
    }
    public static void UpdateRealTimeDelta()
    {
        float currTime = Time.realtimeSinceStartup;
        float deltaTime = currTime - mTime;
        mActual += Mathf.Max(0f, deltaTime);
        mDelta = 0.001f * Mathf.Round(mActual * 1000f);
        mActual -= mDelta;
        mTime = currTime;
    }
}
