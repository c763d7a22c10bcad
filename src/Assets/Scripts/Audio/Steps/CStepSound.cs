/*
 * Plays a random footstep clip at a GameObject's position, unless it is farther than 15 units from
 * the strategy camera's pivot. Each step gets a temporary AudioSource that CDelayedDestroy removes
 * after the clip length.
 */
using UnityEngine;
using System;

public class CStepSound : MonoBehaviour
{
    /// <summary>
    /// 225 is 15 squared; it is compared with sqrMagnitude so no square root is needed.
    /// </summary>
    private const float c_MaxDistanceFromCameraSqr = 225f;
    private const float c_GenStepsVolume = 0.7f;

    public static void Play(GameObject source)
    {
        CCameraStrategy cam = CCameraManager.GetStrategyCamera();
        //do not generate footsteps far from camera
        Vector3 pos = source.transform.position;
        if ((pos - cam.GetPivotPosition()).sqrMagnitude > c_MaxDistanceFromCameraSqr)
            return;

        GameObject go = new GameObject("StepSoundSoundSource");
        AudioSource ac = go.AddComponent<AudioSource>();
        ac.volume = c_GenStepsVolume;
        ac.minDistance = 1.5f;
        ac.maxDistance = 20f;

        AudioClip clip = GetAudioClip();

        CDelayedDestroy component = go.AddComponent<CDelayedDestroy>();
        component.Init(clip.length);

        ac.clip = clip;
        ac.transform.position = pos;
        ac.volume *= CGameSounds.volume;
        ac.Play();
    }

    public static AudioClip GetAudioClip()
    {
        // Int Random.Range excludes its upper bound, so this loads walk_01 through walk_04.
        return (AudioClip)Resources.Load("Sounds/Walksteps/walk_0" + UnityEngine.Random.Range(1,5));
    }
}
