/*
 * Turns a tap on an icon bound to a game object into a control event for the active character. The
 * checks run in order: an active first-scene ghost tap only hides the ghost, and the active
 * character must be in interaction range of the bound object. Nearby interactions are then
 * re-evaluated and a bound terrorist is selected, both before the busy-state and AP checks can
 * stop the event.
 */
using UnityEngine;

public class CGUIInteractIcon : MonoBehaviour {
	
	public string m_EventOnClicked;
	public GameObject m_BoundToGameObject;
	
	void Clicked()
	{
		if(CCharDestGhost.FirstSceneTapActive() == true)
		{
			CCharDestGhost.ShowGhost(false, Vector2.zero, false);
			return;
		}
		
		if( CCharToCharInteraction.IsCloseToInteract(CCharacterManager.GetActiveCharTransform().position, m_BoundToGameObject.transform.position) == false )
		{
			// Out of range.
			Debug.Log("Invalid click, skipping");
			return;
		}	
		
		CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position, CCharacterManager.GetActiveChar(), true, false);
		CCharacter c = m_BoundToGameObject.GetComponent<CCharacter>();
		if(c && c.GetCharType() == ECharType.TERRORIST)
		{	CCharacterManager.SetSelectedEnemy(c, false); }
		
		if( CCharacterManager.GetActiveChar().GetCharState() != ECharStates.IDLE && CCharacterManager.GetActiveChar().GetCharState() != ECharStates.IDLE_PEEK )
		{
			return; // Doing something already.
		}
		
		if( CCharacterManager.GetActiveCharAP() <= 0 )
			return;

		// HealNearChar is sent as HealCharDirect with the bound character's index so that the heal
		// targets this character; other events pass -1.
		if(m_EventOnClicked == "HealNearChar")
		{
			// specific hook to interact with a char directly
			CControlEvents.ProcessControlEvents("HealCharDirect", 1, false, Vector3.zero, CCharacterManager.GetIdxForChar(c), string.Empty);
		}
		else
		{
			CControlEvents.ProcessControlEvents(m_EventOnClicked, 1, false, Vector3.zero, -1, string.Empty);
		}
		
	}
	
}
