/*
 * Receives the touch, pinch, drag and button callbacks of IInputHandler once Start has registered
 * it with CInput, and routes them to camera, HUD, destination-ghost and level-tap code. Most
 * handlers first call ResetLastUserInputTime, which stamps the idle timer and swallows the event
 * if the idle fly-through camera was running. A gesture starts in Input_Touch_Touch, which
 * raycasts to learn whether the finger began on the active character or on another idle operator
 * with AP left. Input_Touch_Drag then shows and moves the destination ghost or pans the camera,
 * and the release handlers commit the ghost move or fall through to a level tap. Static flags
 * (button controls, gamepad use, drag-in-effect, back-press time) are shared and restored through
 * ResetStaticVars.
 */
using System;
using System.Collections;
using UnityEngine;

public class CControls : MonoBehaviour, IInputHandler
{
	// Globals
	public static bool s_ButtonControlsEnabled = true;

	// Members
	public bool m_DebugMe;

	// Constants
	const float ADJUSTROTATION_FACTOR = 0.007f;
	/// <summary>
	/// Screen-space offset added to the touch position wherever the destination ghost is placed;
	/// Start overwrites y from screen DPI and width.
	/// </summary>
	public static Vector2 s_DeviceDragDelta = new Vector2(0f, 25f);
	/// <summary>
	/// Real time of the last accepted back press; PressedBack drops presses less than 0.5 s after
	/// it.
	/// </summary>
	static float s_LastRealTimePressedBack = 0;

	// Fields
	static bool s_HasUsedGamePad = false,
				s_DraggingInEffect = false;
	/// <summary>
	/// Set by Input_Touch_Touch only when the touch lands on the active character during
	/// WAITING_FOR_PLR_ACTION; a following drag then shows the ghost instead of panning the camera.
	/// </summary>
	bool 		m_TouchStartedOverActiveChar,
				m_Dragging;
	/// <summary>
	/// Time.time of the latest input that passed through ResetLastUserInputTime, read by
	/// GetTimeSinceLastuserInput.
	/// </summary>
	static float s_LastUserInputTime;
	/// <summary>
	/// Idle operator with AP left that the current touch began on; the next qualifying drag makes
	/// it the active character, shows its ghost and clears this.
	/// </summary>
	GameObject 	m_NonActCharTapped;

	///////////////////
	// overrides from MonoBehaviour
	///////////////////
	void Awake()
	{
		// Adds MogaInput only when this object lacks one.
		if (!gameObject.GetComponent<MogaInput>())
			gameObject.AddComponent<MogaInput>();
		Debug.Log("CControls: awakened");
	}

	/// <summary>
	/// Statics outlive scene reloads, so these are reset by hand; the drag flag and last input time
	/// are left as they are.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_ButtonControlsEnabled = true;
		s_HasUsedGamePad = false;
		s_LastRealTimePressedBack = 0;
	}

	void Start()
	{
		Debug.Log("CControls: installing as input handler");
		// Registers this component as the receiver of the IInputHandler callbacks below.
		CInput.SetInputHandler(this);
		// Example: 320 dpi on a 1080 px wide screen gives y = 320 / 1080 * 400 ≈ 118.5 px.
		s_DeviceDragDelta.y = (((float) Screen.dpi)/((float) Screen.width)) * 400;
	}

	///////////////////
	// interface implementation for IInputHandler
	///////////////////

	// to avoid jumps in the camera, do not process dragging further until there's another touch event
	public void Input_Touch_DragReleased(Vector2 touch_pos)
	{
		// Cleared before the idle check, so the next drag call counts as a first drag even when
		// this release is swallowed.
		m_Dragging = false;
		if (!ResetLastUserInputTime())
			return;
		m_TouchStartedOverActiveChar = false;

		if (!CLevelInit.IsLevelReadyToRun())
			return;

		CCameraManager.DragReleased();

		CGUIHUD.FadeRotateCamButtons(false);

		// Reuses the release logic with was_dragging true, so spot selection and ghost moves are
		// still committed but no level tap fires at the drag's end point.
		Input_Touch_Release(touch_pos, string.Empty, true);
		
		s_DraggingInEffect = false;
	}

	public void Input_Touch_DragEndRaw ()
	{
		// Clears the flag 0.05 s later through a coroutine, so draggingInEffect stays true for a
		// short window after the raw drag end.
		StartCoroutine (SetEndDragFlag ());
	}

	IEnumerator SetEndDragFlag ()
	{
		yield return new WaitForSeconds (0.05f);
		s_DraggingInEffect = false;
	}

	public void Input_Touch_DoubleTap(Vector2 screen_touch_pos)
	{
		if (!ResetLastUserInputTime())
			return;
		
		CLevelTapSolver.ProcessLevelTap(screen_touch_pos);
	}

	/// <summary>
	/// Runs with no idle or GUI checks.
	/// </summary>
	public void Input_Touch_MultiTap()
	{
		CDebugStats.ToggleDebugStats();
	}

	public void Input_Touch_Pinch(float pinch_delta)
	{
		if (!ResetLastUserInputTime())
			return;
		
		// Pinch raises or lowers the map camera when it is active, otherwise it goes to the
		// strategy camera.
		if (CCameraManager.IsMapCameraActive())
			CCameraMap.ElevateCam(pinch_delta);
		else
			CCameraManager.StrategyCameraPinch(pinch_delta);
	}

	public void Input_Touch_PinchRelease()
	{
		if (!ResetLastUserInputTime())
			return;
		
		CCameraManager.StrategyCameraPinchRelease();
	}

	/// <summary>
	/// Each guard below ends the release silently: dialog talk, external event, mission text,
	/// blocked screen touches, unready level, wrong turn state, the WeaponTrigger button or an open
	/// datapad.
	/// </summary>
	public void Input_Touch_Release(Vector2 touch_pos, string butt_name, bool was_dragging = false)
	{
		if (!ResetLastUserInputTime())
			return;

		m_TouchStartedOverActiveChar = false;
		
		if (CGUICharIngameTalk.IsActive())
		{
			return;
		}
		
		if (CGameEvents.IsExtEventActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if (!CanProcessScreenTouches())
		{
			return;
		}
		
		if (!CLevelInit.IsLevelReadyToRun())
		{
			return;
		}
		
		// Continues only in WAITING_FOR_PLR_ACTION, or in PLR_ACTION_UNDERWAY while turn mode is
		// off.
		if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION &&
			(CTurnManager.GetCurrState() != ETurnState.PLR_ACTION_UNDERWAY || CTurnManager.IsTurnModeActive()))
		{
			return;
		}
		
		if (butt_name == "WeaponTrigger")
		{
			return;
		}
		
		// all clear: process level taps
		if (CGUIDatapad.IsDatapadActive())
		{
			return;
		}
		
		CGUICtrlHints.HideCtrlHint();
		
		// Releasing during spot selection confirms it: a valid spot fires ThrowGrenade with the
		// selection's parameter and position, an invalid one cancels the selection.
		if (CLevelSpotSelection.IsActive())
		{
			if (CLevelSpotSelection.IsCurrPosValid())
			{
				CControlEvents.ProcessControlEvents("ThrowGrenade", CLevelSpotSelection.GetParameter(), true, CLevelSpotSelection.GetCurrPos(), -1, string.Empty);
			}
			else
			{
				CLevelSpotSelection.Deactivate();
				CGUICtrlHints.HideCtrlHint();
			}
			return;
		}
		// A shown ghost is moved to only if its destination is valid, and is hidden in either
		// case; this skips the level tap.
		if (CCharDestGhost.GhostActive() && !CCharDestGhost.FirstSceneTapActive())
		{
			if (CCharDestGhost.IsCurrDestValid())
			{
				CCharDestGhost.MoveToCurrDest();
			}
			CCharDestGhost.ShowGhost(false);
			
			return;
		}
		
		// Drags never produce a level tap, only plain releases.
		if (!was_dragging)
		{
			CLevelTapSolver.ProcessLevelTap(touch_pos);
		}
	}
	
	// This one gets called when Hold is released
	public void Input_Touch_HoldRelease(Vector2 touch_pos, string butt_name)
	{
		if (!ResetLastUserInputTime())
			return;
		
		// Treated as the end of a drag, so camera release and the release commit run first; a
		// ghost still shown afterwards is hidden.
		Input_Touch_DragReleased(touch_pos);
		if (CCharDestGhost.GhostActive())
			CCharDestGhost.ShowGhost(false);
	}

	/// <summary>
	/// Returns 15 while panning the datapad map, 5 while panning the strategy camera and 0 when the
	/// drag is consumed or ignored.
	/// </summary>
	public float Input_Touch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_delta_total)
	{
		// are we continuing drag
		bool first_drag = !m_Dragging;
		
		if (!ResetLastUserInputTime())
			return 0.0f;
		
		if (!CanProcessScreenTouches())
			return 0.0f;
			
		if (CGUICharIngameTalk.IsActive())
			return 0.0f;
		
		if (CGameEvents.IsExtEventActive())
			return 0.0f;
		
		if (CGUIHUD.IsMissionTextVisible())
			return 0.0f;
		
		if (CGUIOptions.IsActive())
			return 0.0f;
		
		// continue processing
		m_Dragging = true;
		// The map camera may be dragged even before the level is ready to run.
		if (!CLevelInit.IsLevelReadyToRun() && !CCameraManager.IsMapCameraActive())
			return 0.0f;

		if (CLevelSpotSelection.IsActive())
		{
			CLevelSpotSelection.UpdatePos(touch_pos);
			return 0f;
		}
		
		if (CGUIDatapad.AreGamePadControlsVisible())
			return 0.0f;
		
		float pixel_move = 0.0f;
		
		if (CGUIDatapad.IsOptionsPanelVisible())
		{
			return 0.0f;
		}
		
		if (CGUIDatapad.IsDatapadActive())
		{
			pixel_move = 15.0f;
			CCameraMap.MoveCam(drag_delta);
			return pixel_move;
		}
		
		// First drag from the active character shows its ghost at the touch point plus
		// s_DeviceDragDelta.
		if (m_TouchStartedOverActiveChar && !CCharDestGhost.GhostActive())
		{
			CCharDestGhost.ShowGhost(true, touch_pos + s_DeviceDragDelta);
		}
		
		// Dragging from another idle operator switches the active character, but only while
		// waiting for a player action; otherwise the tapped operator is dropped.
		if (m_NonActCharTapped && !CCharDestGhost.GhostActive())
		{
			if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION)
			{
				m_NonActCharTapped = null;
				return 0;
			}
			
			CCharacterManager.SetActiveChar(m_NonActCharTapped);
			CCharDestGhost.ShowGhost(true, touch_pos + s_DeviceDragDelta);
			m_NonActCharTapped = null;
			
			return 0;
		}

		// are we dragging a character?
		if (CCharDestGhost.GhostActive())
		{
			// continue / show drag
			if (!CCharDestGhost.FirstSceneTapActive())
			{
				// While the ghost is shown it follows the finger and no camera pan happens.
				CCharDestGhost.UpdateGhostPos(touch_pos + s_DeviceDragDelta);
				
				return pixel_move;
			}
			else
				CCharDestGhost.ShowGhost(false);
		}
		
		// pan the camera
		if (!m_TouchStartedOverActiveChar)
		{
			// Pans only when the touch did not begin on the active character; the rotate buttons
			// fade in once per gesture, on its first drag call.
			pixel_move = 5.0f;
			CCameraManager.MoveStrategyCamera(drag_delta);
			
			if (first_drag)
			{
				CGUIHUD.FadeRotateCamButtons(true);
			}
		}
		
		return pixel_move;
	}

	public void Input_Touch_Hold(Vector2 touch_pos, string butt_name)
	{
	}

	/// <summary>
	/// Resets per-touch state, then picks the tapped object; a touch during dialog talk only
	/// advances the dialog.
	/// </summary>
	public void Input_Touch_Touch(Vector2 touch_pos, string butt_name)
	{
		bool over_act_char = false;
		
		m_NonActCharTapped = null;
		
		if (CGameEvents.IsExtEventActive())
		{
			return;
		}
		
		if (CGUIHUD.IsMissionTextVisible())
			return;
		
		if (!CanProcessScreenTouches())
		{
			return;
		}
		
		if (!CLevelInit.IsLevelReadyToRun())
		{
			return;
		}
		
		if (CGUICharIngameTalk.IsActive())
		{
			CGUICharIngameTalk.ForceNextDialogNode();
			return;
		}
		
		m_TouchStartedOverActiveChar = false;
		
		// in this function we cache objects in potential paths -- when dragging, the back ground comes much much cheaper
		CCharacter.ToggleCharsCapsuleIsTrigger(false);
		// Character capsules are switched out of trigger mode only around this raycast, then
		// restored.
		RaycastHit[] hits = CLevelTapSolver.GetTappedLevelObjects(touch_pos);
		CCharacter.ToggleCharsCapsuleIsTrigger(true);
		
		float	nearest_d = float.MaxValue;
		int		nearest_idx = -1;
		bool	is_char = false,
				curr_nearest_is_char = false;

		// A character hit replaces a non-character pick whatever its distance, a character never
		// replaces a chosen character, and otherwise the nearer hit wins; e.g. hits [wall 3, char
		// 5] end on the char, while [char 5, wall 3] end on the wall.
		for (int i = 0; i < hits.Length; i++)
		{
			is_char = hits[i].collider.GetComponent<CCharacter>();
			
			if ((!curr_nearest_is_char && is_char) || hits[i].distance < nearest_d && !(is_char && curr_nearest_is_char)) // second check is to avoid touches behind the char that's between cam and actual char
			{
				curr_nearest_is_char = is_char;
				nearest_idx = i;
				nearest_d = hits[i].distance;
			}
		}
		
		if (nearest_idx != -1 && hits[nearest_idx].collider != null)
		{
			if (hits[nearest_idx].collider.gameObject == CCharacterManager.GetActiveCharGO())
				over_act_char = true;
			else
			{
				CCharacter charac = hits[nearest_idx].collider.gameObject.GetComponent<CCharacter>();
				// Another character qualifies only if it is an operator, idle and has more than 0
				// AP.
				if (charac && charac.IsOperator() && charac.IsIdle() && charac.GetCharDataComponent().GetCurrAP() > 0)
					m_NonActCharTapped = hits[nearest_idx].collider.gameObject;
			}
		}

    // Touching the active character arms a ghost drag; during spot selection the touch instead
    // moves the selected spot.
    if (over_act_char && !CLevelSpotSelection.IsActive())
      {
	if (CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
	  m_TouchStartedOverActiveChar = true;
      }
    else if (CLevelSpotSelection.IsActive())
      CLevelSpotSelection.UpdatePos(touch_pos);
  }

	public void Input_Button_Debug(KeyCode keycode)
	{
		// Ignores the key and refreshes operator index 1.
		CCharacterCreator.WizardRefreshExistingChar(CCharacterManager.GetOperatorForIdx(1).gameObject, false);
	}

	public void Input_Button_Back()
	{
		// Back quits the application only while the in-game menu is shown.
		if (CGUIIngameMenu.IsInGameMenuActive())
			Application.Quit();
	}
		
  public void Input_Button_Menu()
  {
    // Menu only counts as user input for the idle timer.
    if (!ResetLastUserInputTime())
      return;
  }

  public void Input_Touch_DoubleTouch()
  {
    if (!ResetLastUserInputTime())
      return;
    
    if (!CLevelInit.IsLevelReadyToRun())
      return;
    
    if (!CanProcessScreenTouches())
      return;
    
    if (CGameEvents.IsExtEventActive())
      return;
		
    if (CGUIHUD.IsMissionTextVisible())
      return;
    
    // A double touch cancels spot-getting mode and hides its info text.
    if (CLevelTapSolver.GettingSpotActive())
    {
      CGUIGame.ToggleInfoText(false);
      CLevelTapSolver.ToggleGetSpotMode(false);
    }
  }
  
  public static void SetHasUsedGamePad(bool val)
  {
    s_HasUsedGamePad = val;
  }
  
  public static bool HasUsedGamePad()
  {
    return s_HasUsedGamePad;
  }
  
  /// <summary>
  /// Returns false when the input only woke the game from the idle fly-through camera; callers then
  /// drop the event.
  /// </summary>
  public static bool ResetLastUserInputTime()
  {
    s_LastUserInputTime = Time.time;
    
    if (CCameraIdleFlyThru.IsActive())
      {
	CCameraIdleFlyThru.EnableCam(false);
	return false;
      }
    return true;
  }
  
  /// <summary>
  /// Undoes the topmost open state in priority order, handling one per call; with nothing open it
  /// opens the datapad unless the press came from the B button.
  /// </summary>
  public static void PressedBack(bool initedByBButton = false)
  {
    // Debounce example: presses at 10.0 s and 10.3 s keep only the first; one at 10.6 s is
    // accepted.
    if (Time.realtimeSinceStartup-s_LastRealTimePressedBack < 0.5f)
      return;
    s_LastRealTimePressedBack = Time.realtimeSinceStartup;
    
    // In the starter scene back never reaches the game logic and quits only from mode selection
    // when not started by the B button.
    if (CLoaderScene.GetLoadedLevelName().Contains("Scene_Starter"))
      {
	if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MODE_SELECTION)
	  if (!initedByBButton)
	    Application.Quit();
	return;
      }
		
    if (CGUIArmory.armoryActive)
    {
      // Exits are triggered by sending OnClick to the button found by its hierarchy path; if the
      // object is missing nothing is closed but the press is still used up.
      GameObject go_btn_exit = GameObject.Find("_GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/ButtonExit");
      if (go_btn_exit)
	go_btn_exit.SendMessage("OnClick");
      return;
    }
    
    if (CGUIEquipScreen.IsEquipScreenActive())
    {
      GameObject go_btn_equip_exit = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel2/ButtonExit");
      if (go_btn_equip_exit && go_btn_equip_exit.activeInHierarchy)
	go_btn_equip_exit.SendMessage("OnClick");
      return;
    }
    
    if (CGameEvents.IsExtEventActive())
      return;
    
    if (CGUICharIngameTalk.IsActive())
      return;
    
    if (CGUIHUD.IsMissionTextVisible())
    {
      GameObject go_btn_continue = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
      if (go_btn_continue)
	go_btn_continue.SendMessage("OnClick");
      return;
    }
    
    if (CGUIDatapad.IsActive())
    {
      CGUIDatapad.GetInstance().Close();
      return;
    }
    
    if (CGUIOptions.IsActive())
    {
      CGUIOptions.GetInstance().Close();
      return;
    }
    
    if (CharacterInteractSelection.IsActive())
    {
      CharacterInteractSelection.EndSelection();
      return;
    }
    
    if (CGUIOptions.IsActive())
    {
      CGUIOptions.CloseOptions();
      return;
    }
    
    if (CLevelSpotSelection.IsActive())
    {
      CGUICtrlHints.HideCtrlHint();
      CLevelSpotSelection.Deactivate();
      return;
    }
    
    if (CCharDestGhost.GhostActive())
    {
      CCharDestGhost.ShowGhost(false);
      return;
    }
    
    if (CGUIEnemyPanel.IsPanelVisible())
    {
      CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
      CCharacterManager.SetSelectedEnemy(null, false);
      return;
    }
		
    if (CGUIActCharPanel.IsPanelVisible())
    {
      CGUIActCharPanel.ToggleActiveCharPanel(false);
      return;
    }
    
    // Final fallback when no other state consumed the press.
    if (!CGUIDatapad.IsDatapadActive() && !initedByBButton)
      CGUIDatapad.OpenDatapad(CGUIDatapad.OpeningContext.FromGame);
  }
  
  public static bool GetIgnoreNGUITouch()
  {
    return false;
  }
  
  /// <summary>
  /// Mission text, turn interruption and cutscenes block touches first; an open datapad then allows
  /// them before the menu, camera and enemy-turn checks.
  /// </summary>
  public static bool CanProcessScreenTouches()
  {
    if (CGUIHUD.IsMissionTextVisible())
      return false;
    
    if (CTurnManager.IsTurnInterrupted())
      return false;
    
    if (CCutscenesManager.IsCutsceneModeActive())
      return false;
    
    if (CGUIDatapad.IsDatapadActive())
      return true;
    
    if (CGUIIngameMenu.IsInGameMenuActive() || CGUIEquipScreen.IsEquipScreenActive() || CCameraSpectate.IsActive() || CCameraIdleFlyThru.IsActive() || CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
      return false;

    return true;
  }
  
  public static float GetTimeSinceLastuserInput()
  {
    return Time.time - s_LastUserInputTime;
  }

  public void Input_Touch_DoubleTapRelease(Vector2 touch_pos)
  {
  }
	
  public void Input_Touch_DoubleDragRelease()
  {
  }
	
  public void Input_Touch_DoubleDrag(Vector2 drag_delta)
  {
  }
	
  public void Input_Touch_ShortTapRelease(Vector2 touch_pos)
  {
  }
  
  /// <summary>
  /// Read and written from other classes; Input_Touch_DragReleased and SetEndDragFlag clear it.
  /// </summary>
  public static bool draggingInEffect{
	  get{return s_DraggingInEffect;}
	  set{s_DraggingInEffect = value;}
  }

	/// <summary>
	/// True while any GUI panel, cutscene or selection mode listed here is up.
	/// </summary>
	public static bool BlockedByGUI()
	{
		return CGUIHUD.IsMissionTextVisible() || 
			CGUIHUD.IsMissionEndTextVisible() || 
			CGUIEquipScreen.IsEquipScreenActive() || 
			CGUIDatapad.AreGamePadControlsVisible() || 
			CGUIDatapad.IsDatapadActive() || 
			CGUIOptions.IsActive() || 
			CGUICharIngameTalk.IsActive() ||
			CCutscenesManager.IsCutsceneModeActive() ||
			CGUIActCharPanel.IsPanelVisible() ||
			CGUIEnemyPanel.IsPanelVisible() ||
			CharacterInteractSelection.IsActive() || 
			CLevelSpotSelection.IsActive();
	}
}
