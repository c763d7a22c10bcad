/*
 * Plays speech clips from the Resources "Speech/" folder, each on its own temporary AudioSource.
 * The singleton tracks one current source, and starting a new speech fades out and destroys the
 * previous one. Every speech source gets a coroutine that destroys it 0.25 seconds after the clip
 * ends and clears the current reference if it still points there. IsSpeechPlaying reports whether
 * a reference is still held. PlaySpeech returns the clip length so that callers can time follow-up
 * actions.
 */
using UnityEngine;
using System.Collections;

public class CSpeech : MonoBehaviour
{
    static CSpeech s_Instance;
    /// <summary>
    /// Default speech volume, used when PlaySpeech gets the -1 sentinel.
    /// </summary>
    static float s_Volume = 0.5f;

    AudioSource m_CurrentlyPlayingAudioSource;

    void Awake()
    {
        s_Instance = this;
    }

    public static void ResetStaticVars()
    {
        // Only sets the static reference to null; the next instance's Awake sets it again.
        s_Instance = null;
    }

    /// <summary>
    /// Returns 0 when sounds are disabled or the clip is missing; otherwise it returns the clip's
    /// length in seconds.
    /// </summary>
    public static float PlaySpeech(string fileName, CCharacter speakerChar = null,float vol = -1f)
    {

        if (!CGameSounds.AreSoundsEnabled())
            return 0f;

        //get audio clip
        AudioClip audioClip = (AudioClip)Resources.Load("Speech/" + fileName);
        if (!audioClip)
        {
            Debug.LogWarning("CSpeech: can't find audio clip '" + fileName+"'");
            return 0f;
        }

        GameObject go = new GameObject("SpeechAudioSource");
        AudioSource audioSource = go.AddComponent<AudioSource>();

        //move audio source before head of given soldier
        if (speakerChar)
            go.transform.position = speakerChar.transform.position + Vector3.up * 1.7f;


        //stop currently playin speech
        if (s_Instance.m_CurrentlyPlayingAudioSource)
        {
            s_Instance.StartCoroutine(s_Instance.FadeAudioSource(s_Instance.m_CurrentlyPlayingAudioSource));

        }
        s_Instance.m_CurrentlyPlayingAudioSource = audioSource;

        audioSource.clip = audioClip;

        // Example: with vol = -1 and a global volume of 0.8, the result is 0.5 * 0.8 = 0.4.
        if(vol != -1f)
        {
            audioSource.volume = vol;
        }
        else
        {
            audioSource.volume = s_Volume;
        }
        audioSource.volume *= CGameSounds.volume;

        float speechLength = audioClip.length;
        //automatically destroy audio source after play is finished
        s_Instance.StartCoroutine(s_Instance.DestroyAudioSourceDelayed(audioSource, speechLength + 0.25f));
        
        audioSource.Play();

        return speechLength;
        
    }

    public static void FadeCurrentAudio()
    {
        if(s_Instance.m_CurrentlyPlayingAudioSource)
            s_Instance.StartCoroutine(s_Instance.FadeAudioSource(s_Instance.m_CurrentlyPlayingAudioSource));
    }

    IEnumerator FadeAudioSource(AudioSource audioSource)
    {
        float initVol = audioSource.volume;

        // i grows by twice the frame delta, so the fade lasts about half a second. For example,
        // after 0.25 seconds the volume is half of the start.
        for (float i = 0; i < 1.0f; i += Time.deltaTime * 2.0f)
        {
            // The source may already be destroyed by DestroyAudioSourceDelayed.
            if (audioSource == null)
            {
                yield break;
            }
            audioSource.volume = Mathf.Lerp(initVol, 0.0f, i);
            yield return new WaitForFixedUpdate();
        }

        if(audioSource)
            Destroy(audioSource.gameObject);
    }

    IEnumerator DestroyAudioSourceDelayed(AudioSource audioSource, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (audioSource == null)
        {
            yield break;
        }
        // The reference is cleared only for the same source, so a newer speech stays tracked.
        if (audioSource == m_CurrentlyPlayingAudioSource)
            m_CurrentlyPlayingAudioSource = null;
        Destroy(audioSource.gameObject);
    }

    public static bool IsSpeechPlaying()
    {
        if (s_Instance.m_CurrentlyPlayingAudioSource == null)
            return false;
        return true;
    }

}
