/*
 * Runs an armory shop screen. A bar of six slots scrolls over the filtered item list from CArmory.
 * Selecting a slot fills the description, cost and preview panels, and the buy button spends
 * credits through CCredits. The one instance registers itself in s_Instance, and the static entry
 * points such as RefreshItemSlots, EnterArmory and RefreshAll act on it, so Awake must run before
 * any of them. Upgrade mode reuses the same six slots to list the selected item's upgrades, which
 * changes what a slot click and the buy button act on. Whenever a button is shown or hidden, the
 * gamepad navigation links are rebuilt so focus skips hidden buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGUIArmory : MonoBehaviour
{
	
	private const uint ITEM_CHOOSING_BAR_SIZE = 6;		// our pool has 6 slots to select items from
	
	
	// Member vars ---------------
	private static CGUIArmory		s_Instance		= null;
	public GameObject[] 			m_ItemSlot 		= null;
	public UILabel					m_SelItemName 	= null;
	public UILabel 					m_SelItemDesc 	= null;
	public UILabel					m_UpgradesList 	= null;
	public UISprite					m_PreviewImage 	= null;
	public UILabel					m_FilterButton 	= null;
	public UILabel					m_SelItemInArmory = null;
	public UILabel					m_SelItemUpgradeText = null;
	public UILabel					m_AvailableCreditsText = null;
	public UILabel					m_ItemCostText = null;
	public UISprite					m_ArrowMoveLeft = null;
	public UISprite					m_ArrowMoveRight = null;
	public UISprite[] 				m_UpgradeStars = null;
	public GameObject				m_UpgradeButton = null;
	public GameObject 				m_BuyButton 	= null;
	public GameObject 				m_ExitButton 	= null;
	public GameObject				m_DbgAddCreditsButton = null;
	public GameObject 				m_InAppPanel	= null;
	
	
	/// <summary>
	/// Items currently visible in the bar, where index i holds list entry m_FirstItemShownIdx + i;
	/// a null entry means the slot is empty. m_ItemSlot must not have more entries than this array.
	/// </summary>
	CInvItemDef[]	m_ShownItems 	= new CInvItemDef[ITEM_CHOOSING_BAR_SIZE];
	
	bool			m_ShowingUpgrades 		= false;
	/// <summary>
	/// Position in the filtered item list of the item in the leftmost slot; it is reset to 0
	/// whenever the filter changes.
	/// </summary>
	int				m_FirstItemShownIdx		= 0;
	/// <summary>
	/// Bar slot (0 to 5) of the selected item, or -1 for no selection. This is a slot position, not
	/// a list index, so scrolling shifts it.
	/// </summary>
	int				m_SelItemIdx 			= -1,
					m_SelUpgradeIdx 		= -1; // the upgrade index that corresponds to the selected item's upgrades
	EInvItemType 	m_CurrFilterValue 		= EInvItemType.NOTDEF;
	
	/// <summary>
	/// Upgrade picked from the bar while in upgrade mode; null when nothing is picked or upgrade
	/// mode is off.
	/// </summary>
	CItemUpgrade	m_SelectedUpgrade 		= null;
	
	GameObject		m_PreviewItemGO 		= null;
	/// <summary>
	/// Path of the model now on show, so InitModelPreview can skip rebuilding when the same item is
	/// shown again.
	/// </summary>
	string			m_CurrPrevItemPath 		= string.Empty;
	/// <summary>
	/// Starting x scale of the item-count label, captured in Start; the purchase pop tween returns
	/// the label to this size.
	/// </summary>
	float			m_InitItemCountLabelScale;
	float			m_CurrPreviewModelScale	= 0.0f;
	/// <summary>
	/// X rotation for the preview model, copied from the selected item; -1 means the model's own
	/// rotation is kept.
	/// </summary>
	float			m_PreviewXRot			= 0.0f;
	float			m_PreviewYDelta			= 0.0f;
	
	bool			m_ArmoryActive			= false;
	
	// Functions ---------------
	void Awake()
	{
		// Static members all go through s_Instance, so this assignment is what makes them usable.
		s_Instance = this;
	}
	
	/// <summary>
	/// Runs once as a coroutine that finishes at once. It fills the bar, hides buy and upgrade
	/// until something is selected, and shows the debug credits button only in debug builds.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		RefreshItemSlots();
		RefreshFilterLabel();
		
		m_BuyButton.SetActive(false);
		m_UpgradeButton.SetActive(false);
		
		RefreshAvailableCredsText();
		RefreshButtonKeyConnections();
		
		m_InitItemCountLabelScale 								= m_SelItemInArmory.transform.localScale.x;
		m_DbgAddCreditsButton.SetActive(Debug.isDebugBuild);
		
		yield break;	
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// Scrolls the bar one item left. It does nothing at the start of the list or in upgrade mode,
	/// because the slots then hold upgrades.
	/// </summary>
	void ShowPrevItem()
	{
		if (m_FirstItemShownIdx == 0)
			return;
		if (m_ShowingUpgrades)
			return;
		
		--m_FirstItemShownIdx;
		if (m_FirstItemShownIdx < 0)
			m_FirstItemShownIdx = 0;
		
		RefreshItemSlots();
		RefreshPrevNextButtons();
		
		// new selected item index (which stays the same, but their shifted positions makes them act as if new)
		if (s_Instance.m_SelItemIdx >= 0 && ++s_Instance.m_SelItemIdx >= ITEM_CHOOSING_BAR_SIZE)
			s_Instance.m_SelItemIdx = -1;	// scrolled out of the bar
	}
	
	void ShowNextItem()
	{
		// Stops once the last item is already visible. For example, with 10 items and first index
		// 4, 10 <= 4 + 6, so slots already show items 4 to 9.
		if (CArmory.GetArmoryItemCount(s_Instance.m_CurrFilterValue, false) <= s_Instance.m_FirstItemShownIdx + ITEM_CHOOSING_BAR_SIZE)
			return;									// we have reached the end of our list
		if (m_ShowingUpgrades)
			return;
		
		++m_FirstItemShownIdx;
		RefreshItemSlots();
		RefreshPrevNextButtons();
		
		// new selected item index (which stays the same, but their shifted positions makes them act as if new)
		if (s_Instance.m_SelItemIdx >= 0)
			--s_Instance.m_SelItemIdx;
	}
	
	void GamepadScrollRight()
	{
		// Scrolling by gamepad is handled only on Android, iPhone and the three WSA player
		// platforms, and only while a gamepad is connected. After scrolling, focus goes to the
		// edge slot in the direction of travel.
		if (!CGamepadControls.IsGamepadConnected())
			return;
		if (	Application.platform != RuntimePlatform.Android 
			&& 	Application.platform != RuntimePlatform.IPhonePlayer
			&&	Application.platform != RuntimePlatform.WSAPlayerARM 
			&& 	Application.platform != RuntimePlatform.WSAPlayerX64
			&&	Application.platform != RuntimePlatform.WSAPlayerX86	)
			return;
		
		ShowNextItem();
		UICamera.selectedObject = transform.Find("BottomPart/PoolSlot6").gameObject;
	}
	
	void GamepadScrollLeft()
	{
		if (!CGamepadControls.IsGamepadConnected())
			return;
		if (Application.platform != RuntimePlatform.Android 
			&& 	Application.platform != RuntimePlatform.IPhonePlayer
			&&	Application.platform != RuntimePlatform.WSAPlayerARM 
			&& 	Application.platform != RuntimePlatform.WSAPlayerX64
			&&	Application.platform != RuntimePlatform.WSAPlayerX86	)
			return;
		
		ShowPrevItem();
		UICamera.selectedObject = transform.Find("BottomPart/PoolSlot1").gameObject;
	}
	
	/// <summary>
	/// The left arrow shows while earlier items exist. The right arrow uses the same bound as
	/// ShowNextItem, so it shows only while items lie past the six visible ones.
	/// </summary>
	void RefreshPrevNextButtons()
	{
		m_ArrowMoveLeft.enabled 	= !(m_FirstItemShownIdx == 0);
		m_ArrowMoveRight.enabled	= (m_FirstItemShownIdx + ITEM_CHOOSING_BAR_SIZE < CArmory.GetArmoryItemCount(m_CurrFilterValue, false));
	}
	
	/// <summary>
	/// Updates credits, detail texts and slots after outside changes, for example credits gained
	/// elsewhere.
	/// </summary>
	public static void RefreshAll()
	{
		s_Instance.RefreshAvailableCredsText();
		s_Instance.RefreshItemTextWindow();
		s_Instance.RefreshPreviewWindowText();
		RefreshItemSlots();
	}
	
	void DeselectItem()
	{
		m_SelItemIdx = -1;
		
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
	}
	
	void PoolSlotItemSelectedMO(GameObject initedBy)
	{
		PoolSlotItemSelected(initedBy, false);
	}
	
	void PoolSlotItemSelectedClick(GameObject initedBy) // for the mouse
	{
		PoolSlotItemSelected(initedBy, true);
	}
	
	/// <summary>
	/// Maps the slot object's name to a position from 0 to 5; any other sender is ignored.
	/// Mouse-over and click both end up here.
	/// </summary>
	void PoolSlotItemSelected(GameObject initedBy, bool equipIfAlreadySel = false)
	{
		int prevSelItemIdx = s_Instance.m_SelItemIdx;
		int nextSelItemFrom0 = -1;
		
		switch (initedBy.name)
		{
			case "PoolSlot1": 	{ nextSelItemFrom0 = 0; break; }
			case "PoolSlot2": 	{ nextSelItemFrom0 = 1; break; }
			case "PoolSlot3": 	{ nextSelItemFrom0 = 2; break;}
			case "PoolSlot4": 	{ nextSelItemFrom0 = 3; break; }
			case "PoolSlot5": 	{ nextSelItemFrom0 = 4; break; }
			case "PoolSlot6": 	{ nextSelItemFrom0 = 5; break; }
			default: return;
		}
		
		if (m_ShowingUpgrades)
		{
			// in upgrade mode, we show all upgrades and only one item which has these upgrades,
			// so if we click on any of the item slots, we need to set the selected 
			// upgrade instead of the selected item
			m_SelectedUpgrade 	= CArmory.GetArmoryItemUpgrade(m_ShownItems[m_SelItemIdx], nextSelItemFrom0);
			// m_SelItemIdx stays on the item that owns the upgrades, and the slot position is used
			// as the upgrade index.
			m_SelUpgradeIdx		= nextSelItemFrom0;
			ShowBuyButton(CanBuyUpgrade(m_SelectedUpgrade));
		}
		else
		{			
			// Picking the slot that is already selected changes nothing, so the panels are not
			// rebuilt.
			if (prevSelItemIdx == nextSelItemFrom0)
				return;
			
			m_SelItemIdx = nextSelItemFrom0;
			ShowBuyButton(CanBuyItem(m_ShownItems[nextSelItemFrom0]));
		}
		
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
	}
	
	/// <summary>
	/// Rebuilds the name, description, cost and upgrade texts and the preview for the current
	/// selection. Every label is cleared first, so a missing item or upgrade leaves the panels
	/// blank rather than stale.
	/// </summary>
	void RefreshItemTextWindow()
	{
		int selItemIdx = s_Instance.m_SelItemIdx;
		
		bool alreadyBought	= false;
		string costStr 		= string.Empty;
		int itemCost 		= 0;
		
		m_PreviewImage.enabled 	= false;
		
		m_SelItemName.text		= string.Empty;
		m_SelItemDesc.text 		= string.Empty;	
		m_ItemCostText.text		= string.Empty;
		m_UpgradesList.text 	= string.Empty;
		
		if (m_SelItemIdx == -1)
		{
			// With no selection, any 3D preview is removed as well.
			DeleteModelPreview();
			return;
		}
		
		if (m_ShowingUpgrades)
		{
			if (m_SelectedUpgrade)
			{
				m_SelItemName.text	= CText.GetText(m_SelectedUpgrade.m_ItemName);
				m_SelItemDesc.text	= CText.GetText(m_SelectedUpgrade.m_ItemDesc);
				itemCost			= m_SelectedUpgrade.m_ItemCreditsCost;
				
				// An upgrade that is already bought shows a bought note instead of a price, and
				// its cost is not treated as unaffordable below.
				alreadyBought = CArmory.IsArmoryItemUpgradeBought(m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx);
				if (alreadyBought)
					costStr	= CText.GetText("ARMORY_SCREEN_UPGRADE_BOUGHT");
				else
					costStr	= CText.GetText("ARMORY_SCREEN_ITEM_COST") + " " + itemCost;
				
				// upgrades
				m_UpgradesList.text	= CText.GetText("UPGRADE_EFFECT") + " " + m_SelectedUpgrade.GetUpgradeDescriptionString(false) + "\n"
										+ CText.GetText("ARMORY_UPGRADE_NOTE");
			}
		}
		else if (selItemIdx >= 0 && m_ShownItems[selItemIdx])
		{
			m_SelItemName.text	= CText.GetText(m_ShownItems[selItemIdx].m_ItemName);
			m_SelItemDesc.text	= CText.GetText(m_ShownItems[selItemIdx].m_ItemDescription);
			
			if (m_ShownItems[selItemIdx].m_ItemType == EInvItemType.WEAPONS)
			{
				m_SelItemDesc.text += ("\n\n" + 
										CWeaponData.GetWeaponTypeSpecsDescription(
											CWeaponList.GetWeaponTypeForListEntry(m_ShownItems[selItemIdx].m_WeaponListEntry)));
			}
			
			// The scale, rotation and offset must be stored before InitModelPreview runs, because
			// that method reads them from these fields. Items without a model path get the flat
			// sprite instead.
			string previewModelPath = m_ShownItems[selItemIdx].m_PreviewModelPath;
			m_CurrPreviewModelScale	= m_ShownItems[selItemIdx].m_PreviewModelScale;
			m_PreviewXRot			= m_ShownItems[selItemIdx].m_PreviewXRot;
			m_PreviewYDelta			= m_ShownItems[selItemIdx].m_PreviewYDelta;
			
			if (!string.IsNullOrEmpty(previewModelPath))
			{
				InitModelPreview(previewModelPath);
			}
			else
			{
				ShowPreviewImage();
			}			
			
			// cost
			itemCost	= m_ShownItems[selItemIdx].m_ItemCreditsCost;
			costStr 	= CText.GetText("ARMORY_SCREEN_ITEM_COST") + " " + itemCost;
			
			// installed upgrades
			string installedUpgradesStr = m_ShownItems[selItemIdx].GetAllUpgradesText();
			if (!string.IsNullOrEmpty(installedUpgradesStr))
			{
				m_UpgradesList.text	= CText.GetText("UPGRADE_INSTALLED");
				m_UpgradesList.text += "\n" + installedUpgradesStr;
			}
		}
		
		// credits label
		if (!string.IsNullOrEmpty(costStr))
		{
			// An unaffordable price gets a red note for insufficient credits. For example, cost
			// 500 with 300 credits gives the red suffix, while cost 300 with 300 credits shows
			// green, since equal credits are enough.
			if (itemCost > CCredits.GetCurrent() && !alreadyBought)
				m_ItemCostText.text =  string.Empty + costStr + "[cc0000]" + " - " + CText.GetText("ARMORY_SCREEN_INSUF_CREDS") + "[-]";
			else
				m_ItemCostText.text = "[aaffaa]" + costStr + "[-]";
		}
	}
	
	/// <summary>
	/// Fills the count line and the upgrade stars beneath the preview. m_UpgradeStars must have at
	/// least as many entries as the item's maximum upgrade count.
	/// </summary>
	void RefreshPreviewWindowText()
	{
		// always turn off upgrade stars, they get turned on later if needed
		for (int i = 0; i < m_UpgradeStars.Length; ++i)
			m_UpgradeStars[i].gameObject.SetActive(false);
		
		
		if (m_SelItemIdx == -1 || !m_ShownItems[m_SelItemIdx])
		{
			m_SelItemInArmory.text	= string.Empty;
			m_SelItemUpgradeText.text = string.Empty;
			return;
		}
		
		if (m_ShowingUpgrades)
		{
			// leave the items and credits text boxes cleared
			m_SelItemInArmory.text 		= string.Empty;
			m_SelItemUpgradeText.text	= string.Empty;
		}
		else
		{
			CInvItemDef itemToRefresh	= m_ShownItems[m_SelItemIdx];
			
			// The grenade enhancer is treated as a one-time purchase and shows an owned note.
			// Experience points show the player's current total instead of a stock count.
			if (itemToRefresh.name == "GrenadeEnhancer" && CArmory.GetAvailableItemCount(itemToRefresh) > 0) // already bough grenade enhancement
				m_SelItemInArmory.text = CText.GetText("ARMORY_HAS_ITEM");
			else if (itemToRefresh.name == "ExperiencePoints")
				m_SelItemInArmory.text = CText.GetText("EXPERIENCE_POINTS_ABBREV") + ": " + CExperiencePoints.GetCurrent();
			else
				m_SelItemInArmory.text 	= CText.GetText("ARMORY_SCREEN_ITEM_COUNT") + " " + CArmory.GetAvailableItemCount(itemToRefresh);
				
			int numUpgrades	= CArmory.GetArmoryItemMaxUpgradesCount(itemToRefresh);
			// This also shows or hides the upgrade button, so it is the step that makes upgrade
			// mode reachable.
			ShowUpgradeButton(numUpgrades > 0);
			
			if (numUpgrades == 0)
				m_SelItemUpgradeText.text = CText.GetText("ARMORY_SCREEN_ITEM_NO_UPGRADES");
			else
			{
				m_SelItemUpgradeText.text = CText.GetText("ARMORY_SCREEN_UPGRADE_TEXT");
				for (int i = 0; i < numUpgrades; ++i)
				{
					m_UpgradeStars[i].gameObject.SetActive(true);
					
					// A bought upgrade gives a solid yellow star; one not yet bought gives a white
					// star at 15% opacity.
					if (CArmory.IsArmoryItemUpgradeBought(itemToRefresh, i))
						m_UpgradeStars[i].color = Color.yellow;
					else
						m_UpgradeStars[i].color = new Color(1.0f, 1.0f, 1.0f, 0.15f);
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces any 3D model with the item's flat sprite. The halving comes after MakePixelPerfect,
	/// so each call starts again from the pixel-perfect size.
	/// </summary>
	static void ShowPreviewImage()
	{
		if (s_Instance.m_PreviewItemGO)
			s_Instance.DeleteModelPreview();
		
		s_Instance.m_PreviewImage.enabled = true;
		
		if (s_Instance.m_SelItemIdx >= 0)
		{
			s_Instance.m_PreviewImage.enabled = true;
			
			s_Instance.m_PreviewImage.spriteName = s_Instance.m_ShownItems[s_Instance.m_SelItemIdx].m_ItemBitmapName;
			s_Instance.m_PreviewImage.MakePixelPerfect();
			
			s_Instance.m_PreviewImage.transform.localScale *= 0.5f;
		}
	}
	
	void RefreshAvailableCredsText()
	{
		m_AvailableCreditsText.text	= CText.GetText("MISSION_STATS_CREDITS") + " " + CCredits.GetCurrent();
	}
	
	/// <summary>
	/// Clearing the path too lets the next InitModelPreview build a new model even for the same
	/// item.
	/// </summary>
	public void DeleteModelPreview()
	{
		if (m_PreviewItemGO != null)
		{
			Object.Destroy(m_PreviewItemGO);
			m_PreviewItemGO 	= null;
			m_CurrPrevItemPath	= string.Empty;
		}
	}
	
	public void InitModelPreview(string itemPath)
	{
		m_PreviewImage.enabled = false;
		
		// insure path continuity
		if (m_CurrPrevItemPath == itemPath && m_PreviewItemGO)
			return;
		
		m_CurrPrevItemPath 	= itemPath;
		// The previous preview object is passed to CItemPreview.PreviewModel along with the path.
		// If no object comes back, the adjustments below are skipped.
		m_PreviewItemGO		= CItemPreview.PreviewModel(itemPath, m_PreviewItemGO);
		if (!m_PreviewItemGO)
			return;
		
		// adjust
		m_PreviewItemGO.transform.localPosition += (Vector3.up * m_PreviewYDelta);
		m_PreviewItemGO.transform.localScale *= m_CurrPreviewModelScale;
		
		// we have to move it to GUI Cam in mission too
		if (CLevelInit.IsPlayableLvl())
		{
			// In a playable level the model is moved to the "GUI Cam" layer. The foreach covers
			// only direct children, so deeper children keep their layer.
			m_PreviewItemGO.layer = LayerMask.NameToLayer("GUI Cam");
			foreach (Transform currT in m_PreviewItemGO.transform)
				currT.gameObject.layer = LayerMask.NameToLayer("GUI Cam");
		}
		
		if (m_PreviewXRot != -1.0f)
		{
			 m_PreviewItemGO.transform.localEulerAngles	= new Vector3(m_PreviewXRot, 
																		m_PreviewItemGO.transform.localRotation.y, 
																		m_PreviewItemGO.transform.localRotation.z);
		}
	}
	
	/// <summary>
	/// Builds the preview model after a delay in seconds. Unlike InitModelPreview, it applies no
	/// offset, scale, layer or rotation.
	/// </summary>
	System.Collections.IEnumerator PreviewModelDelayed(string itemPath, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		m_PreviewItemGO	=	CItemPreview.PreviewModel(
								itemPath, 
								m_PreviewItemGO);
		
		yield break;
	}
	
	/// <summary>
	/// The navigation links depend on which buttons are active, so they are rebuilt after every
	/// visibility change.
	/// </summary>
	void ShowBuyButton(bool show)
	{
		m_BuyButton.SetActive(show);
		RefreshButtonKeyConnections();
		
		if (show)
			CText.RefreshLabelTexts();
	}
	
	void ShowUpgradeButton(bool show)
	{
		m_UpgradeButton.SetActive(show);
		RefreshButtonKeyConnections();
		
		if (show)
			CText.RefreshLabelTexts();
	}
	
	/// <summary>
	/// Yes only for a real upgrade of the selected item that is not yet bought, when current
	/// credits are at least its cost.
	/// </summary>
	bool CanBuyUpgrade(CItemUpgrade upgrade)
	{
		if (!upgrade)
			return false;
		
		if (CArmory.IsArmoryItemUpgradeBought(m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx))
			return false;
		
		if (CCredits.GetCurrent() >= upgrade.m_ItemCreditsCost)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Checks the selected slot m_ShownItems[m_SelItemIdx]; callers pass that same item. A stored
	/// registry flag blocks a second grenade enhancer purchase.
	/// </summary>
	bool CanBuyItem(CInvItemDef item)
	{
		if (!m_ShownItems[m_SelItemIdx])
			return false;
		
		// don't let the user buy the grenade enhancement twice
		if (m_ShownItems[m_SelItemIdx].name == "GrenadeEnhancer"
			&& Registry.RestoreBool("DefaultPlayer_Inv_GrenadeEnhancementBought", false))
			return false;
		
		int itemCost = 0;
		if (m_ShowingUpgrades)
			itemCost	= m_SelectedUpgrade.m_ItemCreditsCost;
		else
			itemCost	= m_ShownItems[m_SelItemIdx].m_ItemCreditsCost;
		
		if (CCredits.GetCurrent() >= itemCost)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Records the purchase in CArmory, logs it, subtracts the cost from credits and then refreshes
	/// every panel. In item mode it also fires the item's control event, if it has one.
	/// </summary>
	void BuySelected()
	{
		int itemCost = 0;
		if (m_ShowingUpgrades)
		{
			if (!m_SelectedUpgrade)
				return;
			
			itemCost	= m_SelectedUpgrade.m_ItemCreditsCost;
			
			CArmory.SetArmoryItemUpgradeBought(m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx, true);
			CAnalytics.LogEvent_UpgradeBought(m_SelectedUpgrade.m_ItemName, itemCost);
		}
		else
		{
			if (m_SelItemIdx == -1)
				return;
			
			itemCost	= m_ShownItems[m_SelItemIdx].m_ItemCreditsCost;
			
			CArmory.AddArmoryBoughtItem(m_ShownItems[m_SelItemIdx], 1);
			CAnalytics.LogEvent_ItemBought(m_ShownItems[m_SelItemIdx].m_ItemName, itemCost);
			
			// process control event if we have one
			if (!string.IsNullOrEmpty(m_ShownItems[m_SelItemIdx].m_ControlEventOnBuy))
				CControlEvents.ProcessControlEvents(m_ShownItems[m_SelItemIdx].m_ControlEventOnBuy, -1, false, 
														Vector3.zero, -1, string.Empty);
		}
		
		CAnalytics.LogEvent_CreditsSpent(itemCost);
		
		CCredits.Add(-itemCost);
		
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
		RefreshAvailableCredsText();
		
		// if we are in a mission, upgrading doesn't cause update packs list to refresh
		// so we need upgrades to always show the upgrades after buy (so it will show bought upgrade as empty star)
		// items won't show this behaviour, so do default stuff
		if (m_ShowingUpgrades)
		{
			// Rebuilding the upgrade bar fades the upgrade just bought, and the buy button is
			// re-checked against that same upgrade.
			ShowUpgrades();
			ShowBuyButton(CanBuyUpgrade(m_SelectedUpgrade));
		}
		else
		{
			RefreshItemSlots();
			ShowBuyButton(CanBuyItem(m_ShownItems[m_SelItemIdx]));
		}
		
		RefreshButtonKeyConnections();
		
		
		// hide buy button
		if (!m_BuyButton.activeInHierarchy)
		{
			if (m_ShowingUpgrades)
				UICamera.selectedObject = m_UpgradeButton;
			else
				UICamera.selectedObject = m_ExitButton; 
		}
		
		// reset scale
		m_SelItemInArmory.gameObject.transform.localScale = new Vector3(m_InitItemCountLabelScale + 1.5f, 
																		m_InitItemCountLabelScale + 1.5f, 
																		1.0f);
		TweenScale.Begin(m_SelItemInArmory.gameObject, 
						0.25f, 
						Vector3.one * m_InitItemCountLabelScale);
		
		CLevelInit.SavePS3WiiURegistry();
	}
	
	/// <summary>
	/// Leaves the current selection and upgrade mode first, then moves to the next filter value and
	/// scrolls back to the first item.
	/// </summary>
	void ChangeFilter()
	{
		ExitArmory();
		 
		m_CurrFilterValue 	= CGUIItemFilter.ChangeFilter(s_Instance.m_CurrFilterValue);
		
		RefreshFilterLabel();
		
		m_FirstItemShownIdx	= 0;
		
		RefreshItemSlots();
	}
	
	
	public static void RefreshFilterLabel()
	{
		if (s_Instance)
			CGUIItemFilter.RefreshFilterLabel(s_Instance.m_CurrFilterValue, s_Instance.m_FilterButton);
	}
	
	/// <summary>
	/// Static, so s_Instance must be set. For each slot i it loads list entry i +
	/// m_FirstItemShownIdx under the current filter. Slots without an item have their icon and name
	/// hidden, and slots that hold an item get a count label that stays blank when the bought count
	/// is 0.
	/// </summary>
	public static void RefreshItemSlots()
	{
		// instead of querying for every item to see whether it is of desired type, we only query number of pool slots items
		for (int i = 0; i < s_Instance.m_ItemSlot.Length; ++i)
		{
			if (s_Instance.m_ItemSlot[i] == null)
				continue;
			
			// get keys
			UISprite iconSpr	= s_Instance.m_ItemSlot[i].transform.Find("Icon").gameObject.GetComponent<UISprite>();
			UILabel itemNameLbl	= s_Instance.m_ItemSlot[i].transform.Find("ItemName").gameObject.GetComponent<UILabel>();
			UILabel itemCountLbl= s_Instance.m_ItemSlot[i].transform.Find("ItemCount").gameObject.GetComponent<UILabel>();
			
			// get the item
			s_Instance.m_ShownItems[i]	= CArmory.GetArmoryItem(i + s_Instance.m_FirstItemShownIdx, s_Instance.m_CurrFilterValue, 
																false);
			
			if (s_Instance.m_ShownItems[i] && iconSpr)
			{	
				// show icon
				itemNameLbl.enabled = true;
				itemNameLbl.text	= CText.GetText(s_Instance.m_ShownItems[i].m_ItemName);
				
				iconSpr.enabled 	= true;
				iconSpr.spriteName 	= s_Instance.m_ShownItems[i].m_ItemBitmapName;
				iconSpr.color = Color.white;
				itemNameLbl.color = Color.black;
				
				// count
				int boughtCount 	= CArmory.GetArmoryBoughtCount(s_Instance.m_ShownItems[i]);
				itemCountLbl.text	= (boughtCount > 0) ? boughtCount.ToString() : string.Empty;
				
				iconSpr.MakePixelPerfect();
				iconSpr.transform.localPosition = new Vector3(0.0f, 10.0f, -5.1f);	// text slightly above
			}
			else
			{
				iconSpr.enabled 		= false;
				itemNameLbl.enabled 	= false;
			}
		}
		
		s_Instance.RefreshPrevNextButtons();
	}
	
	/// <summary>
	/// Switches the bar between the item list and the selected item's upgrades.
	/// </summary>
	void ToggleUpgrades()
	{
		if (m_ShowingUpgrades)
			HideUpgrades();
		else
			ShowUpgrades();
	}
	
	void HideUpgrades()
	{
		// Leaving upgrade mode clears the picked upgrade and puts the button labels back to buy
		// and show upgrades before the item view is rebuilt.
		m_ShowingUpgrades			= false;
		m_SelectedUpgrade			= null;
		
		m_BuyButton.transform.Find("Label").GetComponent<UILabel>().text 		= CText.GetText("ARMORY_SCREEN_BUY");
		m_UpgradeButton.transform.Find("Label").GetComponent<UILabel>().text	= CText.GetText("ARMORY_SCREEN_UPGRADE_SHOW");	
		
		ShowBuyButton(CanBuyItem(m_ShownItems[m_SelItemIdx]));
		
		RefreshItemSlots();
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
		RefreshAvailableCredsText();
		
		RefreshButtonKeyConnections();
		
		if (!m_UpgradeButton.activeInHierarchy)
			UICamera.selectedObject	= m_ExitButton;
	}
	
	/// <summary>
	/// Relabels the buttons and hides buy until an upgrade is picked. Each slot i then shows
	/// upgrade i of the selected item, faded when already bought.
	/// </summary>
	void ShowUpgrades()
	{
		m_ShowingUpgrades			= true;
		
		m_BuyButton.transform.Find("Label").GetComponent<UILabel>().text 		= CText.GetText("ARMORY_SCREEN_BUY_UPGRADE");
		m_UpgradeButton.transform.Find("Label").GetComponent<UILabel>().text	= CText.GetText("ARMORY_SCREEN_UPGRADE_HIDE");
		
		m_BuyButton.SetActive(false);	// have to hide it if we are showing upgrade, now know for which upgrade
		RefreshButtonKeyConnections();
		
		for (int i = 0; i < m_ItemSlot.Length; ++i)
		{
			// get upgrade and bought state
			CItemUpgrade currUpgrade	= CArmory.GetArmoryItemUpgrade(m_ShownItems[m_SelItemIdx], i);
			
			// show items
			if (m_ItemSlot[i])
			{
				bool upgradeBought 			= CArmory.IsArmoryItemUpgradeBought(m_ShownItems[m_SelItemIdx], i);			
				
				// get widgets
				UISprite iconSpr		= m_ItemSlot[i].transform.Find("Icon").gameObject.GetComponent<UISprite>();
				UILabel itemCountLbl	= m_ItemSlot[i].transform.Find("ItemCount").gameObject.GetComponent<UILabel>();
				itemCountLbl.text 			= string.Empty;
				UILabel itemNameLbl		= m_ItemSlot[i].transform.Find("ItemName").gameObject.GetComponent<UILabel>();
				
				// get the item
				m_ShownItems[i]	= CArmory.GetArmoryItem(i + m_FirstItemShownIdx, m_CurrFilterValue, 
															false);
				
				// if upgrade bought, make it faded
				if (upgradeBought)
				{
					// A bought upgrade is drawn at 25% opacity for both icon and name.
					iconSpr.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
					itemNameLbl.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
				}
				else
				{
					iconSpr.color = Color.white;
					itemNameLbl.color = Color.black;
				}
				
				// set them
				if (currUpgrade && iconSpr)
				{
					itemNameLbl.enabled	= true;
					itemNameLbl.text 	= CText.GetText(currUpgrade.m_ItemName);
					
					iconSpr.enabled 	= true;
					iconSpr.spriteName 	= currUpgrade.m_ItemSpriteName;

					iconSpr.MakePixelPerfect();
					iconSpr.transform.localPosition = new Vector3(0.0f, 10.0f, -5.1f);	// text slightly above
				}
				else
				{
					iconSpr.enabled 			= false;
					itemNameLbl.enabled 		= false;
				}
			}
		}
	}
	
	public static void RefreshKeysConnection()
	{
		s_Instance.RefreshButtonKeyConnections();
	}
	
	/// <summary>
	/// Links the filter, upgrade, buy and exit buttons left to right, skipping any that are hidden.
	/// For example, with upgrade hidden and buy shown, filter right goes to buy, exit left goes to
	/// buy, and buy left goes to filter.
	/// </summary>
	void RefreshButtonKeyConnections()
	{
		// buttons
		UIButtonKeys exitBtnKeys	= m_ExitButton.GetComponent<UIButtonKeys>();
		UIButtonKeys buyBtnKeys		= m_BuyButton.GetComponent<UIButtonKeys>();
		UIButtonKeys upgBtnKeys		= m_UpgradeButton.GetComponent<UIButtonKeys>();
		UIButtonKeys filterBtnKeys	= m_FilterButton.transform.parent.GetComponent<UIButtonKeys>();
		
		// connect filter right
		if (m_UpgradeButton.activeInHierarchy)
			filterBtnKeys.selectOnRight	= upgBtnKeys;
		else if (m_BuyButton.activeInHierarchy)
			filterBtnKeys.selectOnRight	= buyBtnKeys;
		else
			filterBtnKeys.selectOnRight	= exitBtnKeys;
		
		// connect exit left
		if (m_BuyButton.activeInHierarchy)
			exitBtnKeys.selectOnLeft 	= buyBtnKeys;
		else if (m_UpgradeButton.activeInHierarchy)
			exitBtnKeys.selectOnLeft 	= upgBtnKeys;
		else
			exitBtnKeys.selectOnLeft 	= filterBtnKeys;
		
		// connect buy to upgrade or filter
		if (m_UpgradeButton.activeInHierarchy)
			buyBtnKeys.selectOnLeft 	= upgBtnKeys;
		else
			buyBtnKeys.selectOnLeft 	= filterBtnKeys;
		
		// connect upgrade to buy / exit
		if (m_BuyButton.activeInHierarchy)
			upgBtnKeys.selectOnRight	= buyBtnKeys;
		else
			upgBtnKeys.selectOnRight	= exitBtnKeys;
	}			
	
	/// <summary>
	/// Debug-only shortcut that adds 100 credits; it does nothing in other builds.
	/// </summary>
	void DbgAddCredits()
	{
		if (Debug.isDebugBuild)
		{
			CCredits.Add(100);
			RefreshAvailableCredsText();
		}
	}
	
	/// <summary>
	/// Deletes the preview, selects slot 0 in item mode and refreshes everything. RefreshAll
	/// repeats some of these refreshes.
	/// </summary>
	void Reset()
	{
		DeleteModelPreview();
		m_SelItemIdx		= 0;
		m_SelUpgradeIdx		= -1;
		m_SelectedUpgrade	= null;
		
		m_ShowingUpgrades	= false;
		
		RefreshItemSlots();
		RefreshPreviewWindowText();
		RefreshItemTextWindow();
		RefreshAll();
	}
	
	/// <summary>
	/// Marks the armory active, selects slot 0 in item mode, puts focus on the first slot and sets
	/// the buy button for that item.
	/// </summary>
	public static void EnterArmory()
	{
		s_Instance.m_ArmoryActive	= true;
		
		s_Instance.m_SelItemIdx 	= 0;
		s_Instance.m_ShowingUpgrades= false;
		
		RefreshItemSlots();
		
		s_Instance.RefreshPreviewWindowText();
		s_Instance.RefreshItemTextWindow();
		
		UICamera.selectedObject	= s_Instance.transform.Find("BottomPart/PoolSlot1").gameObject;
		
		s_Instance.ShowBuyButton(s_Instance.CanBuyItem(s_Instance.m_ShownItems[s_Instance.m_SelItemIdx]));

		CText.RefreshLabelTexts();
	}
	
	/// <summary>
	/// Marks the armory inactive, removes the preview, leaves upgrade mode, clears the selection
	/// and hides both action buttons. Refreshing with index -1 blanks the text panels.
	/// </summary>
	void ExitArmory()
	{
		m_ArmoryActive			= false;
		
		DeleteModelPreview();
		
		m_ShowingUpgrades 		= false;
		m_SelectedUpgrade		= null;
		
		// set unlocalized button texts
		m_BuyButton.transform.Find("Label").GetComponent<UILabel>().text 		= CText.GetText("ARMORY_SCREEN_BUY");
		m_UpgradeButton.transform.Find("Label").GetComponent<UILabel>().text	= CText.GetText("ARMORY_SCREEN_UPGRADE_SHOW");
		
		m_PreviewItemGO			= null;
		m_SelItemIdx			= -1;
		m_ShowingUpgrades 		= false;
		
		RefreshItemSlots();
		RefreshPreviewWindowText();
		RefreshItemTextWindow();
		ShowBuyButton(false);
		ShowUpgradeButton(false);
	}
	
	public static void ExitArmorySt()
	{
		s_Instance.ExitArmory();
	}
	
	void OpenInappMenu()
	{
	}
	
	public static void ToggleGamePadIcons(bool enable)
	{
		// The argument is overwritten, so both gamepad icons are always hidden.
		enable = false;	// gamepad buttons are actually set to be inactive, not much of a point to confuse up people
		
		s_Instance.gameObject.transform.Find("BottomPart/ButtonBuy/GamePad").GetComponent<UISprite>().enabled = enable;
		s_Instance.gameObject.transform.Find("TopPart/ButtonBuyCredits/GamePad").GetComponent<UISprite>().enabled = enable;
	}
	
	/// <summary>
	/// Reads false and ignores writes when no instance is registered.
	/// </summary>
	public static bool armoryActive
	{
		get
		{
			if (!s_Instance)
				return false;
			else
				return s_Instance.m_ArmoryActive;
		}
		set
		{
			if (s_Instance)
				s_Instance.m_ArmoryActive = value;
		}
	}
}
