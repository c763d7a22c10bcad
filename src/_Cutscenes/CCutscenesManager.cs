/*
 * Runs cutscenes through a single scene-wide instance reached by static methods. Awake keeps the
 * first instance, makes sure the sequence GUI overlay exists and can deactivate the object until a
 * cutscene is needed; Start plays a level-start cutscene when transition data or the inspector
 * names one. StartCutscene hides characters, reactivates sequencers and plays the one whose
 * CCutscene internal name matches, and PlayCutscene saves the volume and starts that part's audio,
 * texts and effect removal. Update counts skip presses; EndCutsceneCor restores the volume, then
 * either loads a level or stops the sequencer, restores the GUI cameras, clears cutscene mode and
 * runs end events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCutscenesManager : MonoBehaviour
{
    /// <summary>
    /// Set when a cutscene is played and cleared only on the end path that loads no level;
    /// CCutscene.RemoveCameraEffects loops only while it is true.
    /// </summary>
    private bool m_CutsceneModeActive   = false;

    /// <summary>
    /// The first Awake claims it; later instances remove their own component.
    /// </summary>
    private static CCutscenesManager    s_Instance          = null;

    /// <summary>
    /// Both GUI cameras are looked up in PlayCutscene and turned back on in EndCutsceneCor.
    /// </summary>
    private GameObject                  m_HUDCamGO          = null;
    private GameObject                  m_FloatCamGO        = null;
    /// <summary>
    /// Skip presses seen while a skippable cutscene is current; reaching 2 ends the cutscene.
    /// </summary>
    private int                         m_InputCount        = 0;
    private CCutscene                   m_CurrentCutscene   = null;
    private USSequencer                 m_CurrentSequencer  = null;
    /// <summary>
    /// Name handed to StartCutscene once StartCutsceneDelay's waiting is over.
    /// </summary>
    private string                      m_CutsceneToRunAfterDelay;

    /// <summary>
    /// Listener volume saved by PlayCutscene before it may mute sound; EndCutsceneCor puts it back.
    /// </summary>
    private float                       m_PriorSoundVolume;
    
    public CCutscene                    m_RunCutsceneOnLevelStart = null;
    public float                        m_StartDelay = 0;
    
    [Tooltip("If this is turned on, this object and children sequencers will be initially disabled and will be reactivated once the cutscene appears. This is more performance-friendly, but might cause problems if cutscene scripts do not expect being disabled on start.")]
    public bool                         m_DeactivateOnAwake = false;
    /// <summary>
    /// Filled only when m_DeactivateOnAwake is set; StartCutscene enables these sequencers again.
    /// </summary>
    private USSequencer[]               m_sequencersToReactivate;

    
    /// <summary>
    /// Clearing the singleton lets the next Awake register a new instance.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance              = null;
    }


    void Awake()
    {
        CTools.StoreScreenAspect();

        // if no general manager = debug mode, add speech script for subtitles
        if (!GameObject.Find ("_GeneralManager"))   
            gameObject.AddComponent<CSpeech>();

        // Destroy(this) removes only this component; the duplicate GameObject stays in the scene.
        if (s_Instance != null)
        {
            Debug.LogWarning($"CutscenesManager: created instance '{name}' but another exists ('{s_Instance.gameObject.name}'), preferring the old one");
            Destroy(this);
            return;
        }

        s_Instance = this;
        
        // The loaded prefab is renamed so this Find check matches it next time.
        if (!GameObject.Find("_SequenceGUIOverlay"))
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/GUI/SequenceGUIOverlay")) as GameObject;
            go.name = "_SequenceGUIOverlay";
        }


        // Deactivating in Awake also holds back Start until StartCutscene or StartCutsceneDelayed
        // activates the object. If no sequencers are found, the object stays active.
        if (m_DeactivateOnAwake)
        {
            // take the list of sequencers and remember them, disable the sequencer karaoke
            m_sequencersToReactivate = GetComponentsInChildren<USSequencer>();
            if (m_sequencersToReactivate == null || m_sequencersToReactivate.Length == 0)
            {
                Debug.LogError("CutscenesManager: no underlying sequencers!");
                return;
            }

            Debug.Log($"CutscenesManager: {name}: remembered {m_sequencersToReactivate.Length} sequencers to reactivate later");

            Debug.Log($"CutscenesManager: {name}: deactivating for now");
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Transition data takes priority over m_RunCutsceneOnLevelStart and is looked up as a
    /// GameObject name carrying a CCutscene. It is cleared after use so it triggers only once. The
    /// gamepad setup at the end runs whether or not a cutscene started.
    /// </summary>
    IEnumerator Start()
    {
        CCutscene levelStartCutscene = null;

        if (CTransLevelData.s_Instance && !string.IsNullOrEmpty(CTransLevelData.GetCutsceneToStartAtLvlLoad()))
        {
            // if the transition data says so (cutscene triggered another cutscene), use the other cutscene. current one will never start
            levelStartCutscene = GameObject.Find(CTransLevelData.GetCutsceneToStartAtLvlLoad()).GetComponent<CCutscene>();
            CTransLevelData.SetCutsceneToStartAtLvlLoad(string.Empty);

            // && we don't want a reference for a cutscene anymore
        }
        else if (m_RunCutsceneOnLevelStart)
        {
            // otherwise use the local setting from the editor
            levelStartCutscene = m_RunCutsceneOnLevelStart;
        }

        if (levelStartCutscene)
        {
            // The background camera, initial time-stamp texts and audio start before the delay;
            // PlayCutscene's own PlayAudioTracks call is then ignored because the tracks are
            // already playing.
            levelStartCutscene.StartSolidBcgCamSwitcher();
            levelStartCutscene.ShowTimeStampTexts(0);
            levelStartCutscene.PlayAudioTracks();

            if (CLoaderScene.s_Instance != null && CLoaderScene.IsVisible())
                CLoaderScene.Toggle(false, 1.5f);

            // Cutscene mode is switched on only after the delay, just before PlayCutscene.
            yield return new WaitForSeconds(m_StartDelay);

            m_CutsceneModeActive = true;
            PlayCutscene(levelStartCutscene.GetComponent<USSequencer>());
        }

        CGamepadControls.SetGamepadAllowed(Registry.RestoreBool("DefaultPlayer_Prefs_GamepadAllowed", true));
        CGamepadControls.ResetVars();
        CGamepadControls.InitMOGAInputs();
        CGamepadControls.RecheckConnectedGamepads();
    }


    /// <summary>
    /// Input is counted only while a skippable cutscene is current; ResetInputCount sets the count
    /// back to zero.
    /// </summary>
    void Update()
    {
        if (m_CurrentCutscene && m_CurrentCutscene.CanBeSkipped())
        {
            if (Input.anyKeyDown || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_A) || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_B)
                || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_X) || CGamepadControls.GetButtonState(EGamepadControls.BUTTON_Y))
            {
                m_InputCount++;
                
                // Example: the first press makes the count 1 and shows the hint, and the second
                // makes it 2 and calls EndCutscene. Any later press while the cutscene is still
                // current only shows the hint again.
                if (m_InputCount == 2)
                    EndCutscene();

                else
                    CGUISequenceOverlay.ShowSkipHint();
            }
        }
    }


    /// <summary>
    /// Activates the camera for one frame and turns it off on the next, so what it sees is rendered
    /// once at the start of the cutscene.
    /// </summary>
    IEnumerator InitPreCacheCamera(GameObject cam)
    {
        yield return 0;
        cam.SetActive(true);
        yield return 0;
        cam.SetActive(false);
    }


    public static void ResetInputCount()
    {
        s_Instance.m_InputCount = 0;
    }


    public static bool IsCutsceneModeActive()
    {
        // Returns false when no manager exists, so callers can poll before Awake or after
        // ResetStaticVars.
        if (!s_Instance)
            return false;

        return s_Instance.m_CutsceneModeActive;
    }


    /// <summary>
    /// The object is activated first because the delay coroutine runs on it, and Unity cannot start
    /// a coroutine on an inactive GameObject.
    /// </summary>
    public static void StartCutsceneDelayed(string name)
    {
        s_Instance.m_CutsceneToRunAfterDelay    = name;
        s_Instance.gameObject.SetActive(true);
        s_Instance.StartCoroutine(s_Instance.StartCutsceneDelay());
    }


    /// <summary>
    /// Waits at least one second, then checks again every second until the in-game character talk
    /// is over.
    /// </summary>
    IEnumerator StartCutsceneDelay()
    {
        yield return new WaitForSeconds(1);

        while (CGUICharIngameTalk.IsActive())
            yield return new WaitForSeconds(1);

        StartCutscene(m_CutsceneToRunAfterDelay);
    }


    /// <summary>
    /// Steps run in a fixed order: activate the manager, switch shaders, hide the active
    /// character's walk range, hide terrorists and operators, reactivate the stored sequencers,
    /// then search. The sequencers must be active before the search, because FindObjectsOfType
    /// returns only active objects.
    /// </summary>
    public static void StartCutscene(string name)
    {
        if (s_Instance == null  ||  !s_Instance)
        {
            Debug.LogError("CutscenesManager.StartCutscene(): no current instance!");
            return;
        }

        Debug.Log($"CutscenesManager.StartCutscene(): {s_Instance.name}: starting cutscene: {name}");

        if (s_Instance.m_DeactivateOnAwake)
            s_Instance.gameObject.SetActive(true);

        // common
        Debug.Log("CutscenesManager: switching shaders");
        CIngameShaderSwitch.SwitchRendererShaders(false);

        Debug.Log("CutscenesManager: hiding active character");
        CCharacter character = CCharacterManager.GetActiveChar();
        if (character)
            CCharWalkRange.Hide(character);

        Debug.Log("CutscenesManager: hiding terrorists and operators");
        HideAllTerrorists();
        HideAllOperators();


        // switch karaoke back on
        if (s_Instance.m_DeactivateOnAwake)
        {
            Debug.Log("CutscenesManager: reactivating sequencers");
            // If nothing was stored, this logs an error and returns, leaving the characters hidden
            // and no cutscene playing.
            if (s_Instance.m_sequencersToReactivate != null  &&  s_Instance.m_sequencersToReactivate.Length > 0)
            {
                foreach (USSequencer curSequencer in s_Instance.m_sequencersToReactivate)
                {
                    if (curSequencer == null)
                    {
                        Debug.LogError("CutscenesManager: rogue null in the list of sequencers!");
                        continue;
                    }

                    Debug.Log($"CutsceneManager: reactivating sequencer {curSequencer}");
                    curSequencer.enabled = true;
                    curSequencer.gameObject.SetActive(true);
                }
            }
            else
            {
                Debug.LogError("CutscenesManager: no sequencers to reactivate!");
                return;
            }
        }


        // search our children for sequencers with accompanying cutsceneparts. the one with the name we want is played.
        Debug.Log($"CutscenesManager: {s_Instance.name}: running sequencers");
        // Searches the whole scene, not only this object's children.
        USSequencer[] sequencers    = GameObject.FindObjectsOfType<USSequencer>();

        if (sequencers != null  &&  sequencers.Length > 0)
        {
            foreach (USSequencer curSequencer in sequencers)
            {
                Debug.Log($"CutscenesManager: {s_Instance.name}: running sequencer: {curSequencer}");

                CCutscene currCutscenePart = curSequencer.GetComponent<CCutscene>();
                if (!currCutscenePart && (currCutscenePart == null))
                {
                    Debug.LogError($"CutscenesManager: {s_Instance.name}: no active cutscenes in sequencer!");
                    continue;
                }

                // The first sequencer whose CCutscene internal name equals name is played. If none
                // matches, nothing plays and no error is logged.
                if (currCutscenePart && (currCutscenePart.GetInternalName() == name))
                {
                    Debug.Log($"CutscenesManager: running cutscene part {currCutscenePart} with sequencer {curSequencer}");
                    s_Instance.m_CutsceneModeActive = true;
                    s_Instance.PlayCutscene(curSequencer);
                    break;
                }
            }
        }
        else
        {
            Debug.LogError($"CutscenesManager.StartCutscene(): {s_Instance.name}: no cutscene sequencers, you lose!");
            GameShouter.Say($"{CText.GetText("ERROR")} (E_MISSING_CUTSCENE)");
        }

        Debug.Log($"CutscenesManager.StartCutscene(): {s_Instance.name}: done, for good or for evil");
    }


    /// <summary>
    /// m_CurrentCutscene is set before anything calls into it, and Update uses it to allow
    /// skipping. The cutscene's time-stamp texts use index 1, the regular set rather than the
    /// level-start set.
    /// </summary>
    void PlayCutscene(USSequencer sequence)
    {
        if (CLevelInit.IsPlayableLvl())
            CLevelInit.EnableSkybox(true);

        s_Instance.m_PriorSoundVolume = AudioListener.volume;
        // With game sounds disabled, the listener is muted for the cutscene; EndCutsceneCor
        // restores the saved value.
        if (!CGameSounds.AreSoundsEnabled())
            AudioListener.volume = 0;

        gameObject.SetActive(true);
        CMusic.SetMusicState(false);


        m_CurrentCutscene = sequence.gameObject.GetComponent<CCutscene>();
        m_CurrentSequencer = sequence;


        // play audiotrack
        m_CurrentCutscene.PlayAudioTracks();


        // show info about scene in HUD
        m_CurrentCutscene.ShowTimeStampTexts(1);


        // play cutscene texts
        m_CurrentCutscene.ShowCutsceneTexts();


        // ensure no FoW so the movie is not covered by black area
        ClearFoW();


        // these get taken care of with cutscenes, otherwise they disappear randomly, when titles are updated
        m_FloatCamGO    = GameObject.Find("_GUIFloatNames/GUIFNamesCamera");
        m_HUDCamGO      = GameObject.Find("_GUIHUD/GUICamera");


        // hide the APs, op icons and such
        HideOpEffects();


        // really start playing
        sequence.Play();


        // && start removing effects on used cameras
        if (!Registry.RestoreBool("DefaultPlayer_Prefs_EnhGFXEnabled", CTools.IsDeviceGoodForEnhGFX())  ||  (Application.platform == RuntimePlatform.PS3))
        {
            // Post effects are stripped only when enhanced graphics are off in the saved
            // preference (defaulting to the device check) or the platform is PS3.
            m_CurrentCutscene.StartCoroutine(m_CurrentCutscene.RemoveCameraEffects());
        }


        // load shaders etc., huge parts of animations and levels are not used in cutscenes and we don't want them lagging cutscenes
        if (m_CurrentCutscene.m_PreCacheCamera)
            StartCoroutine(InitPreCacheCamera(m_CurrentCutscene.m_PreCacheCamera));
    }


    /// <summary>
    /// Forces each operator's ring to hidden and hides its walk range.
    /// </summary>
    void HideOpEffects()
    {
        // characters with HUD effects
        List<CCharacter> operators = CCharacterManager.GetOperatorsList();
        foreach (CCharacter op in operators)
        {
            op.GetCharRing().ForceRingType( CCharRing.ECharRingType.HIDDEN );
            op.GetCharRing().Refresh(false, false);
            CCharWalkRange.Hide(op);
        }
    }


    /// <summary>
    /// Refreshes each operator's ring and shows its walk range again.
    /// </summary>
    void ShowOpEffects()
    {
        // characters with HUD effects
        List<CCharacter> operators = CCharacterManager.GetOperatorsList();
        foreach (CCharacter op in operators)
        {
            op.GetCharRing().Refresh(true, false);
            CCharWalkRange.Show(op);
        }
    }


    /// <summary>
    /// Restores the volume and clears the overlay texts, then branches. A scene named in
    /// m_LoadSpecLvlOnEnd wins; otherwise campaign and level indices go through Scene_Loader. Both
    /// load paths return before the sequencer stops, cutscene mode is cleared or end events run.
    /// </summary>
    IEnumerator EndCutsceneCor()
    {
        if (CLevelInit.IsPlayableLvl())
            CLevelInit.EnableSkybox(true);

        AudioListener.volume = s_Instance.m_PriorSoundVolume;

        gameObject.SetActive(false);

        int lvlToLoad    = 0;
        int campToLoad   = 0;

        CGUISequenceOverlay.EnableSolidBcgCamera(true);
        CGUISequenceOverlay.HideAllTextsInstantly();

        m_CurrentCutscene.StopAudioTracks();

        if (!string.IsNullOrEmpty(m_CurrentCutscene.m_LoadSpecLvlOnEnd))
        {
            // The default suffix is appended only if a scene with that full name can be loaded;
            // otherwise the plain name is used.
            string suffix = CTools.DefaultSceneSuffix();
            if (!Application.CanStreamedLevelBeLoaded(m_CurrentCutscene.m_LoadSpecLvlOnEnd + suffix))
                suffix = string.Empty;

            CLoaderScene.LoadLevel(m_CurrentCutscene.m_LoadSpecLvlOnEnd + suffix);
            yield break;
        }


        if (m_CurrentCutscene.LoadsLevelOnEnd(out campToLoad, out lvlToLoad))
        {
            CTransLevelData.SetLevelToLoadIdx(campToLoad, lvlToLoad);

            CLoaderScene.LoadLevel("Scene_Loader");    // the first cutscene will be loaded from the Scene_Loader
            yield break;
        }


        // null check might be overkill, but there was a warning in the console
        if (!m_CurrentSequencer)
        {
            Debug.Log("Problem in CCutscenesManager - calling EndCutscene with null instance or sequencer");
            yield break;
        }

        m_CurrentSequencer.Stop();
        m_CurrentSequencer = null;


        // show up gui overlays again
        if (m_FloatCamGO)
            m_FloatCamGO.SetActive(true);

        // The GUI camera objects come back with their Camera components disabled, and those
        // components are enabled only after the strategy camera's object is active again.
        if (m_HUDCamGO)
        {
            m_HUDCamGO.SetActive(true);
            m_HUDCamGO.GetComponent<Camera>().enabled = false;
        }
        if (m_FloatCamGO)
            m_FloatCamGO.GetComponent<Camera>().enabled = false;


        // enable VFX cameras
        if (CCameraManager.GetStrategyCamera())
            CCameraManager.GetStrategyCamera().GetCameraComponent().gameObject.SetActive(true);

        if (m_FloatCamGO)
            m_FloatCamGO.GetComponent<Camera>().enabled = true;

        if (m_HUDCamGO)
            m_HUDCamGO.GetComponent<Camera>().enabled = true;


        // back to normal gameplay stuff
        m_CutsceneModeActive        = false;

        // Cutscene mode is already false when the end events run below, so code they trigger sees
        // IsCutsceneModeActive return false.
        CGUISequenceOverlay.CutsceneEnded();

        CInput.IgnoreCurrentTouch();


        // && run any events from sequence
        m_CurrentCutscene.RunEndEvents();


        m_CurrentCutscene = null;

        ShowOpEffects();
    }


    /// <summary>
    /// Does nothing when no instance exists.
    /// </summary>
    public static void EndCutscene()
    {
        if (s_Instance)
            s_Instance.StartCoroutine(s_Instance.EndCutsceneCor());
    }
    
    
    private static void HideAllOperators()
    {
        // FindObjectsOfType returns only active objects, so characters that are already inactive
        // are left out.
        CCharacter[] characters = GameObject.FindObjectsOfType( typeof(CCharacter) ) as CCharacter[];
        foreach (CCharacter curChar in characters)
        {
            if (curChar.GetCharType() == ECharType.OPERATOR)
            {
                curChar.SetCharacterVisualMode(ECharVisualMode.INVISIBLE, false);
                CCharWalkRange.Hide(curChar);
            }
        }
    }


    /// <summary>
    /// Terrorists are deactivated as whole objects, while operators are only made invisible.
    /// </summary>
    private static void HideAllTerrorists()
    {
        CCharacter[] characters = GameObject.FindObjectsOfType( typeof(CCharacter) ) as CCharacter[];
        foreach (CCharacter curChar in characters)
        {
            if (curChar.GetCharType() == ECharType.TERRORIST)
                curChar.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Falls back to a scene search when the FOWSystem singleton is not set, then disables the
    /// component it found.
    /// </summary>
    private void ClearFoW()
    {
        FOWSystem fow = FOWSystem.instance;
        if (fow == null)
            fow = FindObjectOfType( typeof(FOWSystem) ) as FOWSystem;
        if (fow)
            fow.enabled = false;
    }


    /// <summary>
    /// Forwards to the current cutscene, which adjusts only its first audio source; a cutscene must
    /// be current.
    /// </summary>
    public static void SyncAudio(float audioTime)
    {
        s_Instance.m_CurrentCutscene.SyncAudio(audioTime);
    }
}
