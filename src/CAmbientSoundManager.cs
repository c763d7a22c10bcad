/*
 * Keeps a static handle to itself and forwards start, stop, refresh and volume updates to the
 * CAmbientSound components on its direct children. The list is captured once in Awake and holds
 * only children active at that moment, so sounds activated later are never controlled. GetInstance
 * is null before Awake and after destruction, so callers check it first.
 */
using UnityEngine;
using System.Collections.Generic;
/////////////////////////////////////////////////////////////////////	
public class CAmbientSoundManager : MonoBehaviour
{
	/// <summary>
	/// Set by every Awake, so the most recently awakened manager wins; OnDestroy clears it
	/// unconditionally.
	/// </summary>
	private static CAmbientSoundManager s_Instance = null;
	private List<CAmbientSound> m_SoundList = new List<CAmbientSound>();
	/////////////////////////////////////////////////////////////////////	
	static public CAmbientSoundManager GetInstance()
	{
		return s_Instance;
	}
	/////////////////////////////////////////////////////////////////////	
	void Awake()
	{
		s_Instance = this;
		GetSoundList();
	}
	/////////////////////////////////////////////////////////////////////	
	void OnDestroy()
	{
		s_Instance = null;
	}
	/////////////////////////////////////////////////////////////////////	
	private void GetSoundList()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			CAmbientSound sound = transform.GetChild(i).GetComponent<CAmbientSound>();
			// Children without the component, or inactive at Awake time, are left out for the
			// manager's whole lifetime.
			if(!sound || !sound.gameObject.activeInHierarchy)
				continue;
			m_SoundList.Add(sound);
		}
	}
	/////////////////////////////////////////////////////////////////////	
	public void ToggleSounds(bool state)
	{
		foreach(CAmbientSound sound in m_SoundList)
		{
			// false stops every listed sound and true starts it; Refresh below instead does both
			// in that order.
			if(state == false)
				sound.StopPlaying();
			else
				sound.StartPlaying();
		}
	}
	/////////////////////////////////////////////////////////////////////	
	public void RefreshSounds()
	{
		foreach(CAmbientSound sound in m_SoundList)
			sound.Refresh();
	}
	/////////////////////////////////////////////////////////////////////	
	public void UpdateVolume()
	{
		foreach(CAmbientSound sound in m_SoundList)
			sound.UpdateVolume();
	}
}
