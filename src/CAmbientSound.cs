/*
 * Plays ambient audio from the AudioSource on this object and on its direct children, either by
 * starting one source or by playing randomly chosen sources one after another with random pauses
 * between them. Awake collects the sources and records each one's starting volume once, so every
 * later volume change scales from that base by CGameSounds.volume. StartPlaying, StopPlaying and
 * Refresh are called from outside, for example by CAmbientSoundManager. PlayThread is started and
 * stopped by its string name, which Unity's StopCoroutine(string) needs in order to find it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAmbientSound : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////
	public enum EAmbientSoundType
	{
		/// <summary>
		/// This mode only sets the volume of the first collected source and calls Play on it; this
		/// code never sets the source's loop flag.
		/// </summary>
		ALWAYS_LOOP,
		RANDOM_TIMING
	};
	/////////////////////////////////////////////////////////////////////	
	public EAmbientSoundType m_ClipType;
	/// <summary>
	/// Pause after each RANDOM_TIMING clip ends, drawn between these two values in seconds.
	/// </summary>
	public float m_ReplayTimeMin = 1.0f;
	public float m_ReplayTimeMax = 5.0f;
	/// <summary>
	/// Delay before the first RANDOM_TIMING clip; leaving both at zero starts the first clip almost
	/// at once.
	/// </summary>
	public float m_InitDelayMin;
	public float m_InitDelayMax;
	/// <summary>
	/// When assigned and not active in the hierarchy, StartPlaying does nothing.
	/// </summary>
	public GameObject m_CheckGOEnabled = null;
	private List<AudioSource> m_Clips = new List<AudioSource>();
	/// <summary>
	/// Kept parallel to m_Clips by index, so both lists must always grow together.
	/// </summary>
	private List<float> m_ClipsInitialVolumes = new List<float>();
	private bool m_MultipleClips = false;
	/////////////////////////////////////////////////////////////////////	
	void Awake()
	{
		GetClips(); 
	}  
	/////////////////////////////////////////////////////////////////////	
	public void StopPlaying()
	{
		StopCoroutine("PlayThread");
		foreach(AudioSource aud in m_Clips)
		aud.Stop();
	}
	/////////////////////////////////////////////////////////////////////	
	public void StartPlaying()
	{
		if(m_CheckGOEnabled)
			if(!m_CheckGOEnabled.activeInHierarchy)
				return;	
		if(m_ClipType == EAmbientSoundType.ALWAYS_LOOP)
		{
			// Index 0 is this object's own source if it has one, otherwise the first child's
			// source; with no sources collected this indexing throws.
			m_Clips[0].volume = m_ClipsInitialVolumes[0] * CGameSounds.volume;
			m_Clips[0].Play();
		}
		else	
			StartCoroutine("PlayThread");
	}
	/////////////////////////////////////////////////////////////////////	
	public void Refresh()
	{
		StopPlaying();
		StartPlaying();
	}
	/////////////////////////////////////////////////////////////////////	
	public void UpdateVolume()
	{
		// Multiplies each recorded base volume by the global volume, e.g. 0.8 * 0.5 = 0.4, so
		// repeated calls never compound.
		for(int i = 0; i < m_Clips.Count; i++)			
			m_Clips[i].volume = m_ClipsInitialVolumes[i] * CGameSounds.volume;		
	}
	/////////////////////////////////////////////////////////////////////	
	private void GetClips()
	{
		// Collection order is own source first, then direct children in child order; grandchildren
		// are not searched.
		AudioSource audio = GetComponent<AudioSource>();
		if(audio)
        {
			m_Clips.Add(audio);
			m_ClipsInitialVolumes.Add(audio.volume);
        }
		for(int i = 0; i < transform.childCount; i++)
		{
			audio = transform.GetChild(i).GetComponent<AudioSource>();
			if(audio)
            {
				m_Clips.Add(audio);
				m_ClipsInitialVolumes.Add(audio.volume);
			}
		}
		// With a single source the random pick is skipped and index 0 is used every time.
		m_MultipleClips = m_Clips.Count > 1;
	}
	/////////////////////////////////////////////////////////////////////	
	private IEnumerator PlayThread()
	{
		yield return new WaitForSeconds(Random.Range(m_InitDelayMin, m_InitDelayMax));
		while(true)
		{
			int clipIndex = 0;
			if(m_MultipleClips)	
				clipIndex = Random.Range(0, m_Clips.Count);
			AudioSource audio = m_Clips[clipIndex];
			float initialVolume = m_ClipsInitialVolumes[clipIndex];
			audio.volume = initialVolume * CGameSounds.volume;
			audio.Play();
			// Waiting the full clip length and then a random pause keeps clips from overlapping;
			// e.g. a 3 s clip with a range of 1 to 5 starts the next clip 4 to 8 s later.
			yield return new WaitForSeconds(audio.clip.length);
			yield return new WaitForSeconds(Random.Range(m_ReplayTimeMin, m_ReplayTimeMax));
		}
	}
}
