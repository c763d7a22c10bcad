using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This class is active when an enemy character has been selected in a 
/// strategy level. It displays a UI panel that shows information about
/// the enemy character and offers buttons for various interactions, e.g.
/// Attack etc. When this panel is visible most of the game camera controls 
/// are disabled, since the player must go through this UI to perform any
/// interaction.  
/// </summary>
public partial class CGUIEnemyPanel : MonoBehaviour, IOnDemandUpdate
{	
	// SINGLETON
	private static CGUIEnemyPanel s_Instance;
	
	// pointer to the active enemy character
	private CCharacter m_EnemyChar;
	
	// transform of the active enemy character
	private Transform m_EnemyCharTransform;
	
	// transform of this object
	private Transform m_Transform;
		
	// text labels
	public UILabel m_MajorInfoLabel;
	
	public UILabel m_MinorInfoLabel;
	
	// the background image for the panel
	public UISprite m_InfoBcg;
	
	// the panel component
	private UIPanel m_PanelComp;
	
	// whether the panel is visible, also used to enable/disable camera controllers
	private bool m_PanelVisible = false;
	
	// array of buttons that can be used for the panel
	public CGUIButton[] m_Buttons;
	
	// background initial anim position/scale
	private Vector3 m_BcgInitPos;
	private Vector3 m_BcgInitScale;
	
	// whether or not the player character can see the element
	private bool m_CharNotInLineOfSight = false;
	
	// button hints are show when players focus on a button
	private bool m_HintVisible = false;
	
	public UILabel m_ButtonHintHeader;
	
	public UILabel m_ButtonHintText;
	
	public UISprite m_ButtonHintBcg;
	
	public Camera m_Camera;
	
	// list to contain any buttons that need to be shown
	private List<CGUIButton> m_VisibleButtons = new List<CGUIButton>();
	
	// initial scale of the panel
	private Vector3 m_InitScale = Vector3.zero;
	
	private void Awake()
	{
		m_InitScale = transform.localScale;
	}
	
	private void Start()
	{		
		// get the panel
		m_PanelComp = gameObject.GetComponent< UIPanel >();
		
		// hide panel on startup
		m_PanelComp.enabled = false;

		m_Transform = transform;
		
		s_Instance = this;
		
		float popButSizeFactor = CTools.GetPopButtonSizeFactor();
		
		m_PanelComp.transform.localScale = new Vector3( popButSizeFactor, popButSizeFactor, 1.0f );
	}
	
	// extremely important reset function, required for reset game to work properly
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	// OnDemand update function (LateUpdate)
	public void UpdateOnDemand()
	{
		// if there is no enemy char we don't care
		if( m_EnemyChar == null )
		{
			return;
		}
		
		// enable panel in case it isn't
		if( !m_PanelComp.enabled )
		{
			m_PanelComp.enabled = true;
			enabled = true;
		}
		
		// position the panel
		Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
		
		Vector3 panelPos = Vector3.zero;
		
		Vector3 charPos = m_EnemyCharTransform.position;
		
		panelPos = cam.WorldToScreenPoint( charPos );
		
		// WorldToScreenPoint measures y up from the bottom of the screen, while the panel's local
		// y runs downward from the top. For example, on a 720 pixel screen a character at screen y
		// 500 gives -720 + 500 = -220.
		panelPos.y = -CTools.GetScreenHeight( cam ) + panelPos.y;
		
		// Moves the panel 45 units below the character's screen point.
		panelPos.y -= 45.0f;
		
		m_Transform.localPosition = new Vector3( panelPos.x, panelPos.y, panelPos.z );

		// update labels
		CCharacter player = CCharacterManager.GetActiveChar();
		
		float distance = player.GetDistToSelEnemy();
		
		// The bracketed tags are label color markup around the distance, and [-] ends the color.
		// F1 keeps one decimal, so 12.345 shows as 12.3.
		m_MajorInfoLabel.text = s_Instance.m_EnemyChar.GetCharacterTypeScreenName() + "[aaaaaa] (" + distance.ToString("F1") + "m)[-]";
		
		m_MinorInfoLabel.text = string.Empty + 
				s_Instance.m_EnemyChar.GetWeaponManagerComponent().GetWeaponName() + "\n" +  
				s_Instance.m_EnemyChar.GetCharDataComponent().GetCharHealthText();
			
		float maxHitRange = CCombatMath.GetMaxHitDist( player.GetWeaponType() );
		
		// Only one extra line is added, and being out of range takes precedence over being out of
		// sight.
		if( distance > maxHitRange )
		{
			m_MinorInfoLabel.text += "\n" + CText.GetText( "GUI_CHAR_PANEL_TOO_FAT" );
		}
		else if( m_CharNotInLineOfSight )
		{
			m_MinorInfoLabel.text += "\n" + CText.GetText( "GUI_CHAR_PANEL_NOT_IN_LINE_OF_SIGHT" );
		}
		
	}
	
	private void Update()
	{		
		// if the active char is null
		if( m_EnemyChar == null )
		{
			// panel doesn't matter
			enabled = false;
			
			return;
		}
	}
	
	private IEnumerator SelectFirstButtonDelayed()
	{
		// Waits one frame. By then InitPanelAnimCor has shrunk every button to zero and restored
		// the visible ones to scale 1, so the scale checks below can tell shown buttons from
		// hidden ones.
		yield return 0;
		
		Debug.ClearDeveloperConsole();
		
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		
		// BAD, HAXX
		Transform firstButton = transform.FindChild( "KnifeAttack" );
		
		if( firstButton )
		{
			Vector3 localScale = firstButton.transform.localScale;
			
			if( localScale.x > 0.1f )
			{
				UICamera.selectedObject = firstButton.gameObject;
				
				yield break;
			}
		}
		
		firstButton = transform.FindChild( "FireButton" );
		
		if( firstButton )
		{
			if( firstButton.transform.localScale.x > 0.1f )
			{
				UICamera.selectedObject = firstButton.gameObject;
			}
		}
	}
	
	// show/hide the panel
	public static void ToggleEnemyCharPanel( bool show, CCharacter character = null, bool isVisibleToCurrChar = true )
	{	
		// don't do anything else if we're checking if the enemy panel is visible
		if( show == IsPanelVisible() )
		{
			return;
		}
			
		// check for ammo
		bool hasAmmo = !show || CCharacterManager.GetActiveChar().GetWeaponManagerComponent().HasAmmo();
		
		// no ammo feedback, only if you "select" an enemy from the map when you can't switch to him during combat
		if( show && !hasAmmo && character == CCharacterManager.GetActiveChar() )
		{
			CGUIFlyOutText.CreateFlyOutText( CCharacterManager.GetActiveChar(), CText.GetText( "ACTION_OUT_OF_AMMO" ), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f );
		}
		
		// This is stored before the turn-mode and action-point checks, so it changes even when the
		// panel ends up not being shown.
		s_Instance.m_CharNotInLineOfSight = !isVisibleToCurrChar;
		
		// if the player wants to show an enemy panel, make sure an actChar panel isn't visible
		if( show && CGUIActCharPanel.IsPanelVisible() )
		{
			// The active character panel is hidden even if one of the checks below then stops this
			// panel from showing.
			CGUIActCharPanel.ToggleActiveCharPanel( false );
		}
		
		// don't show if turn mode is not active
		if( show && !CTurnManager.IsTurnModeActive() )
		{
			return;
		}
		
		// don't show enemy char panel if the current char has no action points
		if( show && CCharacterManager.GetActiveCharAP() == 0 )
		{
			return;
		}
		
		// if we're showing the panel and we're in spot target mode, deactivate it
		if( show && CLevelSpotSelection.IsActive() )
		{
			CGUICtrlHints.HideCtrlHint();
			
			CLevelSpotSelection.Deactivate( false );
		}
		
		// A null character keeps the previous enemy. Showing still needs a non-null character,
		// because the knife-kill condition below reads character.transform.
		if( character != null )
		{
			s_Instance.m_EnemyChar = character;
			
			s_Instance.m_EnemyCharTransform = character.gameObject.transform;
		}
		
		if( show )
		{
			if( CTools.PlayedOnComputer() )
			{
				// On computers the panel is drawn 10% larger than its scale at Awake. Other
				// platforms leave the scale unchanged.
				s_Instance.m_Transform.localScale = s_Instance.m_InitScale * 1.10f;
			}
			
			CCharToCharInteraction.HideAllInteractionIcons();
			
			if( CCharDestGhost.GhostActive() )
			{
				CCharDestGhost.ShowGhost( false );
			}
			
			s_Instance.gameObject.SetActive( true );
			
			// This is started before the button list is rebuilt. Its one-frame wait lets it see
			// the finished layout.
			s_Instance.StartCoroutine( s_Instance.SelectFirstButtonDelayed() );
			
			// Cleared before StoreValidButtonsToList appends to it. Otherwise each show would add
			// the same buttons again.
			s_Instance.m_VisibleButtons.Clear();
		
			CConditions.Set( "SelEnemyCanBeKnifeKilled", CCharToCharInteraction.IsCloseToInteract( CCharacterManager.GetActiveCharTransform().position, 
				character.transform.position ) );
			
			int visibleButtonCount = 0;
			
			if( !s_Instance.m_CharNotInLineOfSight )
			{
				visibleButtonCount = StoreValidButtonsToList();
			}
			
			if( visibleButtonCount == 0 && !s_Instance.m_CharNotInLineOfSight )
			{
				// every character has at least 1 special action, assert this
				CDebug.Log( "enemy panel has been shown but no valid actions show", ECdbgLevel.Error );
			}
			
			// Positions follow the sorted order, so list index 0 is the leftmost button.
			PositionVisibleButtons();
		}
		else
		{
			UICamera.selectedObject = null;
			
			if( CCharacterManager.GetActiveChar() )
			{
				// also need to evaluate the new influence map for the interaction
				CCharToCharInteraction.EvaluateNearCharsInteractions( CCharacterManager.GetActiveCharTransform().transform.position, CCharacterManager.GetActiveChar(), false, true );
			}
		}
		
		// hide any button hint
		CControlEvents.ProcessControlEvents( "HideButtonHintInst", 1 );		

		// if we're trying to show the panel and the panel isn't visible
		if( show && !s_Instance.m_PanelVisible )
		{		
			// set panel visible and init hidden pos
			s_Instance.m_Camera.enabled = false;
			s_Instance.m_Camera.enabled = true;
			
			// Registers this panel for UpdateOnDemand. HidePanelAnimCor removes it again.
			CCameraManager.AddUpdateAfter( s_Instance );

			s_Instance.m_PanelVisible = true;
			
			s_Instance.InitPanelAnim();
			
			s_Instance.m_PanelComp.enabled = true;
		}
		
		// call anim directly if just swapping
		else if( show && s_Instance.m_PanelVisible )
		{
			s_Instance.InitPanelAnim();
		}
			
		// else if the player is trying to hide the panel and the panel is visible
		else if( !show && s_Instance.m_PanelVisible )
		{			
			// play outro anims, after finished in coroutine, set visibility false
			s_Instance.HidePanelAnim();
		}
	}
	
	public static bool IsPanelVisible()
	{
		// This dereferences s_Instance, so it throws if it is called before Start has run or after
		// ResetStaticVars.
		return s_Instance.m_PanelVisible;
	}
	
	private void InitPanelAnim()
	{
		StartCoroutine( InitPanelAnimCor() );
	}
	
	private IEnumerator InitPanelAnimCor()
	{
		// hide all by default
		for( int i=0; i<m_Buttons.Length; ++i )
		{
			// Every button starts at scale zero, and only the visible ones are set back to 1
			// further down.
			m_Buttons[ i ].gameObject.transform.localScale = Vector3.zero;
		}
		
		// update label positions
		if( m_VisibleButtons.Count == 0 )
		{
			// Info label x: 0 with no buttons, 5 when out of sight or out of ammo, otherwise 35 to
			// the right of the last button. For example, with three buttons the last sits at x 56,
			// so the labels go to x 91.
			m_MajorInfoLabel.transform.localPosition = new Vector3( 0.0f, 10.0f, -3.0f );
			m_MinorInfoLabel.transform.localPosition = new Vector3( 0.0f, 6.0f, -3.0f );
		}
		else if( m_CharNotInLineOfSight || !CCharacterManager.GetActiveChar().GetWeaponManagerComponent().HasAmmo() )
		{
			m_MajorInfoLabel.transform.localPosition = new Vector3( 5.0f, 10.0f, -3.0f );
			m_MinorInfoLabel.transform.localPosition = new Vector3( 5.0f, 6.0f, -3.0f );
		}
		else
		{
			m_MajorInfoLabel.transform.localPosition = new Vector3( m_VisibleButtons[ m_VisibleButtons.Count-1 ].transform.localPosition.x + 35.0f, 10.0f, -3.0f );
			m_MinorInfoLabel.transform.localPosition = new Vector3( m_VisibleButtons[ m_VisibleButtons.Count-1 ].transform.localPosition.x + 35.0f, 6.0f, -3.0f );
		}

		// the background
		m_InfoBcg.enabled = true;
		m_InfoBcg.color = Color.clear;
		
		Vector2 bcgPos = Vector2.zero;
		
		if( !m_CharNotInLineOfSight )
		{
			m_BcgInitScale = GetBcgSizePos( m_VisibleButtons.Count, out bcgPos );
		}
		else
		{			
			m_BcgInitScale = new Vector2( 250.0f, 75.0f );
			
			// defines the position of the background relative to buttons
			bcgPos = new Vector2( -20.0f, -43.0f );
		}
		
		m_BcgInitPos = bcgPos;

		m_InfoBcg.transform.localPosition = new Vector3( bcgPos.x, bcgPos.y, 0.0f );

		m_InfoBcg.transform.localScale = new Vector3( m_BcgInitScale.x, m_BcgInitScale.y, 1.0f );
		
		// activate each button and setup navigation
		for( int i=0; i<m_VisibleButtons.Count; ++i )
		{
			m_VisibleButtons[ i ].gameObject.SetActive( true );
			
			// check if the buttonkeys comp exists first before adding
			if( !m_VisibleButtons[ i ].gameObject.GetComponent< UIButtonKeys >() )
			{
				m_VisibleButtons[ i ].gameObject.AddComponent< UIButtonKeys >();
			}
		}
		
		// This is a separate pass because the navigation links below need every visible button to
		// already have its UIButtonKeys.
		for( int i=0; i<m_VisibleButtons.Count; ++i )
		{			
			// get the key components
			UIButtonKeys keys = m_VisibleButtons[ i ].gameObject.GetComponent< UIButtonKeys >() as UIButtonKeys;
			
			// colorize everything if we're using the mouse
			Transform buttonBcgTr = m_VisibleButtons[ i ].transform.Find( "Background" );
			
			if( buttonBcgTr )
			{
				if( CGamepadControls.IsGamepadConnected() )
				{
					// With a gamepad, the background alpha is 120/255, about 0.47.
					buttonBcgTr.GetComponent< UISprite >().color = new Color( 1.0f, 1.0f, 1.0f, 120.0f / 255.0f );
				}
				else
				{
					buttonBcgTr.GetComponent< UISprite >().color = Color.white;
				}
			}
			
			if( i == 0 && CGamepadControls.IsGamepadConnected() )
			{
				keys.startsSelected = true;
			}
			else
			{
				keys.startsSelected = false;
			}
			
			// colorize the icon texture for mouse
			Transform iconTr = m_VisibleButtons[ i ].transform.Find( "Icon" );
			
			if( iconTr && !CGamepadControls.IsGamepadConnected() )
			{
				// set the color for the icon, make it a little transparent
				iconTr.GetComponent< UISprite >().color = new Color( 1.0f, 1.0f, 1.0f, 0.8f );
				
				// because of its custom color, we need to disable the button color comp
				UIButtonColor[] UIClrs = m_VisibleButtons[ i ].GetComponents< UIButtonColor >();
				
				foreach( UIButtonColor clr in UIClrs )
				{
					if( clr.tweenTarget == iconTr.gameObject )
					{
						// This block only runs when no gamepad is connected, so this sets false
						// and the icon keeps the custom color set above.
						clr.enabled = CGamepadControls.IsGamepadConnected();
					}
				}
			}
			
			// assign navigation, left
			if( i > 0 )
			{
				keys.selectOnLeft = m_VisibleButtons[ i-1 ].gameObject.GetComponent< UIButtonKeys >();
			}
			else
			{
				// Navigation wraps around: the first button's left is the last button, and the
				// last button's right is the first. With a single button, both point to itself.
				keys.selectOnLeft = m_VisibleButtons[ m_VisibleButtons.Count - 1 ].gameObject.GetComponent< UIButtonKeys >();
			}
			
			// assign navigation, right
			if( i < m_VisibleButtons.Count - 1 )
			{
				keys.selectOnRight = m_VisibleButtons[ i+1 ].gameObject.GetComponent< UIButtonKeys >();
			}
			else if( i == m_VisibleButtons.Count - 1 )
			{
				keys.selectOnRight = m_VisibleButtons[ 0 ].gameObject.GetComponent< UIButtonKeys >();
			}
			
			m_VisibleButtons[ i ].RefreshInfoText();
			
			m_VisibleButtons[ i ].gameObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}
		
		TweenColor.Begin( m_InfoBcg.gameObject, 0.01f, new Color( 1.0f, 1.0f, 1.0f, 0.4f ) );
		
		// select the first button
		if( m_VisibleButtons.Count > 0 )
		{
			UICamera.selectedObject = m_VisibleButtons[ 0 ].gameObject;
		}
		
		yield break;
	}
	
	private void HidePanelAnim()
	{
		StartCoroutine( HidePanelAnimCor() );
	}
	
	private IEnumerator HidePanelAnimCor()
	{		
		CCameraManager.RemoveUpdateAfter( s_Instance );
		
		// set panel visibility to false
		m_PanelVisible = false;
		
		// fade out, disable panel
		s_Instance.m_PanelComp.enabled = false;
		s_Instance.m_InfoBcg.enabled = false;
		
		// Deactivating the GameObject also stops any coroutine still running on this component,
		// including a pending hint fade.
		s_Instance.gameObject.SetActive( false );
		
		yield break;
	}
	
	// show and hide the hints that pop up when players focus on buttons
	public static void ToggleButtonHint( bool show, string hint_text, bool inst = false )
	{
		if( !s_Instance )
		{
			return;
		}
		
		// The instant path only disables both labels. It leaves the background, m_HintVisible and
		// the GUI camera's controller flag as they are.
		if( inst )
		{
			s_Instance.m_ButtonHintHeader.enabled = false;
			
			s_Instance.m_ButtonHintText.enabled = false;
			
			return;
		}
		
		s_Instance.ToggleButtonHintLoc( show, hint_text );
	}
	
	private void ToggleButtonHintLoc( bool show, string hint_text )
	{
		StartCoroutine( ToggleButtonHintCor( show, hint_text ) );
	}
	
	private IEnumerator ToggleButtonHintCor( bool show, string hint_text )
	{		
		if( show )
		{
			// gets rid of erroneous duplicate calls from pretty much every GUI element.
			UICamera CamScript = GameObject.Find( "_GUIHUD/GUICamera" ).GetComponent< UICamera >();
			CamScript.useController = false;			
			
			m_HintVisible = true;
			
			m_ButtonHintText.text = string.Empty;
			
			// fill in header text
			m_ButtonHintHeader.text = hint_text;
			
			// enable components
			m_ButtonHintHeader.enabled = true;
			
			m_ButtonHintText.enabled = true;
			
			// fade from clear
			m_ButtonHintHeader.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			
			m_ButtonHintText.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			
			// The hint header is placed 25 units left of the first button. For example, with three
			// buttons the first is at x -56, so the header goes to x -81.
			if( m_VisibleButtons.Count > 0 )
			{			
				// position the hint
				m_ButtonHintHeader.transform.localPosition = new Vector3( m_VisibleButtons[ 0 ].transform.localPosition.x - 25.0f, 
					m_ButtonHintHeader.transform.localPosition.y, -11.5f );
				
				// expand the bcg
				TweenScale.Begin( m_InfoBcg.gameObject, 0.1f, new Vector3( m_BcgInitScale.x, 145.0f, 1.0f ) );
				
				TweenPosition.Begin( m_InfoBcg.gameObject, 0.1f, new Vector3( m_BcgInitPos.x, m_BcgInitPos.y - 5.0f, 1.0f ) );
				
				yield return new WaitForSeconds( 0.1f );
				
				// fade in
				TweenColor.Begin( m_ButtonHintHeader.gameObject, 0.3f, Color.white );
				
				TweenColor.Begin( m_ButtonHintText.gameObject, 0.3f, Color.white );
			}
			else
			{
				Debug.LogWarning( "Attempted to show button hint but none are shown, ignoring (but this shouldn't happen)" );
			}
		}
		else
		{
			// fade header away
			TweenColor.Begin( m_ButtonHintHeader.gameObject, 0.1f, new Color( 1.0f, 1.0f, 1.0f, 0.0f ) );
				
			TweenColor.Begin( m_ButtonHintText.gameObject, 0.1f, new Color( 1.0f, 1.0f, 1.0f, 0.0f ) );
			
			yield return new WaitForSeconds( 0.1f );
			
			// restore initial size
			TweenScale.Begin( m_InfoBcg.gameObject, 0.2f, m_BcgInitScale );
			
			TweenPosition.Begin( m_InfoBcg.gameObject, 0.2f, m_BcgInitPos );
			
			yield return new WaitForSeconds( 0.2f );
			
			// disable both components
			m_ButtonHintHeader.enabled = false;
			
			m_ButtonHintText.enabled = false;
			
			m_HintVisible = false;
			// gets rid of erroneous duplicate calls from pretty much every GUI element.
			UICamera CamScript = GameObject.Find( "_GUIHUD/GUICamera" ).GetComponent< UICamera >();
			CamScript.useController = true;
		}
		
		yield break;
	}
	
	public static bool IsHintVisible()
	{
		return s_Instance.m_HintVisible;
	}
	
	// Returns which enemy character the enemy panel is for (null if not visible)
	public static CCharacter PanelVisibleForChar()
	{
		// This returns the last enemy set. Hiding the panel does not clear it.
		return s_Instance.m_EnemyChar;
	}
	
	// returns how many buttons are visible for the enemy panel
	private static int StoreValidButtonsToList()
	{	
		// Only buttons that report themselves as valid are kept, ordered by m_ButtonSortIndex.
		// List.Sort is unstable, so buttons with equal indices may come out in any order.
		for( int i=0; i<s_Instance.m_Buttons.Length; ++i )
		{
			if( s_Instance.m_Buttons[ i ].IsButtonValid() )
			{
				s_Instance.m_VisibleButtons.Add( s_Instance.m_Buttons[ i ] );
			}
		}
		
		// sort the list using the button sort index
		s_Instance.m_VisibleButtons.Sort( delegate( CGUIButton but1, CGUIButton but2 )
		{
			return but1.m_ButtonSortIndex.CompareTo( but2.m_ButtonSortIndex );
		});
		
		return s_Instance.m_VisibleButtons.Count;
	}
	
	// position buttons using universal positioning function
	private static void PositionVisibleButtons()
	{
		for( int i=0; i<s_Instance.m_VisibleButtons.Count; ++i )
		{
			s_Instance.m_VisibleButtons[ i ].transform.localPosition = GetButtonPos( i, s_Instance.m_VisibleButtons.Count );
		}
	}
	
	// this is the universal positioning for buttons in a panel
	private static Vector2 GetButtonPos( int butt_idx, int butt_count )
	{
		// Buttons are spaced in steps of 28 around the panel centre. Two buttons sit at x -28 and
		// 28, three at -56, 0 and 56, and four at -84, 0, 84 and 168. Any other count leaves every
		// button at the origin.
		const int cButDist = 28;
		
		Vector2 pos = Vector2.zero;
		
		switch( butt_count )
		{
			case 1:
				pos = new Vector2( 0.0f, 0.0f );
				
				break;
				
			case 2:
				pos = new Vector2( -cButDist + butt_idx * cButDist * 2, 0.0f );
				
				break;
				
			case 3:
				pos = new Vector2( -2 * cButDist + butt_idx * cButDist * 2, 0.0f );
				
				break;
				
			case 4:
				pos = new Vector2( -3 * cButDist + butt_idx * cButDist * 3, 0.0f );
				
				break;
				
			default:
				
				break;
		}
		
		return pos;
	}
	
	public static CCharacter GetSelectedEnemy()
	{
		// Unlike the other static accessors, this one tolerates a missing instance.
		if( s_Instance != null )
		{
			return s_Instance.m_EnemyChar;
		}
		else
		{
			return null;
		}
	}
}
