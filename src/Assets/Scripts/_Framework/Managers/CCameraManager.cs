/*
 * Central static facade for the level's cameras. Awake registers the instance and removes the
 * scene's default camera; on playable levels it also spawns the strategy camera that most static
 * methods forward to. Game cameras are created per parent object and kept in a dictionary, and
 * SetActCamera leaves only the chosen one enabled. Action cameras are either switched to directly
 * or blended into through the strategy camera, and a coroutine works through a queue of enemies to
 * focus on in turn. All state is static, so Awake must have run before these calls;
 * ResetStaticVars clears the per-level part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ---------------------------------------------------------------------------
// CCameraManager
// Controls behaviour-, Effectsettings, Actioncameras of the level intro
// ---------------------------------------------------------------------------
public class CCameraManager : MonoBehaviour {
    /// <summary>
    /// Used twice: as the range limit in CheckCameraRange and, in GetCameraHit, as the 45-degree
    /// width of each direction sector.
    /// </summary>
    public const float MAX_CAMERA_RANGE = 45.0f;
    /// <summary>
    /// Squared limit (2025), so CheckCameraRange can compare against sqrMagnitude without a square
    /// root.
    /// </summary>
    private const float MAX_CAMERA_RANGE_SQR = 45 * 45;

    // How often action cameras are shown (options menu; saved by name in the registry)
    public enum EActionCamProb { HIGH, LOW, NEVER }

    /// <summary>
    /// Enemies waiting for CamFocusListCoroutine. AddCharToFocusOn rejects duplicates, and the
    /// coroutine dequeues one per pass.
    /// </summary>
    private Queue<CCharacter> m_CharToFocusOnList = new Queue<CCharacter>();

    private static CCameraStrategy s_CameraStrategy = null;
    private static CCharActionCameras s_LastActionCameras = null;
    private static Camera s_LastSwitchedActionCamera = null;

    /// <summary>
    /// Items updated in LateUpdate, after the frame's regular updates; each item is held at most
    /// once.
    /// </summary>
    private static List<IOnDemandUpdate> m_UpdateAfter = new List<IOnDemandUpdate>();
    private static bool s_CamVertRotEnabled = true; // enabled by default
    /// <summary>
    /// Restored from the registry in Awake, unlike s_CamVertRotEnabled, which Awake always sets to
    /// true.
    /// </summary>
    private static bool s_TempCamVertRotEnabled = true; // enabled by default
	public static bool s_CameraStrategySmoothRotation = false; // smooth rotation
    /// <summary>
    /// Set by InterpolateToActionCamera when no camera fits or the strategy camera refuses; read
    /// through WasActionCameraInterpolationBroke.
    /// </summary>
    private static bool s_ActionCameraInterpolationBroke = false;
    private static CCameraGame s_CameraScript = null;
    /// <summary>
    /// Pivot component of the parent last passed to SetActCamera. The pivot and inherit methods
    /// below need it set.
    /// </summary>
    private static CCharCameraPivot s_ActCameraPivotScript = null;
    private static CCameraManager s_Instance = null;
    public static float s_CameraInitDistance = 0.5f;

    private static bool s_MapCameraActive = false;

    public static List<GameObject> s_ObjectsHiddenFromMapCam = new List<GameObject>();

    /// <summary>
    /// Keyed by the parent passed to CreateCamera. Add throws for a parent registered twice, and
    /// the indexer lookups in CheckCameraRange, UpdateCamera and SetActCamera throw for a parent
    /// never registered.
    /// </summary>
    private static Dictionary<GameObject, CCameraGame> s_CamerasDict = new Dictionary<GameObject, CCameraGame>();

    /// <summary>
    /// True while CamFocusListCoroutine runs; manual strategy moves check it to cancel the
    /// sequence.
    /// </summary>
    private static bool s_CamFocusListCorActive = false;

    private static bool s_CameraIsFocusing = false;

    /// <summary>
    /// Stays HIGH until LoadActionCameraProbabilitySetting reads the stored value, whose own
    /// default is LOW.
    /// </summary>
    private static EActionCamProb s_ActionCamProb = EActionCamProb.HIGH;

    // --------------------------------
    // methods for standard-manager-gameobjects
    // --------------------------------
    private void Awake() {
        // Set first, so static methods that use the instance work as soon as this object is awake.
        s_Instance = this;
        // destroy mainCamera
        GameObject mainCam = GameObject.Find("Main Camera");
        if (mainCam) GameObject.Destroy(mainCam);

        // Vertical rotation is switched on again at every load; only the temporary flag comes from
        // the registry, defaulting to true.
        s_CamVertRotEnabled = true;
        s_TempCamVertRotEnabled = Registry.RestoreBool("DefaultPlayer_Prefs_TempVertCamRotEnabled", true);

        // Only playable levels get a strategy camera. The level's own special camera wins if
        // CLevelInit sets one; otherwise the PC or the default prefab is chosen by platform.
        if (CLevelInit.IsPlayableLvl()) {
            GameObject strategyCam = null;
            GameObject generalManager = GameObject.Find("_GeneralManager");
            GameObject levelSpecificCam = null;

            if (generalManager) {
                levelSpecificCam = generalManager.GetComponent<CLevelInit>().m_SpecialStrategyCam;
            }

            if (levelSpecificCam) {
                strategyCam = GameObject.Instantiate(levelSpecificCam) as GameObject;
            } else if (CTools.PlayedOnComputer()) {
                strategyCam = GameObject.Instantiate(Resources.Load("Prefabs/Cameras/CameraStrategy_PC")) as GameObject;
            } else {
                strategyCam = GameObject.Instantiate(Resources.Load("Prefabs/Cameras/CameraStrategy")) as GameObject;
            }

            strategyCam.name = "_StrategyCamera";
            s_CameraStrategy = strategyCam.GetComponent<CCameraStrategy>();
        }
    }

    /// <summary>
    /// Clears per-level state only. s_CameraStrategy, the action camera fields and s_ActionCamProb
    /// keep their values.
    /// </summary>
    public static void ResetStaticVars() {
        s_Instance = null;
        s_CamerasDict.Clear();
        s_CameraScript = null;
        s_ActCameraPivotScript = null;
        s_MapCameraActive = false;
        s_CamFocusListCorActive = false;
        s_CameraIsFocusing = false;
        m_UpdateAfter.Clear();
        s_ObjectsHiddenFromMapCam.Clear();
    }
    /// <summary>
    /// LateUpdate runs after every Update of the frame, so registered items update after the
    /// objects that move them.
    /// </summary>
    private void LateUpdate() {
        UpdateAfter();
    }
    // --------------------------------
    // Updates for characters overrun by their parent node
    // --------------------------------
    public static void AddUpdateAfter(IOnDemandUpdate item) {
        // The Contains check keeps each item once, so it is not updated twice in a frame.
        if (!m_UpdateAfter.Contains(item))
            m_UpdateAfter.Add(item);
    }
    public static void RemoveUpdateAfter(IOnDemandUpdate item) {
        m_UpdateAfter.Remove(item);
    }
    private static void UpdateAfter() {
        // UpdateOnDemand must not add or remove items here, since changing a List during foreach
        // throws.
        foreach (IOnDemandUpdate item in m_UpdateAfter) {
            item.UpdateOnDemand();
        }
    }

    // --------------------------------
    // Methoden fuer die Kameras der eigenstaendigen Szenen
    // --------------------------------
    public static void AddPostProcess(GameObject go) {
    }

    /// <summary>
    /// The clone starts with its camera and AudioListener disabled, so it shows and hears nothing
    /// until SetActCamera picks its parent.
    /// </summary>
    public static CCameraGame CreateCamera(GameObject parent) {
        GameObject cameraClone = GameObject.Instantiate(Resources.Load("Prefabs/Cameras/GameCamera")) as GameObject;
        CCameraGame staats_camera_script = cameraClone.GetComponent<CCameraGame>();
        staats_camera_script.SetParent(parent);
        staats_camera_script.GetCamera().enabled = false;
        cameraClone.GetComponent<AudioListener>().enabled = false;
        AddPostProcess(cameraClone);
        s_CamerasDict.Add(parent, staats_camera_script);
        return staats_camera_script;
    }

    //--------------------------------
    // prueft ob die Entfernung zwischen Kamera und Player kleiner ist als MAX_CAMERA_RANGE, gibt bool
    //--------------------------------
    public static bool CheckCameraRange(GameObject parent) {
        // Measures from the active camera to the parent's camera, which is refreshed first.
        // Example: 30 units apart gives 900 <= 2025, so a 0.15-radius sphere cast of length 30
        // runs on the line-of-sight layer, and any hit means false. At 50 units the value is 2500
        // and the result is false without a cast. With no active camera it is false.
        if (s_CameraScript) {
            CCameraGame player_camera_script = s_CamerasDict[parent];
            player_camera_script.UpdatePosition();
            Vector3 own_pos = s_CameraScript.GetPosition();
            Vector3 player_pos = player_camera_script.GetPosition();
            // Entfernungsberechnung
            Vector3 diff = player_pos - own_pos;
            float dist = diff.sqrMagnitude;
            if (dist <= MAX_CAMERA_RANGE_SQR) {
                RaycastHit hit;
                if (!CTools.SphereCast(own_pos, 0.15f, diff, out hit, Mathf.Sqrt(dist), CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_CAMERA_LINEOFSIGHT)))
                    return true;
                else
                    return false;
            } else
                return false;
        } else
            return false;
    }

    //--------------------------------
    // aktualisiert die Camera wenn etwas anderes auslöst, eigentlich eine Art interner RSS-Feed
    //--------------------------------
    public static void UpdateCamera(GameObject parent) {
        if (s_CameraScript) {
            CCameraGame player_camera_script = s_CamerasDict[parent];
            // Copies state from the active camera into the parent's camera; nothing happens before
            // the first SetActCamera.
            player_camera_script.UpdateFrom(s_CameraScript);
        }
    }

    //--------------------------------
    // Setzt die aktive Kamera, die ihren eigenen Kameratemplate verwendet
    //--------------------------------
    public static void SetActCamera(GameObject parent, bool instant) {
        // The outgoing camera drops its active collisions and desaturation before the switch.
        CCameraGame old_cam = null;
        if (s_CameraScript) {
            s_CameraScript.ReleaseActiveCollisions();
            s_CameraScript.EnableDesaturation(false);
            old_cam = s_CameraScript;
        }
        s_CameraScript = s_CamerasDict[parent];

        // Every registered camera and listener is turned off and then only the new one is turned
        // back on, so at most one AudioListener is active.
        foreach (KeyValuePair<GameObject, CCameraGame> value in s_CamerasDict) {
            value.Value.GetCamera().enabled = false;
            value.Value.GetComponent<AudioListener>().enabled = false;
        }
        GameObject cam = s_CameraScript.gameObject;
        s_CameraScript.GetCamera().enabled = true;
        cam.GetComponent<AudioListener>().enabled = true;
        CGUIGame.ResetCamera();

        s_ActCameraPivotScript = parent.gameObject.GetComponent<CCharCameraPivot>();

        // Coming from another camera, the view blends from it unless instant is set. Otherwise the
        // initial position and rotation are applied, but only the first time for that camera. The
        // pivot is then refreshed for the new parent.
        if (old_cam && !instant) {
            s_CameraScript.InterpolateFrom(old_cam);
        } else if (!s_CameraScript.InitCamPosAndRotSet()) {
            s_CameraScript.SetInitCamPosAndRot();
        }
        UpdatePivot();
    }

    //--------------------------------
    // Verschiebt die Kameraposition entsprechend der Envelope
    //--------------------------------
    public static void ShiftActCameraByEnvelope(CCoverEnvelope coverEnv) {
        // A null envelope or one that is not a corner resets the pivot shift to 0. Left corner
        // stands shift to side -1 and right corner stands to +1, both toward the envelope's back
        // (-forward).
        if (coverEnv == null) {
            s_ActCameraPivotScript.ShiftPivot(0, Vector3.zero);
        } else if (coverEnv.GetEnvelopeType() == ECoverEnvelopeType.CET_LEFTCORNER_STAND) {
            s_ActCameraPivotScript.ShiftPivot(-1, -coverEnv.transform.forward);
        } else if (coverEnv.GetEnvelopeType() == ECoverEnvelopeType.CET_RIGHTCORNER_STAND) {
            s_ActCameraPivotScript.ShiftPivot(1, -coverEnv.transform.forward);
        } else {
            s_ActCameraPivotScript.ShiftPivot(0, Vector3.zero);
        }
    }

    /// <summary>
    /// adds a char to the enemies which the camera shall focus in their order
    /// </summary>
    public static void AddCharToFocusOn(CCharacter character) {
        // Duplicates are ignored. The coroutine starts only when the queue goes from empty to one
        // entry, because a running coroutine drains it. If the coroutine has already dequeued
        // everything but is still running, this add restarts it.
        if (s_Instance.m_CharToFocusOnList.Contains(character)) {
            return;
        }
        s_Instance.m_CharToFocusOnList.Enqueue(character);

        // nur wenn das die einzige character ist starten
        if (s_Instance.m_CharToFocusOnList.Count == 1) {
            s_Instance.StartCamFocusListCoroutine();
        }
    }

    /// <summary>
    /// stoppt die Coroutine die zu charakteren in der Liste schaut etc
    /// </summary>
    public static void StopCamFocusListCor() {
        // Also empties the queue, so pending enemies are dropped; StopCameraFocusing does the
        // same.
        s_Instance.StopCamFocusListCoroutine();
        s_Instance.m_CharToFocusOnList.Clear();
    }

    private void StopCamFocusListCoroutine() {
        SetCameraIsFocusing(false);
        // Stopping by name matches the string form of StartCoroutine in
        // StartCamFocusListCoroutine, so both must keep using the name.
        StopCoroutine("CamFocusListCoroutine");
        s_CamFocusListCorActive = false;
    }

    private void StartCamFocusListCoroutine() {
        // Stopping first keeps at most one focus coroutine running.
        StopCamFocusListCoroutine();
        StartCoroutine("CamFocusListCoroutine");
        s_CamFocusListCorActive = true;
    }

    /// <summary>
    /// Each pass waits for the strategy camera to stop and reveals the previously focused enemy for
    /// 2 s in a separate coroutine. It then dequeues the next enemy and centres on it only if the
    /// active character can see it. Once the queue is empty it waits 2 s and centres back on the
    /// active character.
    /// </summary>
    private IEnumerator CamFocusListCoroutine() {
        SetCameraIsFocusing(true);

        CCharacter focus_char = null;

        // wait till first camera move is done
        while (s_CameraStrategy.IsMoving()) {
            yield return new WaitForSeconds(0.1f);
        }

        while (true) {
            while (s_CameraStrategy.IsMoving()) {
                yield return new WaitForSeconds(0.1f);
            }

            // unspot
            if (focus_char != null) {
                // The reveal starts only after the camera has arrived on that enemy, and it runs
                // alongside the next camera move.
                StartCoroutine(RevealSpottedEnemy(focus_char));
                yield return new WaitForSeconds(2.0f / 10.0f);
            }

            // no more chars in list
            if (m_CharToFocusOnList.Count == 0) {
                break;
            }

            focus_char = m_CharToFocusOnList.Dequeue();

            // make sure the chosen char is visible, otherwise choose the next one
            if (CCharacterManager.GetActiveChar().GetAIComponent().GetSenses().CanSeeEnemy(focus_char)) {
                // start camera move
                s_CameraStrategy.CenterTo(focus_char.transform.position, false);
                yield return new WaitForSeconds(1.0f / 10.0f);
            } else {
                // Cleared so an enemy that cannot be seen is not revealed on the next pass.
                focus_char = null;
            }
        }

        yield return new WaitForSeconds(2);
        s_CameraStrategy.CenterTo(CCharacterManager.GetActiveCharGO().transform.position, false);
        // Flags are cleared before the turn-mode wait below, so IsCamFocusingOnListedEnms already
        // reports false during it.
        s_CamFocusListCorActive = false;
        SetCameraIsFocusing(false);

        if (CTurnManager.IsTurnModeActive()) {
            // Waits in 0.1 s steps for the camera to stop, capped at 100 steps (about 10 s), then
            // turns interrupt mode off either way.
            int loopCounter = 0;
            do {
                yield return new WaitForSeconds(1.0f / 10.0f);
                loopCounter++;
            } while (s_CameraStrategy.IsMoving() && loopCounter < 100);
            CTurnManager.EnableInterruptMode(false);
        }
    }


    private IEnumerator RevealSpottedEnemy(CCharacter chr) {
        chr.GetSelectionRevealer().isActive = true;

        yield return new WaitForSeconds(2.0f);

        chr.GetSelectionRevealer().isActive = false;
    }


    public static Camera GetMapCamera() {
        return CCameraMap.GetCamera();
    }

    public static void SetMapCameraClearFlags(CameraClearFlags flags) {
        // Needs a map camera instance, since CCameraMap.GetCamera returns null without one.
        CCameraMap.GetCamera().clearFlags = flags;
    }

    /// <summary>
    /// With true it fades to black over 0.3 s, shows the datapad and closes the in-game menu. With
    /// false it fades back over 0.5 s, hides the datapad and reopens the menu unless the datapad
    /// was active at level start.
    /// </summary>
    private void EnableMapCameraCor(bool state) {
        if (state) {
            CCameraFade.FadeToBlack(0.3f);
        } else {
            CCameraFade.FadeFromBlack(0.5f);
        }
        CGUIDatapad.ToggleGUI(state);

        if (state)
            CGUIIngameMenu.CloseIngameMenu(false);
        else if (!CGUIDatapad.GetIsActivatedAtLvlStart())
            CGUIIngameMenu.OpenIngameMenu(false);
    }

    /// <summary>
    /// True deactivates every non-null particle system object from CObjectList and records it.
    /// False reactivates only the recorded objects and then clears the list.
    /// </summary>
    public static void HideMapCamIgnoredObjects(bool state) {
        if (state) {
            ParticleSystem[] particle_systems = CObjectList.GetParticleSystems();
            foreach (ParticleSystem system in particle_systems) {
                if (system) {
                    s_ObjectsHiddenFromMapCam.Add(system.gameObject);
                    system.gameObject.SetActive(false);
                }
            }
        } else {
            foreach (GameObject effect in s_ObjectsHiddenFromMapCam) {
                effect.SetActive(true);
            }
            s_ObjectsHiddenFromMapCam.Clear();
        }
    }

    /// <summary>
    /// Objects dropped from the list stay inactive when HideMapCamIgnoredObjects(false) restores
    /// the rest.
    /// </summary>
    public static void RemoveFromObjectHiddeFromMapCamList(GameObject go) {
        if (s_ObjectsHiddenFromMapCam.Contains(go)) {
            s_ObjectsHiddenFromMapCam.Remove(go);
        }
    }

    public static void SetActiveCamDesaturation(bool state) {
        s_CameraScript.EnableDesaturation(state);
    }

    /// <summary>
    /// Returns the strategy camera's object, not the game camera held in s_CameraScript that
    /// GetActCameraScript returns.
    /// </summary>
    public static GameObject GetActCamera() {
        return GetStrategyCamera().gameObject;
    }
    public static CCameraGame GetActCameraScript() {
        return s_CameraScript;
    }

    /// <summary>
    /// Pinch input zooms by 10 times its delta without crop, even while the map is up. The strategy
    /// camera's own pinch hooks run only while the map camera is inactive.
    /// </summary>
    public static void StrategyCameraPinch(float pinch_delta) {
        ZoomStrategyCamera(10 * pinch_delta, false);
        if (!s_MapCameraActive)
            s_CameraStrategy.Pinch();
    }

    public static void StrategyCameraPinchRelease() {
        if (!s_MapCameraActive)
            s_CameraStrategy.PinchRelease();
    }

    /// <summary>
    /// This method and the distance, rotation, predefined-position and pivot wrappers below forward
    /// to the active game camera or its pivot, so SetActCamera must have run first.
    /// </summary>
    public static void SetActCameraDistanceInst(float distance) {
        s_CameraScript.SetDistance(distance, true);
    }
    public static void AddActCameraDistance(float distance) {
        s_CameraScript.AddDistance(distance);
    }

    public static float RotateActCamera(Vector2 v) {
        float dif = s_CameraScript.Rotate(v);
        return dif;
    }

    public static void DragReleased() {
    }

    public static void ToggleCamVertRotEnabled() {
    }
    public static bool IsCamVertRotEnabled() {
        return s_CamVertRotEnabled;
    }
    public static void ToggleTempCamVertRotEnabled() {
    }
    public static bool IsTempCamVertRotEnabled() {
        return s_TempCamVertRotEnabled;
    }

    public static void CycleActCameraPredefPos() {
        s_CameraScript.CycleCamPredefPos();
    }
    public static void SetActCameraPredefPos(ECamPredefPosition predef_pos, bool instant = false) {
        s_CameraScript.SetCamPredefPos(predef_pos, instant);
    }
    public static ECamPredefPosition GetActCameraPredefPos() {
        return s_CameraScript.GetCamPredefPos();
    }

    public static Quaternion GetActCameraPivotRot() {
        return s_CameraScript.GetPivotRotation();
    }

    public static void UpdatePivot() {
        s_ActCameraPivotScript.UpdateOnDemand();
    }
    public static void InheritParentRotation(bool state) {
        s_ActCameraPivotScript.InheritParentRotation(state);
    }
    public static bool DoesInheritParentRotation() {
        return s_ActCameraPivotScript.DoesInheritParentRotation();
    }

    public static void InheritParentPosition(bool state) {
        s_ActCameraPivotScript.InheritParentPosition(state);
    }
    public static bool DoesInheritParentPosition() {
        return s_ActCameraPivotScript.DoesInheritParentPosition();
    }
    public static CCharCameraPivot GetActCameraPivotScript() {
        return s_ActCameraPivotScript;
    }

    /// <summary>
    /// On: a 30 fps target with vSyncCount 2, one frame every second vertical blank. Off: no vsync
    /// and targetFrameRate -1, the platform default. The choice is saved to the registry.
    /// </summary>
    public static void SetFPSLimit(bool state) {
        if (state) {
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 2;
        } else {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = -1;
        }
        Registry.StoreBool("DefaultPlayer_Prefs_FPSLimit", state);
    }

    public static bool IsMapCameraActive() {
        return s_MapCameraActive;
    }

    public static void SetMapCameraActive(bool enable) {
        s_MapCameraActive = enable;
    }

    /**
     * Retrurn where the target is according to the current camera position.
     * 
     * @param    shootingPos    position of the target that we want to check
     * @return ECameraHitPosition
     */
    public static ECameraHitPosition GetCameraHit(Vector3 shootingPos) {
        GameObject actCam;
        int moveRot = 0;
        int direction = 1;

        /// get the position and rotation of the camera
        /// get the position of the target that we want to check
        actCam = GetActCamera();
        Vector3 camPos = actCam.transform.position;
        Vector3 camFWD = actCam.transform.forward;

        Vector2 targetPosXZPlane = new Vector2(shootingPos.x, shootingPos.z);
        Vector2 camPosXZPlane = new Vector2(camPos.x, camPos.z);
        Vector2 camFWDXZPlane = new Vector2(camFWD.x, camFWD.z);

        /// project all of these vectors into the XZ plane
        /// calculate the dot and cross product so we can know the angle (alpha) between the forward vector of 
        /// the camera and the vector that connect the position of the camera with the shooting position
        Vector2 vec1 = camFWDXZPlane.normalized;
        // If the target shares the camera's x and z, this vector is zero, the perpendicular dot
        // below is 0, and the result is TOP.
        Vector2 vec2 = (targetPosXZPlane - camPosXZPlane).normalized;

        // cross product
        float perpDot = (vec1.x * vec2.y) - (vec2.x * vec1.y);
        // A positive value means the target lies to the camera's left as seen from above, which
        // flips the offset direction.
        if (perpDot == 0) {
            // directly at the top or bottom
            return ECameraHitPosition.TOP;
        } else if (perpDot > 0) {
            // normally clockwise is a negative angle, but since Unity provide only the absolute value
            // then we do all of our calculations based on a value of the angle that is a multiplication
            // the actual angle and -1
            // i.e. (-90%90) == (270%90), but with multiplying with 1 or -1, then we can reflect that at the end
            direction = -1;
        }
        /// angle between the two vectors
        float alpha = Vector2.Angle(vec1, vec2) - 22.5f;

        // Example: 10 degrees gives alpha -12.5 and offset 0. 100 degrees on the left gives
        // floor(77.5/45)+1 = 2 and direction -1, so (-2+8)%8 = 6; on the right the offset is 2.
        if (alpha < 0) {
            moveRot = 0;
        } else {
            moveRot = Mathf.FloorToInt(alpha / MAX_CAMERA_RANGE) + 1;
        }
        ECameraHitPosition camHP = ECameraHitPosition.CENTER + ((direction * moveRot + 8) % 8);
        return camHP;
    }
    /**
     * checks if the camera is actually focusing an enemy
     * 
     * @return true if the cam is focusing the list of enemies.
     */
    public static bool IsCamFocusingOnListedEnms() {
        return s_CamFocusListCorActive;
    }

    #region StrategyCamera
    /// <summary>
    /// With setPos false the strategy camera keeps its current pivot.
    /// </summary>
    public static void ActivateStrategyCamera(bool setPos, Vector3 startPos) {
        if (setPos)
            s_CameraStrategy.SetPivotPosition(startPos);
        s_CameraStrategy.SetEnabled(true);
    }

    public static CCameraStrategy GetStrategyCamera() {
        return s_CameraStrategy;
    }

    public static Camera GetStrategyCamCamComp() {
        return s_CameraStrategy.GetCameraComponent();
    }

    public static Vector3 GetStrategyCamPos() {
        return s_CameraStrategy.GetCameraPos();
    }

    public static Quaternion GetStrategyCamRot() {
        return s_CameraStrategy.GetCameraRot();
    }

    /// <summary>
    /// A manual drag cancels any focus sequence and unlinks the pivot before moving.
    /// </summary>
    public static void MoveStrategyCamera(Vector2 delta) {
        if (s_CamFocusListCorActive) {
            StopCamFocusListCor();
        }
        s_CameraStrategy.LinkPivotTo(null);
        s_CameraStrategy.MoveV2(delta);
    }
    /**
     * 
     * @param direction: only the x and y are used
     */
    public static void MoveStrategyCameraCorralled(Vector2 direction, float distance) {
        //stop the cam focus if it's already doing it
        if (s_CamFocusListCorActive) {
            StopCamFocusListCor();
        }
        s_CameraStrategy.LinkPivotTo(null);
        CCharacter currentChar = CCharacterManager.GetActiveChar();
        if (CGUIEnemyPanel.IsPanelVisible()) {
            currentChar = CGUIEnemyPanel.GetSelectedEnemy();
        }
        if (currentChar != null) {
            CCameraStrategy cam = GetStrategyCamera();
            Vector3 prevPos = cam.GetPivotPosition();
            Vector3 newPos = cam.GetCameraComponent().transform.TransformDirection(new Vector3(direction.x, 0, direction.y));
            newPos.y = 0;
            newPos = prevPos + (newPos * distance);
            cam.SetPivotPosition(newPos);
        }
    }
    /**
     * move the camera to another char that cannot belong to the our camera list for highlight
     */
    public static void MoveStrategyCamera(Vector3 targetPos) {
        CInput.ResetDynamicDrag();
        s_CameraStrategy.Move(targetPos, false);
    }

    public static void FreeRotateStrategyCamera(Vector2 touchDelta) {
        s_CameraStrategy.FreeRotate(touchDelta);
    }

    public static void RotateStrategyCamera(int dir) {
        s_CameraStrategy.Rotate(dir);
    }

    public static void ZoomStrategyCamera(float delta, bool withCrop) {
        CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
        s_CameraStrategy.AddZoom(delta, withCrop);
    }

    #endregion

    #region ActionCameras

    /// <summary>
    /// A camera is picked first, and the result is false if none fits. Random.value is compared
    /// with a threshold of 1.0, 0.3 or 0.0 by setting, times 2.5 for kills. A kill on HIGH gives
    /// 2.5 and always shows, a kill on LOW gives 0.75, and NEVER stays 0 so nothing shows.
    /// </summary>
    public static bool ShouldShowActionCam(CCharacter chr, Vector3 targetPos, EActionCameraType actionCameraType, ECharType attackerCharType, string param, bool doesKill) {
        CCharActionCameras camHandling = chr.GetActionGamerasComponent();
        Camera actionCam = camHandling.ChooseCameraByActionType(actionCameraType, targetPos, param);

        if (actionCam == null) {
            return false;
        }

        float threshold = 1.0f;
        switch (GetActionCamProb()) {
            case EActionCamProb.HIGH: threshold = 1.0f; break;
            case EActionCamProb.LOW: threshold = 0.3f; break;
            case EActionCamProb.NEVER: threshold = 0.0f; break;
        }
        if (doesKill) {
            threshold *= 2.5f;
        }

        if (UnityEngine.Random.value < threshold) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tracks only cameras set by SwitchToActionCamera; the interpolated path is reported by the
    /// strategy camera's IsInActionCamera.
    /// </summary>
    public static bool IsInActionCamera() {
        return s_LastSwitchedActionCamera != null;
    }

    public static CMoveSmoother GetLastActionCameraSmoother() {
        if (s_LastSwitchedActionCamera == null)
            return null;
        CMoveSmoother smoother = s_LastSwitchedActionCamera.GetComponent<CMoveSmoother>();
        return smoother;
    }

    /// <summary>
    /// Must run through StartCoroutine; the switch happens after waitTime seconds.
    /// </summary>
    public static IEnumerator SwitchToActionCameraWithWait(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        SwitchToActionCamera(chr, actionCameraType, targetPos, param);
    }

    public static void SwitchToActionCamera(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param) {

        if (s_LastSwitchedActionCamera != null) {
            // Don't mess with the strategy camera
            SwitchBackFromActionCamera();
        }

        s_LastSwitchedActionCamera = chr.GetActionGamerasComponent().ChooseCameraByActionType(actionCameraType, targetPos, param);

        GetStrategyCamera().gameObject.SetActive(false);

        // RUN cameras also need their parent object active.
        if (actionCameraType == EActionCameraType.RUN) {
            s_LastSwitchedActionCamera.transform.parent.gameObject.SetActive(true);
        }

        s_LastSwitchedActionCamera.gameObject.SetActive(true);
        s_LastSwitchedActionCamera.enabled = true;

        chr.ResetForcedVisMode();
    }

    /// <summary>
    /// Deinitialises the move smoother if there is one and hides the action camera. It then
    /// reactivates the strategy camera, refreshes its ghost camera and the floating names, and
    /// clears the field so IsInActionCamera turns false.
    /// </summary>
    public static void SwitchBackFromActionCamera() {
        if (s_LastSwitchedActionCamera == null)
            return;
        CMoveSmoother smoother = s_LastSwitchedActionCamera.GetComponent<CMoveSmoother>();
        if (smoother != null) {
            smoother.Deinit();
        }
        s_LastSwitchedActionCamera.gameObject.SetActive(false);
        s_LastSwitchedActionCamera.enabled = false;
        GetStrategyCamera().gameObject.SetActive(true);
        GetStrategyCamera().RefreshGhostCam();
        CCharFloatName.RefreshCam();
        s_LastSwitchedActionCamera = null;
    }

    public static bool WasActionCameraInterpolationBroke() {
        return s_ActionCameraInterpolationBroke;
    }

    /**
    * interpolate from current camera to the action camera
    */
    public static IEnumerator InterpolateToActionCamera(CCharacter chr, EActionCameraType actionCameraType, Vector3 targetPos, string param) {
        // The broken flag is reset for each attempt. DoF is turned off before the checks, so a
        // failed attempt leaves it off until InterpolateBackFromActionCamera turns it on again.
        // That method also deactivates the action camera holder activated here.
        s_ActionCameraInterpolationBroke = false;
        s_LastActionCameras = chr.GetActionGamerasComponent();
        s_LastActionCameras.gameObject.SetActive(true);
        Camera targetCamera = s_LastActionCameras.ChooseCameraByActionType(actionCameraType, targetPos, param);

        s_CameraStrategy.EnableDoF(false);

        if(!targetCamera) {
            s_ActionCameraInterpolationBroke = true;
            yield break;
        }

        if (!s_CameraStrategy.CanGoToActionCamera(targetCamera)) {
            s_ActionCameraInterpolationBroke = true;
            yield break;
        }

        // The blend runs on the manager as its own coroutine, and the caller resumes after a fixed
        // 0.4 s whether or not it has finished.
        s_Instance.StartCoroutine(s_CameraStrategy.InterpolateToActionCamera(targetCamera, targetPos));
        yield return new WaitForSeconds(0.4f);
    }

    /**
    * interpolate back from action camera to the strategy camera
    */
    public static IEnumerator InterpolateBackFromActionCamera() {
        s_CameraStrategy.EnableDoF(true);
        // Waits for the return blend only while the strategy camera is still in an action camera.
        if (s_CameraStrategy.IsInActionCamera()) {
            yield return s_Instance.StartCoroutine(s_CameraStrategy.InterpolateBackFromActionCamera());
        }
        if (s_LastActionCameras != null) {
            s_LastActionCameras.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enhanced graphics changes only the PC prefab and its object name; other platforms always get
    /// the plain MapCamera prefab.
    /// </summary>
    public static void CreateMapCamera() {
        // If Gfx_Settings_Enhanced is set to true:
        if (CLevelInit.IsEnhGFXModeEnabled()) {

            if (CTools.PlayedOnComputer()) {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCameraEnh_PC", "_Map Camera Enh", string.Empty);
            } else {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera", "_Map Camera", string.Empty);
            }
        } else {
            if (CTools.PlayedOnComputer()) {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera_PC", "_Map Camera", string.Empty);
            } else {
                CTools.CreateGOFromRes("Prefabs/LevelEssentials/MapCamera", "_Map Camera", string.Empty);
            }
        }
    }

    public static void SetCameraIsFocusing(bool enable) {
        s_CameraIsFocusing = enable;
    }

    public static void StopCameraFocusing() {
        s_Instance.StopCamFocusListCoroutine();
        s_Instance.m_CharToFocusOnList.Clear();
    }

    public static bool IsCameraFocusing() {
        return s_CameraIsFocusing;
    }


    #endregion

    public static EActionCamProb GetActionCamProb() {
        return s_ActionCamProb;
    }

    /// <summary>
    /// Cycles HIGH, LOW, NEVER and back to HIGH, then saves the enum name, which
    /// LoadActionCameraProbabilitySetting parses back.
    /// </summary>
    public static void ChangeActionCamProb() {
        switch (s_ActionCamProb) {
            case EActionCamProb.HIGH: s_ActionCamProb = EActionCamProb.LOW; break;
            case EActionCamProb.LOW: s_ActionCamProb = EActionCamProb.NEVER; break;
            case EActionCamProb.NEVER: s_ActionCamProb = EActionCamProb.HIGH; break;
        }
        Registry.StoreString("DefaultPlayer_Prefs_ActCamProb", s_ActionCamProb.ToString());

    }

    /// <summary>
    /// A missing key and an unrecognised string both fall back to LOW, the latter with a warning.
    /// </summary>
    public static void LoadActionCameraProbabilitySetting() {
        string probTextSetting = Registry.RestoreString("DefaultPlayer_Prefs_ActCamProb", "LOW");
        switch (probTextSetting) {
            case "LOW": s_ActionCamProb = EActionCamProb.LOW; break;
            case "NEVER": s_ActionCamProb = EActionCamProb.NEVER; break;
            case "HIGH": s_ActionCamProb = EActionCamProb.HIGH; break;
            default: Debug.LogWarning("Unrecognized value for registry key DefaultPlayer_Prefs_ActCamProb: " + probTextSetting); s_ActionCamProb = EActionCamProb.LOW; break;
        }
    }
}
