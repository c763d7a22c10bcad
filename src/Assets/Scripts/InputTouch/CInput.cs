/*
 * Turns raw mouse, touch, keyboard and gamepad input into touch-style events (touch, hold,
 * release, drag, drag release, pinch, double touch) and sends them to a single IInputHandler. Each
 * Update first runs ProcessScreenInput. That fills at most two TTouch slots from the mouse or from
 * Unity touches. It then calls ProcessTouchEnd for lifted pointers and UpdateTouch to classify
 * each live slot. Update then keeps a released drag moving with inertia and, off mobile, handles
 * keyboard and mouse camera controls. Static methods work through the s_Instance singleton set in
 * Awake. Counters and the ignore-till-release flag shared by those methods decide whether scene
 * input is processed at all.
 */
using UnityEngine;

public class CInput : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Seconds of real time after which a touch that has not dragged becomes a hold; UpdateTouch
    /// compares it against realtimeSinceStartup minus StartTime.
    /// </summary>
    private const float HOLD_INIT_TIME = 0.4f;
    /// <summary>
    /// Number of TTouch slots; a finger that starts while both slots hold an Id other than -1 is
    /// not tracked.
    /// </summary>
    private const int MAX_TOUCHES = 2;

    /// <summary>
    /// Set by the first Awake. SetInputHandler, NGUIButtonsEnabled, EnableNGUIButtons,
    /// EnableSceneTouchControls and IgnoreCurrentTouch test it before use; the other static methods
    /// dereference it directly.
    /// </summary>
    private static CInput s_Instance;

    /// <summary>
    /// Receiver of every EventTouch_* and EventButton_* wrapper below; those wrappers call it
    /// without a null test, so SetInputHandler has to run before input reaches them.
    /// </summary>
    private IInputHandler m_InputHandler;

	/// <summary>
	/// Nesting counter: each non-forced disable adds 1 and each enable subtracts 1, clamped to
	/// 0..10, and scene input runs only at 0. Two disables therefore need two enables.
	/// </summary>
	private int m_SceneTouchControlsDisabled = 0;
	/// <summary>
	/// Set when scene controls go from disabled to enabled, or by IgnoreCurrentTouch. Update clears
	/// it only in a frame with no touches and the left mouse button up, so a press already down at
	/// that moment is never processed.
	/// </summary>
	private bool m_IgnoreTouchCtrlsTillRelease = false;

	/// <summary>
	/// Same counting rules as m_SceneTouchControlsDisabled, read through NGUIButtonsEnabled.
	/// </summary>
	private int m_NGUIButtonsDisabled = 0;

    /// <summary>
    /// State of one tracked pointer. As a struct in an array, it is changed through m_Touch[i] so
    /// writes land in the array element. Assigning it copies all fields, and the copy keeps
    /// references to the same buffer arrays.
    /// </summary>
    private struct TTouch
    {
		// Raw communication variables
        public int Id;
        public Vector2 Pos; //Position in SCREEN COORDS (1 unit = 1 pixel)
        public Vector2 RawDeltaPos; //Delta in REAL WORLD UNITS (1 unit = 1 cm)
		public Vector2 DeltaPos; //Smooth delta in SCREEN COORDS (1 unit = 1 pixel)
		public Vector2 TotalDeltaPos; //Total accumulated delta in REAL WORLD UNITS (1 unit = 1 cm)
        /// <summary>
        /// Pos as it was at the end of the previous ProcessScreenInput; RawDeltaPos is computed as
        /// Pos minus LastPos.
        /// </summary>
        public Vector2 LastPos;
        /// <summary>
        /// Real time at which the touch began. After a pinch ends it is pushed to 1e+37, so now
        /// minus StartTime stays negative and the remaining finger cannot turn into a hold.
        /// </summary>
        public float StartTime;
        /// <summary>
        /// Set when a slot is filled; the next pass of ProcessScreenInput calls ResetFlags, which
        /// also clears Begin.
        /// </summary>
        public bool Begin;
        /// <summary>
        /// Set on mouse-up or on the Ended or Canceled phase, and consumed and cleared by
        /// ProcessTouchEnd.
        /// </summary>
        public bool End;

		// Internals (NOT ALWAYS UP TO DATE)
        public bool Holding;
        /// <summary>
        /// Dragging is true while the drag is live and is cleared by EndDrag. Dragged stays true
        /// for the rest of the touch and suppresses hold detection and the plain release event.
        /// DynamicDrag marks inertia running after release.
        /// </summary>
        public bool Dragging;
        public bool Dragged;
        public bool DynamicDrag;

		// GUI Element hitten
		public EGUIElement GUIElement;
		public string GUIElementName;

		// Smooth delta buffer
		private const int TOUCHDELTABUFFER_MAXITEMS = 60;
		/// <summary>
		/// Seconds of samples kept in the moving average; older samples are removed once the summed
		/// time reaches this.
		/// </summary>
		private const float TOUCHDELTABUFFER_MAXTIME = 0.15f;
		/// <summary>
		/// Longest frame time one sample may claim; longer frames get their delta scaled down in
		/// proportion.
		/// </summary>
		private const float TOUCH_MAX_DELTA_TIME = 0.05f;
		/// <summary>
		/// Marks the buffer as written since the last reset, so ResetSmoothDeltaPos only reseeds
		/// when needed.
		/// </summary>
		private bool m_TouchCounterUsed;
		/// <summary>
		/// Next write index into the ring; m_TouchDeltaBufferCtr_Last is the oldest sample still
		/// counted.
		/// </summary>
		private int m_TouchDeltaBufferCtr;
		private int m_TouchDeltaBufferCtr_Last;
		/// <summary>
		/// Running sum of delta times frame time over the samples in the window; m_TouchTimeCtr is
		/// the matching sum of frame times.
		/// </summary>
		private Vector2 m_TouchDeltaCtr;
		private float m_TouchTimeCtr;
		private Vector2[] m_TouchBuffer_Pos;
		private float[] m_TouchBuffer_Time;

		/// <summary>
		/// Clears event and gesture flags only; position, deltas, Id and the smoothing buffer are
		/// kept.
		/// </summary>
		public void ResetFlags()
		{
			Begin = false;
			End = false;
			
			Holding = false;
			Dragged = false;
			Dragging = false;
			DynamicDrag = false;
		}

        /// <summary>
        /// Marks the slot free with Id -1 and allocates the ring. Used is set to true first so
        /// ResetSmoothDeltaPos actually seeds the new arrays.
        /// </summary>
        public void Init()
        {
            Id = -1;
			m_TouchBuffer_Pos = new Vector2[TOUCHDELTABUFFER_MAXITEMS];
			m_TouchBuffer_Time = new float[TOUCHDELTABUFFER_MAXITEMS];

			m_TouchCounterUsed = true;
			ResetSmoothDeltaPos ();
		}

		/// <summary>
		/// Adds one sample and returns the time-weighted average delta over the last 0.15 s.
		/// Example right after a reset (0.1 s of zero samples): delta (10,0) with 0.02 s adds 0.2
		/// to the sum, time becomes 0.12, and the result is (1.67,0). The seeded zeros damp the
		/// first frames.
		/// </summary>
		public Vector2 UpdateSmoothDeltaPos(Vector2 touchdelta)
		{
			m_TouchCounterUsed = true;
			
			float deltaTime = CRealtimeTiming.realTimeDelta;

			if (deltaTime > TOUCH_MAX_DELTA_TIME)
			{
				// A 0.1 s frame with delta (2,0) is stored as (1,0) over 0.05 s, so its weight in
				// the sum drops from 0.2 to 0.05.
				touchdelta *= TOUCH_MAX_DELTA_TIME / deltaTime;
				deltaTime = TOUCH_MAX_DELTA_TIME;
			}

			m_TouchBuffer_Pos[m_TouchDeltaBufferCtr] = touchdelta;
			m_TouchBuffer_Time[m_TouchDeltaBufferCtr] = deltaTime;

			m_TouchDeltaBufferCtr++;

			if (m_TouchDeltaBufferCtr >= TOUCHDELTABUFFER_MAXITEMS)
			{
				m_TouchDeltaBufferCtr = 0;
			}

			m_TouchDeltaCtr += touchdelta * deltaTime;
			m_TouchTimeCtr += deltaTime;

			// Evicts oldest samples until under 0.15 s. The second condition is true when the
			// write index has wrapped onto the oldest sample, meaning the ring is full.
			while (m_TouchTimeCtr >= TOUCHDELTABUFFER_MAXTIME || m_TouchDeltaBufferCtr == m_TouchDeltaBufferCtr_Last)
			{
				m_TouchDeltaCtr -= m_TouchBuffer_Pos[m_TouchDeltaBufferCtr_Last] * m_TouchBuffer_Time[m_TouchDeltaBufferCtr_Last];
				m_TouchTimeCtr -= m_TouchBuffer_Time[m_TouchDeltaBufferCtr_Last];

				m_TouchDeltaBufferCtr_Last++;

				if (m_TouchDeltaBufferCtr_Last >= TOUCHDELTABUFFER_MAXITEMS)
				{
					m_TouchDeltaBufferCtr_Last = 0;
				}
			}

			return GetSmoothDeltaPos();
		}

		/// <summary>
		/// Sum of delta times time divided by total time; right after a reset the divisor is 0.1.
		/// </summary>
		public Vector2 GetSmoothDeltaPos()
		{
			return m_TouchDeltaCtr / m_TouchTimeCtr;
		}

		/// <summary>
		/// Seeds the window with 0.1 s of zero movement so the next touch starts smoothed from rest
		/// rather than from the previous touch's samples.
		/// </summary>
		public void ResetSmoothDeltaPos()
		{
			if (m_TouchCounterUsed)
			{
				m_TouchCounterUsed = false;

				m_TouchDeltaBufferCtr_Last = 0;
				m_TouchDeltaBufferCtr = 5;

				m_TouchTimeCtr = 0.1f;
				m_TouchDeltaCtr.Set (0f, 0f);

				// The <= fills indices 0 to 5 at 0.1 / 5 = 0.02 s each. Indices 0 to 4 form the
				// window and sum to 0.1, and index 5 is the next write slot.
				for (int i = 0; i <= m_TouchDeltaBufferCtr; i++)
				{
					m_TouchBuffer_Pos[i].Set (0f, 0f);
					m_TouchBuffer_Time[i] = m_TouchTimeCtr / m_TouchDeltaBufferCtr;
				}
			}
		}
    }

    /// <summary>
    /// Slot 0 is the only one that sends drag, hold and touch events. Slot 1 serves pinch and its
    /// own release.
    /// </summary>
    private TTouch[] m_Touch = new TTouch[MAX_TOUCHES];
    /// <summary>
    /// Drag threshold set in Start as 8 times the screen factor. The squared form is compared with
    /// TotalDeltaPos.sqrMagnitude, and the plain form with the change in pinch distance.
    /// </summary>
    float MIN_DIST_FOR_DRAG;
    float MIN_DIST_FOR_DRAG_SQR;

	// The LMB/RMB simulated double-touch input
	bool m_PrevFrameLMBPRessed;
	bool m_PrevFrameRMBPRessed;
	
    /// <summary>
    /// m_PinchDistance is the last frame's scaled finger distance and m_PinchFirstDistance the
    /// distance when the pair was first seen; 0 means not yet recorded.
    /// </summary>
    private bool m_PinchActive = false;
    private float m_PinchDistance = 0;
    private float m_PinchFirstDistance = 0;

    /// <summary>
    /// Wheel zoom has no release, so a pinch release is sent once this real time passes without
    /// further scrolling.
    /// </summary>
    private float m_PinchReleaseTime = 0f;
    private bool m_PinchReleaseTimeSet = false;
    
    /// <summary>
    /// Previous touch count, used to fire the double touch only on the change to exactly two
    /// touches.
    /// </summary>
    private int m_PrevFrameTouchCount = 0;

    /// <summary>
    /// Unscaled seconds between this component's Updates, returned by GetRealTimeDelta. The first
    /// value measures from startup because m_LastTimeDeltaCheck starts at 0.
    /// </summary>
    private float m_RealTimeDelta;
    private float m_LastTimeDeltaCheck;
    
    /// <summary>
    /// When true in a debug build, every event wrapper logs its call.
    /// </summary>
    public bool m_DebugMe = false;
    
    #endregion

    #region Static methods
    /// <summary>
    /// Clears the singleton so the next Awake takes over as instance.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    #endregion Static methods

    #region Messages handlers

    /// <summary>
    /// Keeps only the first instance. A later one removes just this component with Destroy(this),
    /// not its GameObject, then the slots and CRealtimeTiming are set up.
    /// </summary>
    private void Awake()
    {
		if (s_Instance != null && s_Instance != this)
		{
			Debug.LogWarning ("CInput.Awake(): another instance exists, getting out of its way");
			Destroy (this);
			return;
		}

		s_Instance = this;

        for( int i = 0; i < MAX_TOUCHES; i++ )
        {
            m_Touch[ i ].Init();
        }

        CRealtimeTiming.Init();
    }

    public static void SetInputHandler(IInputHandler handler)
    {
		if( s_Instance == null )
		{
			Debug.LogError("no CInput instance!");
			return;
		}

        s_Instance.m_InputHandler = handler;
    }
    
    /// <summary>
    /// Stops inertia on both slots without sending a drag release; Dragging is left as it is.
    /// </summary>
    public static void ResetDynamicDrag()
    {
        for(int i = 0; i < 2; i++)
        {
            s_Instance.m_Touch[ i ].DynamicDrag = false;
        }
    }

    // Use this for initialization
    private void Start()
	{
		// Drag threshold of 8 units scaled by the screen factor, with its square cached for the
		// per-frame comparison.
		MIN_DIST_FOR_DRAG = 8.0f * CLevelInit.GetScreenFactor ();
		MIN_DIST_FOR_DRAG_SQR = MIN_DIST_FOR_DRAG * MIN_DIST_FOR_DRAG;

		Debug.Log( "CInput: ready" );
	}

	/// <summary>
	/// The mouse wheel stands in for a pinch: the scroll value is negated and scaled by 0.8, so 0.1
	/// becomes a pinch delta of -0.08. Each scrolling frame moves the release deadline to now plus
	/// 0.1 s, so one release follows the last scroll.
	/// </summary>
	void HandleMouseWheelZoom()
	{
		// Mouse Wheel Zoom

        // Cache the floating objects here since the input pinch messes up the floating texts
        if (Input.GetAxis("Mouse ScrollWheel") != 0.0f)
        {
            CGUIHUD.CacheFloatingObjects();

			EventTouch_Pinch (-Input.GetAxis ("Mouse ScrollWheel") * 0.8f);
            m_PinchReleaseTime = Time.realtimeSinceStartup + 0.1f;
            m_PinchReleaseTimeSet = true;
        }

		if (m_PinchReleaseTimeSet && Time.realtimeSinceStartup > m_PinchReleaseTime)
		{
			m_PinchReleaseTimeSet = false;
			
			EventTouch_PinchRelease ();
		}
	}
	
	/// <summary>
	/// E and Q send single camera rotation control events on key press, both with the argument 3.
	/// </summary>
	void HandleKeyboardCameraRotation()
	{
		// Keyboard Camera Rotation
		if(Input.GetKeyDown (KeyCode.E))
		{
			CControlEvents.ProcessControlEvents("RotateCamLeft", 3);
		}
		if(Input.GetKeyDown (KeyCode.Q))
		{
			CControlEvents.ProcessControlEvents("RotateCamRight", 3);
		}
	}

	/// <summary>
	/// Left and right rotate one step on key release and are skipped while smooth strategy rotation
	/// is set. Up and down zoom every frame they are held, scaled by Time.deltaTime, with up
	/// negative.
	/// </summary>
	void HandleArrowsCameraRotationAndZoom()
	{
		// Keyboard Camera Rotation And Zoom
		if(Input.GetKeyUp (KeyCode.LeftArrow))
		{
			if(!CCameraManager.s_CameraStrategySmoothRotation)
			{
				CCameraManager.RotateStrategyCamera (1);
			}
		}
		else if(Input.GetKeyUp (KeyCode.RightArrow))
		{
			if(!CCameraManager.s_CameraStrategySmoothRotation)
			{
				CCameraManager.RotateStrategyCamera (-1);
			}
		}
		
		if(Input.GetKey (KeyCode.UpArrow))
		{
			CGUIHUD.CacheFloatingObjects();
			CCameraManager.ZoomStrategyCamera (Time.deltaTime * -10f, true);
		}
		else if(Input.GetKey (KeyCode.DownArrow))
		{
			CGUIHUD.CacheFloatingObjects();
			CCameraManager.ZoomStrategyCamera (Time.deltaTime * 10f, true);
		}
    }

	void HandleCameraMovingByEdgeBump()
	{
		// Edge movement is considered only once the level is ready, the player has had controls
		// for some time, and the pointer is not over an NGUI object.
		if(!CLevelInit.IsLevelReadyToRun () || CLevelInit.GetTimePlayerGotControls () <= 0.0f)
		{
			return;
		}

		if( !CursorInValidArea() )
			return;

		Vector2 move = Vector2.zero;

		if(move != Vector2.zero)
		{
			CCameraManager.MoveStrategyCameraCorralled (move, 20f * Time.deltaTime);
		}
	}

	/// <summary>
	/// A wins over D and S wins over W when both are held, and W moves 1.5 against 1 for the other
	/// keys. The vector is passed with a step of 20 times Time.deltaTime.
	/// </summary>
	void HandleCameraMovingWithWASD()
	{
		Vector2 move = Vector2.zero;

		if(Input.GetKey (KeyCode.A))
        {
			move.x -= 1f;
        }
        else if (Input.GetKey (KeyCode.D))
        {
			move.x += 1f;
        }

		if(Input.GetKey (KeyCode.S))
        {
			move.y -= 1f;
        }
        else if (Input.GetKey (KeyCode.W))
        {
			move.y += 1.5f;
        }

		if(move != Vector2.zero)
		{
			CCameraManager.MoveStrategyCameraCorralled (move, 20f * Time.deltaTime);
		}
	}

	void Update ()
	{
		if(CTools.ShouldInvertScreen())
		{
			CTools.InvertScreen();
		}

		// Debug builds complete a playable level when four fingers touch.
		if( Debug.isDebugBuild && Input.touchCount == 4 && CLevelInit.IsPlayableLvl() )
		{
			DebugCompleteLevel();
			return;
		}

		if (CTools.PlayedOnComputer ())
		{
			// Hidden cursor becomes visible again as soon as it is moved
			if(!Cursor.visible)
			{
				// m_LastMousePos is refreshed here only while the cursor is hidden, so the first
				// movement after hiding shows it again.
				if(m_LastMousePos != Input.mousePosition)
				{
					Cursor.visible = true;
				}
 
                m_LastMousePos = Input.mousePosition;
			}

		}

		// Measured before any early return below, so GetRealTimeDelta is current even in
		// non-playable levels.
		m_RealTimeDelta = Time.realtimeSinceStartup - m_LastTimeDeltaCheck;
		m_LastTimeDeltaCheck = Time.realtimeSinceStartup;
		
		CGamepadControls.RecheckConnectedGamepads();

		// Handle - Back - and - Home - buttons:
		CheckAndroidButtons ();

		// Screen inversion, cursor, gamepad detection and the back key run in every level;
		// everything below needs a playable level.
		if(!CLevelInit.IsPlayableLvl())
			{ return; }

		{
			// Idle fly thru
            if (CCameraIdleFlyThru.IdleFlyThruCamPresent() && CControls.GetTimeSinceLastuserInput() > CCameraIdleFlyThru.GetIdleTimeToStart() && !CCameraIdleFlyThru.IsActive() && !CCameraSpectate.IsActive())
            {
                // The idle fly by stays disabled unless the game waits for a player action
                if (CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION ||
                    CGUIIngameMenu.IsInGameMenuActive() || CGUIDatapad.IsDatapadActive())
                {
                    // Restarting the idle timer makes the fly-through wait a full idle period
                    // again after the game returns to waiting for a player action.
                    CControls.ResetLastUserInputTime();
                }
                else
                {
                    CCameraIdleFlyThru.EnableCam(true);
                }
            }
		}

	    {
	        // Cleared only when neither a touch nor the left mouse button is down, so scene input
	        // resumes with a fresh press.
	        if(m_IgnoreTouchCtrlsTillRelease)
	        {
                bool touchstatus = Input.touches.Length != 0;
	            if(touchstatus == false && Input.GetMouseButton(0) == false)
	            {
	                m_IgnoreTouchCtrlsTillRelease = false;
	            }
	        }
	    }
		
		// Must run before ProcessScreenInput, because UpdateSmoothDeltaPos reads
		// CRealtimeTiming.realTimeDelta.
		CRealtimeTiming.UpdateRealTimeDelta();
		
		if(SceneTouchControlsEnabled() && !m_IgnoreTouchCtrlsTillRelease)
		{
			s_Instance.ProcessScreenInput ();
		}
		
		// Inertia
		for(int i = 0; i < MAX_TOUCHES; i++)
		{
			// Inertia after release: RawDeltaPos is in scaled units, so dividing by the screen
			// factor moves Pos back in pixels. The handler's return value sets the damping. With
			// dampen 5 and 0.02 s the lerp factor is 0.1, so the delta keeps 90% per frame.
			if(m_Touch[i].DynamicDrag)
			{
				m_Touch[i].Pos += m_Touch [i].RawDeltaPos / CLevelInit.GetScreenFactor ();

				m_Touch[i].TotalDeltaPos += m_Touch [i].RawDeltaPos;
				float dampen = EventTouch_Drag (m_Touch[i].RawDeltaPos, m_Touch[i].Pos, m_Touch[i].TotalDeltaPos);
				
				m_Touch[i].RawDeltaPos = Vector2.Lerp (m_Touch[i].RawDeltaPos, Vector2.zero, CRealtimeTiming.realTimeDelta * dampen);
				
				// Stops once the delta length falls below 0.01 or the handler returns 0; EndDrag
				// then sends the drag release.
				if(m_Touch[i].RawDeltaPos.sqrMagnitude < 0.0001f || dampen == 0.0f)
				{
					EndDrag (i, true);
				}
			}
		}
		
		// Process Android-specific things only (keyboard in debug mode)
		if(CTools.IsMobilePlatform() && SceneTouchControlsEnabled() && Debug.isDebugBuild)
		{
            // Test open keyboard (Android)
		    if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.C))
            {
                CDebugKeyboard.ShowKeyboard();
            }

            // Test Enter input (Android)
            if (Application.platform == RuntimePlatform.Android)
			{
				if(Input.GetKeyDown (KeyCode.Return) ||
					Input.GetKeyDown ("enter") ||
					Input.GetKeyDown (KeyCode.KeypadEnter) ||
					Input.GetKeyDown ("return"))
		        {
                    CDebugKeyboard.PressedEnter();
                }
			}
        }
        
		{
			// Gamepad input runs on every platform, before the mobile return below.
			if(CGamepadControls.IsGamepadConnected ())
			{
				CGamepadControls.ProcessControls();
			}
		}
		
		// Everything after this is mouse and keyboard only.
		if(CTools.IsMobilePlatform ())
		{
			// In-game entirely controller by touch and internal events by system.
			return;
		}

        // Mouse controlled camera on non-mobile platforms
        if(Input.GetAxis ("Mouse X") > 0 || Input.GetAxis ("Mouse Y") > 0)
		{
			Cursor.visible = true;
		}
		
		{
			// While an external game event runs, no mouse or keyboard camera control is processed.
			if(CGameEvents.IsExtEventActive ())
				{ return; }
		}

		// During enemy actions only zoom and camera rotation stay available.
		if (CTurnManager.GetCurrState () == ETurnState.ENM_ACTION_UNDERWAY)
		{
			HandleMouseWheelZoom();
			HandleArrowsCameraRotationAndZoom();
			HandleKeyboardCameraRotation();
			return;
		}

		// While the datapad is open, only gamepad input is passed on.
		if(CGUIDatapad.IsDatapadActive ())
		{
			if(CGamepadControls.IsGamepadConnected ())
			{
				CGamepadControls.ProcessControls ();
			}
			return;
		}

		// Debug builds: Right Shift plus L completes the level.
		bool isadmin = Debug.isDebugBuild && Input.GetKey (KeyCode.RightShift);
        if (isadmin && Input.GetKeyDown (KeyCode.L) && CLevelInit.IsPlayableLvl ())
        {
            DebugCompleteLevel ();
            return;
        }

		// While the camera focuses or moves on its own, manual camera input is skipped for the
		// frame.
		if (CCameraManager.IsCameraFocusing ())
		{
			return;
		}

		if (CCameraManager.GetStrategyCamera ().IsMoving ())
		{
			return;
		}
		
		HandleMouseWheelZoom();
		
		HandleKeyboardCameraRotation();
        HandleCameraMovingByEdgeBump();
        HandleCameraMovingWithWASD();
        // Right mouse button: press starts free rotation, holding rotates by the last stored mouse
        // position minus the current one times the screen factor, and release finishes. The stored
        // position is updated just below, so the delta spans one frame.
        if (Input.GetMouseButton(1))
        {
            if (Input.GetMouseButtonDown(1))
            {
                CCameraManager.GetStrategyCamera().StartFreeRotate();
            }
            else
            {
                Vector3 delta = (m_LastMousePos - Input.mousePosition);
                CCameraManager.FreeRotateStrategyCamera(CLevelInit.GetScreenFactor() * delta);
            }
        }
        else if (Input.GetMouseButtonUp(1))
        {
            CCameraManager.GetStrategyCamera().FinishFreeRotate();
        }

		// Stored every frame so the right-button rotation delta is per frame.
		m_LastMousePos = Input.mousePosition;

		// Keys 1 to 4 select characters 0 to 3. The other keys send control events, take a
		// screenshot or open the datapad, all only while scene controls are enabled.
		if(SceneTouchControlsEnabled ())
		{
			if (Input.GetKeyDown (KeyCode.Alpha1) )
			{
				CControlEvents.ProcessControlEvents ("SetActiveChar", 0);
			}
			//Select Char 2:
			if (Input.GetKeyDown (KeyCode.Alpha2) )
			{
				CControlEvents.ProcessControlEvents ("SetActiveChar", 1);
			}
			//Select Char 3:
			if (Input.GetKeyDown (KeyCode.Alpha3) )
			{
				CControlEvents.ProcessControlEvents ("SetActiveChar", 2);
			}
			//Select Char 4:
			if (Input.GetKeyDown (KeyCode.Alpha4) )
			{
				CControlEvents.ProcessControlEvents ("SetActiveChar", 3);
			}

			if (Input.GetKeyDown (KeyCode.F11))
			{
				CTools.TakeScreenshot ();
			}
			if (Input.GetKeyDown (KeyCode.Tab))
			{
				CControlEvents.ProcessControlEvents ("SelectNextVisibleEnemy", 2);
			}
			if (Input.GetKeyDown (KeyCode.M) && !CControls.BlockedByGUI () && !CGameEvents.IsExtEventActive ())
			{
				CGUIDatapad.OpenDatapad (CGUIDatapad.OpeningContext.FromGame);
			}
			HandleArrowsCameraRotationAndZoom ();
			if (Input.GetKeyDown (KeyCode.Space))
			{
				CControlEvents.ProcessControlEvents ("SelectNextOperator", 2);
			}
			//End turn with the return or end keys.

			if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.End))
			{
				CControlEvents.ProcessControlEvents ("EndPlayerTurn", 2);
			}
		}
	}
	
    /// <summary>
    /// Last mouse position, used by the right-button rotation and by the cursor reshow check.
    /// </summary>
    Vector3 m_LastMousePos;

    bool CursorInValidArea()
    {
		// True only when NGUI reports no hovered object under the pointer.
		return ( UICamera.hoveredObject == null );
    }

    void CheckAndroidButtons()
    {
        // Unity reports the Android back button as Escape, so both reach CControls.PressedBack.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
			CControls.PressedBack(false);
        }
    }

    static public float GetRealTimeDelta()
    {
        return s_Instance.m_RealTimeDelta;
    }
    
    /// <summary>
    /// Forces every active slot through ProcessTouchEnd. That may start inertia on slot 0, but the
    /// EndDrag calls after it stop the drag at once. Only slot 0 sends the drag release event.
    /// </summary>
    void ReleaseInput()
    {
		for(int i=0; i < MAX_TOUCHES; i++)
		{
			if(m_Touch[i].Id != -1)
			{
				m_Touch[i].End = true;
			}
		}
		
		ProcessTouchEnd ();
		
		for(int i=0; i < MAX_TOUCHES; i++)
		{
			EndDrag (i, (i == 0));
		}
    }
    
    public static bool NGUIButtonsEnabled()
    {
		// With no instance, buttons count as enabled.
		if(!s_Instance)
			return true;

		return s_Instance.m_NGUIButtonsDisabled == 0;
    }

	/// <summary>
	/// Non-forced calls nest like a counter. force sets the count to exactly 0 or 1, dropping any
	/// earlier nesting.
	/// </summary>
	public static void EnableNGUIButtons(bool enable, bool force = false)
    {
		if(s_Instance)
		{
			if(!force)
			{
				s_Instance.m_NGUIButtonsDisabled += (!enable) ? 1 : -1;
			} 
			else
			{
				s_Instance.m_NGUIButtonsDisabled = enable ? 0 : 1;
			}
			
			s_Instance.m_NGUIButtonsDisabled = Mathf.Clamp(s_Instance.m_NGUIButtonsDisabled, 0, 10);
		}
    }

    public static bool SceneTouchControlsEnabled()
    {
		// Needs an instance; unlike the NGUI query there is no fallback.
		return s_Instance.m_SceneTouchControlsDisabled == 0;
    }

	//Public wrapper for touch/mouse controls disabling.
    public static void EnableSceneTouchControls( bool enable, bool force = false )
    {
		if(s_Instance)
		{
			// The count before this call is kept to detect the change from disabled to enabled.
			// ReleaseInput below runs for enable and disable calls alike.
			int prev = s_Instance.m_SceneTouchControlsDisabled;

			//Release all the touch input in the moment it's disabled.
			s_Instance.ReleaseInput();
		
			if(!force)
			{
				s_Instance.m_SceneTouchControlsDisabled += !(enable) ? 1 : -1;
			} 
			else
			{
				s_Instance.m_SceneTouchControlsDisabled = enable ? 0 : 1;
			}
		
			s_Instance.m_SceneTouchControlsDisabled = Mathf.Clamp (s_Instance.m_SceneTouchControlsDisabled, 0, 10);

			// Example: count 1 and an enable brings it to 0, so a touch still held at that moment
			// is ignored until it lifts.
			if(prev > 0 && s_Instance.m_SceneTouchControlsDisabled == 0)
			{
				s_Instance.m_IgnoreTouchCtrlsTillRelease = true;
			}
		}
    }

	public static void IgnoreCurrentTouch()
	{
		if(!s_Instance)
			{ return; }

        // The current press, and anything pressed before all touches lift, is skipped by Update.
        s_Instance.m_IgnoreTouchCtrlsTillRelease = true;
	}

    /////// PRIVATE ///////
    void ProcessTouchEnd()
    {
        // Slot 0 ended. A drag becomes inertia, using the larger of the smoothed and last raw
        // delta as its speed. Dragging stays true, so Update's inertia loop later sends the drag
        // release. Otherwise exactly one of pinch release, hold release or plain release fires, in
        // that priority.
        if (m_Touch[0].Id != -1 && m_Touch[0].End)
        {
            m_Touch[0].End = false;
            m_Touch[0].Id = -1;

            if (m_Touch[ 0 ].Dragging)
            {

				if(m_Touch[0].GetSmoothDeltaPos().sqrMagnitude > m_Touch[0].RawDeltaPos.sqrMagnitude)
				{
					m_Touch[0].RawDeltaPos = m_Touch[0].GetSmoothDeltaPos();
				}
                
                m_Touch[ 0 ].DynamicDrag = true;
                EventTouch_DragEndRaw ();
            }
            else
            {
                if (m_PinchActive)
                {
                    m_PinchActive = false;
                    EventTouch_PinchRelease();
                }
                else if (m_Touch[0].Holding)
                {
                    EventTouch_HoldRelease(m_Touch[0].Pos, m_Touch[0].GUIElementName);
                }
				else if (!m_Touch[ 0 ].Dragged)
                {
					EventTouch_Release(m_Touch[0].Pos, m_Touch[0].GUIElementName);
                }
            }
            // Clears the smoothing window so the next touch does not inherit this one's motion.
            m_Touch[0].ResetSmoothDeltaPos();
        }

        // Second finger lifted. Ending a pinch resets slot 0 so it can start a new drag from rest.
        if( m_Touch[ 1 ].Id != -1 && m_Touch[ 1 ].End )
        {
            m_Touch[ 1 ].End = false;
            m_Touch[ 1 ].Id = -1;			

			if(m_PinchActive)
			{
				m_PinchActive = false;
				EventTouch_PinchRelease ();
				
                // Reinitialize the first touch for a new drag. Otherwise we get a massive delta.
                m_Touch[0].StartTime = 1e+37f;
				// The accumulated distance is cleared too, so the remaining finger must move past
				// the drag threshold again.
				m_Touch[ 0 ].TotalDeltaPos = Vector2.zero;
				m_Touch[ 0 ].ResetSmoothDeltaPos ();
			}
			else if(!m_Touch[ 1 ].Dragged 
				&& !m_Touch[ 1 ].Holding
				&& m_Touch[ 1 ].GUIElement != EGUIElement.FallthroughButton)
			{
				// The second finger sends a plain release only if it never dragged or held and did
				// not start on a FallthroughButton.
				EventTouch_Release(m_Touch[1].Pos, m_Touch[1].GUIElementName);
			}
        }
    }
    
    /// <summary>
    /// Classifies one slot: hold first, which needs no drag yet, then the drag threshold, then drag
    /// events. Only slot 0 is called with sendevents true.
    /// </summary>
    void UpdateTouch( int idx, bool sendevents )
    {
        // check if touch is held
        if (!m_Touch[idx].Holding &&
            !m_Touch[idx].Dragged &&
            ( (Time.realtimeSinceStartup - m_Touch[idx].StartTime) > HOLD_INIT_TIME))
        {
            if(sendevents)
			{
				EventTouch_Hold(m_Touch[idx].Pos, m_Touch[idx].GUIElementName);
            }

            m_Touch[idx].Holding = true;
        }

        // check if touch is dragged
        float mindist = MIN_DIST_FOR_DRAG_SQR;
        
        // Tripling the squared threshold means about 1.73 times the linear distance before a
        // FallthroughButton touch counts as a drag.
        if(m_Touch[idx].GUIElement == EGUIElement.FallthroughButton)
        {
            mindist = MIN_DIST_FOR_DRAG_SQR * 3;
        }
        
        // Dragging starts once total movement passes the threshold; Dragged then stays true for
        // the rest of the touch.
        if( !m_Touch[ idx ].Dragging && 
            m_Touch[idx].TotalDeltaPos.sqrMagnitude > mindist )
        {
            m_Touch[ idx ].Dragging = true;
            m_Touch[ idx ].Dragged = true;
        }
        
        // Touch dragged?
        if( sendevents && m_Touch[ idx ].Dragging &&
            m_Touch[ idx ].DeltaPos != Vector2.zero )
        {
            EventTouch_Drag( m_Touch[ idx ].DeltaPos, m_Touch[ idx ].Pos, m_Touch[ idx ].TotalDeltaPos);
            CControls.draggingInEffect = true;
        }
    }

	void EndDrag(int idx, bool sendevent)
	{
		// Only acts on a slot that is dragging, so a second call for the same slot does nothing.
		if(m_Touch[idx].Dragging)
		{
			m_Touch[ idx ].Dragging = false;
			m_Touch[ idx ].DynamicDrag = false;
			
			if(sendevent)
			{
				EventTouch_DragReleased(m_Touch[idx].Pos);
			}
		}
	}
	
    /// <summary>
    /// Fills the slots from the mouse (slot 0 only) or from Unity touches, then ends lifted
    /// pointers, classifies live ones, runs pinch detection, and finally saves positions for the
    /// next frame's deltas.
    /// </summary>
    void ProcessScreenInput()
    {
        if (!CTools.IsMobilePlatform())
        {
            // Left or middle button drives slot 0; the right button is used only for the double
            // touch and camera rotation.
            if (Input.GetMouseButton( 0 ) || Input.GetMouseButton( 2 )) // Middle mouse button for drag as well
            {
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2))
                {
					string butt_name = string.Empty;
					EGUIElement elem = CGUIGame.CheckElement( Input.mousePosition, out butt_name );

					// Presses on a GUI button never start a scene touch.
					if(elem != EGUIElement.Button)
					{
						// begin touch
						m_Touch[0].Id = 0;
						m_Touch[0].Pos = Input.mousePosition;
						m_Touch[0].StartTime = Time.realtimeSinceStartup;
                        // Deltas are zeroed so the new touch starts from rest.
                        m_Touch[0].TotalDeltaPos = m_Touch[0].DeltaPos = m_Touch[0].RawDeltaPos = Vector2.zero;
                        
                        m_Touch[ 0 ].Begin = true;

						m_Touch[0].GUIElement = elem;
						m_Touch[0].GUIElementName = butt_name;
						
						// Android synchronization check
						EventTouch_Touch( m_Touch[0].Pos, m_Touch[0].GUIElementName );

						// make mouse invisible when interacting with gameplay and not GUI
						Cursor.visible = false;
					}
                } 
                else if (m_Touch[ 0 ].Id != -1)
                {
                    // Pixel delta since the last frame, multiplied by the screen factor into the
                    // units used by the thresholds and handler.
                    m_Touch[ 0 ].Pos = Input.mousePosition;
					m_Touch[ 0 ].RawDeltaPos = (m_Touch[ 0 ].Pos - m_Touch[ 0 ].LastPos) * CLevelInit.GetScreenFactor (); // Pixels to World Space Coordinates

					// Smooth input
					m_Touch[0].DeltaPos = m_Touch[0].UpdateSmoothDeltaPos (m_Touch[ 0 ].RawDeltaPos);
                    
					m_Touch[ 0 ].TotalDeltaPos += m_Touch[ 0 ].RawDeltaPos;
                }
            }
            else
            {
                // The button came up, so slot 0 is flagged for ProcessTouchEnd below.
                if(m_Touch[0].Id != -1)
                {
                    m_Touch[ 0 ].End = true;
					Cursor.visible = true;
                }
            }

            // Fires when left and right are both down and at least one of them was up last frame.
            if (!m_PrevFrameLMBPRessed || !m_PrevFrameRMBPRessed )
            {
                if (Input.GetMouseButton(0) && Input.GetMouseButton(1))
                {
                    EventTouch_DoubleTouch();
                }
            }

            m_PrevFrameLMBPRessed = Input.GetMouseButton(0);
			m_PrevFrameRMBPRessed = Input.GetMouseButton(1);
        }
        else //Platform is Android
        {
            for (int i = 0; i < Input.touchCount; i++ )
            {
                if( Input.touches[ i ].phase == TouchPhase.Began )
                {
					string butt_name = string.Empty;
					EGUIElement elem = CGUIGame.CheckElement( Input.touches[ i ].position, out butt_name );

					if(elem != EGUIElement.Button)
					{
						// The first free slot takes the finger; only slot 0 sends the touch event.
						for (int j = 0; j < MAX_TOUCHES; j++ )
						{
							// init a new touch
							if( m_Touch[ j ].Id == -1 )
							{
								m_Touch[ j ].Id = Input.touches[ i ].fingerId;
								m_Touch[ j ].Pos = Input.touches[ i ].position;
                                m_Touch[ j ].TotalDeltaPos = m_Touch[ j ].DeltaPos = m_Touch[ j ].RawDeltaPos = Vector2.zero;
								m_Touch[ j ].StartTime = Time.realtimeSinceStartup;
								m_Touch[ j ].Begin = true;
								m_Touch[ j ].End = false;
								
								m_Touch[ j ].GUIElement = elem;
								m_Touch[ j ].GUIElementName = butt_name;

								if(j == 0)
								{
									// Android synchronization check
									EventTouch_Touch( m_Touch[0].Pos, m_Touch[0].GUIElementName );
								}

								break;
							}
						}
					}
                }
                else
                {
                    // process an existing touch
                    for( int j = 0; j < MAX_TOUCHES; j++ )
                    {
                        // Fingers are matched by fingerId, and a finger with no slot is ignored.
                        // Moved and stationary phases are both handled here.
                        if( m_Touch[ j ].Id == Input.touches[ i ].fingerId )
                        {
                            m_Touch[ j ].Pos = Input.touches[ i ].position;
                            m_Touch[ j ].End = Input.touches[ i ].phase == TouchPhase.Ended ||
													Input.touches[ i ].phase == TouchPhase.Canceled;
							m_Touch[ j ].RawDeltaPos = (m_Touch[ j ].Pos - m_Touch[ j ].LastPos) * CLevelInit.GetScreenFactor (); // Pixels to World Space Coordinates; 

							// Smooth input
							m_Touch[j].DeltaPos = m_Touch[j].UpdateSmoothDeltaPos (m_Touch[ j ].RawDeltaPos);
						
							m_Touch[ j ].TotalDeltaPos += m_Touch[ j ].RawDeltaPos;
                            break;
                        }
                    }
                }
            }

            // Fires only on the frame the count rises to exactly two.
            if (Input.touchCount == 2 && m_PrevFrameTouchCount < 2)
            {
                EventTouch_DoubleTouch();
            }

            m_PrevFrameTouchCount = Input.touchCount;
        }

        //Process any touch that just ended
        ProcessTouchEnd ();

        //Process the first touch
        if( m_Touch[ 0 ].Id != -1 )
        {
            // A new touch resets its flags and forces the pinch start distance to be measured
            // again.
            if( m_Touch[ 0 ].Begin )
            {
                m_PinchFirstDistance = 0;
                m_Touch[ 0 ].ResetFlags();
            }

            // While pinching, neither slot is checked for hold or drag.
            if( !m_PinchActive )
            {
                UpdateTouch( 0, true );
            }
        }
        
        //Process the second
        if( m_Touch[ 1 ].Id != -1 )
        {
            if( m_Touch[ 1 ].Begin )
            {
                m_PinchFirstDistance = 0;
                m_Touch[ 1 ].ResetFlags();
            }

            if( !m_PinchActive )
            {
                UpdateTouch( 1, false );
            }
        }

        if( m_Touch[ 0 ].Id != -1 && m_Touch[ 1 ].Id != -1)
        {
            //Put the button in the first touch slot to avoid allowing dragging when blocking gui is over the rotation button.
            if(!m_Touch[ 0 ].Dragging && m_Touch[ 0 ].GUIElement == EGUIElement.FallthroughButton && m_Touch[ 1 ].Dragging)
            {
                // Swapping whole structs moves Id, flags and buffers together, so the dragging
                // finger becomes slot 0 and drives drag events.
                TTouch tmp = m_Touch[0];
                m_Touch[0] = m_Touch[1];
                m_Touch[1] = tmp;
            }

            else if(m_Touch[ 0 ].GUIElement != EGUIElement.FallthroughButton && m_Touch[ 1 ].GUIElement != EGUIElement.FallthroughButton)
            {
                m_Touch[ 0 ].Dragged = true; //Disable dragging when 2 touches are checked.
                
                // Scaled by the screen factor so the distance matches MIN_DIST_FOR_DRAG.
                float dist = Vector2.Distance( m_Touch[ 0 ].Pos , m_Touch[ 1 ].Pos );
                dist *= CLevelInit.GetScreenFactor(); //Put the difference in the 'real world' coordinates.

                // Recorded once per pair, since Begin on either slot resets it to 0.
                if( m_PinchFirstDistance == 0 )
                {
                    m_PinchFirstDistance = dist;

                    // The distance between touches has changed. All cached floating objects must be recalculated.
                    CGUIHUD.CacheFloatingObjects();
                }

                // Previous minus current distance, times 0.01: fingers moving from 200 to 210 give
                // -0.1, the same sign as scrolling the wheel up.
                if( m_PinchActive )
                {
                    // we have to convert mouse or pixel units to our tile system by 0.01
                    EventTouch_Pinch( (m_PinchDistance - dist) * 0.01f );
                }
                else
                {
					// A pinch starts when the distance has changed by more than MIN_DIST_FOR_DRAG
					// since the pair formed, or the second finger is holding or dragging. Both
					// drags then end, only slot 0 sends the release, and slot 1 is marked dragged
					// so lifting it sends no tap.
					if(m_Touch[1].GUIElement != EGUIElement.FallthroughButton)
					{
						// we need a delta to detect a pinch
						if( Mathf.Abs( dist - m_PinchFirstDistance ) > MIN_DIST_FOR_DRAG ||
							m_Touch[1].Holding || m_Touch[1].Dragging)
						{
							m_PinchActive = true;
							m_Touch[ 1 ].Dragged = true;

							EndDrag(0, true);
							EndDrag(1, false);
						}
					}
                }

                // Kept every frame so the next pinch delta is frame to frame.
                m_PinchDistance = dist;
            }
        }
        
        // update last touch
        for( int i = 0; i < MAX_TOUCHES; i++ )
        {
            // Runs for free slots too; a new touch zeroes its deltas when it begins, so a stale
            // LastPos is not used.
            m_Touch[ i ].LastPos = m_Touch[ i ].Pos;
        }
    }
    
    private void DebugCompleteLevel()
    {
        // Unlocks through CLevelUnlocking.UnlockLevel(1, 1) only in the bootcamp level, then
        // reports the mission as won and shows the end text.
        if( CLevelInit.IsLevelBasicBootcamp() )
        {
            CLevelUnlocking.UnlockLevel( 1 , 1 );
        }

        CMissionState.MissionDone( EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE );

        CGUIHUD.ShowEndMissionText( true );
    }

    /// <summary>
    /// Each event wrapper below logs when m_DebugMe is set in a debug build, then forwards to
    /// m_InputHandler.
    /// </summary>
    private void EventTouch_Hold(Vector2 touch_pos, string butt_name)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_Hold at " + Time.time);

		m_InputHandler.Input_Touch_Hold (touch_pos, butt_name);
    }
    
    private void EventTouch_Release(Vector2 touch_pos, string butt_name)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_Release at " + Time.time);

		// The third argument is always false from this class.
		m_InputHandler.Input_Touch_Release(touch_pos, butt_name, false);
    }
    
    private void EventTouch_HoldRelease(Vector2 touch_pos, string butt_name)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_HoldRelease at " + Time.time);

		m_InputHandler.Input_Touch_HoldRelease (touch_pos, butt_name);
    }
    
    /// <summary>
    /// The returned value is the damping factor the inertia loop in Update multiplies into its
    /// lerp; 0 stops inertia at once.
    /// </summary>
    private float EventTouch_Drag(Vector2 drag_delta, Vector2 touch_pos, Vector2 drag_total_delta)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_Drag " + drag_delta + "( " + drag_total_delta + " ) at " + Time.time);

		return m_InputHandler.Input_Touch_Drag (drag_delta, touch_pos, drag_total_delta);
    }
    
    private void EventTouch_DragReleased(Vector2 touch_pos)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_DragReleased at " + Time.time);

		m_InputHandler.Input_Touch_DragReleased (touch_pos);
    }
    
    private void EventTouch_Pinch(float pinch_delta)
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_Pinch at " + Time.time);

        m_InputHandler.Input_Touch_Pinch(pinch_delta);
    }
    
    private void EventTouch_DoubleTouch()
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_DoubleTouch at " + Time.time);

        m_InputHandler.Input_Touch_DoubleTouch();
    }
    
    private void EventTouch_PinchRelease()
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_PinchRelease at " + Time.time);

        m_InputHandler.Input_Touch_PinchRelease();
    }

    private void EventTouch_MultiTap()
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventTouch_MultiTap at " + Time.time);
        
        m_InputHandler.Input_Touch_MultiTap();
    }
    
    private void EventButton_Back()
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventButton_Back at " + Time.time);
        
        m_InputHandler.Input_Button_Back();
    }
    
    private void EventButton_Menu()
    {
        if (m_DebugMe && Debug.isDebugBuild)
            Debug.Log("CInput:EventButton_Menu at " + Time.time);
        
        m_InputHandler.Input_Button_Menu();
    }
    
    private void EventButton_Debug( KeyCode keycode )
    {
        m_InputHandler.Input_Button_Debug( keycode );
    }

	/// <summary>
	/// Sent only for slot 0 when a touch begins.
	/// </summary>
	private void EventTouch_Touch(Vector2 touch_pos, string butt_name)
	{
		if (m_DebugMe && Debug.isDebugBuild)
			Debug.Log("CInput:EventTouch_Touch at " + Time.time);
		
		m_InputHandler.Input_Touch_Touch( touch_pos, butt_name );
	}

    /// <summary>
    /// Sent when slot 0 ends a drag, before inertia starts, and without debug logging.
    /// </summary>
    private void EventTouch_DragEndRaw()
    {
        m_InputHandler.Input_Touch_DragEndRaw();
    }
    #endregion
}
