/*
 * Holds one scripted dialog: a list of text IDs, one per node, plus settings for when it runs and
 * which game event it triggers. Node text, voice-over file name and speaker are all derived from
 * the text ID at a node index. Static lookups find the dialog to play at level start, or a dialog
 * by its scene object's name.
 */
using UnityEngine;

public class CIngameDialog : MonoBehaviour 
{
	public	string[]	m_TextIDs;
	public	string		m_InternalName;
	public	bool		m_SaidByEventInstigator;
	public	bool		m_RunAtLevelStart;
	public	string		m_RunIfConditionTrue;
	public	EGameEvent	m_GameEventToRun;
	public	string		m_GameEventStringPar;
	public	GameObject	m_GameEventGOPar;
	public	float		m_DelayNextNodeOnEvent;
	public	string[]	m_TalkImagesBitmapNames;
	public	int[]		m_TalkImagesDialogNodeIdx;
	public	int			m_FadeInOutBeforeNode = -1;
	public	int			m_RunEventBeforeNodeIdx = -1;
	public	CTransLevelData.ELevelMode	m_RunInLevelMode;
	
	//----------------------------------------
	
	public string GetTextString(int idx, string suffix = "")
	{
		// The suffix is appended to the text ID before lookup.
		return CText.GetText(m_TextIDs[idx] + suffix);
	}
	
	public string GetTextVOFileName(int idx)
	{
		// The voice-over file name is the raw text ID.
		return m_TextIDs[idx];
	}
	
	public string GetTextSpeakerName(int idx)
	{
		return CText.GetTextSpeaker(m_TextIDs[idx]);
	}
	
	public int GetDialogNodeCount()
	{
		return m_TextIDs.Length;
	}

	public static CIngameDialog GetLevelInitDialog()
    {
		CIngameDialog ret = null;
		// Scans the active dialogs in the scene. Among those flagged for level start and matching
		// the current level mode, the last one in the returned order whose condition is empty or
		// equals the load condition is chosen. If none match, the result is null.
		CIngameDialog[] diagNodeCompList = (CIngameDialog[])FindObjectsOfType(typeof(CIngameDialog));
		
		foreach (CIngameDialog curDiag in diagNodeCompList)
		{
			if (curDiag.m_RunAtLevelStart == false)
				continue;
				
			if (curDiag.m_RunInLevelMode != CTransLevelData.GetLevelMode())
				continue;
			
			if (string.IsNullOrEmpty(curDiag.m_RunIfConditionTrue) == true ||
				CTransLevelData.GetConditionToSetOnLoad() == curDiag.m_RunIfConditionTrue)
				{
					ret = curDiag;
				}
		}
			
		return ret;
	}
	
	public void Play()
	{
		CGUICharIngameTalk.ShowCharTalk(this, null);
	}
	
	public static CIngameDialog ByName(string name)
	{
		// Only active objects are found. The component is read from the found object.
		GameObject diagNodeGo = GameObject.Find(name);
		return diagNodeGo.GetComponent<CIngameDialog>();
	}
}
