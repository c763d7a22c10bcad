/*
 * Fades out every live fader's AudioSource at once. Each fader adds itself to a shared static list
 * in Start and removes itself in OnDestroy, and FadeOutAll starts a fade coroutine on each listed
 * fader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
////////////////////////////////////////////////////////////////////
public class CAudioSourceFader : MonoBehaviour
{   
	////////////////////////////
	private static List<CAudioSourceFader> s_AudioSources = new List<CAudioSourceFader>();
	////////////////////////////
	void Start()
	{
		s_AudioSources.Add(this);
	}
    ////////////////////////////
    void OnDestroy()
    {
        s_AudioSources.Remove(this);
    }
	////////////////////////////
	public static void FadeOutAll(float time)
	{
		foreach(CAudioSourceFader src in s_AudioSources)
		{
			src.FadeOut(time);
		}
	}
	////////////////////////////
	private void FadeOut(float time)
	{
		StartCoroutine(FadeOutCor(time));
	}
	////////////////////////////
	private IEnumerator FadeOutCor(float time)
	{
		float st = Time.time;
		float end_time = st + time;
		// The starting volume is read once, so the fade is linear from that value.
		float initVolume = GetComponent<AudioSource>().volume;
		while(Time.time < end_time)
		{
			// Subtracts the elapsed fraction from the starting volume; e.g. a 2 s fade from 1.0
			// gives 0.5 after 1 s, while from 0.6 the subtraction reaches zero after 1.2 s.
			float i = (Time.time - st) / time;
			GetComponent<AudioSource>().volume = initVolume - i;
			// Yielding 0 resumes the loop on the next frame.
			yield return 0;
		}
	}
}
