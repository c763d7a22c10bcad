/*
 * Turns gamepad input into camera, selection, movement and GUI actions for the game, reading each
 * control either through MogaInput or through InControl's active device depending on s_MogaActive.
 * RecheckConnectedGamepads watches for the controller count crossing zero and calls
 * EnableGamepadFeatures, which logs analytics, shows a connect or disconnect notice once per
 * change and moves UI focus through SetCurrentWindowFocus. ProcessControls is the per-frame entry
 * point: it leaves early unless the gamepad is allowed, the level is ready and the turn waits for
 * player action, then samples every axis and button and hands each to its own handler in a fixed
 * order. Triggers, D-pad, right stick and the back button detect presses by comparing with static
 * previous-frame fields that persist across frames; ResetVars clears most of them. All state is
 * static, so there is one shared controller state for the whole game.
 */
using UnityEngine;

public class CGamepadControls : MonoBehaviour
{
    /// <summary>
    /// Checked only in ProcessLeftStick: when true, stick motion outside spot selection and the
    /// ghost does not bring up the movement ghost.
    /// </summary>
    private static bool s_IgnoreControls;
	/// <summary>
	/// Flipped by RecheckConnectedGamepads only when the controller count crosses zero, so repeated
	/// rechecks with the same count change nothing.
	/// </summary>
	public static bool s_GamePadFound;

    /// <summary>
    /// Previous-frame trigger and D-pad values, compared with the current ones to fire an action
    /// once per press instead of every frame.
    /// </summary>
    private static float s_PrevLeftTriggerValue;
    private static float s_PrevRightTriggerValue;
    private static float s_PrevPadHorValue;
    /// <summary>
    /// Start position handed to CCharDestGhost.ShowGhost when the left stick brings up the ghost;
    /// set back to zero whenever the stick is inside its dead zone.
    /// </summary>
    private static Vector2 s_VirtualTouch;
	/// <summary>
	/// Guard so that InitMOGAInputs registers its mappings only once; ResetVars does not clear it.
	/// </summary>
	private static bool s_MogaControlsInited;
	/// <summary>
	/// Chooses the MogaInput branch in every GetAxisValue and GetButtonState case; in the shown
	/// code it is set only on connection and cleared only by ResetVars.
	/// </summary>
	public static bool s_MogaActive;
	/// <summary>
	/// True when GetControllerSupportedVersion() returns 0; such a controller is handled like a
	/// device without a D-pad, so camera rotation comes from right-stick double taps and the left
	/// bumper selects enemies.
	/// </summary>
	public static bool s_MogaIsPocketVersion;
	
	/// <summary>
	/// When true, ProcessControls leaves lStickX and lStickY at zero, so ProcessLeftStick gets no
	/// motion; set through EnableLeftStickAltBehavior.
	/// </summary>
	private static bool s_LeftStickAltBehaviorEnabled;

	/// <summary>
	/// Last connection notice shown, so that repeated enable or disable calls do not repeat the
	/// same message.
	/// </summary>
	public enum ELastGamepadInfoShown
	{
		NONE,
		FOUND,
		DISCONNECTED,
	}

	/// <summary>
	/// Returns per-session input state to defaults; the registration flag, pocket-version flag,
	/// last shown notice, right stick state, back-button latch and s_GamepadAllowed keep their
	/// values.
	/// </summary>
	public static void ResetVars()
	{
		s_PrevLeftTriggerValue = 0;
		s_PrevRightTriggerValue = 0;
		s_PrevPadHorValue = 0;
		s_VirtualTouch = Vector2.zero;
		s_IgnoreControls = false;
		s_GamePadFound = false;
		s_MogaActive = false;
		
		s_LeftStickAltBehaviorEnabled = false;
		
		// The -1 start times make the first tap after a reset unable to count as a double tap: at
		// Time.time = 3.0 the gap is 3.0 - (-1) = 4.0, well above the 0.5 s limit.
		timeLastLeftStarted = -1.0f;
		lastTimeLeftDur = -1.0f;
		timeLastRightStarted = -1.0f;
		lastTimeRightDur = -1.0f;
		lastHorValue = 0;
	}

	/// <summary>
	/// Registers the Unity key codes and axis names that the MogaInput branches later query, paired
	/// with the numeric codes passed here as they stand.
	/// </summary>
	public static void InitMOGAInputs ()
	{
		if (s_MogaControlsInited)
		{
			return;
		}
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button8, 109);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button11, 105);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button12, 104);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button0, 96);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button1, 97);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button3, 99);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button4, 100);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button6, 102);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button7, 103);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button9, 108);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button13, 106);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button14, 107);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button16, 19);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button17, 20);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button18, 21);
		MogaInput.RegisterInputKey(KeyCode.Joystick1Button19, 22);
		// These axis name strings must match the ones GetAxisValue passes to MogaInput.GetAxis, or
		// those reads will not find a registered axis.
		MogaInput.RegisterInputAxis ("Horizontal", 0);
		MogaInput.RegisterInputAxis ("Vertical", 1);
		MogaInput.RegisterInputAxis ("RHorizontalAndroid", 11);
		MogaInput.RegisterInputAxis ("RVerticalAndroid", 14);
		MogaInput.RegisterInputAxis ("LTAndroid", 17);
		MogaInput.RegisterInputAxis ("RTAndroid", 18);
		// Set only after every registration call has run, so a second call returns at once.
		s_MogaControlsInited = true;
	}

	/// <summary>
	/// Counts connected controllers and, on a change between zero and at least one, switches
	/// gamepad handling on or off through EnableGamepadFeatures.
	/// </summary>
	public static void RecheckConnectedGamepads ()
	{
		string[] joystickNames = MogaInput.GetJoystickNames();
		int numControllers = joystickNames.Length;
		// A name list holding one empty string is counted as no controller, so [""] gives 0 while
		// ["Pad"] gives 1.
		if (joystickNames.Length == 1 && string.IsNullOrEmpty(joystickNames[0]))
		{
			numControllers = 0;
		}

		// A connected MogaInput controller counts as at least one controller even when the
		// joystick name list is empty.
		bool mogaConnected = MogaInput.GetControllerState() == 1;
		if (mogaConnected)
		{
			if (numControllers <= 0)
			{
				numControllers = 1;
			}

			// Setting up the MogaInput source runs only on its first detection; nothing in this
			// method clears s_MogaActive afterwards.
			if (!s_MogaActive)
			{
				s_MogaIsPocketVersion = MogaInput.GetControllerSupportedVersion() == 0;
				s_MogaActive = true;
				s_GamePadFound = true;
				
				EnableGamepadFeatures(true);
			}
		}

		// When the MogaInput branch above has already set s_GamePadFound, this test fails, so
		// EnableGamepadFeatures runs only once per connection.
		if (numControllers > 0 && !s_GamePadFound)
		{
			Debug.Log("gamepad controls: gamepad connected, enabling handling");
			s_GamePadFound = true;
			
			EnableGamepadFeatures(true);
		}
		
		// While a MogaInput controller reports connected, numControllers is at least 1, so this
		// disconnect branch cannot fire.
		if (numControllers == 0 && s_GamePadFound)
		{
			Debug.Log("gamepad controls: gamepad disconnected, disabling handling");
			s_GamePadFound = false;
			
			EnableGamepadFeatures(false);
		}
	}
	
	/// <summary>
	/// Starts as NONE so that the first connection always shows its notice.
	/// </summary>
	private static ELastGamepadInfoShown s_LastGamepadInfoShown = ELastGamepadInfoShown.NONE;
	
	/// <summary>
	/// Shows or clears gamepad-specific feedback: on enable it logs analytics, shows the found
	/// notice and focuses a default button; on disable it clears the UI selection and shows the
	/// disconnected notice. Analytics and notice share the != FOUND test, but only the notice
	/// branch sets FOUND, so on a Shield device, where the notice is skipped, analytics logs on
	/// every enable.
	/// </summary>
	public static void EnableGamepadFeatures (bool enable)
	{
		if (enable)
		{
			if (s_LastGamepadInfoShown != ELastGamepadInfoShown.FOUND && Application.platform != RuntimePlatform.PS3)
			{
				// The device name falls back to "UNKNOWN" when the first joystick name is missing
				// or empty.
				string deviceName = "UNKNOWN";
				if (s_MogaActive)
				{
					deviceName = s_MogaIsPocketVersion ? "MOGA" : "MOGA Pro";
				}
				else
				{
					string[] joystickNames = MogaInput.GetJoystickNames();
					if (joystickNames.Length > 0 && !string.IsNullOrEmpty(joystickNames[0]))
					{
						deviceName = joystickNames[0];
					}
				}
				Debug.Log("CAnalytics.LogEvent(EAnalyticsEvent.GAMEPAD_CONNECTED, \"connected controller\", \"" + deviceName + "\")");
				CAnalytics.LogEvent(EAnalyticsEvent.GAMEPAD_CONNECTED, "connected controller", deviceName);
			}

			if (s_LastGamepadInfoShown != ELastGamepadInfoShown.FOUND && !CTools.IsDeviceShield() && Application.platform != RuntimePlatform.PS3)
			{
				GameShouter.Say(CText.GetText("GAMEPAD_FOUND"));
				s_LastGamepadInfoShown = ELastGamepadInfoShown.FOUND;
			}

			// Focus moves only on enable, so a controller user has a selected button right away.
			SetCurrentWindowFocus();
		}
		else
		{
			// Clears the NGUI selection so no widget stays highlighted once the controller is
			// gone.
			UICamera.selectedObject = null;
			
			if (s_LastGamepadInfoShown != ELastGamepadInfoShown.DISCONNECTED && !CTools.IsDeviceShield() && Application.platform != RuntimePlatform.PS3)
			{
				GameShouter.Say(CText.GetText("GAMEPAD_DISCONNECTED"));
				s_LastGamepadInfoShown = ELastGamepadInfoShown.DISCONNECTED;
			}
		}

		// Notices and focus apply in every scene, but the end-turn button image, tutorial hints
		// and label texts refresh only in playable levels.
		if (!CLevelInit.IsPlayableLvl())
		{
			return;
		}

		CGUIEndTurn.ShowGamepadButtImg(enable);
		CGUITutorialHints.ToggleGamePadHints(enable);
		CText.RefreshLabelTexts();
	}

	/// <summary>
	/// Chooses a default selected button from the loaded scene and the open panel. GameObject.Find
	/// returns null when the path does not exist, which clears the selection; when no branch
	/// matches, the selection is left unchanged.
	/// </summary>
	private static void SetCurrentWindowFocus ()
	{
		Debug.Log("gamepad controls: SetCurrentWindowFocus()");
		if (CLoaderScene.GetLoadedLevelName().Contains("Scene_Starter"))
		{
			// Armory and campaign both target the same exit button path under PanelArmory.
			if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.ARMORY)
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): armory -> Exit");
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExit");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.CAMPAIGN)
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): campaign -> Exit");
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelArmory/BottomPart/ButtonExit");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MISSION_GENERATOR)
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): mission generator -> Back");
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelCreateMission/ButtonBack");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.MISSION_LIST)
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): mission list -> Back");
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMissionPanel/ButtonBack");
			}
			else if (CGUIMainMenu.GetMenuState() == CGUIMainMenu.EMenuState.TEAM)
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): team member skills -> Back");
				// The team panel has two back buttons, one in the skill detail window and one in
				// the skills panel; the one that is showing is chosen.
				if (CGUIMainMenu.IsTeamDetailScreenActive())
				{
					UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillDetailWindow/ButtonBack");
				}
				else
				{
					UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel/ButtonBack");
				}
			}
			else
			{
				Debug.Log("gamepad controls: SetCurrentWindowFocus(): any other state -> Play");
				UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonPlay");
			}
		}
		else if (CGUIHUD.IsMissionTextVisible())
		{
			Debug.Log("gamepad controls: SetCurrentWindowFocus(): mission text -> Continue");
			UICamera.selectedObject = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor Middle/MissionTextPanel/ButtonContinue");
		}
		else if (CGUIDatapad.IsDatapadActive())
		{
			// The options window inside the datapad picks its own initial button.
			if (CGUIOptions.IsActive())
			{
				CGUIOptions.SetInitButtonFocus();
			}
			else if (CGUIDatapad.AreGamePadControlsVisible())
			{
				UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/GamePadControlsParent/ButtonExit");
			}
			else
			{
				UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
			}
		}
	}

	public static bool IsGamepadConnected()
    {
		return s_GamePadFound;
    }

#region control_processing
	/// <summary>
	/// Per-frame entry point. Each handler still checks CControls.BlockedByGUI itself, so a control
	/// may act on an open panel or on the game world depending on what is showing.
	/// </summary>
	public static void ProcessControls()
	{
		if (!s_GamepadAllowed)
		{
			return;
		}
		if(!CLevelInit.IsLevelReadyToRun())
		{	
			return;
		}

		if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION)
		{
			return;
		}

		if(CCameraSpectate.IsActive())
		{
			return;
		}
		
		if(CGameEvents.IsExtEventActive())
		{
			return;
		}

		bool validActivity = false;
    
		float rStickX = 0;
		float rStickY = 0;
		
		float rStickValX = GetAxisValue(EGamepadControls.AXIS_R_STICK_HOR);
		float rStickValY = GetAxisValue(EGamepadControls.AXIS_R_STICK_VERT);
		// Only the factored rStickX and rStickY are used from here on; the raw right-stick values
		// are not read again.
		CTools.GetGamepadFactor(rStickValX, rStickValY, 0.8f, 1.5f, out rStickX, out rStickY);

		// This is the same device test that makes ProcessPad return early, so camera rotation
		// comes either from right-stick double taps or from the D-pad, never from both.
		if (s_MogaActive && s_MogaIsPocketVersion
			|| (!s_MogaActive && !InControl.InputManager.ActiveDevice.HasControl(InControl.InputControlType.DPadRight)))
		{
			CheckAltCameraRotTrigger(rStickX);
		}
		
		
		float lStickX = 0;
		float lStickY = 0;
		
		// In the alternate mode the left-stick outputs lStickX and lStickY are never written and
		// stay zero.
		if (s_LeftStickAltBehaviorEnabled)
		{
			float lStickValX = GetAxisValue(EGamepadControls.AXIS_L_STICK_HOR);
			float lStickValY = GetAxisValue(EGamepadControls.AXIS_L_STICK_VERT);
			CTools.GetGamepadFactor(lStickValX, lStickValY, 0.8f, 1.5f, out rStickX, out rStickY);
		}
		else
		{
			float lStickValX = GetAxisValue(EGamepadControls.AXIS_L_STICK_HOR);
			float lStickValY = GetAxisValue(EGamepadControls.AXIS_L_STICK_VERT);
			CTools.GetGamepadFactor(lStickValX, lStickValY, 0.85f, 2.5f, out lStickX, out lStickY);
		}

		float lTrigger = GetAxisValue(EGamepadControls.AXIS_LT);
		float rTrigger = GetAxisValue(EGamepadControls.AXIS_RT);
		float padVer = GetAxisValue(EGamepadControls.AXIS_PAD_VERT);
		float padHor = GetAxisValue(EGamepadControls.AXIS_PAD_HOR);

		bool lStickPress = GetButtonState(EGamepadControls.BUTTON_L_STICK);
		bool rStickPress = GetButtonState(EGamepadControls.BUTTON_R_STICK);

		// buttons
		bool butA = GetButtonState(EGamepadControls.BUTTON_A);
		bool butB = GetButtonState(EGamepadControls.BUTTON_B);
		bool butX = GetButtonState(EGamepadControls.BUTTON_X);
		bool butY = GetButtonState(EGamepadControls.BUTTON_Y);
		bool butRB = GetButtonState(EGamepadControls.BUTTON_RB);
		bool butLB = GetButtonState(EGamepadControls.BUTTON_LB);
		bool butStart = GetButtonState(EGamepadControls.BUTTON_START);
		bool butBack = GetButtonState(EGamepadControls.BUTTON_BACK);
		
		// The D-pad and stick presses are not part of this test, so using only those neither hides
		// the cursor nor counts as gamepad use.
		if (rStickX != 0 || rStickY != 0 || lStickX != 0 || lStickY != 0 || lTrigger != 0 || rTrigger != 0 ||
			butA || butB || butX || butY || butRB || butLB || butStart || butBack)
		{
			validActivity = true;
		}
		
		if (validActivity)
		{
			Cursor.visible = false;
			CControls.SetHasUsedGamePad(true);
			
			// prevent unwanted clicking on menu items when user started
			// using controller after using touch screen/mouse
			if (!CControls.ResetLastUserInputTime())
			{
				return;
			}
		}

		// The right stick is passed negated, and ProcessRightStick negates it again for the
		// strategy camera: rStickX = 0.5 arrives as -0.5 and moves the camera by +0.5, while the
		// datapad map camera uses the negated -0.5.
		ProcessTriggers(lTrigger, rTrigger);
		ProcessLeftStick(lStickX, lStickY, lStickPress);
		ProcessRightStick(-rStickX, -rStickY, rStickPress);
		ProcessRightStickPress(rStickPress);

		ProcessButtonA(butA);
		ProcessButtonB(butB);
		ProcessButtonX(butX);
		ProcessButtonY(butY);
		ProcessRightButton(butRB);
		ProcessLeftButton(butLB);
		ProcessStartButton(butStart);
		ProcessBackButton(butBack);
		ProcessPad(padHor, padVer);
	}

	/// <summary>
	/// Moves the destination ghost or the spot-selection cursor with the stick, or brings up the
	/// ghost; a stick press centers the camera on the active character. With a GUI open only
	/// character interaction and spot selection get the stick.
	/// </summary>
	private static void ProcessLeftStick(float horizontal, float vertical, bool pressed)
	{
		if (CControls.BlockedByGUI())
		{
			if (!CharacterInteractSelection.IsActive() && !CLevelSpotSelection.IsActive())
			{
				return;
			}
		}

		if (pressed)
		{
			if (CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
			{
				CCameraManager.GetStrategyCamera().CenterTo(CCharacterManager.GetActiveCharGO().transform.position, true);

				if (CCharDestGhost.GhostActive())
				{
					CCharDestGhost.ShowGhost(false, Vector2.zero, true);
				}
			}
		}
		else
		{
			// Dead zone of 0.1 per axis. Motion is scaled by an eighth of the screen width per
			// second: at a width of 1920, coef = 240, so a stick value of 0.5 over a 0.016 s frame
			// moves 0.5 * 240 * 0.016 = 1.92 pixels.
			if (Mathf.Abs(horizontal) > 0.1f || Mathf.Abs(vertical) > 0.1f)
			{
				float coef = Screen.width * (1.0f / 8.0f);
				horizontal *= coef * Time.deltaTime;
				vertical *= coef * Time.deltaTime;

				if (CLevelSpotSelection.IsActive())
				{
					// Spot selection multiplies the already scaled motion again by real-time delta
					// and 15, so it does not slow down with Time.timeScale the way the ghost does.
					CLevelSpotSelection.UpdatePosGamePad(new Vector2(horizontal * CInput.GetRealTimeDelta() * 15, vertical * CInput.GetRealTimeDelta() * 15));
				}
				else if (CCharDestGhost.GhostActive())
				{
					CCharDestGhost.UpdateGhostPos(new Vector2(horizontal, vertical), true, false, false);
				}
				else
				{
					if(s_IgnoreControls)
					{
						return;
					}
					
					// enable movement via gamepad
					if (!CCameraManager.GetStrategyCamera().IsMoving())
					{
						// The ghost appears only while the strategy camera is not moving; later
						// stick motion moves it through the UpdateGhostPos branch above.
						CCharDestGhost.ShowGhost(true, s_VirtualTouch, true);
					}
				}
			}
			else
			{
				s_VirtualTouch = Vector2.zero;
			}
		}
	}

	/// <summary>
	/// Right stick phases; ProcessRightStick advances them once per frame.
	/// </summary>
	private enum EStickState
	{
		NONE,
		START,
		MOVE,
		END,
	}

	private static EStickState s_RightStickState = EStickState.NONE;

	/// <summary>
	/// Pans the map camera or the strategy camera with the stick, and on the END phase asks the
	/// spot selection and the ghost to reset their virtual touch. Traced while the stick stays
	/// deflected: NONE becomes START, START becomes MOVE and then END in the same frame, and END
	/// becomes NONE with the reset, so the reset comes every third frame. When the stick is
	/// released on START the state waits there for the next deflection.
	/// </summary>
	private static void ProcessRightStick(float horizontal, float vertical, bool pressed)
	{
		if (CControls.BlockedByGUI())
		{
			if (!CGUICharIngameTalk.IsActive() && !CCutscenesManager.IsCutsceneModeActive()
				&& !CGUIActCharPanel.IsPanelVisible() && !CGUIEnemyPanel.IsPanelVisible()
				&& !CharacterInteractSelection.IsActive() && !CLevelSpotSelection.IsActive())
			{
				return;
			}
		}

		if (pressed)
		{
			// ProcessControls has already returned when the spectate camera is active, so here
			// IsActive() is false and a press always turns the spectate camera on.
			CCameraSpectate.EnableSpectateCam (!CCameraSpectate.IsActive());
		}

		if (Mathf.Abs(horizontal) > 0 || Mathf.Abs(vertical) > 0)
		{
			switch (s_RightStickState)
			{
				case EStickState.NONE: 
					s_RightStickState = EStickState.START; 
					break;

				case EStickState.START: 
					s_RightStickState = EStickState.MOVE; 
					break;
			}

			if (s_RightStickState == EStickState.NONE)
			{
				s_RightStickState = EStickState.START;
			}
			else
			{
				if (CGUIDatapad.IsDatapadActive())
				{
					// The map camera moves with real-time delta times 75, and the return skips the
					// phase switch below for that frame.
					CCameraMap.MoveCam(new Vector2(horizontal * CInput.GetRealTimeDelta() * 75, vertical * CInput.GetRealTimeDelta() * 75));
					return;
				}
				else
				{
					// The second negation turns the handler's inverted input back into the stick's
					// own direction for the strategy camera.
					CCameraManager.MoveStrategyCameraCorralled(new Vector2(-horizontal, -vertical), 25 * Time.deltaTime);
				}
			}
		}

		switch (s_RightStickState)
		{
			case EStickState.MOVE: 
				s_RightStickState = EStickState.END; 
				break;

			case EStickState.END: 
				s_RightStickState = EStickState.NONE;

				if (CLevelSpotSelection.IsActive())
				{
					CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
				}
				if (CCharDestGhost.GhostActive())
				{
					CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
				}
				break;
		}
	}

	private static void ProcessRightStickPress(bool pressed)
	{
		if (CControls.BlockedByGUI())
		{
			return;
		}
	}

	/// <summary>
	/// Fires enemy cycling once per trigger press: a trigger going from 0 to 0.3 fires, and holding
	/// it at 0.6 on the next frame does not. The left trigger is checked first, so when both go
	/// down in the same frame only the left one acts.
	/// </summary>
	private static void ProcessTriggers(float leftTrigger, float rightTrigger)
	{
		// The early return also skips saving the previous values, so a trigger already held when
		// the GUI block ends fires if its saved value was 0.
		if (CControls.BlockedByGUI() && !CGUIEnemyPanel.IsPanelVisible())
		{
			return;
		}

		float zero = 0f;

		if (leftTrigger != zero || rightTrigger != zero)
		{
			// proper pressing detection
			if (leftTrigger > zero && s_PrevLeftTriggerValue == zero)
			{
				CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", 
										-1, false, Vector3.zero, -1, string.Empty);
			}
			else if (rightTrigger > zero && s_PrevRightTriggerValue == zero)
			{
				CControlEvents.ProcessControlEvents("SelectPrevVisibleEnemy", 
										-1, false, Vector3.zero, -1, string.Empty);
			}
		}

		s_PrevLeftTriggerValue = leftTrigger;
		s_PrevRightTriggerValue = rightTrigger;
	}

	/// <summary>
	/// Confirms the current action: with a GUI open it advances dialog, confirms interaction or
	/// throws a grenade at a valid spot; otherwise it sends the character to a valid ghost
	/// destination and hides the ghost. Only the first matching case runs.
	/// </summary>
	private static void ProcessButtonA(bool pressed)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (pressed && CGUICharIngameTalk.IsActive())
			{
				CGUICharIngameTalk.ForceNextDialogNode();
			}
			else if (CharacterInteractSelection.IsActive())
			{
				CharacterInteractSelection.ConfirmSelection(null);
			}
			else if (CLevelSpotSelection.IsActive())
			{
				if (CLevelSpotSelection.IsCurrPosValid())
				{
					// A grenade is thrown only when the current position is valid; an invalid spot
					// leaves the selection open.
					CControlEvents.ProcessControlEvents("ThrowGrenade",
											 CLevelSpotSelection.GetParameter(), true, CLevelSpotSelection.GetCurrPos(), -1, string.Empty);
					CGUICtrlHints.HideCtrlHint ();
				}
			}
		}
		else if (CCharDestGhost.GhostActive())
		{
			if (CCharDestGhost.IsCurrDestValid())
			{
				CCharDestGhost.MoveToCurrDest();
				CCharDestGhost.ShowGhost(false, Vector2.zero, false);
			}
		}
	}

	/// <summary>
	/// Cancels or closes the topmost item in this order: dialog, active character panel, enemy
	/// panel, interaction selection, datapad, options, spot selection; outside a GUI it hides the
	/// ghost.
	/// </summary>
	private static void ProcessButtonB(bool pressed, bool actAsBack = true)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (CGUICharIngameTalk.IsActive())
			{
				CGUICharIngameTalk.ForceNextDialogNode();
			}
			else if (CGUIActCharPanel.IsPanelVisible())
			{
				CGUIActCharPanel.ToggleActiveCharPanel(false, 0);
			}
			else if (CGUIEnemyPanel.IsPanelVisible())
			{
				// Closing the enemy panel also clears the selected enemy and centers the camera
				// back on the active character.
				CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
				CCharacterManager.SetSelectedEnemy(null, false);
				CCameraManager.GetStrategyCamera().CenterToActiveCharacter();
			}
			else if (CharacterInteractSelection.IsActive())
			{
				CharacterInteractSelection.EndSelection();
			}
			else if (CGUIDatapad.IsDatapadActive())
			{
					CGUIDatapad.GetInstance().Close();
			}
			else if (CGUIOptions.IsActive())
			{
				CGUIOptions.CloseOptions();
			}
			else if(CLevelSpotSelection.IsActive())
			{
				CGUICtrlHints.HideCtrlHint ();
				CLevelSpotSelection.Deactivate (false);
			}
		}
		else if (CCharDestGhost.GhostActive())
		{
			CCharDestGhost.ShowGhost(false, Vector2.zero, false);
		}

	}

	/// <summary>
	/// With a GUI open it removes the selected item on the equip screen; otherwise it sends the
	/// EndPlayerTurn event with argument 2.
	/// </summary>
	private static void ProcessButtonX(bool pressed)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (CGUIEquipScreen.IsEquipScreenActive())
			{
				CGUIEquipScreen.RemoveCurrentSelItem();
			}
		}
		else
		{
			CControlEvents.ProcessControlEvents("EndPlayerTurn", 
				2, false, Vector3.zero, -1, string.Empty);
		}
	}

	/// <summary>
	/// With a GUI open both checks run independently, so one press can equip an item and close the
	/// character panel. Outside a GUI it switches NGUI to controller navigation, centers the camera
	/// on the active character and opens its panel, unless the in-game menu is showing.
	/// </summary>
	private static void ProcessButtonY(bool pressed)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (CGUIEquipScreen.IsEquipScreenActive())
			{
				CGUIEquipScreen.EquipCurrentSelItem();
			}
			if (CGUIActCharPanel.IsPanelVisible())
			{
				CGUIActCharPanel.ToggleActiveCharPanel(false, 0);
			}
		}
		else
		{
			if (CGUIIngameMenu.IsInGameMenuActive())
			{
				return;
			}
			
			if (pressed)
			{
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
			}
			CCameraManager.GetStrategyCamera().CenterToActiveCharacter();
			CGUIActCharPanel.ToggleActiveCharPanel(true, 0);
		}
	}

	/// <summary>
	/// The three GUI checks are independent ifs, so one press can act on every panel that is
	/// showing at once.
	/// </summary>
	private static void ProcessRightButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (CGUIEquipScreen.IsEquipScreenActive())
			{
				CGUIEquipScreen.SelectNextChar();
			}
			if (CharacterInteractSelection.IsActive())
			{
				CharacterInteractSelection.SelectNextItem();
			}
			if (CGUIEnemyPanel.IsPanelVisible())
			{
				CCharacterManager.SelectNextOperator(0f, false);
			}
		}
		else
		{
			CCharacterManager.SelectNextOperator(0f, false);
		}
	}

	/// <summary>
	/// On devices without a left trigger, where the pocket version counts too, the bumper takes
	/// over the trigger's next-visible-enemy role; otherwise it selects an operator with the second
	/// argument true, while the right bumper passes false.
	/// </summary>
	private static void ProcessLeftButton(bool pressed)
	{
		if (!pressed)
		{
			return;
		}

		if (CControls.BlockedByGUI())
		{
			if (pressed && CGUIEquipScreen.IsEquipScreenActive())
			{
				CGUIEquipScreen.SelectPrevChar();
			}
			if (CharacterInteractSelection.IsActive())
			{
				CharacterInteractSelection.SelectPrevItem();
			}
			if (CGUIEnemyPanel.IsPanelVisible())
			{
				if (s_MogaActive && s_MogaIsPocketVersion
					|| (!s_MogaActive && !InControl.InputManager.ActiveDevice.HasControl(InControl.InputControlType.LeftTrigger)))
				{
					CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", 
										-1, false, Vector3.zero, -1, string.Empty);
				}
				else
				{
					CCharacterManager.SelectNextOperator(0f, true);
				}
			}
		}
		else
		{
			if (s_MogaActive && s_MogaIsPocketVersion
				|| (!s_MogaActive && !InControl.InputManager.ActiveDevice.HasControl(InControl.InputControlType.LeftTrigger)))
			{
				CControlEvents.ProcessControlEvents("SelectNextVisibleEnemy", 
										-1, false, Vector3.zero, -1, string.Empty);
			}
			else
			{
				CCharacterManager.SelectNextOperator(0f, true);
			}
		}
	}

	/// <summary>
	/// Start opens the datapad from the game only when it is not already active, so a second press
	/// does not reopen it.
	/// </summary>
	private static void ProcessStartButton(bool pressed)
	{
		if (pressed && !CGUIDatapad.IsActive())
		{
			CGUIDatapad.OpenDatapad(CGUIDatapad.OpeningContext.FromGame);
		}
	}

	/// <summary>
	/// Latch for the back button on the InControl path: true from the frame the press is reported
	/// until a frame reads it released.
	/// </summary>
	private static bool s_BackPressed = false;
	
	private static void ProcessBackButton(bool pressed)
	{
	}

	/// <summary>
	/// Right-stick horizontal value from the previous frame, used by CheckAltCameraRotTrigger to
	/// notice when the stick leaves or returns to center.
	/// </summary>
	private static float lastHorValue = 0;
	/// <summary>
	/// Uses the D-pad to raise the map camera in the datapad, or in the world to rotate the camera
	/// once per horizontal press and zoom continuously while vertical is held. Vertical zoom is
	/// -sign * 10 * deltaTime per frame: holding up at 0.02 s per frame gives -0.2 each frame.
	/// </summary>
	private static void ProcessPad(float padHorizontal, float padVertical)
	{
		if (CControls.BlockedByGUI())
		{
			if (CGUIDatapad.IsDatapadActive())
			{
				if (padVertical != 0)
				{
					// In the datapad only the vertical axis is used, as a real-time camera
					// elevation step of 1.2 per second with the sign flipped.
					CCameraMap.ElevateCam(Mathf.Sign(padVertical) * CInput.GetRealTimeDelta() * -1.2f);
				}
				return;
			}
			else if (!CGUICharIngameTalk.IsActive() && !CGUIActCharPanel.IsPanelVisible() && !CGUIEnemyPanel.IsPanelVisible()
			         && !CharacterInteractSelection.IsActive() && !CLevelSpotSelection.IsActive())
			{
				return;
			}
		}

		// Devices without a D-pad return here, since right-stick double taps already rotate the
		// camera for them.
		if (s_MogaActive && s_MogaIsPocketVersion
			|| (!s_MogaActive && !InControl.InputManager.ActiveDevice.HasControl(InControl.InputControlType.DPadRight)))
		{
			return;
		}

		if (padHorizontal != 0 || padVertical != 0)
		{
			// Rotation fires when the horizontal value changes to a new non-zero value: going from
			// 0 to 1 fires RotateCamLeft once, holding 1 does nothing, and releasing then pressing
			// again fires again.
			if (padHorizontal > 0 && padHorizontal != s_PrevPadHorValue)
			{
				CControlEvents.ProcessControlEvents("RotateCamLeft", -1, false, Vector3.zero, -1, string.Empty);
			}
			else if (padHorizontal < 0 && padHorizontal != s_PrevPadHorValue)
			{
				CControlEvents.ProcessControlEvents("RotateCamRight", -1, false, Vector3.zero, -1, string.Empty);
			}

			if (padVertical != 0)
			{
				CGUIHUD.CacheFloatingObjects();
				CCameraManager.ZoomStrategyCamera(Mathf.Sign(padVertical) * -1f * 10f * Time.deltaTime, true);
			}
		}

		// The zero value is saved as well, which is what lets the next press count as new; the
		// early returns above skip this save.
		s_PrevPadHorValue = padHorizontal;
	}

	/// <summary>
	/// Start time and held duration of the last left and right right-stick deflections, used to
	/// detect double taps.
	/// </summary>
	private static float timeLastLeftStarted = -1.0f;
	private static float lastTimeLeftDur = -1.0f;
	private static float timeLastRightStarted = -1.0f;
	private static float lastTimeRightDur = -1.0f;
	/// <summary>
	/// Rotates the camera on a double tap of the right stick: a deflection starting from center
	/// fires when the previous deflection on the same side began under 0.5 s ago and was held under
	/// 0.8 s. Example: left at t = 10.0, released at 10.2 (0.2 s), left again at 10.4 gives a 0.4 s
	/// gap, so RotateCamRight fires. A left tap rotates right and a right tap rotates left;
	/// swinging straight from one side to the other without passing 0 starts nothing new.
	/// </summary>
	private static void CheckAltCameraRotTrigger(float rStickValue)
	{
		if (lastHorValue == 0.0f)
		{
			if (rStickValue < -0.0f)
			{
				if ( Time.time - timeLastLeftStarted < 0.5f && lastTimeLeftDur < 0.8f ) // double tap
				{
					CControlEvents.ProcessControlEvents("RotateCamRight", -1, false, Vector3.zero, -1, string.Empty);
				}
				timeLastLeftStarted = Time.time;
			}
			else if (rStickValue > 0.0f)
			{
				if ( Time.time - timeLastRightStarted < 0.5f && lastTimeRightDur < 0.8f ) // double tap
				{
					CControlEvents.ProcessControlEvents("RotateCamLeft", -1, false, Vector3.zero, -1, string.Empty);
				}
				timeLastRightStarted = Time.time;
			}
			
		}
		else if (rStickValue == 0.0f)
		{
			if (lastHorValue < -0.0f)
			{
				lastTimeLeftDur = Time.time - timeLastLeftStarted;
			}
			else if (lastHorValue > 0.0f)
			{
				lastTimeRightDur = Time.time - timeLastRightStarted;
			}
		}
		
		lastHorValue = rStickValue;
	}
#endregion control_processing

#region inputs
	/// <summary>
	/// Returns one axis from the active source; unknown controls give 0. On the MogaInput path the
	/// triggers read as 1 only in the frame their button goes down, the vertical sticks are
	/// negated, and the D-pad is built from held buttons 16 to 19 with one direction taking
	/// priority, for example 18 held gives -1 even when 19 is held too.
	/// </summary>
	public static float GetAxisValue(EGamepadControls ctrl)
	{
		switch (ctrl)
		{
			case EGamepadControls.AXIS_LT:
				if (s_MogaActive)
				{
					return _GetButtonState(12) ? 1.0f : 0.0f;
				}
				return InControl.InputManager.ActiveDevice.LeftTrigger.Value;
				
			case EGamepadControls.AXIS_RT:
				if (s_MogaActive)
				{
					return _GetButtonState(11) ? 1.0f : 0.0f;
				}
				return InControl.InputManager.ActiveDevice.RightTrigger.Value;
				
			case EGamepadControls.AXIS_L_STICK_HOR:
				if (s_MogaActive)
				{
					return MogaInput.GetAxis("Horizontal");
				}
				return InControl.InputManager.ActiveDevice.LeftStickX.Value;
			
			case EGamepadControls.AXIS_L_STICK_VERT:
				if (s_MogaActive)
				{
					return -MogaInput.GetAxis("Vertical");
				}
				return InControl.InputManager.ActiveDevice.LeftStickY.Value;
			
			case EGamepadControls.AXIS_R_STICK_HOR:
				if (s_MogaActive)
				{
					return MogaInput.GetAxis("RHorizontalAndroid");
				}
				return InControl.InputManager.ActiveDevice.RightStickX.Value;
				
			case EGamepadControls.AXIS_PAD_HOR:
				if (s_MogaActive)
				{
					float val = 0;
					if (_IsButtonHeld(18))
					{
						val = -1;
					}
					else if (_IsButtonHeld(19))
					{
						val = 1;
					}
					return val;
				}
				return InControl.InputManager.ActiveDevice.DPadX.Value;
			
			case EGamepadControls.AXIS_PAD_VERT:
				if (s_MogaActive)
				{
					float val = 0;
					if (_IsButtonHeld(16))
					{
						val = 1;
					}
					else if (_IsButtonHeld(17))
					{
						val = -1;
					}
					return val;
				}
				return InControl.InputManager.ActiveDevice.DPadY.Value;

			case EGamepadControls.AXIS_R_STICK_VERT:
				if (s_MogaActive)
				{
					return -MogaInput.GetAxis("RVerticalAndroid");
				}
				return InControl.InputManager.ActiveDevice.RightStickY.Value;
		}

		return 0;
	}

	/// <summary>
	/// Held state is read only for button A; every other control returns false.
	/// </summary>
	public static bool IsButtonHeld(EGamepadControls ctrl)
	{
		switch (ctrl)
		{
			case EGamepadControls.BUTTON_A:
				if (s_MogaActive)
				{
					return _IsButtonHeld(0);
				}
				return InControl.InputManager.ActiveDevice.Action1.IsPressed;
		}

		return false;
	}

	/// <summary>
	/// Returns whether a button went down in this frame, from MogaInput key-down or InControl
	/// WasPressed, so holding a button reports true only once. Controls without a case return
	/// false.
	/// </summary>
	public static bool GetButtonState(EGamepadControls ctrl)
	{
		switch (ctrl)
		{
			case EGamepadControls.BUTTON_A:
				if (s_MogaActive)
				{
					return _GetButtonState(0);
				}
				return InControl.InputManager.ActiveDevice.Action1.WasPressed;
				
			case EGamepadControls.BUTTON_B:
				if (s_MogaActive)
				{
					return _GetButtonState(1);
				}
				return InControl.InputManager.ActiveDevice.Action2.WasPressed;
				
			case EGamepadControls.BUTTON_X:
				if (s_MogaActive)
				{
					return _GetButtonState(3);
				}
				return InControl.InputManager.ActiveDevice.Action3.WasPressed;
			
			case EGamepadControls.BUTTON_Y:
				if (s_MogaActive)
				{
					return _GetButtonState(4);
				}
				return InControl.InputManager.ActiveDevice.Action4.WasPressed;
				
			case EGamepadControls.BUTTON_LB:
				if (s_MogaActive)
				{
					return _GetButtonState(6);
				}
				return InControl.InputManager.ActiveDevice.LeftBumper.WasPressed;
			
			case EGamepadControls.BUTTON_RB:
				if (s_MogaActive)
				{
					return _GetButtonState(7);
				}
				return InControl.InputManager.ActiveDevice.RightBumper.WasPressed;
			
			case EGamepadControls.BUTTON_L_STICK:
				if (s_MogaActive)
				{
					return _GetButtonState(13);
				}
				return InControl.InputManager.ActiveDevice.LeftStickButton.WasPressed;
			
			case EGamepadControls.BUTTON_R_STICK:
				if (s_MogaActive)
				{
					return _GetButtonState(14);
				}
				return InControl.InputManager.ActiveDevice.RightStickButton.WasPressed;
				
			case EGamepadControls.BUTTON_START:
				if (s_MogaActive)
				{
					return _GetButtonState(9);
				}
				return InControl.InputManager.ActiveDevice.MenuWasPressed;
				
			case EGamepadControls.BUTTON_BACK:
				if (s_MogaActive)
				{
					return _GetButtonState(8);
				}
				// On the InControl path the back button never reports on Shield devices or on
				// Android.
				if (CTools.IsDeviceShield())
				{
					return false;
				}
				if (Application.platform == RuntimePlatform.Android)
				{
					return false;
				}
				// On other platforms back is read through joystick button index 6 and passed
				// through the s_BackPressed latch: the first true frame returns true and sets the
				// latch, later true frames return false, and a false frame clears it.
				bool tempButtonState = _GetButtonState(6);
				if (!tempButtonState)
				{
					s_BackPressed = false;
				}
				else
				{
					if (!s_BackPressed)
					{
						s_BackPressed = true;
						return true;
					}
				}
				return false;
		}
		return false;
	}

	/// <summary>
	/// Reports whether button K went down in this frame on any of joysticks 1 to 4, for indices 0
	/// to 19; any other index returns false.
	/// </summary>
	private static bool _GetButtonState(int butt_idx)
	{
		switch (butt_idx)
		{
			case 0:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button0)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button0)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button0)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button0));
			case 1:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button1)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button1)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button1)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button1));
			case 2:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button2)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button2)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button2)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button2));
			case 3:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button3)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button3)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button3)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button3));
			case 4:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button4)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button4)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button4)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button4));
			case 5:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button5)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button5)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button5)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button5));
			case 6:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button6)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button6)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button6)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button6));
			case 7:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button7)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button7)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button7)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button7));
			case 8:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button8)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button8)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button8)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button8));
			case 9:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button9)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button9)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button9)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button9));
			case 10:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button10)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button10)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button10)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button10));
			case 11:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button11)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button11)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button11)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button11));
			case 12:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button12)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button12)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button12)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button12));
			case 13:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button13)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button13)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button13)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button13));
			case 14:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button14)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button14)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button14)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button14));
			case 15:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button15)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button15)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button15)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button15));
			case 16:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button16)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button16)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button16)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button16));
			case 17:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button17)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button17)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button17)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button17));
			case 18:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button18)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button18)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button18)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button18));
			case 19:
				return (MogaInput.GetKeyDown(KeyCode.Joystick1Button19)
						|| MogaInput.GetKeyDown(KeyCode.Joystick2Button19)
						|| MogaInput.GetKeyDown(KeyCode.Joystick3Button19)
						|| MogaInput.GetKeyDown(KeyCode.Joystick4Button19));
			default:
				return false;
		}
	}

	/// <summary>
	/// Same index-to-key mapping as _GetButtonState, but reports the button as held in any frame it
	/// is down on any of joysticks 1 to 4.
	/// </summary>
	private static bool _IsButtonHeld(int butt_idx)
	{
		switch (butt_idx)
		{
			case 0:
				return (MogaInput.GetKey(KeyCode.Joystick1Button0)
						|| MogaInput.GetKey(KeyCode.Joystick2Button0)
						|| MogaInput.GetKey(KeyCode.Joystick3Button0)
						|| MogaInput.GetKey(KeyCode.Joystick4Button0));
			case 1:
				return (MogaInput.GetKey(KeyCode.Joystick1Button1)
						|| MogaInput.GetKey(KeyCode.Joystick2Button1)
						|| MogaInput.GetKey(KeyCode.Joystick3Button1)
						|| MogaInput.GetKey(KeyCode.Joystick4Button1));
			case 2:
				return (MogaInput.GetKey(KeyCode.Joystick1Button2)
						|| MogaInput.GetKey(KeyCode.Joystick2Button2)
						|| MogaInput.GetKey(KeyCode.Joystick3Button2)
						|| MogaInput.GetKey(KeyCode.Joystick4Button2));
			case 3:
				return (MogaInput.GetKey(KeyCode.Joystick1Button3)
						|| MogaInput.GetKey(KeyCode.Joystick2Button3)
						|| MogaInput.GetKey(KeyCode.Joystick3Button3)
						|| MogaInput.GetKey(KeyCode.Joystick4Button3));
			case 4:
				return (MogaInput.GetKey(KeyCode.Joystick1Button4)
						|| MogaInput.GetKey(KeyCode.Joystick2Button4)
						|| MogaInput.GetKey(KeyCode.Joystick3Button4)
						|| MogaInput.GetKey(KeyCode.Joystick4Button4));
			case 5:
				return (MogaInput.GetKey(KeyCode.Joystick1Button5)
						|| MogaInput.GetKey(KeyCode.Joystick2Button5)
						|| MogaInput.GetKey(KeyCode.Joystick3Button5)
						|| MogaInput.GetKey(KeyCode.Joystick4Button5));
			case 6:
				return (MogaInput.GetKey(KeyCode.Joystick1Button6)
						|| MogaInput.GetKey(KeyCode.Joystick2Button6)
						|| MogaInput.GetKey(KeyCode.Joystick3Button6)
						|| MogaInput.GetKey(KeyCode.Joystick4Button6));
			case 7:
				return (MogaInput.GetKey(KeyCode.Joystick1Button7)
						|| MogaInput.GetKey(KeyCode.Joystick2Button7)
						|| MogaInput.GetKey(KeyCode.Joystick3Button7)
						|| MogaInput.GetKey(KeyCode.Joystick4Button7));
			case 8:
				return (MogaInput.GetKey(KeyCode.Joystick1Button8)
						|| MogaInput.GetKey(KeyCode.Joystick2Button8)
						|| MogaInput.GetKey(KeyCode.Joystick3Button8)
						|| MogaInput.GetKey(KeyCode.Joystick4Button8));
			case 9:
				return (MogaInput.GetKey(KeyCode.Joystick1Button9)
						|| MogaInput.GetKey(KeyCode.Joystick2Button9)
						|| MogaInput.GetKey(KeyCode.Joystick3Button9)
						|| MogaInput.GetKey(KeyCode.Joystick4Button9));
			case 10:
				return (MogaInput.GetKey(KeyCode.Joystick1Button10)
						|| MogaInput.GetKey(KeyCode.Joystick2Button10)
						|| MogaInput.GetKey(KeyCode.Joystick3Button10)
						|| MogaInput.GetKey(KeyCode.Joystick4Button10));
			case 11:
				return (MogaInput.GetKey(KeyCode.Joystick1Button11)
						|| MogaInput.GetKey(KeyCode.Joystick2Button11)
						|| MogaInput.GetKey(KeyCode.Joystick3Button11)
						|| MogaInput.GetKey(KeyCode.Joystick4Button11));
			case 12:
				return (MogaInput.GetKey(KeyCode.Joystick1Button12)
						|| MogaInput.GetKey(KeyCode.Joystick2Button12)
						|| MogaInput.GetKey(KeyCode.Joystick3Button12)
						|| MogaInput.GetKey(KeyCode.Joystick4Button12));
			case 13:
				return (MogaInput.GetKey(KeyCode.Joystick1Button13)
						|| MogaInput.GetKey(KeyCode.Joystick2Button13)
						|| MogaInput.GetKey(KeyCode.Joystick3Button13)
						|| MogaInput.GetKey(KeyCode.Joystick4Button13));
			case 14:
				return (MogaInput.GetKey(KeyCode.Joystick1Button14)
						|| MogaInput.GetKey(KeyCode.Joystick2Button14)
						|| MogaInput.GetKey(KeyCode.Joystick3Button14)
						|| MogaInput.GetKey(KeyCode.Joystick4Button14));
			case 15:
				return (MogaInput.GetKey(KeyCode.Joystick1Button15)
						|| MogaInput.GetKey(KeyCode.Joystick2Button15)
						|| MogaInput.GetKey(KeyCode.Joystick3Button15)
						|| MogaInput.GetKey(KeyCode.Joystick4Button15));
			case 16:
				return (MogaInput.GetKey(KeyCode.Joystick1Button16)
						|| MogaInput.GetKey(KeyCode.Joystick2Button16)
						|| MogaInput.GetKey(KeyCode.Joystick3Button16)
						|| MogaInput.GetKey(KeyCode.Joystick4Button16));
			case 17:
				return (MogaInput.GetKey(KeyCode.Joystick1Button17)
						|| MogaInput.GetKey(KeyCode.Joystick2Button17)
						|| MogaInput.GetKey(KeyCode.Joystick3Button17)
						|| MogaInput.GetKey(KeyCode.Joystick4Button17));
			case 18:
				return (MogaInput.GetKey(KeyCode.Joystick1Button18)
						|| MogaInput.GetKey(KeyCode.Joystick2Button18)
						|| MogaInput.GetKey(KeyCode.Joystick3Button18)
						|| MogaInput.GetKey(KeyCode.Joystick4Button18));
			case 19:
				return (MogaInput.GetKey(KeyCode.Joystick1Button19)
						|| MogaInput.GetKey(KeyCode.Joystick2Button19)
						|| MogaInput.GetKey(KeyCode.Joystick3Button19)
						|| MogaInput.GetKey(KeyCode.Joystick4Button19));
			default:
				return false;
		}
	}

#endregion inputs

#region extended_funcs
	/// <summary>
	/// Sets the flag that ProcessControls reads on every frame, so the change takes effect on the
	/// next call.
	/// </summary>
	public static void EnableLeftStickAltBehavior(bool enable)
	{
		s_LeftStickAltBehaviorEnabled = enable;
	}

	/// <summary>
	/// Public field that ProcessControls checks first; while false no gamepad input is handled at
	/// all.
	/// </summary>
	public static bool s_GamepadAllowed = true;
	/// <summary>
	/// Turns gamepad handling on or off, keeps the options checkbox and the stored preference in
	/// step, and moves the UI selection. On Xbox a request to disable is logged and ignored, but
	/// enabling still runs.
	/// </summary>
	public static void SetGamepadAllowed(bool allowed)
	{
		if (CTools.IsDeviceXbox() && !allowed)
		{
			Debug.LogWarning("cannot disable gamepad on XboxOne, ignoring request");
			return;
		}
		
		s_GamepadAllowed = allowed;
		CGUIOptions.SetGamepadEnabledCheckBox(allowed);
		// The value is persisted under this key so it can be read back as the player's setting.
		Registry.StoreBool("DefaultPlayer_Prefs_GamepadAllowed", s_GamepadAllowed);
		
		if (!allowed)
		{
			UICamera.selectedObject = null;
		}
		else if (CLevelInit.IsPlayableLvl())
		{
			UICamera.selectedObject = GameObject.Find("_GUIDatapad/Camera/AnchorCenter/Panel Options/OptionsContent/BasicOptions/ButtonBack");
		}
		else
		{
			UICamera.selectedObject = GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/ButtonBack");
		}
		
		// MogaInput keeps its own copy of the flag, which is updated after the UI changes.
		MogaInput.s_GamepadAllowed = allowed;
	}
#endregion extended_funcs
}
