/*
 * A singleton screen where the player equips four characters from a shared armory before play
 * starts. A row of six pool slots lists armory items under an item-type filter and can be
 * scrolled. Selecting a slot shows the item's details and a 3D model or an enlarged sprite.
 * Equipping or removing moves one unit between the armory and the active character's five
 * inventory slots. Every static method works through s_Instance, which Awake sets. After each
 * inventory change the code redraws the character's slots, the selection panel and the pool, in
 * that order. Exiting is refused until every operator has a primary weapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUIEquipScreen : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared by ResetStaticVars; every static method dereferences it, so none of
	/// them may run before Awake or after a reset.
	/// </summary>
	static CGUIEquipScreen	s_Instance;

	public GameObject	m_ArmoryPanel;
	public UIButton[]	m_PoolItemSlots;
	/// <summary>
	/// Raw armory index, under the current filter, at which the pool scan starts; 0 means the list
	/// is at its top. ChangeFilter sets it back to 0.
	/// </summary>
	int					m_FirstPoolItemShownIdx;
	public GameObject	m_WarningPanel;
	public UISprite		m_PreviewImage;
	public UILabel		m_WarningLabel;
	public UILabel		m_SelItemName;
	public UILabel		m_SelItemDesc;
	public UILabel		m_SelItemCount;
	public UILabel		m_SelItemCountEquipped;
	public UISprite		m_ArrowMoveLeft;
	public UISprite		m_ArrowMoveRight;
	public UISprite		m_ActiveCharFace;
	public UILabel		m_ActiveCharName;
	public UILabel		m_FilterButton;
	public UIButton		m_EquipButton;
	public UIButton		m_RemoveButton;
	public UILabel		m_ControlsInfoText;
	public UILabel		m_EquipText;
	public GameObject	m_ExitButton;
	public Texture		m_SpeculareReplaceTxtr;

	bool				m_IsActive;
	bool				m_CurrCharUnavailable;
	
	/// <summary>
	/// Contents of the six pool slots, indexed like m_PoolItemSlots; a null entry is an empty slot.
	/// StoreItemsInShowPool rebuilds it on every FillPoolSlots call.
	/// </summary>
	CInvItemDef[]		m_ShownPoolItems = new CInvItemDef[6];
	/// <summary>
	/// Passed to every CArmory listing query and cycled by CGUIItemFilter.ChangeFilter.
	/// </summary>
	EInvItemType		m_CurrFilterValue = EInvItemType.NOTDEF;
	
	CCharInventory		m_ActiveCharInv;
	int					m_ActiveCharIdx;
	public UIButton[]	m_ActiveCharInvSlots = new UIButton[5];
	/// <summary>
	/// Indexes m_ShownPoolItems, not the armory list, so scrolling has to shift it to keep it on
	/// the same item; -1 means nothing is selected.
	/// </summary>
	int					m_SelItemIdx = -1; // Currently selected from pool

	GameObject			m_PreviewItemGO;
	/// <summary>
	/// InitModelPreview compares new paths against this one so it does not rebuild a model that is
	/// already shown.
	/// </summary>
	string				m_CurrPrevItemPath;
	float				m_CurrPreviewModelScale;
	/// <summary>
	/// -1 keeps the model's own X rotation.
	/// </summary>
	float				m_PreviewXRot;
	float				m_PreviewYDelta;
	
	GameObject			m_AnchorBottom;
	GameObject			m_AnchorCenter;
	GameObject			m_AnchorTop;
	
	/// <summary>
	/// Leaves the object inactive once the camera is sized, so the screen stays hidden until
	/// Show(true) is called.
	/// </summary>
	void	Awake()
	{		
		s_Instance = this; // Should be saved before calling any other static function

		GameObject	guiCamGO;
		guiCamGO = transform.Find("2D Camera").gameObject;
		guiCamGO.GetComponent<Camera>().orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();

		gameObject.SetActive(false); // Enabled/disabled through GUI button
	}

	public static void	ResetStaticVars()
	{
		s_Instance = null;
	}	
	
	/// <summary>
	/// When any operator lacks a primary weapon, the controls label is set to clear and tweened
	/// back to white over 0.5 s so that its missing-weapon line flashes, and the screen stays open.
	/// Otherwise the weapons are equipped, the screen is hidden, the HUD and enemy buttons come
	/// back, the walk range is redrawn, the game is saved and time runs at normal speed again.
	/// </summary>
	public static void	PressedExit()
	{		
		if (!CCharInventory.AllOperatorsHavePrimWeapons())
		{
			// Make UILabel blink
			s_Instance.m_ControlsInfoText.color = Color.clear;
			TweenColor.Begin(s_Instance.m_ControlsInfoText.gameObject, 0.5f, Color.white);
			return;
		}		
		else
		{
			CCharInventory.EquipOperatorPrimaryWeapons();
		}

		Show(false);
		CCharFloatName.RefreshCam();
		CGUIIngameMenu.EnableBcg(false);
		CGUIHUD.EnableHUDButtons(true);
		CLevelInit.SetTimePlayerGotControls(Time.time);		
		// Hiding and then showing the range redraws it for the character that is active now.
		CCharWalkRange.Hide(CCharacterManager.GetActiveChar());
		CCharWalkRange.Show(CCharacterManager.GetActiveChar());
		CSaveGame.Save(false);
		Time.timeScale = 1;
		CGUIEnemyButton.s_CanShowEnemyButtons = true;
		CGUIEnemyButton.RefreshVisibleEnemiesInfo();
	}
	
	/// <summary>
	/// The selection is cleared on both open and close. On open, SetActiveChar(0) must run before
	/// AutoEquip, because the refreshes inside AutoEquip read m_ActiveCharInv. The exit button gets
	/// focus so that controller navigation has a start point. m_IsActive is updated last.
	/// </summary>
	public static void	Show( bool show )
	{
		s_Instance.gameObject.SetActive(show);
		s_Instance.m_SelItemIdx = -1;
		
		if (show)
		{
			RefreshFilterLabel();			
			s_Instance.m_PreviewImage.enabled = false;
			SetActiveChar(0);
			AutoEquip();
			RefreshControlInfoText();
			FillPoolSlots();
			UICamera.selectedObject = s_Instance.m_ExitButton;
			CText.RefreshLabelTexts();
		}
				
		s_Instance.m_IsActive = show;
	}
	
	/// <summary>
	/// Wraps over four characters: index 3 steps to 0.
	/// </summary>
	public static void	SelectNextChar()
	{
		s_Instance.m_ActiveCharIdx++;
		if (s_Instance.m_ActiveCharIdx > 3)
		{
			s_Instance.m_ActiveCharIdx = 0;
		}
		
		SetActiveChar(s_Instance.m_ActiveCharIdx);
	}
	
	/// <summary>
	/// Wraps backwards: index 0 steps to 3.
	/// </summary>
	public static void	SelectPrevChar()
	{
		s_Instance.m_ActiveCharIdx--;
		if (s_Instance.m_ActiveCharIdx < 0)
		{
			s_Instance.m_ActiveCharIdx = 3;
		}
		
		SetActiveChar(s_Instance.m_ActiveCharIdx);
	}
	
	/// <summary>
	/// Binds the inventory for idx and flags the character as unavailable when it starts in sleep
	/// mode. An unavailable character's face and name are drawn at 55% alpha, its pool icons are
	/// dimmed and EquipCurrentSelItem refuses to equip it. The inventory slots, pool and selection
	/// panel are then redrawn for the new character.
	/// </summary>
	private static void	SetActiveChar( int idx )
	{						
		s_Instance.m_ActiveCharIdx = idx;
		s_Instance.m_ActiveCharInv = CCharacterManager.GetCharForIdx(idx).GetInventoryComponent();
		s_Instance.m_CurrCharUnavailable = CCharacterManager.GetCharForIdx(idx).StartsInSleepMode();
		s_Instance.m_ActiveCharFace.spriteName = CCharacterManager.GetPortraitBitmapNameForIdx(idx);
		
		if (s_Instance.m_CurrCharUnavailable)
		{
			s_Instance.m_ActiveCharFace.color = new Color(1, 1, 1, 0.55f);
			s_Instance.m_ActiveCharName.color = new Color(0, 0, 0, 0.55f);
		} else
		{
			s_Instance.m_ActiveCharFace.color = Color.white;
			s_Instance.m_ActiveCharName.color = Color.black;
		}
								
		s_Instance.m_ActiveCharName.text = CCharacterManager.GetSimpleNameForIdx(idx);				
					
		RefreshActCharInvSlots();
		FillPoolSlots();
		RefreshSelItemTextWindow();
	}	
	
	public static bool	IsEquipScreenActive()
	{
		return s_Instance.m_IsActive;
	}
	
	/// <summary>
	/// An empty path destroys the current model and clears the stored path. The same path with a
	/// model still alive does nothing. Any other path passes the existing object to
	/// CItemPreview.PreviewModel, then applies the Y offset, scale and X rotation of the selected
	/// item and moves the model onto the "GUI Cam" layer.
	/// </summary>
	private void InitModelPreview( string itemPath )
	{
		// Hide image preview
		m_PreviewImage.enabled = false;

		// The sprite preview is hidden before this check, so it ends up hidden even when the model
		// is kept.
		if (m_CurrPrevItemPath == itemPath && m_PreviewItemGO) return; // Nothing to do

		if (string.IsNullOrEmpty(itemPath)) // To hide the preview
		{
			if (m_PreviewItemGO)
			{
				Destroy(m_PreviewItemGO);
			}

			m_PreviewItemGO = null;
			m_CurrPrevItemPath = string.Empty;

			return;
		}

		m_CurrPrevItemPath = itemPath;
		m_PreviewItemGO = CItemPreview.PreviewModel(itemPath, m_PreviewItemGO);
		// The path is already stored at this point, but the equality check above also needs a live
		// model, so a later call with the same path tries again.
		if (!m_PreviewItemGO)
			return;

		m_PreviewItemGO.transform.localPosition += Vector3.up*m_PreviewYDelta;
		m_PreviewItemGO.transform.localScale *= m_CurrPreviewModelScale;
		
		// Change layers so it shows at GUI camera
		m_PreviewItemGO.layer = LayerMask.NameToLayer("GUI Cam");
		// Enumerating a Transform yields only its immediate children, so deeper descendants keep
		// their original layer.
		foreach (Transform childTransf in m_PreviewItemGO.transform)
		{
			childTransf.gameObject.layer = LayerMask.NameToLayer("GUI Cam");
		}

		if (m_PreviewXRot != -1)
		{
			m_PreviewItemGO.transform.localEulerAngles = new Vector3(m_PreviewXRot, m_PreviewItemGO.transform.localRotation.y, 
																	m_PreviewItemGO.transform.localRotation.z);
		}
	}
	
	/// <summary>
	/// Builds the model after the delay, without the offset, scale, layer and rotation steps that
	/// InitModelPreview applies.
	/// </summary>
	private IEnumerator PreviewModelDelayed( string itemPath, float delay )
	{
		yield return new WaitForSeconds(delay);
		m_PreviewItemGO = CItemPreview.PreviewModel(itemPath, m_PreviewItemGO);
	}
	
	/// <summary>
	/// Rebuilds m_ShownPoolItems, then draws each slot button through its Icon, ItemName and
	/// ItemCount children. A filled slot shows the localized name, the icon and the number
	/// available in the armory. The icon is drawn at 30% alpha when that number is below 1 or the
	/// character is unavailable. An empty slot hides all three children.
	/// </summary>
	public static void	FillPoolSlots()
	{
		StoreItemsInShowPool();
		
		for (int i = 0; i < s_Instance.m_PoolItemSlots.Length; i ++)
		{			
			if (s_Instance.m_PoolItemSlots[i])
			{				
				UISprite	slotSprite;
				UILabel		slotText;
				UILabel		slotCount;
				int			availCount;

				slotSprite = s_Instance.m_PoolItemSlots[i].transform.Find("Icon").gameObject.GetComponent<UISprite>();
				slotText = s_Instance.m_PoolItemSlots[i].transform.Find("ItemName").gameObject.GetComponent<UILabel>();
				slotCount = s_Instance.m_PoolItemSlots[i].transform.Find("ItemCount").gameObject.GetComponent<UILabel>();			
				// Queried even for an empty slot, but the result is read only for filled slots.
				availCount = CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[i]);
				
				if (s_Instance.m_ShownPoolItems[i] && slotSprite)
				{
					slotText.enabled = true;
					slotText.text = CText.GetText(s_Instance.m_ShownPoolItems[i].m_ItemName);
					
					// Icon
					slotSprite.enabled = true;
					slotSprite.spriteName = s_Instance.m_ShownPoolItems[i].m_ItemBitmapName;
					if (availCount < 1 || s_Instance.m_CurrCharUnavailable) 
					{
						slotSprite.color = new Color(1, 1, 1, 0.3f);
					} else 
					{
						slotSprite.color = Color.white;
					}
					slotText.color = Color.black;
					
					// Count text
					slotCount.enabled = true;
					slotCount.text = availCount.ToString();
					
					slotSprite.MakePixelPerfect();
					slotSprite.transform.localPosition = new Vector3(0, 10, -5.1f);					
				} else
				{					
					slotSprite.enabled = false;
					slotText.enabled = false;
					slotCount.enabled = false;
				}
			}
		}
	}
		
	/// <summary>
	/// Clears the six entries, then probes armory indices starting at m_FirstPoolItemShownIdx until
	/// every slot is filled. An item with m_ShowsInEquipScreen false takes no slot. Example: with
	/// an offset of 2, items 2 and 3 shown, item 4 hidden and items 5 to 8 shown, the slots receive
	/// 2, 3, 5, 6, 7 and 8.
	/// </summary>
	public static void	StoreItemsInShowPool()
	{
		// Reset content first
		for (int i = 0; i < s_Instance.m_ShownPoolItems.Length; i ++)
		{
			s_Instance.m_ShownPoolItems[i] = null;
		}
		
		// Fill in each of the shown pool items
		CInvItemDef	item;
		int			storedItems = 0;
		
		// The bound of 50 probes ends the loop when the filter yields fewer items than there are
		// slots.
		for (int filterIdx = 0; filterIdx < 50 && storedItems < s_Instance.m_PoolItemSlots.Length; filterIdx ++)
		{			
			// Regardless of the item count, we want to show all equipment at armory, even if there is no item in pool			
			item = CArmory.GetArmoryItem(filterIdx + s_Instance.m_FirstPoolItemShownIdx, s_Instance.m_CurrFilterValue, true);				
			if (item)
			{
				if (item.m_ShowsInEquipScreen) // Not all equipment can be shown in equip screen
				{
					s_Instance.m_ShownPoolItems[storedItems] = item;
					storedItems ++;
				}
			}
		}
		
		RefreshPrevNextButtons();
	}
	
	/// <summary>
	/// On platforms other than Android, iPhone and the Metro players, the hover-triggered
	/// UIButtonMessage components on both arrows are disabled. The left arrow is dimmed to 25%
	/// alpha at offset 0. The right arrow is dimmed unless the filtered count exceeds offset + 6;
	/// for example, 8 items at offset 2 give 8 &gt; 8, which is false, so it is dimmed.
	/// </summary>
	static void RefreshPrevNextButtons()
	{
		// Disable colliders if not in handheld devices - mouse is moved is enough to activate
		if (Application.platform != RuntimePlatform.Android && 
			Application.platform != RuntimePlatform.IPhonePlayer &&  
			Application.platform != RuntimePlatform.MetroPlayerARM &&  
			Application.platform != RuntimePlatform.MetroPlayerX64 && 
			Application.platform != RuntimePlatform.MetroPlayerX86)
		{
			UIButtonMessage[]	buttonMessages;			
			buttonMessages = s_Instance.m_ArrowMoveLeft.transform.parent.gameObject.GetComponents<UIButtonMessage>();
			foreach (UIButtonMessage btnMsg in buttonMessages)
			{
				if (btnMsg.trigger == UIButtonMessage.Trigger.OnMouseOver)
				{
					btnMsg.enabled = false;
				}
			}
			
			buttonMessages = s_Instance.m_ArrowMoveRight.transform.parent.gameObject.GetComponents<UIButtonMessage>();
			foreach (UIButtonMessage btnMsg in buttonMessages)
			{
				if (btnMsg.trigger == UIButtonMessage.Trigger.OnMouseOver)
				{
					btnMsg.enabled = false;
				}
			}
		}
		
		if (s_Instance.m_FirstPoolItemShownIdx == 0)
		{
			s_Instance.m_ArrowMoveLeft.color = new Color(0, 0, 0, 0.25f);
		} else
		{
			s_Instance.m_ArrowMoveLeft.color = Color.black;
		}
		
		if (CArmory.GetArmoryItemCount(s_Instance.m_CurrFilterValue, true) > s_Instance.m_FirstPoolItemShownIdx + 6) // 6 = number of pool slots available
		{
			s_Instance.m_ArrowMoveRight.color = Color.black;
		} else
		{
			s_Instance.m_ArrowMoveRight.color = new Color(0, 0, 0, 0.25f);
		}
	}
	
	/// <summary>
	/// Removes one unit from the given inventory slot index, not by item type.
	/// </summary>
	public static void	RemoveEquipItem( int slotIdx )
	{
		s_Instance.m_ActiveCharInv.RemoveItemFromInvSlot(slotIdx, 1);
		RefreshActCharInvSlots();	
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Also blanks the equip hint, though RefreshSelItemTextWindow rebuilds it at once from the
	/// now-empty selection.
	/// </summary>
	private static void	DeselectPoolItem()
	{
		s_Instance.m_SelItemIdx = -1;
		s_Instance.m_EquipText.text = string.Empty;
		RefreshSelItemTextWindow();
	}
	
	/// <summary>
	/// Hover selection counts only on Android, iPhone and the Metro players; it selects the item
	/// but never equips it.
	/// </summary>
	void	PoolSlotItemSelectedMO( GameObject initedBy )
	{
		// Only used in handheld devices
		if (Application.platform != RuntimePlatform.Android && 
			Application.platform != RuntimePlatform.IPhonePlayer &&  
			Application.platform != RuntimePlatform.MetroPlayerARM &&  
			Application.platform != RuntimePlatform.MetroPlayerX64 && 
			Application.platform != RuntimePlatform.MetroPlayerX86)
		{
			return; // No mouse hovers, sorry
		}

		PoolSlotItemSelected(initedBy);
	}
	
	/// <summary>
	/// Clicking passes equipIfAlreadySel, so a second click on the selected slot equips the item.
	/// </summary>
	void	PoolSlotItemSelectedClick( GameObject initedBy )
	{
		// "PoolSlot" + i, where 0 <= i < m_ShownPoolItems.Length
		PoolSlotItemSelected(initedBy, true);
	}
	
	// Event "EquippingClickedListItem": pool slot idx (0 based) clicked
	public static void	SelectItem( int idx )
	{
		// Goes through the button object, so the selection depends on that object's name matching
		// one of the names in PoolSlotItemSelected.
		s_Instance.PoolSlotItemSelectedClick(s_Instance.m_PoolItemSlots[idx].gameObject);
	}
	
	/// <summary>
	/// Maps the object names "PoolSlot1" to "PoolSlot6" onto indexes 0 to 5 and ignores any other
	/// name or an empty slot. Choosing the slot that is already selected only equips, and only when
	/// clicked. A new selection copies the item's preview scale, rotation and offset before the
	/// panel refresh builds the preview from them.
	/// </summary>
	void	PoolSlotItemSelected( GameObject initedBy, bool equipIfAlreadySel = false )
	{
		int lastSelItemIdx = m_SelItemIdx;
		int newSelItemIdx = -1;
		
		switch (initedBy.name)
		{
			case "PoolSlot1": newSelItemIdx = 0; break;
			case "PoolSlot2": newSelItemIdx = 1; break;
			case "PoolSlot3": newSelItemIdx = 2; break;
			case "PoolSlot4": newSelItemIdx = 3; break;
			case "PoolSlot5": newSelItemIdx = 4; break;
			case "PoolSlot6": newSelItemIdx = 5; break;
			default: return;
		}
		
		if (m_ShownPoolItems[newSelItemIdx] == null)
		{
			return; // No item exists in that pool - probably an empty slot
		}
		
		if (lastSelItemIdx == newSelItemIdx) // Selected for 2nd time an item that was already selected
		{
			if (equipIfAlreadySel)
			{
				EquipCurrentSelItem();
			}
			
			return; 
		}
		
		s_Instance.m_SelItemIdx = newSelItemIdx;
		
		// Use it to preview, too
		m_CurrPreviewModelScale = m_ShownPoolItems[newSelItemIdx].m_PreviewModelScale;
		m_PreviewXRot = m_ShownPoolItems[newSelItemIdx].m_PreviewXRot;
		m_PreviewYDelta = m_ShownPoolItems[newSelItemIdx].m_PreviewYDelta;

		RefreshSelItemTextWindow();
	}
	
	/// <summary>
	/// Used when the item has no model path: any 3D model is removed and the item's icon is shown,
	/// made pixel-perfect and then enlarged 3.5 times.
	/// </summary>
	private static void	ShowPreviewImage()
	{
		if (s_Instance.m_PreviewItemGO) // If there is a 3D item being previewed, deactivate it
		{
			s_Instance.InitModelPreview(string.Empty);
		}
		
		s_Instance.m_PreviewImage.enabled = true;
		if (s_Instance.m_SelItemIdx >= 0)
		{			
			s_Instance.m_PreviewImage.enabled = true;
			s_Instance.m_PreviewImage.spriteName = s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx].m_ItemBitmapName;
			s_Instance.m_PreviewImage.MakePixelPerfect();
			s_Instance.m_PreviewImage.transform.localScale *= 3.5f;
		}
	}
	
	/// <summary>
	/// For a valid selection, fills the name and localized description, adds weapon specs for
	/// weapons and the item's maximum inventory count, and shows the armory and equipped counts. It
	/// then previews a model when a path is set, or the sprite otherwise. Without a valid selection
	/// it clears all of these. The hint text is rebuilt in every case.
	/// </summary>
	public static void	RefreshSelItemTextWindow()
	{
		string previewModelPath = string.Empty;
		
		int currSelItemIdx = s_Instance.m_SelItemIdx;
		if (currSelItemIdx >= 0 && 
			currSelItemIdx < s_Instance.m_FirstPoolItemShownIdx + 6 && // In case it was on an earlier filter pass and now is not list anymore 
			s_Instance.m_ShownPoolItems[currSelItemIdx])
		{
			s_Instance.m_SelItemName.text = CText.GetText(s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemName);			
			s_Instance.m_SelItemDesc.text = CText.GetText(s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemDescription);
			if (s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemType == EInvItemType.WEAPONS)
			{
				s_Instance.m_SelItemDesc.text += "\n\n" + CWeaponData.GetWeaponTypeSpecsDescription(CWeaponList.GetWeaponTypeForListEntry(s_Instance.m_ShownPoolItems[currSelItemIdx].m_WeaponListEntry));
			}			
			// NGUI color markup colors the label part of the text, and [-] ends the color.
			s_Instance.m_SelItemDesc.text += "\n\n[DEAE62]" + CText.GetText("EQUIP_MAX_ALLOWED_COUNT_IN_INV") + "[-] " + s_Instance.m_ShownPoolItems[currSelItemIdx].GetMaxInvCount();			
			s_Instance.m_SelItemCount.text = CText.GetText("EQUIP_SCREEN_ITEM_COUNT_ARMORY") + " " + CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[currSelItemIdx]);
			s_Instance.m_SelItemCountEquipped.text = CText.GetText("EQUIP_SCREEN_ITEM_COUNT_EQUIPPED") + " " + CArmory.GetBlockedItemCount(s_Instance.m_ShownPoolItems[currSelItemIdx]);
			
			// Preview Model
			previewModelPath = s_Instance.m_ShownPoolItems[currSelItemIdx].m_PreviewModelPath;
			// Read again here so the scale matches whichever item the index points to after
			// scrolling.
			s_Instance.m_CurrPreviewModelScale = s_Instance.m_ShownPoolItems[currSelItemIdx].m_PreviewModelScale;
			if (!string.IsNullOrEmpty(previewModelPath))
			{
				s_Instance.InitModelPreview(previewModelPath);
			} else
			{
				ShowPreviewImage();
			}
		} else
		{
			s_Instance.InitModelPreview(string.Empty);
			s_Instance.m_PreviewImage.enabled = false;
			s_Instance.m_SelItemName.text = string.Empty;
			s_Instance.m_SelItemDesc.text = string.Empty;
			s_Instance.m_SelItemCount.text = string.Empty;
			s_Instance.m_SelItemCountEquipped.text = string.Empty;
		}				
		
		// "A" to equip hint
		string equipHint = string.Empty;
		if (CanBeCurrSelItemEquipped()) 
		{
			equipHint += CText.GetText("EQUIP_SCREEN_EQUIP_HINT");
		}
		if (CanBeCurrSelItemRemoved()) 
		{
			if (!string.IsNullOrEmpty(equipHint)) equipHint += "\n";
			equipHint += CText.GetText("EQUIP_SCREEN_REMOVE_HINT");
		}
		s_Instance.m_EquipText.text = equipHint;
	}
	
	/// <summary>
	/// Does nothing when nothing is selected, when the character is unavailable, when the character
	/// already holds the item's maximum count or when the armory has none left. Example: with a
	/// maximum of 2 and 2 already carried, the method returns. Otherwise one unit goes into the
	/// item's forced slot.
	/// </summary>
	public static void	EquipCurrentSelItem()
	{
		if (s_Instance.m_SelItemIdx == -1) return; // No item selected	
		if (s_Instance.m_CurrCharUnavailable) return;
		
		CInvItemDef currItemToEquip = s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx];
		if (currItemToEquip.GetMaxInvCount() == s_Instance.m_ActiveCharInv.GetItemCount(currItemToEquip)) return;

		// Check if this item is available in armory pool
		int availCount = CArmory.GetAvailableItemCount(currItemToEquip);
		if (availCount < 1) return; // All of these have been picked by some operator
		
		// Equip item
		s_Instance.m_ActiveCharInv.StoreItem(currItemToEquip, 1, currItemToEquip.m_InvForcedSlot);		
		RefreshActCharInvSlots();	
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// True when the active character carries at least one of the selected item.
	/// </summary>
	private static bool CanBeCurrSelItemRemoved()
	{
		if (s_Instance.m_SelItemIdx == -1) return false; // No item selected
		
		return s_Instance.m_ActiveCharInv.GetItemCount(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx]) > 0;
	}
	
	/// <summary>
	/// Checks armory stock only; the maximum-count and sleeping-character checks are made in
	/// EquipCurrentSelItem.
	/// </summary>
	private static bool CanBeCurrSelItemEquipped()
	{
		if (s_Instance.m_SelItemIdx == -1) return false; // No item selected

		return CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx]) > 0;
	}

	/// <summary>
	/// Removes one unit by item definition, wherever it sits in the inventory.
	/// </summary>
	public static void	RemoveCurrentSelItem()
	{
		if (s_Instance.m_SelItemIdx == -1) return; // No item selected

		s_Instance.m_ActiveCharInv.RemoveItem(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx], 1);
		RefreshActCharInvSlots();		
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Moves the view up one index and shifts the selection down one slot so it stays on the same
	/// item. Example: slot 5 at offset 3 becomes offset 2 and slot 6, which is 6 or more, so the
	/// selection drops to -1. The selection panel is not redrawn here.
	/// </summary>
	public static void	ShowPrevPoolItem()
	{
		if (s_Instance.m_FirstPoolItemShownIdx == 0) return; // Already at top
		
		// else
		s_Instance.m_FirstPoolItemShownIdx--;			
		if (s_Instance.m_FirstPoolItemShownIdx < 0) 
		{
			s_Instance.m_FirstPoolItemShownIdx = 0;
		}		
		
		FillPoolSlots();
		if (s_Instance.m_SelItemIdx >= 0)
		{
			s_Instance.m_SelItemIdx ++; // Move selection down as well
			if (s_Instance.m_SelItemIdx >= s_Instance.m_ShownPoolItems.Length) s_Instance.m_SelItemIdx = -1;
		}
	}
	
	/// <summary>
	/// Refuses when the filtered count is below offset + 6; with a count of 10, offset 4 can
	/// advance to 5, but offset 5 stops because 10 &lt; 11. The selection shifts up one slot to
	/// follow its item; a selection in slot 0 becomes -1.
	/// </summary>
	public static void	ShowNextPoolItem()
	{
		if (CArmory.GetArmoryItemCount(s_Instance.m_CurrFilterValue, true) < s_Instance.m_FirstPoolItemShownIdx + 6) // 6 = available pool slots
		{
			return; // Don't let them scroll down past the last element
		}

		s_Instance.m_FirstPoolItemShownIdx ++;

		FillPoolSlots();
		if (s_Instance.m_SelItemIdx >= 0)
		{
			s_Instance.m_SelItemIdx --; // Move selection up as well
		}
	}
	
	/// <summary>
	/// Acts only with a gamepad connected. After scrolling, focus goes to the sixth pool slot,
	/// found under either of two panel paths.
	/// </summary>
	private void	GamepadScrollRight()
	{
		if (!CGamepadControls.IsGamepadConnected()) return;
		
		ShowNextPoolItem();
		
		Transform newSelTransf = transform.Find("2D Camera/Panel/AnchorBottom/Panel/PoolSlot6");
		if (!newSelTransf) newSelTransf = transform.Find("2D Camera/Panel/AnchorBottom/Panel2/PoolSlot6");
		
		if (newSelTransf)
		{
			UICamera.selectedObject = newSelTransf.gameObject;
		}
	}
	
	/// <summary>
	/// Mirrors GamepadScrollRight, scrolling back and focusing the first pool slot.
	/// </summary>
	private void	GamepadScrollLeft()
	{
		if (!CGamepadControls.IsGamepadConnected()) return;
		
		ShowPrevPoolItem();
		
		Transform newSelTransf = transform.Find("2D Camera/Panel/AnchorBottom/Panel/PoolSlot1");
		if (!newSelTransf) newSelTransf = transform.Find("2D Camera/Panel/AnchorBottom/Panel2/PoolSlot1");

		if (newSelTransf)
		{
			UICamera.selectedObject = newSelTransf.gameObject;
		}
	}
	
	/// <summary>
	/// Walks the five inventory slots, drawing each used slot with a count above zero and drawing
	/// every other slot as empty. The controls text is refreshed afterwards because its
	/// missing-weapon line depends on inventories.
	/// </summary>
	private static void	RefreshActCharInvSlots()
	{
		// Count how many items are used
		int					usedCnt = 0;
		InventorySlotContent	invSlotContent;
		for (int i = 0; i < 5; i ++) // 5 = max inventory slots
		{
			invSlotContent = s_Instance.m_ActiveCharInv.GetSlotContent(i);
			if (invSlotContent.isUsed && invSlotContent.itemCount > 0)
			{
				RefreshActCharInvSlots(i, invSlotContent.itemType, invSlotContent.itemCount);
				usedCnt ++;
			} else 
			{
				RefreshActCharInvSlots(i, null, 0);
			}
		}

		RefreshControlInfoText();
	}
	
	/// <summary>
	/// An empty slot shows the "empty_tile" sprite. A count is printed only above 1, so a single
	/// unit shows no number.
	/// </summary>
	private static void	RefreshActCharInvSlots( int idx, CInvItemDef item, int count )
	{
		UISprite	slotSprite;
		UILabel		slotText;
		UILabel		slotCount;
		
		slotSprite = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("Icon").gameObject.GetComponent<UISprite>();
		slotText = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("ItemName").gameObject.GetComponent<UILabel>();
		slotCount = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("ItemCount").gameObject.GetComponent<UILabel>();
		slotCount.text = string.Empty;
								
		if (item == null)
		{
			slotSprite.spriteName = "empty_tile";
			slotText.text = string.Empty;
			slotCount.text = string.Empty;
		} else
		{
			slotSprite.spriteName = item.m_ItemBitmapName;
			slotSprite.MakePixelPerfect();
			slotSprite.transform.localPosition = new Vector3(0, 10, -0.1f);
			slotText.text = CText.GetText(item.m_ItemName);
			if (count > 1)
			{
				slotCount.text = string.Empty + count;
			}
		}
	}
	
	/// <summary>
	/// Shows the message in red over a 40%-black background, then fades both to clear over 3 s; the
	/// panel object itself stays active.
	/// </summary>
	private static void	ShowWarning( string text )
	{
		s_Instance.m_WarningPanel.SetActive(true);
		s_Instance.m_WarningLabel.text = text;
		s_Instance.m_WarningPanel.transform.Find("WarningBcg").gameObject.GetComponent<UISprite>().color = new Color(0, 0, 0, 0.4f);
		s_Instance.m_WarningLabel.color = Color.red;
		
		TweenColor.Begin(s_Instance.m_WarningPanel, 3, Color.clear);
		TweenColor.Begin(s_Instance.m_WarningLabel.gameObject, 3, Color.clear);
	}
	
	/// <summary>
	/// Finds the three panels by scene path on the first call only, then hides them and any 3D
	/// preview, shows the armory panel and moves focus into it on the next frame.
	/// </summary>
	private void	ShowArmory()
	{
		if (!m_AnchorBottom) // Get the gameobjects just the first time
		{
			m_AnchorBottom = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel1");
			m_AnchorTop = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel2");
			m_AnchorCenter = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel3");
		}
		
		m_AnchorBottom.SetActive(false);
		m_AnchorCenter.SetActive(false);
		m_AnchorTop.SetActive(false);
		
		if (m_PreviewItemGO) 
			m_PreviewItemGO.SetActive(false);
		
		m_ArmoryPanel.SetActive(true);
		CText.RefreshLabelTexts();
		CGUIArmory.armoryActive = true;
		
		CGUIArmory.EnterArmory();
		
		StartCoroutine(FocusArmory());
	}
	
	/// <summary>
	/// Selection is cleared and one frame is skipped before the armory exit button is selected, so
	/// that its highlight shows.
	/// </summary>
	private IEnumerator FocusArmory()
	{
		UICamera.selectedObject = null;
		
		// Skip at least one frame before changing life is needed to highlight the focused button
		yield return 0;
		
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = GameObject.Find("_GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/ButtonExit");
	}
	
	/// <summary>
	/// Needs ShowArmory to have run first, because the panel references are cached there. Restores
	/// the panels and preview, redraws the three views and returns focus to the exit button.
	/// </summary>
	private void	ExitArmory()
	{
		m_ArmoryPanel.GetComponent<CGUIArmory>().DeleteModelPreview();
		
		m_AnchorBottom.SetActive(true);
		m_AnchorCenter.SetActive(true);
		m_AnchorTop.SetActive(true);
		
		if (m_PreviewItemGO) 
			m_PreviewItemGO.SetActive(true);
		
		m_ArmoryPanel.SetActive(false);				
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
		UICamera.selectedObject = s_Instance.m_ExitButton;
		CGUIArmory.armoryActive = false;
		
		CGUIArmory.ExitArmorySt();
	}
	
	/// <summary>
	/// Returns the active character's whole inventory to the armory, then redraws the three views.
	/// </summary>
	public static void	Reset()
	{
		s_Instance.m_ActiveCharInv.EmptyInvToArmory();
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();	
	}
	
	/// <summary>
	/// Clears the selection before the panel refresh so that no stale index is read. The offset is
	/// reset before FillPoolSlots rebuilds the pool from the top under the new filter.
	/// </summary>
	private void	ChangeFilter()
	{
		s_Instance.m_CurrFilterValue = CGUIItemFilter.ChangeFilter(s_Instance.m_CurrFilterValue);
		s_Instance.m_SelItemIdx = -1;

		RefreshSelItemTextWindow();
		RefreshFilterLabel();
		s_Instance.m_FirstPoolItemShownIdx = 0;
		
		FillPoolSlots();
	}
	
	private static void	RefreshFilterLabel()
	{		
		CGUIItemFilter.RefreshFilterLabel(s_Instance.m_CurrFilterValue, s_Instance.m_FilterButton);
	}
	
	/// <summary>
	/// Always shows the character-switch hint. A missing-weapon line is added while any operator
	/// lacks a primary weapon, and a silencer hint is added in a level whose name contains
	/// "Scene_1_5" once campaign 2 is unlocked.
	/// </summary>
	private static void	RefreshControlInfoText()
	{
		string	weaponWarning;

		// Control layout
		weaponWarning = string.Empty;
		weaponWarning += CText.GetText("EQUIP_SCREEN_SWITCH_CHARS");
		
		// If weapon warning needed
		if (!CCharInventory.AllOperatorsHavePrimWeapons())
		{			
			weaponWarning += "\n" + CText.GetText("EQUIP_SCREEN_MISSING_WEAPON");			
		}
		
		if (CLoaderScene.GetLoadedLevelName().Contains("Scene_1_5") && CLevelUnlocking.IsCampaignUnlocked(2))
		{
			weaponWarning += "\n\n" + CText.GetText("HINT_NO_SILENCERS");
		}
		
		s_Instance.m_ControlsInfoText.text = weaponWarning;
	}
	
	/// <summary>
	/// Returns the texture assigned to this screen.
	/// </summary>
	public static Texture	GetSpeculareReplaceTxtr()
	{
		return s_Instance.m_SpeculareReplaceTxtr;
	}	
	
	/// <summary>
	/// Hands out medkits by medical skill and frag grenades by grenade skill, then primary weapons
	/// to all four characters, then redraws the views for the active character.
	/// </summary>
	public static void	AutoEquip()
	{		
		// Medkit
		AutoEquipAvailItemBasedOnSkill("Medkit", CCharSkills.ECharSkills.MEDICAL);
		
		// Grenade
		AutoEquipAvailItemBasedOnSkill("FragGrenade", CCharSkills.ECharSkills.GRENADE);
		
		// Primary Weapon, (but now we try to get the last ones they used
		for (int i = 0; i < 4; i ++)
		{
			AutoEquipWeapon(i);
		}
		
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Skips sleeping characters. The default weapon is "Weap M4A1" for indexes 0 and 1, "Weap
	/// M110" for 2 and "Weap M249" otherwise; a non-empty registry string stored under a key built
	/// from the character's name replaces it. If none of that weapon is left, the code tries M4A1,
	/// M110, M249 and M1014 in order, stores the first one in stock in slot 0, and gives nothing
	/// when all are out.
	/// </summary>
	private static void	AutoEquipWeapon( int charIdx )
	{
		CCharacter	currChar;
		currChar = CCharacterManager.GetCharForIdx(charIdx);
		
		if (currChar.GetCharState() == ECharStates.SLEEPING)
		{
			return; // Can't re-equip this guy!
		}		
		
		string currWpInvName = string.Empty;
		if (charIdx == 0) 			currWpInvName = "Weap M4A1"; 	// Crockett
		else if (charIdx == 1) 		currWpInvName = "Weap M4A1"; 	// Nick
		else if (charIdx == 2)		currWpInvName = "Weap M110";	// Julie
		else 						currWpInvName = "Weap M249"; 	// P.J.
		
		// Check registry to see which weapon re-equip him with		
		string lastWpn_RegKey = "DefaultPlayer_LastWpnEquippedByPlr_" + CCharacterManager.GetNameForIdx(charIdx);
		string lastWpnIntName = Registry.RestoreString(lastWpn_RegKey);
		if (!string.IsNullOrEmpty(lastWpnIntName))
		{
			currWpInvName = lastWpnIntName;
		}
		
		// If available, give him that weapon
		if (CArmory.GetAvailableItemCount(CArmory.GetItemForName(currWpInvName)) > 0)
		{
			CCharacterManager.GetCharForIdx(charIdx).GetInventoryComponent().StoreItem(currWpInvName, 1, 0); // AutoEquip
		} 
			
		// Else equip M4
		else if (CArmory.GetAvailableItemCount(CArmory.GetItemForName("Weap M4A1")) > 0)
		{
			CCharacterManager.GetCharForIdx(charIdx).GetInventoryComponent().StoreItem("Weap M4A1", 1, 0); // AutoEquip
		} 
			
		// Else equip M110
		else if (CArmory.GetAvailableItemCount(CArmory.GetItemForName("Weap M110")) > 0)
		{
			CCharacterManager.GetCharForIdx(charIdx).GetInventoryComponent().StoreItem("Weap M110", 1, 0); // AutoEquip
		} 
			
		// Else equip M249
		else if (CArmory.GetAvailableItemCount(CArmory.GetItemForName("Weap M249")) > 0)
		{
			CCharacterManager.GetCharForIdx(charIdx).GetInventoryComponent().StoreItem("Weap M249", 1, 0); // AutoEquip
		} 
			
		// Else equip Shotgun
		else if (CArmory.GetAvailableItemCount(CArmory.GetItemForName("Weap M1014")) > 0)
		{
			CCharacterManager.GetCharForIdx(charIdx).GetInventoryComponent().StoreItem("Weap M1014", 1, 0); // AutoEquip
		}
	}
	
	/// <summary>
	/// Walks the first four entries of the skill-sorted character list, skipping -1 entries, and
	/// gives one unit per character until the armory count is used up. Example: with the list {2,
	/// -1, 0, 1} and 2 available, characters 2 and 0 each get one.
	/// </summary>
	private static void	AutoEquipAvailItemBasedOnSkill( string itemIntName, CCharSkills.ECharSkills skill )
	{
		int[] sortedList = CCharSkills.GetSortedList(skill);
		int availCount = CArmory.GetAvailableItemCount(CArmory.GetItemForName(itemIntName));
		for (int i = 0, cnt = 0; i < 4 && cnt < availCount; i ++) // We have 4 players
		{			
			if (sortedList[i] > -1) // They are arleady sorted by skill level, and we eliminate invalid op-skill arrangements
			{
				CCharacterManager.GetCharForIdx(sortedList[i]).GetInventoryComponent().StoreItem(itemIntName, 1, -1);
				cnt ++;
			}
		}
	}
}
