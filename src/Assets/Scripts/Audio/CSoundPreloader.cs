/*
 * Plays each listed clip once at near-silent volume when the scene starts.
 */
using UnityEngine;

public class CSoundPreloader : MonoBehaviour
{
    public AudioClip[] m_PreloadSounds;

	void Start ()
    {
        foreach (AudioClip sound in m_PreloadSounds)
            CSingleShotAudio.PlaySilendSound(sound);
	}
}
