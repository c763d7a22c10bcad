/*
 * Shows translucent crouching soldier ghosts at free cover envelopes near a point, drawn from a
 * fixed pool of 10 pre-built models. EvaluateNearCoverEnvelopes scans colliders in a sphere, shows
 * a ghost at every unoccupied envelope in range except the active character's current one, picks
 * the nearest within snapRadius as snap target and hides ghosts for envelopes no longer found.
 * HighliteSnapEnv and UnHighliteCurrSnapEnv swap the snap ghost's material and animation. A pool
 * slot is free while its envelope is null, s_UsedEnvelopes mirrors the taken slots, and fades run
 * as coroutines on the instance stored in Start, so the static calls need Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCoverEnvSilhouette : MonoBehaviour
{
	// Structures
	struct SilhouetteStruct
	{
		/// <summary>
		/// Root of the pooled model; ShowSilhouette places and rotates it through m_GhostTransform.
		/// </summary>
		public GameObject			m_GhostObject;
		public Transform			m_GhostTransform;
		public GameObject			m_GhostBody;
		public GameObject			m_GhostHead;
		public Transform			m_GhostHeadTransform;
		public GameObject			m_GhostHelmet;
		/// <summary>
		/// A started fade sets its own flag, and a running fade of the opposite kind stops when it
		/// sees it after its next frame.
		/// </summary>
		public bool					m_FadingOut,
									m_FadingIn;
		/// <summary>
		/// Null marks the slot as free for GetNotUsedSilhouetteIdx.
		/// </summary>
		public CCoverEnvelope		m_CCoverEnvelope;
		public int					m_CCoverEnvelopeIdx;
	}

	// Constants
	const int 					c_MaxSilhouettes = 10;
	
	// Fields
	static SilhouetteStruct[]	s_Silhouettes = new SilhouetteStruct[c_MaxSilhouettes];
	/// <summary>
	/// Envelopes that currently own a ghost; ShowSilhouette skips them and the hide pass walks
	/// them.
	/// </summary>
	static List<CCoverEnvelope>	s_UsedEnvelopes = new List<CCoverEnvelope>();
	static CCoverEnvSilhouette	s_Instance;
	/// <summary>
	/// Highlighted envelope and the pool slot of its ghost; HighliteSnapEnv sets both.
	/// </summary>
	static CCoverEnvelope		s_SnapEnvelope;
	static int					s_SnapEnvelopeIdx;
	GameObject					m_ParentGO;
	Material					m_GhostBasicMat,
								m_GhostSnappedMat,
								m_GhostSnappedInvalidMat;

	/////////////////////
	// Overrides for MonoBehavior
	/////////////////////
	void Start()
	{
		// Parent object that groups the pooled ghosts.
		m_ParentGO = new GameObject("_SilhouettesPool");
		m_ParentGO.transform.position = Vector3.zero;
		s_Instance = this;
		
		CreateSilhouettesPool();
		
		// Copies of the three ghost materials; SetMaterial gives one to every part of a ghost.
		m_GhostBasicMat = Instantiate(Resources.Load("Materials/CharGhostBasic")) as Material;
		m_GhostSnappedMat = Instantiate(Resources.Load("Materials/CharGhostSnapped")) as Material;
		m_GhostSnappedInvalidMat = Instantiate(Resources.Load("Materials/CharGhostSnappedInv")) as Material;
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
		s_SnapEnvelope = null;
		s_UsedEnvelopes.Clear();
	}
	
	void CreateSilhouettesPool()
	{
		for (int i = 0; i < s_Silhouettes.Length; i++)
		{
			SilhouetteStruct silh = new SilhouetteStruct();
			
			// Animation clips are copied by name from the scene object "_Characters/Operator1", so
			// that object must exist when Start runs.
			silh.m_GhostObject = Instantiate(Resources.Load("Prefabs/Characters/Soldier_Anim_LOD")) as GameObject;
			Animation a = GameObject.Find("_Characters/Operator1").GetComponent<Animation>();
			
			foreach (AnimationState state in a)
			{
				silh.m_GhostObject.GetComponent<Animation>().AddClip(a[state.name].clip, state.name);
			}
			
			silh.m_GhostTransform = silh.m_GhostObject.transform;
			silh.m_GhostTransform.parent = m_ParentGO.transform;
			silh.m_GhostTransform.localPosition = Vector3.zero;
			silh.m_GhostHeadTransform = silh.m_GhostObject.transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head");
			silh.m_GhostBody = silh.m_GhostObject.transform.Find("Body").gameObject;
			silh.m_GhostHead = silh.m_GhostObject.transform.Find("Heads").gameObject;
			silh.m_GhostHelmet = silh.m_GhostObject.transform.Find("Helmet").gameObject;
			// Each ghost starts in the crouch idle and hidden until ShowSilhouette claims it.
			silh.m_GhostObject.GetComponent<Animation>().Play(CCharAnimDefs.GetAnimName(ECharAnimations.IDLE_CROUCH));
			silh.m_GhostObject.SetActive(false);
			
			s_Silhouettes[i] = silh;
		}
	}
	
	/// <summary>
	/// Distances are measured on the XZ plane: origin (0,5,0) and envelope at (3,0,4) give 5, so
	/// height differences never exclude an envelope.
	/// </summary>
	public static void EvaluateNearCoverEnvelopes(Vector3 origin, float radius, float snapRadius, out CCoverEnvelope snapEnvelope, out Vector3 bestPos)
	{
		Vector3 envPos = Vector3.zero;
		
		// first get all colliders
		Collider[] cols = Physics.OverlapSphere(origin, radius);
		
		float minDist = Mathf.Infinity;
		
		bestPos = Vector3.zero;
		snapEnvelope = null;
		
		CCoverEnvelope currSnapEnvelope = CCharacterManager.GetActiveCharMoveComp().GetCurrCoverEnv();
		List<CCoverEnvelope> localEnvelopes = new List<CCoverEnvelope>();
		
		foreach (Collider col in cols)
		{
			if (col.transform.parent)
			{
				CCoverEnvelope env = col.transform.parent.gameObject.GetComponent<CCoverEnvelope>();
				if (env != null)
				{
					envPos = env.GetPositionByOccupyIndex(0);
					float dist = Vector3.Distance(origin, new Vector3(envPos.x, origin.y, envPos.z));
					if (dist < radius && env != currSnapEnvelope && !env.IsOccupied(0))
					{
						localEnvelopes.Add(env);
						if (dist < minDist && dist < snapRadius)
						{
							minDist = dist;
							snapEnvelope = env;
							bestPos = envPos;
						}
						ShowSilhouette(env, 0);
					}
				}
			}
		}
		
		// now hide those that might be left over behind
		for (int i = s_UsedEnvelopes.Count - 1; i >= 0; i--)
		{
			// Walks backwards because HideSilhouette removes entries from s_UsedEnvelopes during
			// the loop.
			if (!localEnvelopes.Contains(s_UsedEnvelopes[i]))
			{
				HideSilhouette(s_UsedEnvelopes[i], 0);
			}
		}
	}
	
	/// <summary>
	/// Highlights only when the snap target changes; a null target clears the current highlight.
	/// </summary>
	public static void RefreshEnvHilite(CCoverEnvelope snapEnvelope)
	{
		if (snapEnvelope && s_SnapEnvelope != snapEnvelope)
			HighliteSnapEnv(snapEnvelope, 0);
		else if (!snapEnvelope && s_SnapEnvelope)
			UnHighliteCurrSnapEnv();
	}

	public static void ShowSilhouette(CCoverEnvelope envelope, int envelopeIdx)
	{
		if (s_UsedEnvelopes.Contains(envelope))
			return;
		
		// is the envelope occupied by this character for this position index
		int usedIdx = -1;
		
		if (IsCoverEnvSilhouettePresent(envelope, envelopeIdx, out usedIdx))
			return;

		// With all 10 slots taken the envelope gets no ghost and is not recorded as used.
		int notUsedIdx = GetNotUsedSilhouetteIdx();
		
		if (notUsedIdx == -1)
			return;
		
		s_Silhouettes[notUsedIdx].m_CCoverEnvelope = envelope;
		s_Silhouettes[notUsedIdx].m_CCoverEnvelopeIdx = envelopeIdx;
		s_Silhouettes[notUsedIdx].m_GhostTransform.position = envelope.GetPositionByOccupyIndex(envelopeIdx);
		s_UsedEnvelopes.Add(envelope);
		
		CCharacter activeChar = CCharacterManager.GetActiveChar();
		
		// Yaw is the angle from world forward, signed by the cross product: direction (1,0,0)
		// gives +90°, (-1,0,0) gives -90°, before GetRotationByCoverEnvelope adjusts it for the
		// envelope.
		Vector3 dir = CTools.GetPathLastFragmentDirection(activeChar.transform.position, s_Silhouettes[notUsedIdx].m_GhostTransform.position);
		Vector3 dirNormalized = dir.normalized;
		dirNormalized.y = 0.0f;
		float angleDeg = Vector3.Angle(dirNormalized, Vector3.forward);
		float forwardEnvSign = 1.0f;
		if (angleDeg != 0)
			forwardEnvSign = Mathf.Sign( Vector3.Cross(Vector3.forward, dirNormalized).y );
		ECoverDirection realEnvDir = ECoverDirection.EMODFront;
		float deg = CCoverEnvelope.GetRotationByCoverEnvelope(envelope, forwardEnvSign * angleDeg, out realEnvDir);
		
		s_Silhouettes[notUsedIdx].m_GhostTransform.rotation = Quaternion.Euler(new Vector3(0, deg, 0));
		
		string anim = CCharAnimation.GetAnimNameForCoverEnv(envelope);
		
		// New ghosts start with the basic material, then fade in.
		SetMaterial(notUsedIdx, s_Instance.m_GhostBasicMat);
		s_Silhouettes[notUsedIdx].m_GhostObject.SetActive(true);
		s_Silhouettes[notUsedIdx].m_GhostObject.GetComponent<Animation>().Play(anim);

		s_Instance.InitFade(notUsedIdx, true);
	}
	
	public static void HideSilhouette(CCoverEnvelope envelope, int envelopeIdx)
	{
		int usedIdx = -1;
		
		// Finds the slot; the envelope is freed at once while the model fades out, so the slot may
		// be reused before the fade ends.
		IsCoverEnvSilhouettePresent(envelope, envelopeIdx, out usedIdx);

		if (envelope == s_SnapEnvelope)
			UnHighliteCurrSnapEnv();
		
		s_UsedEnvelopes.Remove(s_Silhouettes[usedIdx].m_CCoverEnvelope);
		s_Silhouettes[usedIdx].m_CCoverEnvelope = null;
		
		s_Instance.InitFade(usedIdx, false);
	}

	void InitFade(int idx, bool fadeIn)
	{
		if (fadeIn)
			StartCoroutine(FadeIn(idx));
		else
			StartCoroutine(FadeOut(idx));
	}
	
	System.Collections.IEnumerator FadeIn(int idx)
	{
		if (s_Silhouettes[idx].m_FadingIn)
			yield break;
		
		s_Silhouettes[idx].m_FadingIn = true;

		// Rises by 2 per second up to 0.6; from 0 it takes about 0.3 s.
		for (float alpha = GetCurrAlpha(idx); alpha < 0.6f; alpha += Time.deltaTime * 2.0f)
		{
			SetTransparency(idx, alpha);
			yield return 0;
			
			// if during fade in we asked for a fade out do not continue with this fade IN
			if (s_Silhouettes[idx].m_FadingOut)
			{
				s_Silhouettes[idx].m_FadingIn = false;
				yield break;
			}
		}
		
		s_Silhouettes[idx].m_FadingIn = false;
	}

	System.Collections.IEnumerator FadeOut(int idx)
	{
		if (s_Silhouettes[idx].m_FadingOut)
			yield break;

		s_Silhouettes[idx].m_FadingOut = true;
		
		// Falls by 3 per second to 0, about 0.2 s from 0.6, then the model is deactivated.
		for (float alpha = GetCurrAlpha(idx); alpha > 0f; alpha -= Time.deltaTime * 3.0f)
		{
			SetTransparency(idx, alpha);
			yield return 0;

			// if during fade out we asked for a fade in do not continue with this fade OUT
			if (s_Silhouettes[idx].m_FadingIn)
			{
				s_Silhouettes[idx].m_FadingOut = false;
				yield break;
			}
		}

		s_Silhouettes[idx].m_GhostObject.SetActive(false);
		s_Silhouettes[idx].m_FadingOut = false;
	}
	
	float GetCurrAlpha(int idx)
	{
		// The body's alpha is taken as the alpha of all parts, since SetTransparency writes the
		// same color to each.
		return s_Silhouettes[idx].m_GhostBody.GetComponent<Renderer>().material.color.a;
	}
	
	public static void HighliteSnapEnv(CCoverEnvelope envelope, int envelopeIdx, bool showAsInvalid = false)
	{
		// Clears any previous highlight first; if the envelope has no ghost, no snap target
		// remains.
		UnHighliteCurrSnapEnv();
		
		s_SnapEnvelopeIdx = -1;
		if (!IsCoverEnvSilhouettePresent(envelope, envelopeIdx, out s_SnapEnvelopeIdx))
			return;
		s_SnapEnvelope = envelope;
		
		if (showAsInvalid)
			SetMaterial(s_SnapEnvelopeIdx, s_Instance.m_GhostSnappedInvalidMat);
		else
			SetMaterial(s_SnapEnvelopeIdx, s_Instance.m_GhostSnappedMat);
		
		ECoverDirection dir = ECoverDirection.EMODFront;
		// Snapped ghost cross-fades over 0.3 s to the envelope's front-direction cover pose.
		s_Silhouettes[s_SnapEnvelopeIdx].m_GhostObject.GetComponent<Animation>().CrossFade(CCharAnimation.GetCoverEnvelopeAnim(envelope, dir, null), 0.3f, PlayMode.StopAll);
	}
	
	public static void UnHighliteCurrSnapEnv()
	{
		if (!s_SnapEnvelope)
			return;
		
		SetMaterial(s_SnapEnvelopeIdx, s_Instance.m_GhostBasicMat);
		
		s_SnapEnvelope = null;
	}
	
	///////////////////
	// static-ish
	///////////////////
	
	static bool IsCoverEnvSilhouettePresent(CCoverEnvelope envelope, int envelopeIdx, out int idx)
	{
		// Linear search over the 10 slots for a matching envelope and position index.
		idx = -1;
		
		for (int i = 0; i < s_Silhouettes.Length; i++)
		{
			if (s_Silhouettes[i].m_CCoverEnvelope == envelope && s_Silhouettes[i].m_CCoverEnvelopeIdx == envelopeIdx)
			{
				idx = i;
				return true;
			}
		}
		
		return false;
	}
	
	static int GetNotUsedSilhouetteIdx()
	{
		for (int i = 0; i < s_Silhouettes.Length; i++)
		{
			if (s_Silhouettes[i].m_CCoverEnvelope == null)
				return i;
		}
		
		return -1;
	}
	
	static void SetMaterial(int idx, Material mat)
	{
		// The helmet is optional, so it is checked before use; body and head are always set.
		s_Silhouettes[idx].m_GhostBody.GetComponent<Renderer>().material = mat;
		s_Silhouettes[idx].m_GhostHead.GetComponent<Renderer>().material = mat;
		if (s_Silhouettes[idx].m_GhostHelmet)
			s_Silhouettes[idx].m_GhostHelmet.GetComponent<Renderer>().material = mat;
	}
	
	static void SetTransparency(int idx, float alpha)
	{
		// Copies the body color with the new alpha to every part.
		Color c = s_Silhouettes[idx].m_GhostBody.GetComponent<Renderer>().material.color;
		c.a = alpha;
		s_Silhouettes[idx].m_GhostBody.GetComponent<Renderer>().material.color = c;
		s_Silhouettes[idx].m_GhostHead.GetComponent<Renderer>().material.color = c;
		if (s_Silhouettes[idx].m_GhostHelmet)
			s_Silhouettes[idx].m_GhostHelmet.GetComponent<Renderer>().material.color = c;
	}
	
	public static void HideAllSilhouettes()
	{
		// Hides every claimed slot, passing position index 0.
		for (int i = 0; i < s_Silhouettes.Length; i++)
		{
			if (s_Silhouettes[i].m_CCoverEnvelope)
				HideSilhouette(s_Silhouettes[i].m_CCoverEnvelope, 0);
		}
	}
}
