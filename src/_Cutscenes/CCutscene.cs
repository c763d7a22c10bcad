/*
 * Holds one cutscene's data and drives its timed side effects while a sequencer plays it. The
 * manager calls the public starters for time-stamp texts, subtitles, the solid background camera,
 * audio tracks and camera-effect removal. Each starter runs a coroutine on this component that
 * waits on game or real time and calls the static overlay, speech and audio APIs. Audio tracks,
 * start offsets and volumes are parallel arrays read by index, as are texts and their times, and
 * end events and their parameters. When the cutscene ends, the manager reads the level-load
 * fields, stops the audio and runs the end events.
 */
using UnityEngine;
using System.Collections;

public class CCutscene : MonoBehaviour
{
    public string           m_InternalName;
    /// <summary>
    /// Parallel to m_RunEventsAtEndParams by index; entries equal to INVALID are skipped by
    /// RunEndEvents.
    /// </summary>
    public EGameEvent[]     m_RunEventsAtEnd;
    public string[]         m_RunEventsAtEndParams;
    public GameObject       m_PreCacheCamera;
    /// <summary>
    /// Read, together with m_CampaignIdx, only through LoadsLevelOnEnd, and acted on by the manager
    /// only when m_LoadLevelOnEnd is true.
    /// </summary>
    public int              m_LevelIdx              = 1;
    public int              m_CampaignIdx           = 1;
    public bool             m_LoadLevelOnEnd        = false;
    public string           m_LoadSpecLvlOnEnd      = string.Empty;         // this has priority over m_LoadLevelOnEnd!
    public bool             m_CanBeSkipped          = true;
    public string[]         m_TimeStampTextsId;
    public float            m_TimeStampShowDelay;
    public string[]         m_InitTimeStampTextsId;
    public float            m_InitTimeStampShowDelay;
    public string[]         m_Texts;
    public string[]         m_TextVolumes;
    /// <summary>
    /// Each time is measured from the ShowCutsceneTexts call; -1 means the text is shown on the
    /// next pass without checking the time.
    /// </summary>
    public float[]          m_TextsTime;                                    // time in seconds, after which text will appear
    public float            m_SolidBcgCamStartTime  = -1;                   // solid bcg camera start time, disabled if -1
    public float            m_SolidBcgCamEndTime    = -1;                   // solid bcg camera end time, disabled if -1
    /// <summary>
    /// Indexed together with m_AudiotracksStart and m_Volumes, so those arrays must be at least as
    /// long as this one.
    /// </summary>
    public AudioClip[]      m_Audiotracks;                                  // speeches and noises
    public float[]          m_AudiotracksStart;                             // time at which each audio track will start
    /// <summary>
    /// Allocated when the audio loop starts; a slot is filled only when its track's start time
    /// arrives, so slots of tracks not yet started stay null.
    /// </summary>
    private AudioSource[]   m_AudioSources;                                 // actual game audio sources
    /// <summary>
    /// Set when the audio loop begins and not cleared in this class, so later PlayAudioTracks calls
    /// return at once, including the manager's second call for a level-start cutscene.
    /// </summary>
    private bool            m_AudioTracksPlaying    = false;
    public float[]          m_Volumes;
    public GameObject[]     m_UsedCameras;                                  // remove post processing effects from these cameras
    /// <summary>
    /// Last camera whose effects were stripped, so an already handled camera is not searched again
    /// on every frame.
    /// </summary>
    private GameObject      m_LastActiveCamera;


    /// <summary>
    /// Index 0 picks the initial set, which the manager uses when a level starts with this
    /// cutscene; any other value picks the regular set, used when the cutscene is played.
    /// </summary>
    public void ShowTimeStampTexts(int textsIdx = 0)
    {
        if (textsIdx == 0)
            StartCoroutine(ShowTimeStampTextLoop(m_InitTimeStampTextsId, m_InitTimeStampShowDelay));
        else
            StartCoroutine(ShowTimeStampTextLoop(m_TimeStampTextsId, m_TimeStampShowDelay));
    }


    /// <summary>
    /// Waits the delay, shows each non-empty text 1.5 s apart, holds, then hides them 0.5 s apart.
    /// The overlay slot is 3 - count + index, so two texts use slots 1 and 2 and three texts use 0,
    /// 1 and 2. Empty entries still keep their slot and their wait.
    /// </summary>
    IEnumerator ShowTimeStampTextLoop(string[] texts, float delay)
    {
        int textsCount = texts.Length;

        if (texts.Length == 0)
            yield break;

        yield return new WaitForSeconds(delay);
        
        CGUISequenceOverlay.RefreshCam();

        for (int a = 0; a < texts.Length; a++)
        {
            if (!string.IsNullOrEmpty(texts[a]))
                CGUISequenceOverlay.ShowTimeStampText(texts[a], 3 - textsCount + a);
            
            yield return new WaitForSeconds(1.5f);
        }


        // A single text with delay d is visible from d until d + 1.5 + 1.0 s; with several texts
        // the hold after the last one is 0.75 s.
        float keepTime = 0.75f;
        if (textsCount == 1)
            keepTime = 1.0f;

        yield return new WaitForSeconds(keepTime);

        
        for (int a = 0; a < texts.Length; a++)
        {
            if (!string.IsNullOrEmpty(texts[a]))
                CGUISequenceOverlay.HideTimeStampText(3 - textsCount + a);

            yield return new WaitForSeconds(0.5f);
        }
    }


    /// <summary>
    /// Only a start time above -1 schedules the switcher, so the default -1 leaves the camera
    /// alone.
    /// </summary>
    public void StartSolidBcgCamSwitcher()
    {
        if (m_SolidBcgCamStartTime > -1)
            StartCoroutine(StartSolidBcgCamSwitcherLoop());
    }


    /// <summary>
    /// Example: start 2 and end 5 turn the solid background camera on at 2 s and off at 5 s. An end
    /// below the start, such as the default -1, turns it off in the same frame it was turned on.
    /// </summary>
    IEnumerator StartSolidBcgCamSwitcherLoop()
    {
        yield return new WaitForSeconds(m_SolidBcgCamStartTime);
        CGUISequenceOverlay.EnableSolidBcgCamera(true);

        if (m_SolidBcgCamEndTime >= m_SolidBcgCamStartTime)
            yield return new WaitForSeconds(m_SolidBcgCamEndTime - m_SolidBcgCamStartTime);

        CGUISequenceOverlay.EnableSolidBcgCamera(false);
    }

    
    public void ShowCutsceneTexts()
    {
        StartCoroutine(ShowCutsceneTextsLoop());
    }


    /// <summary>
    /// Polls every 0.5 s and shows the next subtitle once its time has passed or its time is -1.
    /// Each shown subtitle gets a 4 s display duration and restarts SubtitleHack. After the final
    /// text is hidden, the loop waits 2 s, hides once more and ends. m_TextsTime must be at least
    /// as long as m_Texts.
    /// </summary>
    IEnumerator ShowCutsceneTextsLoop()
    {
        float   startTime               = Time.time;
        int     textsToShow             = m_Texts.Length;
        int     textsShown              = 0;
        float   currTextShownAt         = 0;
        float   currTextShowDuration    = 0;

        while (true)
        {
            bool textShownNow = false;

            if (textsShown < textsToShow)
            {
                // Example: with times {1, -1, 5}, text 0 appears once more than 1 s has passed.
                // Text 1 appears as soon as the speech after text 0 has ended, and text 2 once 5 s
                // have passed since the start.
                if ((Time.time - startTime > m_TextsTime[textsShown]) || (m_TextsTime[textsShown] == -1))
                {
                    // Stopping by name before restarting leaves a single pending 6 s hide, counted
                    // from the newest text.
                    StopCoroutine("SubtitleHack");

                    // this is reset with every text
                    StartCoroutine("SubtitleHack");

                    CGUISequenceOverlay.ShowSubtitle(m_Texts[textsShown]);
                    currTextShowDuration    = 4;
                    currTextShownAt         = Time.realtimeSinceStartup;
                    textsShown++;

                    // When there is no next text, or the next one is marked -1, the loop blocks
                    // until CSpeech reports no speech playing.
                    if ((textsShown == m_TextsTime.Length) || (m_TextsTime[textsShown] == -1))
                    {
                        // wait for any remaining speeches to finish
                        yield return new WaitForSeconds(0.1f);
                        while (CSpeech.IsSpeechPlaying())
                            yield return new WaitForSeconds(0.5f);
                    }

                    textShownNow = true;
                }
            }

            // Skipping the wait after a shown text lets a following -1 text be checked on the very
            // next pass.
            if (!textShownNow)
                yield return new WaitForSeconds(0.5f);

            // A duration of 0 means no subtitle is pending; once the current one has been visible
            // longer than its duration, it is hidden and the duration cleared.
            if ((currTextShowDuration > 0.0f) && ((Time.time - currTextShownAt) > currTextShowDuration))
            {
                CGUISequenceOverlay.HideSubtitle(true);
                currTextShowDuration = 0;

                // The coroutine ends only on this path, after the last text has been hidden.
                if (textsShown == textsToShow)
                {
                    yield return new WaitForSeconds(2.0f);
                    StopCoroutine("SubtitleHack");
                    CGUISequenceOverlay.HideSubtitle(true);
                    yield break;
                }
            }
        }
    }

    
    /// <summary>
    /// Fallback that hides the subtitle six seconds after the most recent text, restarted by
    /// ShowCutsceneTextsLoop for each text.
    /// </summary>
    IEnumerator SubtitleHack()
    {
        yield return new WaitForSeconds(6.0f);
        CGUISequenceOverlay.HideSubtitle(true);
    }


    public bool CanBeSkipped()
    {
        return m_CanBeSkipped;
    }
    
    
    /// <summary>
    /// The out indices are always filled, even when the return value is false.
    /// </summary>
    public bool LoadsLevelOnEnd(out int campIdx, out int lvlIdx)
    {
        campIdx = m_CampaignIdx;
        lvlIdx  = m_LevelIdx;
        return m_LoadLevelOnEnd;
    }


    public string GetInternalName()
    {
        return m_InternalName;
    }


    /// <summary>
    /// Parameters are matched by event index, so INVALID entries keep the indices aligned. An event
    /// without a matching parameter entry gets an empty string.
    /// </summary>
    public void RunEndEvents()
    {
        // run any events, if we have any
        for (int nCurEvtIdx = 0; nCurEvtIdx < m_RunEventsAtEnd.Length; nCurEvtIdx++)
        {
            EGameEvent gameEvt = m_RunEventsAtEnd[nCurEvtIdx];
            if (gameEvt != EGameEvent.INVALID)
            {
                string eventParam = string.Empty;
                if (nCurEvtIdx < m_RunEventsAtEndParams.Length)
                    eventParam = m_RunEventsAtEndParams[nCurEvtIdx];

                CGameEvents.ProcessGameEvents(gameEvt, eventParam, null);   // no info source for cutscene-sent events
            }
        }
    }


    /// <summary>
    /// The early return stops a second call from creating a second set of audio sources.
    /// </summary>
    public void PlayAudioTracks()
    {
        if (m_AudioTracksPlaying)
            return;

        if (m_Audiotracks.Length > 0)
            StartCoroutine(PlayAudioTracksLoop());
    }


    /// <summary>
    /// Starts tracks strictly in array order: each frame only the next track's offset is compared
    /// with real time since the loop began, so at most one track starts per frame. Example: offsets
    /// {0, 2.5} start the second track 2.5 s of real time later, whatever Time.timeScale is.
    /// </summary>
    IEnumerator PlayAudioTracksLoop()
    {
        if (m_AudioTracksPlaying)
            yield break;

        m_AudioTracksPlaying = true;

        m_AudioSources = new AudioSource[ m_Audiotracks.Length ];

        float startTime = Time.realtimeSinceStartup;
        int tracksPlayed = 0;

        while (true)
        {
            if (Time.realtimeSinceStartup > (startTime + m_AudiotracksStart[tracksPlayed]))
            {
                // enough time has passed - start playing at appropriate time
                GameObject audioSourceGO    = new GameObject("SpeechAudioSource");
                m_AudioSources[tracksPlayed]        = audioSourceGO.AddComponent<AudioSource>();
                m_AudioSources[tracksPlayed].clip   = m_Audiotracks[tracksPlayed];
                m_AudioSources[tracksPlayed].volume = m_Volumes[ tracksPlayed ];
                m_AudioSources[tracksPlayed].Play();

                tracksPlayed++;
                if (tracksPlayed == m_Audiotracks.Length)
                    yield break;
            }
            
            yield return 0;
        }
    }


    /// <summary>
    /// Slots of tracks that have not started yet are null and fail the Unity object check, so they
    /// are skipped.
    /// </summary>
    public void StopAudioTracks()
    {
        for (int nCurAudIdx = 0; nCurAudIdx < m_Audiotracks.Length; nCurAudIdx++)
        {
            if (m_AudioSources[nCurAudIdx])
                m_AudioSources[nCurAudIdx].Stop();
        }
    }


    /// <summary>
    /// Only the first audio source is adjusted, and only when it is off by more than 0.25 s. At
    /// 10.4 s against 10.0 it jumps back to 10.0; at 10.2 it is left alone. Before the first track
    /// starts, the call does nothing.
    /// </summary>
    public void SyncAudio(float audioTime)
    {
        if (m_AudioSources == null || m_AudioSources.Length == 0 || !m_AudioSources[0])
            return;

        if (Mathf.Abs(m_AudioSources[0].time - audioTime) > 0.25f)  // only synchronize if we're off more than 1/4 of a second
            m_AudioSources[0].time = audioTime;
    }


    /// <summary>
    /// Runs while the manager reports cutscene mode and stops at once for an empty camera list. On
    /// each frame, any active listed camera other than the last one handled has its Bloom and
    /// DepthOfFieldScatter components destroyed.
    /// </summary>
    public IEnumerator RemoveCameraEffects()
    {
        if (m_UsedCameras.Length == 0)
            yield break;

        while(CCutscenesManager.IsCutsceneModeActive())
        {
            foreach (GameObject cameraGO in m_UsedCameras)
            {
                if (cameraGO.activeInHierarchy && (cameraGO != m_LastActiveCamera))
                {
                    Bloom bloomEff = cameraGO.GetComponent<Bloom>();
                    if (bloomEff)
                        Destroy(bloomEff);

                    DepthOfFieldScatter scatterEff = cameraGO.GetComponent<DepthOfFieldScatter>();
                    if (scatterEff)
                        Destroy(scatterEff);

                    // Remembering the camera keeps the same active camera from being searched
                    // again on every frame.
                    m_LastActiveCamera = cameraGO;
                }
            }

            yield return 0;
        }
    }
}
