/*
 * Controls background music through one static instance, which the static methods use. Each track
 * is a GameObject whose AudioSource volume is read at Awake as its full volume; playback scales
 * that by m_GlobalVolume and the static music volume. PlayTrackLocal fades a track in when nothing
 * is playing, or cross-fades from the current track; a new style replaces the current one only
 * when its enum value is higher, unless the call is forced. In jukebox mode, Update notices when
 * the current track ends, and after a wait WaitForNextTrack plays the next index. The music on/off
 * flag is saved through Registry and pushed to the menu and options checkboxes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CMusic : MonoBehaviour {
    /// <summary>
    /// Seconds for a cross-fade and for a fresh fade-in. The fade loops add up
    /// CRealtimeTiming.realTimeDelta against these values.
    /// </summary>
    private const float c_CrossfadeLength = 2.5f;
    private const float c_PlayFadeInTime = 3f;
    /// <summary>
    /// Gap between jukebox tracks, passed to WaitForSeconds.
    /// </summary>
    private const float c_NextTrackWaitTime = 30f;
    /// <summary>
    /// Set in Awake. Only SetMusicState and the volume setter check it for null before use.
    /// </summary>
    private static CMusic s_Instance;

    public List<GameObject> m_AmbientTracks;
    public List<GameObject> m_ActionTracks;
    public GameObject m_MissionFailedTrack;
    public GameObject m_MissionSuccessTrack;

    /// <summary>
    /// Applied only to ambient and action tracks in GetTrackFullVolume, not to the mission tracks.
    /// For example, a captured volume of 0.8 gives 0.8 * 0.66 = 0.528 before the static music
    /// volume is applied.
    /// </summary>
    public float m_GlobalVolume = 0.66f;
    /// <summary>
    /// Captured AudioSource volumes, in the same order as the track lists. They are needed because
    /// fades overwrite the sources' own volume.
    /// </summary>
    private List<float> m_AmbientVolumes = new List<float>();
    private List<float> m_ActionVolumes = new List<float>();
    private float m_MissionFailedTrackVolume;
    private float m_MissionSuccessTrackVolume;

    private bool m_JukeboxInProgress;
    private bool m_MusicOn;

    private EMusicStyle m_LastMusicStyle = EMusicStyle.NONE;
    //audio source of playing track, also indicates if some music is playing at the moment
    private GameObject m_ActPlayingTrack;
    /// <summary>
    /// Sequential jukebox index. WaitForNextTrack wraps it by the ambient count, and
    /// SwitchToActionStyle takes it modulo the action count.
    /// </summary>
    private int m_LastTrackIndex = 0;
    /// <summary>
    /// Last track index per style, indexed by the style's integer value. ChooseRandomTrack reads it
    /// so that it does not pick the same track twice in a row.
    /// </summary>
    private int[] m_LastTracks = new int[Convert.ToInt32(EMusicStyle.COUNT)];

    /// <summary>
    /// The instance must be set before SetMusicState, which returns early without one. The stored
    /// flag defaults to true. Because m_LastMusicStyle is still NONE here, enabling music starts
    /// nothing.
    /// </summary>
    void Awake()
    {
        s_Instance = this;
        InitTracksVolumes();
        SetMusicState(Registry.RestoreBool("DefaultPlayer_Prefs_MusicEnabled", true));
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_JukeboxInProgress)
            return;

        // Clearing the track reference stops this branch from starting the wait again on every
        // later frame. The coroutine is started by name so that StopCoroutine("WaitForNextTrack")
        // in PlayTrackLocal can cancel it.
        if (m_ActPlayingTrack && !m_ActPlayingTrack.GetComponent<AudioSource>().isPlaying)
        {
            m_ActPlayingTrack = null;
            StartCoroutine("WaitForNextTrack", c_NextTrackWaitTime);
        }
    }

    //static member functions
    public static bool GetMusicState()
    {
        return s_Instance.m_MusicOn;
    }

    /// <summary>
    /// When turning music off, the current track is muted to volume 0 rather than stopped. Turning
    /// it back on restores the volume and resumes playback if needed.
    /// </summary>
    public static void SetMusicState(bool state)
    {
        if (!s_Instance)
        {
            return;
        }

        s_Instance.m_MusicOn = state;
        Registry.StoreBool("DefaultPlayer_Prefs_MusicEnabled", s_Instance.m_MusicOn);

        if (s_Instance.m_ActPlayingTrack)
        {
            if(state)
            {
                // No index is passed, so GetTrackFullVolume looks up the current track's position
                // in that style's list.
                s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().volume = s_Instance.GetTrackFullVolume(s_Instance.m_LastMusicStyle) * s_MusicVolume;
                if (!s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().isPlaying)
                {
                    s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().Play();
                }
            }
            else
            {
                s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().volume = 0f;
            }
        }
        else if (state)
        {
            // Forced, so that the same style passes the priority check. A random track of the last
            // style is picked; if the style is NONE, nothing plays.
            s_Instance.PlayTrackLocal(s_Instance.m_LastMusicStyle,true);
        }

        //update options window checkbox
        CGUIMainMenu.ToggleMusic(state);
        CGUIOptions.SetMusicEnabledCheckBox(state);
    }

    public static void StartJukebox()
    {
        // Restarts at ambient index 0 without forcing. If the last style is already AMBIENT or
        // higher, the call only sets the flag and the current track keeps playing.
        if (s_Instance.m_JukeboxInProgress)
            return;

        s_Instance.m_LastTrackIndex = 0;
        s_Instance.m_JukeboxInProgress = true;
        s_Instance.PlayTrackLocal(EMusicStyle.AMBIENT,false,s_Instance.m_LastTrackIndex);
    }

    public static void StopJukebox(float fadeoutTime)
    {
        if (!s_Instance.m_JukeboxInProgress)
            return;

        // Cleared first so that Update does not queue a next track while the fade-out runs. The
        // fade coroutine clears m_ActPlayingTrack when it finishes.
        s_Instance.m_JukeboxInProgress = false;

        if (s_Instance.m_ActPlayingTrack)
        {
            s_Instance.StartCoroutine(s_Instance.StopMusicWithFadeOut(s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>(), fadeoutTime));
        }
    }

    public static void SwitchToActionStyle()
    {
        //in case actual playing style is AMBIENT use crossfade, simply play track if no music was playing
        s_Instance.PlayTrackLocal(EMusicStyle.ACTION, s_Instance.m_LastMusicStyle == EMusicStyle.AMBIENT,s_Instance.m_LastTrackIndex % s_Instance.m_ActionTracks.Count);
    }

    public static void PlayMissionSuccessTrack()
    {
        // Mission tracks play on their own sources without stopping the current music. Their
        // volume is the captured volume times the static music volume, without m_GlobalVolume.
        if (s_Instance.m_MusicOn)
        {
            s_Instance.m_MissionSuccessTrack.GetComponent<AudioSource>().volume = s_Instance.m_MissionSuccessTrackVolume * s_MusicVolume;
            s_Instance.m_MissionSuccessTrack.GetComponent<AudioSource>().Play();
        }
    }

    public static void PlayMissionFailedTrack()
    {
        if (s_Instance.m_MusicOn)
        {
            s_Instance.m_MissionFailedTrack.GetComponent<AudioSource>().volume = s_Instance.m_MissionFailedTrackVolume * s_MusicVolume;
            s_Instance.m_MissionFailedTrack.GetComponent<AudioSource>().Play();
        }
    }
    //========================================================================

    private static float s_MusicVolume = 1.0f;
    public static float volume
    {
        // The value is stored even when there is no instance, so later plays use it. A playing
        // ambient or action track is updated at once, which overrides any fade that is running.
        set
        {
            s_MusicVolume = value;
            if(!s_Instance)
            {
                return;
            }
            if (s_Instance.m_ActPlayingTrack)
            {
                if (s_Instance.m_LastMusicStyle == EMusicStyle.ACTION)
                {
                    s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().volume = s_Instance.GetTrackFullVolume(EMusicStyle.ACTION) * s_MusicVolume;
                }
                else if (s_Instance.m_LastMusicStyle == EMusicStyle.AMBIENT)
                {
                    s_Instance.m_ActPlayingTrack.GetComponent<AudioSource>().volume = s_Instance.GetTrackFullVolume(EMusicStyle.AMBIENT) * s_MusicVolume;
                }
            }
        }
        get { return s_MusicVolume; }
    }

    void PlayTrackLocal(EMusicStyle style,bool forced = false,int trackIndex = -1)
    {
        // A request returns early when its style is NONE, or when the style is not above the last
        // style and the call is not forced. A trackIndex of -1 means a random track.
        if (style == EMusicStyle.NONE)
            return;

        if (m_LastMusicStyle >= style && !forced)
        {
            return;
        }

        // Cancels a pending jukebox wait so that it cannot start a second track later.
        StopCoroutine("WaitForNextTrack");
        //in case it's random track, choose random
        if (trackIndex == -1)
        {
            trackIndex = ChooseRandomTrack(style);
        }
        List<GameObject> tracklist = GetTracklist(style);


        //first play or only play
        if (m_LastMusicStyle == EMusicStyle.NONE || !m_ActPlayingTrack)
        {
            // Style and index are recorded even when music is off, so that SetMusicState(true) can
            // start this style later.
            if (m_MusicOn)
            {
                m_ActPlayingTrack = tracklist[trackIndex];
                // Target volume is music volume * captured volume * global volume. For example, 1
                // * 0.8 * 0.66 = 0.528, reached over 3 seconds.
                StartCoroutine(PlayMusicWithFadeIn(tracklist[trackIndex].GetComponent<AudioSource>(), s_MusicVolume * GetTrackFullVolume(style, trackIndex), c_PlayFadeInTime));
            }
            m_LastMusicStyle = style;
            m_LastTracks[Convert.ToInt32(style)] = trackIndex;
            return;
        }

        if (m_MusicOn)
        {
            StartCoroutine(CrossfadeMusic(m_ActPlayingTrack.GetComponent<AudioSource>(), tracklist[trackIndex].GetComponent<AudioSource>(), s_MusicVolume * GetTrackFullVolume(style, trackIndex), c_CrossfadeLength));
            // Switched after the cross-fade starts; the coroutine already holds both sources.
            m_ActPlayingTrack = tracklist[trackIndex];
        }
        else
        {
            // With music off, the old track is stopped and stays as m_ActPlayingTrack.
            m_ActPlayingTrack.GetComponent<AudioSource>().Stop();
        }

        m_LastMusicStyle = style;
        m_LastTracks[Convert.ToInt32(style)] = trackIndex;
    }

    //always choose new track
    int ChooseRandomTrack(EMusicStyle style)
    {
        List<GameObject> tracklist = GetTracklist(style);

        // With more than one track, the loop redraws until the pick differs from the last one. Int
        // Random.Range excludes its upper bound, so picks run from 0 to Count-1. Because
        // m_LastTracks starts at zeros, the first random pick of a style never returns 0.
        if (tracklist.Count == 1)
            return 0;

        int lastIndex = m_LastTracks[Convert.ToInt32(style)];
        int newIndex;
        do
        {
            newIndex = UnityEngine.Random.Range(0, tracklist.Count);
        }
        while (newIndex == lastIndex);

        return newIndex;
    }

    List<GameObject> GetTracklist(EMusicStyle style)
    {
        EMusicStyle musicStyle = style;
        switch (musicStyle)
        {
            case EMusicStyle.AMBIENT:
                return m_AmbientTracks;
            case EMusicStyle.ACTION:
                return m_ActionTracks;
        }

        // Returned for NONE and any other style without a list.
        return null;
    }

    IEnumerator StopMusicWithFadeOut(AudioSource track, float fadeOutTime)
    {
        // A zero time stops the track at once.
        if (fadeOutTime == 0)
        {
            track.Stop();
            m_ActPlayingTrack = null;
            yield break;
        }
        float fTimeFactor = 0f;
        float fTimeCounter = 0f;

        float actVolume = track.volume;
        // Linear fade from the current volume. For example, with 2 seconds, the volume is 0.75 of
        // the start after 0.5 seconds. If music is switched off during the fade, the track stops
        // at once.
        while (fTimeCounter < fadeOutTime)
        {
            if (!m_MusicOn)
            {
                track.Stop();
                m_ActPlayingTrack = null;
                yield break;
            }

            fTimeCounter += CRealtimeTiming.realTimeDelta;
            fTimeFactor = fTimeCounter / fadeOutTime;

            track.volume = actVolume * (1 - fTimeFactor);
            yield return 0;
        }

        track.Stop();
        m_ActPlayingTrack = null;
    }

    IEnumerator PlayMusicWithFadeIn(AudioSource track, float targetVolume,float fadeInTime)
    {
        float fTimeFactor = 0f;
        float fTimeCounter = 0f;
        // Playback starts immediately, and the volume ramps from zero to the target. If music is
        // switched off mid-fade, the track is muted but keeps playing, so a later
        // SetMusicState(true) can restore it.
        track.Play();
        while (fTimeCounter < fadeInTime)
        {
            if (!m_MusicOn)
            {
                track.volume = 0f;
                yield break;
            }

            fTimeCounter += CRealtimeTiming.realTimeDelta;
            fTimeFactor = fTimeCounter / fadeInTime;

            track.volume = targetVolume * fTimeFactor;
            yield return 0;
        }

        if (!m_MusicOn)
        {
            track.volume = 0f;
            yield break;
        }

        // Sets the exact target, because the last loop step can leave the factor above 1.
        track.volume = targetVolume;
    }

    IEnumerator CrossfadeMusic(AudioSource musicFrom, AudioSource musicTo, float targetVolume, float crossFadeTime)
    {
        float fTimeFactor = 0f;
        float fTimeCounter = 0f;

        float actTrackVolume = musicFrom.volume;

        // The new track ramps up while the old one ramps down, both linearly over the same time.
        // The old track stops only at the end.
        musicTo.Play();

        while (fTimeCounter < crossFadeTime)
        {
            if (!m_MusicOn)
            {
                musicFrom.volume = 0f;
                musicTo.volume = 0f;
                yield break;
            }

            fTimeCounter += CRealtimeTiming.realTimeDelta;
            fTimeFactor = fTimeCounter / crossFadeTime;

            musicFrom.volume = actTrackVolume * (1 - fTimeFactor);
            musicTo.volume = targetVolume * fTimeFactor;
            yield return 0;
        }

        // If music went off at the last step, the new track is muted and the old one stopped.
        if (!m_MusicOn)
        {
            musicTo.volume = 0f;
            musicFrom.Stop();
            yield break;
        }

        musicTo.volume = targetVolume;
        musicFrom.Stop();
    }

    IEnumerator WaitForNextTrack(float time)
    {
        // Advances and wraps the index before waiting. For example, with 3 ambient tracks, index 2
        // becomes 0.
        m_LastTrackIndex++;
        if (m_LastTrackIndex >= m_AmbientTracks.Count)
            m_LastTrackIndex = 0;
        yield return new WaitForSeconds(time);
        //play next track after
        if (m_LastMusicStyle == EMusicStyle.ACTION)
        {
            PlayTrackLocal(EMusicStyle.AMBIENT, true, m_LastTrackIndex);
        }
        else
        {
            PlayTrackLocal(m_LastMusicStyle, true, m_LastTrackIndex);
        }
    }

    /// <summary>
    /// Must run before any fade changes the sources' volumes, which is why Awake calls it.
    /// </summary>
    private void InitTracksVolumes()
    {

        for (int i = 0; i < m_AmbientTracks.Count; i++)
        {
            m_AmbientVolumes.Add(m_AmbientTracks[i].GetComponent<AudioSource>().volume);
        }

        for (int i = 0; i < m_ActionTracks.Count; i++)
        {
            m_ActionVolumes.Add(m_ActionTracks[i].GetComponent<AudioSource>().volume);
        }

        m_MissionFailedTrackVolume = m_MissionFailedTrack.GetComponent<AudioSource>().volume;
        m_MissionSuccessTrackVolume = m_MissionSuccessTrack.GetComponent<AudioSource>().volume;
    }

    float GetTrackFullVolume(EMusicStyle musicStyle,int index = -1)
    {
        List<float> volumes = null;
        List<GameObject> tracks = null;

        switch (musicStyle)
        {
            case EMusicStyle.AMBIENT:
                volumes = m_AmbientVolumes;
                tracks = m_AmbientTracks;
                break;
            case EMusicStyle.ACTION:
                volumes = m_ActionVolumes;
                tracks = m_ActionTracks;
                break;
        }
        //in case it's random track, choose track based on actually playing track
        if (index == -1)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i] == m_ActPlayingTrack)
                {
                    index = i;
                    break;
                }
            }
        }

        // Example: volumes[1] = 0.8 with global 0.66 gives 0.528.
        return volumes[index] * m_GlobalVolume;
    }
}
