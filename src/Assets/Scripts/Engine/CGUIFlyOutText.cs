/*
 * Shows short floating texts in screen space above characters or world points; each text fades in,
 * rises and fades out. Static CreateFlyOutText drops repeats, spaces texts per character and picks
 * a colour by type. It then takes an inactive object from a pool of at most three, and Init starts
 * a delayed setup coroutine on it. While queued the object skips positioning; afterwards the
 * camera manager calls UpdateOnDemand until Fade unregisters and deactivates it, which returns it
 * to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CGUIFlyOutText : MonoBehaviour, IOnDemandUpdate {
	public enum EFlyOutTextType { DAMAGE_DEALT, DAMAGE_DEALT_CRIT, INFO_TEXT, LOOT_TEXT, WARNING };
	const float c_MinTimeBetweenFlyouts = 2.0f;
	/// <summary>
	/// Last request seen, used to drop an identical text for the same object repeated within one
	/// second.
	/// </summary>
	static string s_LastTextString;
	static float s_LastTextTime;
	static GameObject s_LastGameObject;
	static List<GameObject> s_FlyOutTextsPool = new List<GameObject>();
	
	Transform m_Transform;
	Transform m_ParentTransform;
	float m_HeightOffset;
	Vector3 m_StaticPos;
	float m_BaseScale;
	UILabel m_Label;
	Color m_TargetColor;
	/// <summary>
	/// True while InitDelayed waits out its delay; UpdateOnDemand does nothing during that time.
	/// </summary>
	bool m_InQeue;
	float m_TimeAdjust = 1.0f;
	
	public void Init(GameObject go, string text, Color color, Vector3 pos, float delayTime, float timeAdjust = 1.0f) {
		CCameraManager.AddUpdateAfter(this);
		// Stopping coroutines cancels any fade or delay left from the object's previous use in the
		// pool.
		StopAllCoroutines();
		StartCoroutine(InitDelayed(go, text, color, pos, delayTime, timeAdjust));
	}

	public static void ResetVars() {
		s_LastTextString = string.Empty;
		s_LastTextTime = 0;
		s_LastGameObject = null;
		s_FlyOutTextsPool.Clear();
	}
	
	public IEnumerator InitDelayed(GameObject go, string text, Color color, Vector3 pos, float delayTime, float timeAdjust = 1.0f) {
		TweenColor tween = GetComponent<TweenColor>();
		if (tween) {
			tween.enabled = false;
		}
		m_HeightOffset = 0;
		m_TimeAdjust = timeAdjust;
		m_Transform = transform;
		if (delayTime > 0) {
			m_InQeue = true;
			yield return new WaitForSeconds(delayTime);
		}
		m_InQeue = false;
		if (go != null) {
			m_ParentTransform = go.transform;
			// Characters get a fixed spot half a unit above the head bone and no parent transform,
			// so the text stays where it spawned instead of following; other objects are followed
			// at 1.8 units above their origin.
			if (go && go.GetComponent<CCharacter>()) {
                m_ParentTransform = null;
				m_StaticPos = go.GetComponent<CCharacter>().GetHeadBonePosition() + new Vector3(0, 0.5f, 0);
			} else {
				m_StaticPos = m_ParentTransform.position;
			}
		} else {
			m_ParentTransform = null;
			m_StaticPos = pos;
		}
		m_TargetColor = color;
		m_Label = transform.Find("Label").gameObject.GetComponent<UILabel>();
		m_Label.text = text;
		m_Label.color = Color.white;
		StartCoroutine(Fade());
	}

	public void UpdateOnDemand() {
		if (m_InQeue) {
			return;
		}
		Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
		m_BaseScale = CGUIHUD.GetFloatingHUDScaleFactor(m_StaticPos)* CTools.GetPopButtonSizeFactor();
		gameObject.transform.localScale = new Vector3(m_BaseScale, m_BaseScale, m_BaseScale);
		Vector3 newPos;
		Vector3 targetPos = Vector3.zero;
		if (m_ParentTransform != null) {
			targetPos = m_ParentTransform.position;
			targetPos.y += 1.8f;
		} else {
			targetPos = m_StaticPos;
		}
		newPos = cam.WorldToScreenPoint(targetPos);
		// Rises 6 screen units per second on top of the projected position.
		m_HeightOffset += Time.deltaTime * 6;
		// Offsets the projected y by the screen height to match the anchor's coordinate space.
		newPos.y = -CTools.GetScreenHeight(cam) + newPos.y;
		m_Transform.localPosition = new Vector3(newPos.x, newPos.y + m_HeightOffset, newPos.z);
 	}
		
	IEnumerator Fade() {
		// Fades in over 0.5 s and holds for timeAdjust seconds (5 for loot text). It then fades
		// out over 1 s before leaving the update list and deactivating, which frees the object for
		// reuse.
		m_Label.color = new Color(1, 1, 1, 0);
		TweenColor.Begin(gameObject, 0.5f, m_TargetColor);
		yield return new WaitForSeconds(1.0f * m_TimeAdjust);
		TweenColor.Begin(gameObject, 1.0f, new Color(1, 1, 1, 0));
		yield return new WaitForSeconds(1.0f);
		CCameraManager.RemoveUpdateAfter(this);
		gameObject.SetActive(false);
	}
	
	public static void CreateFlyOutText(CCharacter character, string text, EFlyOutTextType type, float timeAdjust = 1.0f) {
		CreateFlyOutText(character.gameObject, text, type, Vector3.zero, timeAdjust);	
	}

	public static void CreateFlyOutText(Vector3 pos, string text, EFlyOutTextType type, float timeAdjust = 1.0f) {
		CreateFlyOutText(null, text, type, pos, timeAdjust);	
	}

	public static void CreateFlyOutText(GameObject go, string text, EFlyOutTextType type, Vector3 pos, float timeAdjust = 1.0f) {
        if (CCutscenesManager.IsCutsceneModeActive())
        {
            return;
        }
        if (s_LastGameObject == go && s_LastTextString == text && Time.time - s_LastTextTime < 1.0f)
        {
            return;
        }
        s_LastTextString = text;
		s_LastTextTime = Time.time;
		s_LastGameObject = go;

		float waitTime = 0;
		Color col = Color.white;
		if (go) {
			CCharacter chr = go.GetComponent<CCharacter>();
			if (chr) {
				float lastFlyoutTime = chr.GetCharDataComponent().GetLastFlyoutTextTime();
				// Keeps a character's texts at least 2 s apart: last at t=10 and now t=10.5 gives
				// a 1.5 s wait, and the stored time becomes 12, so a further text would queue
				// until 14.
				waitTime = c_MinTimeBetweenFlyouts - (Time.time - lastFlyoutTime);
				if (waitTime < 0) {
					waitTime = 0;
				}
				chr.GetCharDataComponent().SetLastFlyoutTextTime(Time.time + waitTime);
			}
		}
		switch (type) {
		case EFlyOutTextType.DAMAGE_DEALT:
			col = Color.red;
			break;
		case EFlyOutTextType.DAMAGE_DEALT_CRIT:
			col = new Color(0.5f, 0, 0, 1);
			break;
		case EFlyOutTextType.INFO_TEXT:
			col = new Color(0.7f, 0.7f, 1.0f, 1);
			break;
		case EFlyOutTextType.WARNING:
			col = new Color(1, 0.8f, 0, 1);
			break;
		case EFlyOutTextType.LOOT_TEXT:
			col = new Color(0.7f, 0.7f, 0, 1);
			timeAdjust = 5.0f;
			break;
		}
		// The pool grows by one object per call until it holds three; when all are active the text
		// is dropped.
		if (s_FlyOutTextsPool.Count < 3) {
			GameObject tempTextGO = Instantiate(Resources.Load("Prefabs/GUI/GUIFlyOutText")) as GameObject;
			tempTextGO.name += s_FlyOutTextsPool.Count.ToString();
			tempTextGO.SetActive(false);
			s_FlyOutTextsPool.Add(tempTextGO);
		}
		GameObject unusedTextGO = GetUnusedTextGO();	
		if (!unusedTextGO) {
			return;
		}
		unusedTextGO.SetActive(true);
		Transform mappedParent = GameObject.Find("_GUIFloatNames/GUIFNamesCamera/Anchor").transform;
		unusedTextGO.transform.parent = mappedParent;
		unusedTextGO.transform.localPosition = Vector3.zero;
		CGUIFlyOutText flyout = unusedTextGO.GetComponent<CGUIFlyOutText>();
		flyout.Init(go, text, col, pos, waitTime, timeAdjust);
	}

	public static void CreateExclamationMark(CCharacter chr) {
		CreateFlyOutText(chr, "!", EFlyOutTextType.WARNING, 1.0f);
	}

	static GameObject GetUnusedTextGO() {
		foreach (GameObject go in s_FlyOutTextsPool) {
			if (!go.activeInHierarchy) {
				return go;
			}
		}
		return null;
	}
}
