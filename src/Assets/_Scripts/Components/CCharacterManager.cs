/*
 * Keeps every character of a level in terrorist, operator and civilian lists, tracks which
 * operator the player controls, and holds two global visibility dictionaries: one for enemies the
 * operators have seen and one for operators the terrorists have seen. Awake publishes the single
 * instance and loads the selection materials, and the Start coroutine waits for the level to
 * restore and become ready before it stores the characters, localised names and head materials and
 * selects operator 0. Most members are static and reach state through s_Instance, so they need
 * Awake to have run and, for list-based queries, StoreAllExistingCharacters. Selecting an operator
 * runs as a coroutine that hides the UI, swaps visibility, navmesh agent and camera state, waits
 * for the camera to stop, then re-enables input and detection. Sight checks in
 * GetVisibilityOfCharacter feed UpdateGlobalVisibility, whose turn stamps drive enemy visual
 * modes, known-enemy counts and enemy cycling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Awake assigns s_Instance unconditionally, so a second instance in a scene would replace the
/// first for every static method.
/// </summary>
public class CCharacterManager : MonoBehaviour {

   /// <summary>
   /// Set in Awake and cleared by ResetStaticVars or ResetInstance; many static methods dereference
   /// it without a null check and throw if they are called before Awake or after a reset.
   /// </summary>
   public static CCharacterManager s_Instance;

   /// <summary>
   /// Becomes true at the end of StoreAllExistingCharacters and goes back to false only in
   /// ResetStaticVars.
   /// </summary>
   public static bool s_CharactersStored = false;

   // local caches
   private static Transform s_ActiveCharSpineTransform;
   /// <summary>
   /// These three transforms are cached in SetActiveCharYield each time a different operator
   /// becomes active, and they keep pointing at the previous operator's bones until the next
   /// switch.
   /// </summary>
   private static Transform s_ActiveCharHeadTransform;
   private static Transform s_ActiveCharTransform;
   /// <summary>
   /// EnableEnemySelRingRender does nothing while this is null; ResetStaticVars clears it.
   /// </summary>
   private static GameObject s_EnemySelRing;

   /// <summary>
   /// Plain store set through SetFirstDeadOperator and cleared by ResetStaticVars.
   /// </summary>
   private static CCharacter s_FirstDeadOperator = null;

   /// <summary>
   /// EnableActiveCharSelRing refreshes the ring held here, clears the field, refreshes every
   /// operator ring, and only then stores and refreshes the new active ring, so all the other rings
   /// are refreshed while this field is null.
   /// </summary>
   private static CCharRing s_ActiveCharSelRing = null;
   /// <summary>
   /// Handled the same way by EnableEnemySelRing: the old enemy ring is refreshed after this is
   /// cleared, and the new one is refreshed after it is stored.
   /// </summary>
   private static CCharRing s_ActiveEnemySelRing = null;

   /// <summary>
   /// A squared distance: 9 equals a range of 3 units, so callers compare it against sqrMagnitude
   /// values without taking a square root.
   /// </summary>
   private const float c_StealthKillDistSqr = 9.0f;

   /// <summary>
   /// EnemiesAreIgnorant reads this only in debug builds; in release builds the flag has no effect.
   /// </summary>
   private static bool s_DbgEnemiesAreIgnorant = false;



   /// <summary>
   /// Filled by GetExistingCharacters from tagged objects sorted by name; the operator list order
   /// defines the operator index shared by the name, portrait and colour arrays below.
   /// </summary>
   private List<CCharacter> m_Terrorists = new List<CCharacter>();
   private List<CCharacter> m_Operators = new List<CCharacter>();
   private List<CCharacter> m_Civilians = new List<CCharacter>();

   /// <summary>
   /// Built separately with FindObjectsOfType, so its order is not the name order of the typed
   /// lists, and it includes every CCharacter whatever its tag.
   /// </summary>
   private List<CCharacter> m_AllCharacters = new List<CCharacter>();

   // This value is -1 until a user controlled operator has been chosen.
   private int m_ActiveOperatorIdx = -1;
   // This value is -1 until an operator has been deselected first time this round.
   private int m_LastActiveOperatorIdx = -1;

   /// <summary>
   /// Incremented by OperatorIsIncap and decremented by OperatorIsHealed, never recounted from
   /// states, so it stays correct only if each incapacitation and each heal is reported exactly
   /// once.
   /// </summary>
   private int m_IncapOperatorsCount;

   /// <summary>
   /// Latches to true in SetTeamDetected; nothing in this class sets it back to false.
   /// </summary>
   private bool m_TeamDetected = false;

   /// <summary>
   /// Current enemy selection; SetSelectedEnemy toggles it off when the same character is passed
   /// again.
   /// </summary>
   private CCharacter m_SelectedEnemy;

   /// <summary>
   /// Assigned when an enemy is selected but not cleared on deselection, so it can still hold the
   /// last selected enemy's transform.
   /// </summary>
   private Transform m_SelectedEnemyTransform;

   /// <summary>
   /// Plain store exposed through GetActCharStealthTargetChar and SetActCharStealthTargetChar.
   /// </summary>
   private CCharacter m_ActCharStealthTargetChar;

   

   /// <summary>
   /// Indexed by operator index; with four entries, GetOperatorColor throws for any index above 3.
   /// </summary>
   private Color[] m_OperatorColors = new Color[] { Color.red, Color.green, new Color(0.5f, 0.5f, 1.0f, 1.0f), Color.yellow };
   
   /// <summary>
   /// These start as uppercase names and are replaced by localised text in StoreTeamNames; they are
   /// shown through GetNameForIdx, GetNameForGO and the coloured-name helpers.
   /// </summary>
   private string[] m_TeamNames = new string[4] { "IAN", "MARCO", "STAN", "DEREK" };
   /// <summary>
   /// Portrait names are used for UI portraits and also to build the head-material resource path in
   /// SetOperatorFaces.
   /// </summary>
   private string[] m_TeamPortraitBitmapNames = new string[4] { "Ian", "Marco" ,"Stanley", "Derek"};
   /// <summary>
   /// Internal names never change and are used to build text keys such as "OPERATOR_FULL_NAME_"
   /// plus the name, and to match speaker names for portraits.
   /// </summary>
   private string[] m_InternalTeamNames = new string[4] { "IAN", "MARCO", "STAN", "DEREK" };

   /// <summary>
   /// Transient handle set and cleared again within each ShowCharacterSelectParticle call.
   /// </summary>
   private ParticleSystem m_CharSelectionParticle;
   /// <summary>
   /// Two copies of the arrow effect; m_UseArrowPartObjOne flips on every call, so consecutive
   /// selections play on different instances.
   /// </summary>
   private GameObject     m_CharChangeArrowsParticle;
   private GameObject     m_CharChangeArrowsParticle2;
   private bool           m_UseArrowPartObjOne = true;

   /// <summary>
   /// Loaded once in Awake as the shared materials of the selection prefabs and exposed through the
   /// ActorSelMat properties.
   /// </summary>
   private Material m_SelMaterialGreen;
   private Material m_SelMaterialGrey;
   private Material m_SelMaterialRed;
   private Material m_SelMaterialYellow;
   private Material m_SelMaterialUnselected;


   

   /// <summary>
   /// Keys are terrorists the operators have seen, filled when GetVisibilityOfCharacter checks the
   /// terrorist list.
   /// </summary>
   private CCharacterVisDictionaryGlobal m_PlayerGlobalVisibility = new CCharacterVisDictionaryGlobal();
   /// <summary>
   /// Keys are operators the terrorists have seen, filled when the operator list is checked.
   /// </summary>
   private CCharacterVisDictionaryGlobal m_OpponentGlobalVisibility = new CCharacterVisDictionaryGlobal();


   /// <summary>
   /// Set before the selection coroutine waits for the camera; the first overlapping coroutine to
   /// finish waiting clears it, and any other one still waiting then sees a mismatch and stops.
   /// </summary>
   private static CCharacter s_CharBeingActivated = null;

   /// <summary>
   /// Counts operators that are not sleeping, including dead and incapacitated ones, so the result
   /// can be lower than GetOperatorsCount; it returns 0 when there is no instance.
   /// </summary>
   public static int GetOperatorCount()
   {
      int ret = 0;

      if (s_Instance == null)
      {
         return 0;
      }

      foreach (CCharacter op in s_Instance.m_Operators)
      {
         if (op.GetCurrState() != ECharStates.SLEEPING)
         {
            ret++;  
         }
      }

      return ret;
   }


   /// <summary>
   /// Skips sleeping and incapacitated operators and counts the rest that have AP above 0,
   /// returning true only for exactly one. If chr is reached with 0 AP, the answer is false at
   /// once: with operators A at 3 AP and chr at 0 AP, the loop returns false at chr even though
   /// only A has AP.
   /// </summary>
   public static bool IsLastOperatorWithActionPoints(CCharacter chr)
   {
      int num = 0;

      foreach (CCharacter op in s_Instance.m_Operators)
      {
         if (op.GetCurrState() == ECharStates.SLEEPING ||
             op.GetCurrState() == ECharStates.INCAPACITATED)
         {
            continue;
         }

         if (op.GetCharDataComponent().GetCurrAP() > 0)
         {
            num++;
         }
         else if (op == chr)
         {
            // this is the last operator with some APs, but it is the character who is currently performing an action
            // (it will have 0 APs in an instant when this action is complete)
            return false;
         }
      }

      return num == 1;
   }

   /// <summary>
   /// Clears the static references between levels; the cached bone transforms, s_CharBeingActivated
   /// and the debug flag keep their values.
   /// </summary>
   public static void ResetStaticVars()
   {
	   s_Instance = null;
	   s_CharactersStored = false;
	   s_ActiveCharSelRing = null;
	   s_ActiveEnemySelRing = null;
	   s_EnemySelRing = null;
	   s_FirstDeadOperator = null;
   }
   

   /// <summary>
   /// Returns the live list, not a copy, so a caller that changes it changes the manager's
   /// operators; without an instance it returns a new empty list.
   /// </summary>
   public static List<CCharacter> GetOperatorsList()
   {
      if (s_Instance == null)
      {
         return new List<CCharacter>();
      }

      return s_Instance.m_Operators;
   }


   /// <summary>
   /// Counts every operator in any state, unlike GetOperatorCount, which leaves out sleeping ones.
   /// </summary>
   public static int GetOperatorsCount()
   {
      return s_Instance.m_Operators.Count;
   }


   public static List<CCharacter> GetAllCharsList()
   {
      return s_Instance.m_AllCharacters;
   }

   /// <summary>
   /// Returns a new array, so callers can iterate it even if m_AllCharacters is replaced meanwhile.
   /// </summary>
   public static CCharacter[] GetAllChars()
   {
      return s_Instance.m_AllCharacters.ToArray();
   }


   public static List<CCharacter> GetTerroristsList()
   {
      return s_Instance.m_Terrorists;
   }


   public static int GetTerroristsCount()
   {
      return s_Instance.m_Terrorists.Count;
   }


   /// <summary>
   /// Leaves out DEAD and PASSIVE terrorists but keeps sleeping and incapacitated ones.
   /// </summary>
   public static List<CCharacter> GetAliveTerroristsList()
   {
      List<CCharacter> aliveTerrsList = new List<CCharacter>();
      for (int i = 0; i < GetTerroristsCount(); i++)
      {
         CCharacter terr = s_Instance.m_Terrorists[i];
         ECharStates state = terr.GetCharState();
         if (state == ECharStates.DEAD || state == ECharStates.PASSIVE)
         {
            continue;
         }
         else
         {
            aliveTerrsList.Add(terr);
         }
      }

      return aliveTerrsList;
   }


   public static List<CCharacter> GetCiviliansList()
   {
      return s_Instance.m_Civilians;
   }
   

   public static int GetCiviliansCount()
   {
      return s_Instance.m_Civilians.Count;
   }
  


   /// <summary>
   /// Returns null when no operator has been chosen yet or when the instance is missing; the Unity
   /// bool test on s_Instance also treats a destroyed manager as missing.
   /// </summary>
   public static CCharacter GetActiveChar()
   {
      if (!s_Instance)
      {
         return null;
      }

      if (s_Instance.m_ActiveOperatorIdx == -1)
      {
         return null;
      }

      return s_Instance.m_Operators[s_Instance.m_ActiveOperatorIdx];
   }

   /// <summary>
   /// Dead and sleeping operators never count; incapacitated ones count only with incapIsActive.
   /// States {normal, incap, dead, sleeping} give 1, or 2 when incapIsActive is true.
   /// </summary>
   public static int GetActiveOperatorsCount(bool incapIsActive = false)
   {
      int count = 0;
      foreach (CCharacter op in s_Instance.m_Operators)
      {
         if (op.GetCurrState() != ECharStates.DEAD &&
             op.GetCurrState() != ECharStates.SLEEPING)
         {
            if (op.GetCurrState() != ECharStates.INCAPACITATED ||
                incapIsActive)
            {
               count++;
            }
         }
      }

      return count;
   }

   /// <summary>
   /// Returns the first incapacitated operator in list order, or null.
   /// </summary>
   public static CCharacter GetAnyIncapOperator()
   {
      foreach (CCharacter op in s_Instance.m_Operators)
      {
         if (op.GetCurrState() == ECharStates.INCAPACITATED)
         {
            return op;
         }
      }
      return null;
   }


   /// <summary>
   /// Also returns null when the operator slot holds a destroyed object, because the == null check
   /// uses Unity's overloaded comparison.
   /// </summary>
   public static GameObject GetActiveCharGO()
   {
      if (!s_Instance)
      {
         return null;
      }

      if (s_Instance.m_ActiveOperatorIdx == -1 || s_Instance.m_Operators[s_Instance.m_ActiveOperatorIdx] == null)
      {
         return null;
      }

      return s_Instance.m_Operators[s_Instance.m_ActiveOperatorIdx].gameObject;
   }


   /// <summary>
   /// No bounds check; valid indexes are 0 to 3, matching the four-entry arrays.
   /// </summary>
   public static string GetIntNameForIdx(int idx)
   {
      return s_Instance.m_InternalTeamNames[idx];
   }


   public static string GetNameForIdx(int idx)
   {
      return s_Instance.m_TeamNames[idx];
   }


   /// <summary>
   /// Resolves a stored character name to the child object of the same name under "_Characters";
   /// empty, null and the literal "null" give null.
   /// </summary>
   public static CCharacter GetAnyCharForName(string name)
   {
      if (string.IsNullOrEmpty(name))
      {
         return null;
      }
      if (name == "null")
      {
         return null;
      }
      if(Debug.isDebugBuild)
      {
         // Object.ToString on a Unity component appends " (CCharacter)" to the object name, so in
         // debug builds that suffix is removed before the path lookup.
         name = name.Replace(" (CCharacter)", string.Empty);
      }
      
      var obj = GameObject.Find("_Characters/" + name);

      if (!obj)
      {
         return null;
      }

      return obj.GetComponent<CCharacter>();
   }

   
   /// <summary>
   /// -1 gives null, but any other out-of-range index throws, unlike GetOperatorForIdx, which
   /// returns null for indexes that are too large.
   /// </summary>
   public static CCharacter GetCharForIdx(int idx)
   {
      if (!s_Instance || idx == -1)
      {
         return null;
      }
      return s_Instance.m_Operators[idx];
   }
   

   /// <summary>
   /// The text key is built from the internal name, so index 1 looks up "OPERATOR_FULL_NAME_MARCO".
   /// </summary>
   public static string GetFullNameForIdx(int idx)
   {
      return CText.GetText("OPERATOR_FULL_NAME_" + GetIntNameForIdx(idx));
   }


   /// <summary>
   /// The short name is uppercased first, so "stan" and "STAN" resolve to the same key.
   /// </summary>
   public static string GetOpSimpleNameForShortName(string shortName)
   {
      return CText.GetText("OPERATOR_SIMPLE_NAME_" + shortName.ToUpper());
   }

   public static string GetSimpleNameForIdx(int idx)
   {
      return CText.GetText("OPERATOR_SIMPLE_NAME_" + GetIntNameForIdx(idx));
   }

   public static string GetGivenCasedNameForIdx(int idx)
   {
      return CText.GetText("OPERATOR_NAME_CASE_" + GetIntNameForIdx(idx));
   }


   /// <summary>
   /// idx counts only operators that are neither dead nor sleeping: with [A alive, B dead, C
   /// alive], idx 1 returns C and idx 2 returns null.
   /// </summary>
   public static CCharacter GetActiveOperatorForIdx(int idx)
   {
      int curr_idx = 0;
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (s_Instance.m_Operators[i].GetCurrState() != ECharStates.DEAD && s_Instance.m_Operators[i].GetCurrState() != ECharStates.SLEEPING)
         {
            if (idx == curr_idx)
            {
               return s_Instance.m_Operators[i];
            }
            ++curr_idx;
         }
      }

      return null;
   }
   

   /// <summary>
   /// A character that is not in the operator list, or a null object, yields "none"; otherwise the
   /// flag chooses between the display and the internal name at the same index.
   /// </summary>
   public static string GetNameForGO(GameObject go, bool use_internal_names = false)
   {
      if (go == null)
      {
         Debug.LogError("CCharacterManager: GetNameForGO(): go == null, should be a GameObject of a character");
         return "none";
      }

      CCharacter chr = go.GetComponent<CCharacter>();
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (use_internal_names)
         {
            if (s_Instance.m_Operators[i] == chr)
            {
               return s_Instance.m_InternalTeamNames[i];
            }
         }
         else
         {
            if (s_Instance.m_Operators[i] == chr)
            {
               return s_Instance.m_TeamNames[i];
            }
         }
      }
      return "none";
   }


   /// <summary>
   /// Throws when no operator is active, because m_ActiveOperatorIdx is then -1.
   /// </summary>
   public static string GetActCharPortraitName()
   {
      return (s_Instance.m_TeamPortraitBitmapNames[s_Instance.m_ActiveOperatorIdx]);
   }


   public static int GetIdxForChar(CCharacter chr)
   {
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (s_Instance.m_Operators[i] == chr)
         {
            return i;
         }
      }
      return -1;
   }


   /// <summary>
   /// The comparison uppercases both sides, so the match ignores case; when nothing matches, an
   /// error is logged and an empty string is returned.
   /// </summary>
   public static string GetPortraitBitmapNameForSpeakerName(string name)
   {
      if (name == null)
      {
         Debug.LogError("CCharacterManager: portrait requested but name is null");
         return string.Empty;
      }
      
      for (int i = 0; i < s_Instance.m_InternalTeamNames.Length; i++)
      {
         if (s_Instance.m_InternalTeamNames[i].ToUpper() == name.ToUpper())
         {
            return s_Instance.m_TeamPortraitBitmapNames[i];
         }
      }

      Debug.LogError("CCharacterManager: can't find portrait for character '" + name + "'");
      return string.Empty;
   }


   public static string GetPortraitBitmapNameForIdx(int idx)
   {
      return s_Instance.m_TeamPortraitBitmapNames[idx];
   }


   public static int GetActiveCharIdx()
   {
      if (s_Instance == null)
      {
         return -1;
      }

      return s_Instance.m_ActiveOperatorIdx;
   }


   /// <summary>
   /// Throws while no operator is active.
   /// </summary>
   public static ECharStates GetActiveCharState()
   {
      return s_Instance.m_Operators[s_Instance.m_ActiveOperatorIdx].GetCharState();
   }


   /// <summary>
   /// The navmesh agent is disabled while the transform is set so the agent does not override the
   /// new position, and it is enabled again afterwards at that position; out-of-range indexes
   /// return silently.
   /// </summary>
   public static void SetOperatorLocation(int operatorIdx, Vector3 pos, Vector3 eulerRot)
   {
      CCharacter operatorChar = GetOperatorForIdx(operatorIdx);

      if (!operatorChar)
      {
         return;
      }

      operatorChar.GetMovementComponent().GetNavmeshAgent().enabled = false;
      operatorChar.gameObject.transform.position = pos;
      operatorChar.gameObject.transform.eulerAngles = eulerRot;
      operatorChar.GetMovementComponent().GetNavmeshAgent().enabled = true;
   }


   /// <summary>
   /// Throws if the object has no CCharacter component.
   /// </summary>
   public static ECharType GetGOCharType(GameObject go)
   {
      CCharacter chr = go.GetComponent<CCharacter>();
      
      return chr.GetCharDataComponent().GetCharType();
   }


   /// <summary>
   /// Returns the first operator that is neither dead nor incapacitated; a sleeping operator can be
   /// returned.
   /// </summary>
   public static CCharacter GetNonIncapacitatedOperatorChar()
   {
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (GetOperatorForIdx(i).GetCharState() != ECharStates.DEAD && GetOperatorForIdx(i).GetCharState() != ECharStates.INCAPACITATED)
         {
            return s_Instance.m_Operators[i];
         }
      }
      return null;
   }


   /// <summary>
   /// Refreshes the ring of each operator that is neither dead nor incapacitated and always returns
   /// null.
   /// </summary>
   public static CCharacter RefreshAllOperatorRings()
   {
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (GetOperatorForIdx(i).GetCharState() != ECharStates.DEAD && GetOperatorForIdx(i).GetCharState() != ECharStates.INCAPACITATED)
         {
            GetOperatorForIdx(i).GetCharRing().Refresh();
         }
      }
      return null;
   }

   public static bool IsActiveChar(CCharacter character)
   {
      return s_Instance.m_ActiveOperatorIdx != -1 && GetActiveChar() == character;
   }


   /// <summary>
   /// Publishes the singleton before any Start runs, so other components can use the static methods
   /// from their own Start.
   /// </summary>
   void Awake()
   {
      s_Instance = this;
      
      // Each prefab is cast to GameObject and its renderer's shared material is kept; a missing
      // prefab makes the GetComponent call throw here.
      m_SelMaterialGreen = ((GameObject)Resources.Load("Prefabs/Particles/Select_char_Green")).GetComponent<Renderer>().sharedMaterial;
      m_SelMaterialGrey = ((GameObject)Resources.Load("Prefabs/Particles/Select_char_Grey")).GetComponent<Renderer>().sharedMaterial;
      m_SelMaterialRed = ((GameObject)Resources.Load("Prefabs/Particles/Select_char_Red")).GetComponent<Renderer>().sharedMaterial;
      m_SelMaterialYellow = ((GameObject)Resources.Load("Prefabs/Particles/Select_char_Yellow")).GetComponent<Renderer>().sharedMaterial;
      m_SelMaterialUnselected = ((GameObject)Resources.Load("Prefabs/VisualEffects/SelectionRingUnseOperator")).GetComponent<Renderer>().sharedMaterial;

      
   }

   

   /// <summary>
   /// Runs as a coroutine: it skips everything on non-playable levels, polls each frame until
   /// stored data is restored, and waits one fixed step before collecting characters.
   /// </summary>
   IEnumerator Start()
   {
      if (!CLevelInit.IsPlayableLvl())
      {
         yield break;
      }

      while (!CLevelInit.storedDataRestored)
      {
         yield return 0;
      }

      yield return new WaitForFixedUpdate();

      StoreAllExistingCharacters();

      // We need some waiting for the names to be stored in the CMenuController from init settings file
      StoreTeamNames();
      
      // Wait for the CLevelInit to accomplish its own initialisation and to set the operators on correct pos based on loaded level data
      while (! CLevelInit.IsLevelReadyToRun())
      {
         yield return new WaitForFixedUpdate();
      }
      
      // Head materials and the first selection wait for the level-ready flag, so operators are
      // already placed from the loaded level data; SetActiveChar(0) needs at least one operator.
      SetOperatorFaces();

      SetActiveChar(0);
   }

	/// <summary>
	/// Only the display names are replaced; the internal and portrait names stay as declared, so
	/// text keys built from them still work.
	/// </summary>
	public static void StoreTeamNames()
	{
		// Store all names
		s_Instance.m_TeamNames[0] = CText.GetText("OPERATOR_NAME_IAN");
		s_Instance.m_TeamNames[1] = CText.GetText("OPERATOR_NAME_MARCO");
		s_Instance.m_TeamNames[2] = CText.GetText("OPERATOR_NAME_STAN");
		s_Instance.m_TeamNames[3] = CText.GetText("OPERATOR_NAME_DEREK");
	}
   /// <summary>
   /// Throws if char_idx is outside the operator list.
   /// </summary>
   public static void SetActiveChar(int char_idx, bool dont_center_cam = false)
   {
      SetActiveChar(s_Instance.m_Operators[char_idx].gameObject, dont_center_cam);
   }


   /// <summary>
   /// Starts the selection coroutine and returns before the switch completes; the object must be in
   /// the operator list, or the coroutine cannot resolve an active operator.
   /// </summary>
   public static void SetActiveChar(GameObject char_gameobject, bool dont_center_cam = false)
   {
      s_Instance._SetActiveCharYield(char_gameobject, dont_center_cam);
   }

   
   /// <summary>
   /// Handles at most the first four operators; each "Heads" child gets its own instantiated
   /// material, loaded from a path ending in the operator's portrait name, so changing one head
   /// does not alter the others.
   /// </summary>
   public void SetOperatorFaces()
   {
      GameObject go = null;
      for (int i = 0; i < 4; i++)
      {
         if (i > (m_Operators.Count -1))
            continue;
         go = m_Operators[i].gameObject.transform.Find("Heads").gameObject;
         go.GetComponent<Renderer>().material = Instantiate(Resources.Load(("Prefabs/Characters/Materials/Armafinity_" 
              + GetPortraitBitmapNameForIdx(i)))) as Material;
      }
   }
   

   /// <summary>
   /// Static entry point; the coroutine runs on the instance because StartCoroutine needs a
   /// MonoBehaviour.
   /// </summary>
   public static void WakeUpAllChars(ECharType type, bool focusCam = false)
   {
      s_Instance.InitWakeUpAllCharsCor(type, focusCam);
   }

   private void InitWakeUpAllCharsCor(ECharType type, bool focusCam = false)
   {
      StartCoroutine(WakeUpAllCharsCor(type, focusCam));
   }

   /// <summary>
   /// With focusCam, input is disabled for the whole pass, and for each sleeping character of the
   /// given type the camera moves there and waits until it stops before that character is woken.
   /// </summary>
   private IEnumerator WakeUpAllCharsCor(ECharType type, bool focusCam = false)
   {
      if (focusCam)
      {
         CCameraManager.SetCameraIsFocusing(true);
         CInput.EnableNGUIButtons(false, false);
         CInput.EnableSceneTouchControls(false, false);
      }

      foreach (CCharacter chr in GetAllChars())
      {
         if (chr.GetCurrState() == ECharStates.SLEEPING && chr.GetCharDataComponent().GetCharType() == type)
         {
            if (focusCam)
            {
               CCameraManager.MoveStrategyCamera(chr.transform.position);
               while(CCameraManager.GetStrategyCamera().IsMoving())
               {
                  yield return 0;
               }
               // Yielding a plain float in a Unity coroutine resumes on the next frame, not after
               // one second.
               yield return (1.0f);
            }

            chr.WakeUpChar();
         }
      }

      if (focusCam)
      {
         CCameraManager.SetCameraIsFocusing(false);
         CInput.EnableNGUIButtons(true, false);
         CInput.EnableSceneTouchControls(true, false);
      }
   }


   /// <summary>
   /// Counts every character not DEAD, including sleeping and incapacitated ones; a type outside
   /// the three lists returns -1.
   /// </summary>
   public static int GetLivingCharsCount(ECharType chartype)
   {
      int ret = 0;

      List<CCharacter> list;

      switch (chartype)
      {
         case ECharType.TERRORIST:
            list = s_Instance.m_Terrorists;
            break;
         case ECharType.OPERATOR:
            list = s_Instance.m_Operators;
            break;
         case ECharType.CIVILIAN:
            list = s_Instance.m_Civilians;
            break;
         default:
            return -1;
      }

      foreach (CCharacter chr in list)
      {
         if (chr.GetStateManagerComponent().GetCharState() != ECharStates.DEAD)
         {
            ret++;
         }
      }

      return ret;
   }

   /// <summary>
   /// Applies to every stored character of every type.
   /// </summary>
   public static void DecreaseIsShakenCounters()
   {
      List<CCharacter> list = GetAllCharsList();

      foreach (CCharacter chr in list)
      {
         chr.GetStateManagerComponent().DecreaseIsShakenCounter();
      }
   }

   /// <summary>
   /// With no recorded last operator, the first selectable operator is chosen; otherwise the last
   /// operator is kept if not incapacitated and near the screen centre, else the non-incapacitated,
   /// non-sleeping operator nearest the centre is taken.
   /// </summary>
   public static void SelectOperatorForNextTurn()
   {
      if (s_Instance.m_LastActiveOperatorIdx == -1)
      {
         SelectFirstActiveOp();
         return;
      }

      CCharacter lastActCharacter = GetCharForIdx(s_Instance.m_LastActiveOperatorIdx);

      if (lastActCharacter.GetCharState() != ECharStates.INCAPACITATED &&
          CCameraManager.GetStrategyCamera().IsPointNearScreenCenter(lastActCharacter.transform.position))
      {
         // Select last operator when he is approximately in center of the screen
         SetActiveChar(s_Instance.m_LastActiveOperatorIdx);
         return;
      }
      else
      {
         // Check if there are some available operators. If so, choose the one nearest to the screen center
         float minScreenDistFromCenter = float.MaxValue;
         int nextOpIdx = -1;

         // The loop bound is GetOperatorCount, which leaves out sleeping operators, while the
         // index runs over the full list.
         for (int i = 0; i < GetOperatorCount(); i++)
         {
            CCharacter currOper = GetOperatorsList()[i];
            if (currOper.GetCharState() == ECharStates.INCAPACITATED || 
                currOper.GetCharState() == ECharStates.SLEEPING)
            {
               continue;
            }

            float currOpMeasuredDist = CCameraManager.GetStrategyCamera().GetScreenDistanceFromCenter(currOper.transform.position);

            if (currOpMeasuredDist < minScreenDistFromCenter)
            {
               minScreenDistFromCenter = currOpMeasuredDist;
               nextOpIdx = i;
            }
         }

         if (nextOpIdx != -1)
         {
            SetActiveChar(nextOpIdx);
         }
         else
         {
            // Reached when every operator checked was incapacitated or sleeping;
            // SelectFirstActiveOp may then also select none.
            SelectFirstActiveOp(); 
         }
      }
   }

   /// <summary>
   /// Searches from index 0 without excluding the current operator and skips those with no AP; if
   /// none qualifies, the selection stays as it was.
   /// </summary>
   public static void SelectFirstActiveOp()
   {
      int nextOpIdx = GetNextActiveOperatorIdx(true, true);

      if (nextOpIdx != -1)
      {
         SetActiveChar(nextOpIdx);
      }
   }


   private void SelectNextOperatorDelayed(float delay, bool getPrev = false)
   {
      StartCoroutine(SelectNextOperatorDelayedCor(delay, getPrev));
   }

   /// <summary>
   /// The index is recorded before the delay, so if the player picks another operator in the
   /// meantime the deferred selection is dropped.
   /// </summary>
   private IEnumerator SelectNextOperatorDelayedCor(float delay, bool getPrev = false)
   {
      int initOpIdx = GetActiveCharIdx();

      yield return new WaitForSeconds(delay);

      if (CCameraManager.IsCameraFocusing())
      {
         CCameraManager.StopCameraFocusing();
      }

      // Skip when another operator has been selected meanwhile
      if (GetActiveCharIdx() == initOpIdx)
      {
         SelectNextOperator(0.0f, getPrev);
      }
   }

   /// <summary>
   /// A positive delay only schedules the call. When no other operator with AP is found, the turn
   /// ends only if the active operator also has 0 AP; GetActiveCharAP throws if no operator is
   /// active.
   /// </summary>
   public static void SelectNextOperator(float delay = 0.0f, bool getPrev = false)
   {
      if (delay > 0.0f)
      {
         s_Instance.SelectNextOperatorDelayed(delay, getPrev);
         return;
      }

      int nextOperatorIdx;
      if (!getPrev)
      {
         nextOperatorIdx = GetNextActiveOperatorIdx();
      }
      else
      {
         nextOperatorIdx = GetPrevActiveOperatorIdx();
      }
      
      if (nextOperatorIdx != -1)
      {
         SetActiveChar(nextOperatorIdx);
      }
      else
      {
         // No active char and no idx found -> the end of the turn
         if (GetActiveCharAP() == 0)
         {
            CTurnManager.EndTurn();
         }
      }
   }



   /// <summary>
   /// Walks forward with wrap-around, checking each index once. With 4 operators and active index
   /// 2, the order is 3, 0, 1, 2, and the current one is rejected. startFromFirst starts at -1, so
   /// the order is 0 to 3 and the current operator may be returned.
   /// </summary>
   public static int GetNextActiveOperatorIdx(bool ignoreZeroAPOPs = true, bool startFromFirst = false)
   {
      int opCnt = s_Instance.m_Operators.Count;
      int nextOpIdx = s_Instance.m_ActiveOperatorIdx;

      if (startFromFirst)
      {
         nextOpIdx = -1;
      }

      for (int i = 0; i < opCnt; i++)
      {
          if (nextOpIdx + 1 == s_Instance.m_Operators.Count)
          {
              nextOpIdx = 0;
          }
          else
          {
              nextOpIdx++;
          }

         if (OperatorSelectable(nextOpIdx, !startFromFirst, ignoreZeroAPOPs))
         {
            return nextOpIdx;
         }
      }

      return -1;
   }


   /// <summary>
   /// Walks backward with wrap-around: with 4 operators and active index 0, the order is 3, 2, 1,
   /// 0. With no active operator, -1 - 1 is below zero, so the walk also starts at 3.
   /// </summary>
   public static int GetPrevActiveOperatorIdx(bool ignoreZeroAPOPs = true)
   {
      int opCnt = s_Instance.m_Operators.Count;
      int prevOpIdx = s_Instance.m_ActiveOperatorIdx;

      for (int i = 0; i < opCnt; i++)
      {
         if (prevOpIdx - 1 < 0)
         {
            prevOpIdx = s_Instance.m_Operators.Count - 1;
         }
         else
         {
            prevOpIdx--;
         }

         if (OperatorSelectable(prevOpIdx, true, ignoreZeroAPOPs))
         {
            return prevOpIdx;
         }
      }

      return -1;
   }


   /// <summary>
   /// Checks run in order: current operator if excluded, then sleeping, dead or incapacitated
   /// state, then AP. With ignoreZeroAPOPs false, an operator with 0 AP is still selectable.
   /// </summary>
   private static bool OperatorSelectable(int idx, bool ignoreCurrentOp = true, bool ignoreZeroAPOPs = true)
   {
      if (ignoreCurrentOp && idx == s_Instance.m_ActiveOperatorIdx)
      {
         return false;
      }

      int currAP = s_Instance.m_Operators[idx].GetCharDataComponent().GetCurrAP();

      switch (s_Instance.m_Operators[idx].GetCurrState())
      {
         case ECharStates.SLEEPING:
         case ECharStates.DEAD:
         case ECharStates.INCAPACITATED:
            return false;
      }

      // no APs - skip character
      if (currAP <= 0)
      {
         if (ignoreZeroAPOPs)
         {
            return false;
         }
      }

      return true;
   }


   /// <summary>
   /// With selectFirstActOp false, the operator recorded by DeselectActiveChar is selected again,
   /// if there is one.
   /// </summary>
   public static void ReselectActiveChar(bool selectFirstActOp = true)
   {
      if (selectFirstActOp)
      {
         SelectFirstActiveOp();
      }
      else
      {
         if (s_Instance.m_LastActiveOperatorIdx != -1)
         {
            SetActiveChar(s_Instance.m_LastActiveOperatorIdx);
         }
      }
   }


   /// <summary>
   /// Counts operators that are not dead, incapacitated or sleeping and still have AP above 0.
   /// </summary>
   public static int GetOperatorsWithAPCount()
   {
      int count = 0;

      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (GetOperatorForIdx(i).GetCharState() != ECharStates.DEAD && GetOperatorForIdx(i).GetCharState() != ECharStates.INCAPACITATED &&
            GetOperatorForIdx(i).GetCharState() != ECharStates.SLEEPING && GetOperatorForIdx(i).GetCharDataComponent().GetCurrAP() > 0)
         {
            count++;
         }
      }

      return count;
   }


   /// <summary>
   /// Only records the index and hides the ring; m_ActiveOperatorIdx is left as it was, so
   /// GetActiveChar still returns the same operator.
   /// </summary>
   public static void DeselectActiveChar()
   {
      s_Instance.m_LastActiveOperatorIdx = s_Instance.m_ActiveOperatorIdx;

      EnableActiveCharSelRing(false);
   }

   
   /// <summary>
   /// Instance wrapper because static methods cannot call StartCoroutine.
   /// </summary>
   private void _SetActiveCharYield(GameObject char_gameobject, bool dont_center_cam = false)
   {
      StartCoroutine(SetActiveCharYield(char_gameobject, dont_center_cam));
   }
   
   private IEnumerator SetActiveCharYield(GameObject char_gameobject, bool dont_center_cam = false)
   {
      // Enemy detection is switched off during the switch unless the turn is interrupted, and it
      // is switched on again at the end under the same test.
      if (!CTurnManager.IsTurnInterrupted())
      {
         CCharSenses.SetEnemyDetectionActive(false);
      }

      if (CCharDestGhost.GhostActive())
      {
         CCharDestGhost.ShowGhost(false, Vector2.zero, false);
      }

      if (CGUIEnemyPanel.IsPanelVisible())
      {
         CGUIEnemyPanel.ToggleEnemyCharPanel(false);
      }

      if (CGUIActCharPanel.IsPanelVisible())
      {
         CGUIActCharPanel.ToggleActiveCharPanel(false, 0);
      }

      if (CLevelSpotSelection.IsActive())
      {
         CGUICtrlHints.HideCtrlHint();
         CLevelSpotSelection.Deactivate(false);
      }

      // Any enemy selection is cleared first, so the enemy panel and ring never carry over to the
      // new operator.
      SetSelectedEnemy(null);

      int new_char_idx = GetOperatorIdxForGO(char_gameobject);
      int prev_char_idx = m_ActiveOperatorIdx;
      bool refreshCharSelRing = false;

      CCharacter prev_chr = null;
      if (prev_char_idx != -1)
      {
         prev_chr = GetOperatorForIdx(prev_char_idx);
      }
      
      // A real switch: the new index is stored before the rest of the body so that GetActiveChar
      // below already returns the new operator.
      if (new_char_idx != prev_char_idx)
      {
         m_ActiveOperatorIdx = new_char_idx;
         refreshCharSelRing = true;


         CCameraManager.StopCamFocusListCor();

         if (prev_char_idx != -1)
         {
            // Hide RANGE only in case if we are not in the IN TURN (sequencer) mode
            if (!CTurnManager.IsTurnInterrupted())
            {
               CCharWalkRange.Hide(prev_chr);   
            }

            // Buttons stay disabled until the camera wait is over; EnableNGUIButtons(true, true)
            // near the end turns them back on.
            CInput.EnableNGUIButtons(false);

            CGUIHUD.RefreshNextCharButtVisibility();

            if (!dont_center_cam)
            {
               CCameraManager.GetStrategyCamera().CenterTo(GetActiveCharGO().transform.position);
            }
         }
         else
         {
            // On the first selection there is no previous operator, so the strategy camera is
            // activated at the operator's position instead of moving towards it.
            CCameraManager.ActivateStrategyCamera(true, GetActiveCharGO().transform.position);
         }

         GetActiveChar().RefreshCharConditions();

         // current char visibility condtion resolution
         if (prev_chr && prev_chr.GetMovementComponent().GetRoofCharStandsUnder() != null &&
             prev_chr.GetMovementComponent().GetRoofCharStandsUnder() != GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder())
         {
            if (!GetActiveChar().GetHasHiddenRoof() || GetActiveChar().GetHiddenRoof() != prev_chr.GetMovementComponent().GetRoofCharStandsUnder())
            {
               prev_chr.SetCharacterVisualMode(ECharVisualMode.GHOST, true);
            }
         }

         if (GetActiveChar().GetHasHiddenRoof())
         {
            SetNormalVisModeToCharsUnderRoof(GetActiveChar().GetHiddenRoof());
         }

         // The previous operator's navmesh agent is disabled here and the new operator's is
         // enabled below, after the bone transforms are cached.
         if (prev_chr)
         {
            CCharacter.ShowGOsHiddenByChar(true, prev_chr);
            prev_chr.GetMovementComponent().GetNavmeshAgent().enabled = false;
         }
         
         CCharacter.ShowGOsHiddenByChar(false, GetActiveChar());
         GetActiveChar().SetCharacterVisualMode(ECharVisualMode.NORMAL);

         SetActiveCharConditions();

         // Cache the focal points of active char
         s_ActiveCharSpineTransform = GetActiveChar().gameObject.transform.Find("Hips/Spine");
         s_ActiveCharHeadTransform = GetActiveChar().gameObject.transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head");
         s_ActiveCharTransform = GetActiveChar().gameObject.transform;

         GetActiveChar().GetMovementComponent().GetNavmeshAgent().enabled = true;

         CGUIHUD.RefreshOperatorButtons();

         // Camera mode follows the new operator: indoor when it stands under a roof, outdoor
         // otherwise.
         if (GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder())
         {
            CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
         }
         else
         {
            CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.OUTDOOR);
         }

      }
      else
      {
         // When clicked on a character who is active, just center on CCharacter
         CCameraManager.GetStrategyCamera().CenterTo(GetActiveCharGO().transform.position);
      }
      
      // Runs on both branches, so the inventory is shown even when the same operator is selected
      // again.
      CGUIHUDInvItems.ShowOperatorInv(new_char_idx);

      // Wait for the camera arriving at the desired position
      // THIS IS MEANT FOR WAIT ONLY THE SHORT TIMES:
      // if cha as active is chage before the camera stops in pev position, leave the mathod imediately
      s_CharBeingActivated = GetActiveChar();
      while (CCameraManager.GetStrategyCamera().IsMoving())
      {
         yield return 0;
      }
      // The active operator no longer matches when another selection cleared the field first, and
      // this coroutine then stops without showing the walk range or the particle.
      if (GetActiveChar() != s_CharBeingActivated)
      {
         yield break;
      }
      s_CharBeingActivated = null;

      CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();
      
      if (!CTurnManager.IsTurnInterrupted())
      {
         CCharWalkRange.Show(GetActiveChar());
      }

      if (!CTurnManager.IsTurnInterrupted())
      {
         CCharSenses.SetEnemyDetectionActive(true);
      }

      // The post-wait steps use GetActiveChar rather than char_gameobject, so they always act on
      // the operator that is active at that moment.
      GetActiveChar().GetSensesComponent().UpdateAwareOf();

      CInput.EnableNGUIButtons(true, true);

      CGUIEndTurn.ShowEndTurnButton(true);

      ShowCharacterSelectParticle();

      if (refreshCharSelRing)
      {
         EnableActiveCharSelRing(true);
      }
   }

   /// <summary>
   /// Calling this with enable true needs an active operator, because its ring is fetched from
   /// GetActiveChar.
   /// </summary>
   public static void EnableActiveCharSelRing(bool enable)
   {
      if (s_ActiveCharSelRing)
      {
         s_ActiveCharSelRing.Refresh();
      }

      s_ActiveCharSelRing = null;

      foreach (CCharacter op in s_Instance.m_Operators)
      {
         op.GetCharRing().Refresh();
      }

      if (enable)
      {
         s_ActiveCharSelRing = GetActiveChar().GetCharRing();
         s_ActiveCharSelRing.Refresh();
      }
   }


   /// <summary>
   /// enemy must be non-null when enable is true; passing false just refreshes and drops the
   /// previous ring.
   /// </summary>
   public static void EnableEnemySelRing(bool enable, CCharacter enemy = null)
   {
      if (s_ActiveEnemySelRing)
      {
         s_ActiveEnemySelRing.Refresh();
      }

      s_ActiveEnemySelRing = null;

      if (enable)
      {
         s_ActiveEnemySelRing = enemy.GetCharRing();
         s_ActiveEnemySelRing.Refresh();
      }
   }


   // It will examine whether all characters near roof are opacity correct.
   // If activeChar is moving under the roof, the other operators will change current visibility modes and without this method,
   // they still will be same as they were before the activeChar change (eg invisible instead regular). 
   public static void SetNormalVisModeToCharsUnderRoof(GameObject roof)
   {
      // A null roof changes nothing because of the roof test; dead and sleeping characters are
      // left in their current mode.
      foreach (CCharacter chr in GetAllChars())
      {
         if (chr.GetMovementComponent().GetRoofCharStandsUnder() == roof &&
             roof &&
             chr.GetCharState() != ECharStates.DEAD && chr.GetCharState() != ECharStates.SLEEPING)
         {
            chr.SetCharacterVisualMode(ECharVisualMode.NORMAL);
         }
      }
   }


   // Used mainly for hiding the selring when in overlay mode
   public static void EnableEnemySelRingRender(bool enable)
   {
      // Only the renderer is switched; the stored ring reference and its selection are left
      // untouched.
      if (!s_EnemySelRing)
      {
         return;
      }

      s_EnemySelRing.GetComponent<Renderer>().enabled = enable;
   }


   /// <summary>
   /// Throws if no operator is active.
   /// </summary>
   public void SetActiveCharConditions()
   {
      CCharacter theOverallActiveChar = GetActiveChar();
      
      theOverallActiveChar.GetWeaponManagerComponent().SetWeaponConditions();
   }


   /// <summary>
   /// In release builds this is always false, whatever SetEnemiesAreIgnorant stored.
   /// </summary>
   public static bool EnemiesAreIgnorant()
   {
      if (!Debug.isDebugBuild)
      {
         return false;
      }

      return s_DbgEnemiesAreIgnorant;
   }


   public static void SetEnemiesAreIgnorant(bool state)
   {
      s_DbgEnemiesAreIgnorant = state;
   }

   /// <summary>
   /// Returns null without an instance or when idx is too large (4 operators: idx 4 gives null);
   /// negative indexes pass this test and throw on access.
   /// </summary>
   public static CCharacter GetOperatorForIdx(int idx)
   {
      if (s_Instance == null)
      {
         return null;
      }
      if (s_Instance.m_Operators.Count < (idx + 1))
      {
         return null;
      }

      return s_Instance.m_Operators[idx];
   }


   /// <summary>
   /// No bounds check; valid indexes are 0 to 3.
   /// </summary>
   public static Color GetOperatorColor(int char_idx)
   {
      return s_Instance.m_OperatorColors[char_idx];
   }

   
   public static string GetActiveCharName()
   {
      return s_Instance.m_TeamNames[s_Instance.m_ActiveOperatorIdx];
   }


   /// <summary>
   /// Wraps the name in the colour prefix from CTools.GetColorStringForColor and "[-]", the NGUI
   /// tag that ends a colour span.
   /// </summary>
   public static string GetActiveCharNameColored()
   {
      return CTools.GetColorStringForColor(GetOperatorColor(s_Instance.m_ActiveOperatorIdx)) + s_Instance.m_TeamNames[s_Instance.m_ActiveOperatorIdx] + "[-]";
   }


   public static string GetCharNameColored(int char_idx)
   {
      return CTools.GetColorStringForColor(GetOperatorColor(char_idx)) + s_Instance.m_TeamNames[char_idx] + "[-]";
   }

  
   public static int GetOperatorIdxForGO(GameObject char_obj)
   {
      for (int i = 0; i < s_Instance.m_Operators.Count; i++)
      {
         if (s_Instance.m_Operators[i].gameObject == char_obj)
            return i;
      }

      return -1;
   }


   /// <summary>
   /// Only the upper bound is checked, so negative values return true.
   /// </summary>
   public static bool IsOperatorValid(int member_idx)
   {
      return member_idx < s_Instance.m_Operators.Count;
   }


   /// <summary>
   /// Clears the list first, then adds each tagged object's CCharacter once, setting its own and
   /// its enemy's type.
   /// </summary>
   private static void GetExistingCharacters(string tag, ECharType chartype, ECharType enemy_chartype, List<CCharacter> lst)
   {
      lst.Clear();
      GameObject[] tmp_list = GameObject.FindGameObjectsWithTag(tag);
      if (tmp_list != null)
      {
         // Sorting by name makes list order, and so operator indexes, follow object names; it is a
         // string comparison, so "Op_10" sorts before "Op_2".
         Array.Sort(tmp_list, delegate(GameObject go1, GameObject go2) { return go1.name.CompareTo(go2.name); });
         
         foreach (GameObject go in tmp_list)
         {
            CCharacter chr = go.GetComponent<CCharacter>();
            if (chr && !lst.Contains(chr))
            {
               chr.GetCharDataComponent().SetCharType(chartype);
               chr.GetCharDataComponent().SetEnemyCharType(enemy_chartype);
               
               lst.Add(chr);
            }
         }
      }
   }


   

   /// <summary>
   /// Rebuilding replaces the lists in place; m_ActiveOperatorIdx is not adjusted, so it keeps its
   /// number even if the operator order changes.
   /// </summary>
   public static void StoreAllExistingCharacters(bool refresh_terrorists_only = false)
   {
      Debug.Log("StoreAllExistingCharacters "); 
      // the order in which the characters are storred is:
      // terrorists --> operators --> civilians
      // the order is preserved later in "get" type methods that sort and return this vector
      // and perhaps when search functions look into the lists
      // this allows us to keep the name of the characters as assigned in the designers editor
      GetExistingCharacters("CharacterTerrorist", ECharType.TERRORIST, ECharType.OPERATOR, s_Instance.m_Terrorists);
      // With refresh_terrorists_only, operators and civilians keep their lists, but
      // m_AllCharacters below is still rebuilt from every CCharacter in the scene.
      if (!refresh_terrorists_only)
      {
            GetExistingCharacters("CharacterOperator",  ECharType.OPERATOR,  ECharType.TERRORIST , s_Instance.m_Operators);
            GetExistingCharacters("CharacterCivilian", ECharType.CIVILIAN, ECharType.OPERATOR, s_Instance.m_Civilians);
      }
      
      s_Instance.m_AllCharacters = new List<CCharacter>( FindObjectsOfType(typeof(CCharacter)) as CCharacter[]);

      s_CharactersStored = true;
   }


   /// <summary>
   /// Unlike StoreAllExistingCharacters, this leaves m_AllCharacters as it was.
   /// </summary>
   public static void RefreshTerroristList()
   {
      GetExistingCharacters("CharacterTerrorist", ECharType.TERRORIST, ECharType.OPERATOR, s_Instance.m_Terrorists);
   }

  
   public static void ToggleCharColliders(CCharacter character, bool ragdoll_coll_state, bool hit_zone_state)
   {
      character.ToggleRagdollBasedColliders(ragdoll_coll_state);
      character.ToggleHitZoneBasedColliders(hit_zone_state);
   }

   /// <summary>
   /// The shooter and sleeping characters are skipped; charsType must be one of the three listed
   /// types, or charList stays null and the loop throws.
   /// </summary>
   public static void NotifyCharactersAboutShooting(ECharType charsType, CCharacter sourceChar, CCharacter targetChar, bool silencer = false)
   {
      List<CCharacter> charList = null;
      switch (charsType)
      {
         case ECharType.OPERATOR:
            charList = GetOperatorsList();
            break;
         case ECharType.TERRORIST:
            charList = GetTerroristsList();
            break;
         case ECharType.CIVILIAN:
            charList = GetCiviliansList();
            break;
      }

      foreach (CCharacter chr in charList)
      {
         if (chr == sourceChar || chr.GetCharState() == ECharStates.SLEEPING)
         {
            continue;
         }

         chr.GetAIComponent().NotifyAboutShooting(sourceChar, targetChar, silencer);
      }
   }

   /// <summary>
   /// Unlike the shooting and hurt notifications, no one is skipped here, sleeping characters
   /// included.
   /// </summary>
   public static void NotifyCharactersAboutExplosion(ECharType charsType, Vector3 sourcePos)
   {
      List<CCharacter> charList = null;
      switch (charsType)
      {
         case ECharType.OPERATOR:
            charList = GetOperatorsList();
            break;
         case ECharType.TERRORIST:
            charList = GetTerroristsList();
            break;
         case ECharType.CIVILIAN:
            charList = GetCiviliansList();
            break;
      }

      foreach (CCharacter chr in charList)
      {
         chr.GetAIComponent().NotifyAboutExplosion(sourcePos);
      }
   }

   /// <summary>
   /// Skips the hurt character itself and sleeping characters.
   /// </summary>
   public static void NotifyCharactersAboutCharacterHurt(ECharType charsType, CCharacter sourceChar)
   {
      List<CCharacter> charList = null;
      switch (charsType)
      {
         case ECharType.OPERATOR:
            charList = GetOperatorsList();
            break;
         case ECharType.TERRORIST:
            charList = GetTerroristsList();
            break;
         case ECharType.CIVILIAN:
            charList = GetCiviliansList();
            break;
      }

      foreach (CCharacter chr in charList)
      {
         if (chr == sourceChar || chr.GetCharState() == ECharStates.SLEEPING)
         {
            continue;
         }

         chr.GetAIComponent().NotifyAboutCharacterHurt(sourceChar);
      }
   }


   /// <summary>
   /// Runs the full terrorist pass once for each operator in the list.
   /// </summary>
   public static void UpdateTerroristsGfxVisibilityForAll()
   {
      foreach (CCharacter chr in GetOperatorsList())
      {
         UpdateTerroristsGfxVisibility(chr);
      }
   }

   public static void RemoveTerroristFromGlobVis(CCharacter terrorist)
   {
      s_Instance.m_PlayerGlobalVisibility.Remove(terrorist);
   }

   public static void RemoveTerroristFromCharList(CCharacter terrorist)
   {
      s_Instance.m_Terrorists.Remove(terrorist);
   }

   /// <summary>
   /// During the player's turn states, showAll is true: enemies already seen this turn are shown
   /// and unseen ones keep their current mode. Outside those states, an enemy is shown only if some
   /// operator can see it now.
   /// </summary>
   public static void UpdateTerroristsGfxVisibility(CCharacter operatorChar)
   {
      ETurnState currTurnState = CTurnManager.GetCurrState();
      bool showAll = currTurnState == ETurnState.PLR_ACTION_UNDERWAY || currTurnState == ETurnState.WAITING_FOR_PLR_ACTION;

      List<CCharacter> operators = GetOperatorsList();

      // If A) one operator has seen the enemy this turn -> show it
      //    B) saw in some previous turn, but now there is no operator that can see it -> hide it 
      foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> enemChr in s_Instance.m_PlayerGlobalVisibility)
      {
         // Null keys and characters with a forced visual mode are left alone.
         if (!enemChr.Key || enemChr.Key.GetForcedVisMode() != ECharVisualMode.NONE)
         {
            // skip killed enemies
            continue;
         }

         if (enemChr.Key.GetCurrState() == ECharStates.SLEEPING)
         {
            // skip sleeping enemies
            continue;
         }

         // Dead enemies that are still in the dictionary are always drawn normally.
         if (enemChr.Key.GetCharState() == ECharStates.DEAD)
         {
            enemChr.Key.SetCharacterVisualMode(ECharVisualMode.NORMAL);
            continue;
         }

         // Worked case outside the player turn: an enemy last seen this turn but out of every
         // operator's sight goes INVISIBLE; one last seen in an earlier turn goes INVISIBLE as
         // well.
         if (enemChr.Value.LastTurnSeen == CTurnManager.GetCurrentTurn())
         {
            if (showAll)
            {
               // It was already seen in this turn - show it
               enemChr.Key.SetCharacterVisualMode(ECharVisualMode.NORMAL);
               continue;
            }

            bool seenBySomeOne = false;

            for (int i = 0; i < operators.Count; i++)
            {
               if (operators[i].GetSensesComponent().CanSeeEnemy(enemChr.Key))
               {
                  // It was already seen in this turn, and it is actual visible to some operator - show it
                  seenBySomeOne = true;
                  break;
               }
            }

            if (seenBySomeOne)
            {
               enemChr.Key.SetCharacterVisualMode(ECharVisualMode.NORMAL);
            }
            else
            {
               enemChr.Key.SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
            }
         }
         else
         {
            if (showAll)
            {
               // It was not seen in this turn yet - do not show it
               continue;
            }
            else
            {
               enemChr.Key.SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
            }
         }
      }
   }


   /// <summary>
   /// Returns the dictionary of operators the terrorists have seen, not the player's own.
   /// </summary>
   public static CCharacterVisDictionaryGlobal GetComputersGlobalVisibility()
   {
      return s_Instance.m_OpponentGlobalVisibility;
   }


   public static CCharacterVisDictionaryGlobal GetPlayerGlobalVisibility()
   {
      return s_Instance.m_PlayerGlobalVisibility;
   }

   /// <summary>
   /// Terrorists known to the player are made invisible before both dictionaries are emptied;
   /// operators in the opponent dictionary keep their current visual mode.
   /// </summary>
   public static void ClearGlobalVisibilities()
   {
      foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in s_Instance.m_PlayerGlobalVisibility)
      {
         pair.Key.SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
      }

      s_Instance.m_OpponentGlobalVisibility.Clear();
      s_Instance.m_PlayerGlobalVisibility.Clear();
   }


   // What happens when:
   // 1) Enemy saw operator for the first time in this mission
   // 2) Enemy is not any more visible to the operator 
   // 3) Enemy returns to the operators sigth
   // SUMMARY:
   // SEEN for the real:
   // A) add to the dictionary && set SEEN, if the delta between seeing is < 2 (PARSED to the EM)
   //                                              otherwise just change SEEN (IGM)
   // B) set to last SEEN && remove the operator from the list of active observators (PARSED)
   // C) same test as in A) but do not set anything (not IGM)
   public static void GetVisibilityOfCharacter(CCharacter chr, ECharType type, out CCharacterVisDictionaryLocal visible)
   {
      // The observer yields an empty result while dead, sleeping, incapacitated or passive. type
      // names the list to check, not the observer's side.
      visible = new CCharacterVisDictionaryLocal();

      if(chr.GetCurrState() == ECharStates.DEAD || 
         chr.GetCurrState() == ECharStates.SLEEPING ||
         chr.GetCurrState() == ECharStates.INCAPACITATED ||
         chr.GetCurrState() == ECharStates.PASSIVE)
      {
         return;
      }

      CCharSenses sensesComponent = chr.GetAIComponent().GetSenses();
      CCharMovement moveComp = chr.GetMovementComponent();

      List<CCharacter> enemiesList;
      CCharacterVisDictionaryGlobal globalVisibility = null;

      // For CIVILIAN, globalVisibility stays null; no global update is made, provided the observer
      // is itself a civilian, since UpdateGlobalVisibility runs only across types.
      switch (type)
      {
         case ECharType.TERRORIST:
            enemiesList = s_Instance.m_Terrorists;
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;

         case ECharType.OPERATOR:
            enemiesList = s_Instance.m_Operators;
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;

         case ECharType.CIVILIAN:
            enemiesList = s_Instance.m_Civilians;
            break;

         default:
            return;
      }

      Vector3 pos = chr.GetTransform().position;
      // Only the yaw is kept, so facing ignores pitch and roll.
      Quaternion rot = Quaternion.Euler(0.0f, chr.GetTransform().eulerAngles.y, 0.0f);

      float spot_angle = sensesComponent.GetFOVSpotAngle();
      float max_spot_dist_sqr = sensesComponent.GetMaxSpotDistSqr();

      foreach (CCharacter item in enemiesList)
      {
         if (item == chr || !item)
         {
            continue;
         }

         if (item.GetCurrState() == ECharStates.DEAD ||
             item.GetCurrState() == ECharStates.SLEEPING ||
             item.GetCurrState() == ECharStates.PASSIVE)
         {
            continue;
         }

         Vector3 item_pos = item.GetTransform().position;
         Vector3 delta_vec = item_pos - pos;
         delta_vec.y = 0.0f;

         // Targets at the same horizontal spot are skipped, because LookRotation needs a non-zero
         // direction.
         if (delta_vec == Vector3.zero)
         {
            continue;
         }

         float dist_sqr = delta_vec.sqrMagnitude;

         CCharMovement itemMoveComp = item.GetMovementComponent();
         // Sight is blocked when one character stands on the roof the other stands under, checked
         // in both directions.
         bool isUnderLosCondition = 
                  ((moveComp.GetRoofCharStandsOn() != null && moveComp.GetRoofCharStandsOn() == itemMoveComp.GetRoofCharStandsUnder()) ||
                  (moveComp.GetRoofCharStandsUnder() != null && itemMoveComp.GetRoofCharStandsOn() == moveComp.GetRoofCharStandsUnder()));

         bool seen = false;

         // Inside FOV and distance
         if (dist_sqr < max_spot_dist_sqr && !isUnderLosCondition)
         {
            Quaternion to_item_rot = Quaternion.LookRotation(delta_vec);
            float delta_angle = Quaternion.Angle(rot, to_item_rot);
            // The field-of-view angle is bypassed when the observer is already aware of an enemy
            // or when terrorists are the ones being checked.
            if (delta_angle < spot_angle || chr.GetAIComponent().IsAwareOfEnemy() || type == ECharType.TERRORIST)
            {
               // Is Visible - can see the head of the enemy
               if (sensesComponent.CheckOpponentHeadVisibility(item))
               {
                  bool chestVisible = sensesComponent.CheckOpponentChestVisibility(item);

                  // Can be seen enough (can see the enemy head and chest, not just shoulder):
                  if(chr.IsAwareOfEnemy() || chestVisible)
                  {
                     seen = true;

                     TCharacterVisLocal vis = new TCharacterVisLocal();
                     // Visible chest means cover 0.0, head only means 0.5.
                     vis.CoverQuality = chestVisible ? 0.0f : 0.5f;
                     vis.GreatCover = item.GetMovementComponent().CheckGreatCover(delta_vec);
                     vis.LastTurnSeen = CTurnManager.GetCurrentTurn();

                     visible.Add(item, vis);
                  }
               }
            }
         }

         // Global memory is updated for every target checked, seen or not, whenever the observer's
         // type differs from type; a same-side check never touches it.
         if (chr.GetCharType() != type)
         {
            UpdateGlobalVisibility(globalVisibility, chr, item, seen);
         }
      }
   }

   /// <summary>
   /// Only existing entries are updated; a character never recorded is ignored. A civilian leaves
   /// globalVisibility null, so ContainsKey throws.
   /// </summary>
   public static void ForceCharSeenThisTurn(CCharacter detectedCharacter)
   {       
      CCharacterVisDictionaryGlobal globalVisibility = null;
      switch (detectedCharacter.GetCharType())
      {
         case ECharType.OPERATOR:
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;

         case ECharType.TERRORIST:
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;
      }

      if (!globalVisibility.ContainsKey(detectedCharacter))
      {
         return;
      }

      // The entry is read, changed and stored back under the same key, which keeps the write made
      // here.
      TCharacterVisGlobal detectedCharGlVisData = globalVisibility[detectedCharacter];

      detectedCharGlVisData.LastTurnSeen = CTurnManager.GetCurrentTurn();
      detectedCharGlVisData.LastKnownPosition = detectedCharacter.transform.position;
      globalVisibility[detectedCharacter] = detectedCharGlVisData;
      Debug.Log(" FORCED VIS CHAR " + detectedCharacter);
   }

   /// <summary>
   /// An unseen target only loses this observer from SeenByEnemies and keeps its LastTurnSeen, so
   /// memory of the last sighting stays.
   /// </summary>
   private static void UpdateGlobalVisibility(CCharacterVisDictionaryGlobal globalVisibility, CCharacter chr, CCharacter item, bool itemSeen)
   {
      TCharacterVisGlobal charGlVisData;

      bool isNewCharacter = false;
      bool isNewObservator = false;

      if (!itemSeen)
      {
         if (!globalVisibility.ContainsKey(item))
         {
            return;
         }

         charGlVisData = globalVisibility[item];

         // remove the detector from the list of it's near observators
         if (charGlVisData.SeenByEnemies.Contains(chr))
         {
            charGlVisData.SeenByEnemies.Remove(chr);
         }
         globalVisibility[item] = charGlVisData;
      }
      else
      {
         if (!globalVisibility.ContainsKey(item))
         {
            charGlVisData = new TCharacterVisGlobal();
            charGlVisData.SeenByEnemies = new List<CCharacter>();
            globalVisibility.Add(item, charGlVisData);
            isNewCharacter = true;
         }
         else
         {
            charGlVisData = globalVisibility[item];
            // A gap of two turns or more counts as a fresh sighting: last seen in turn 3 and seen
            // again in turn 5 gives 5 - 3 = 2, which is new; seen in turn 4 it would not be.
            if (CTurnManager.GetCurrentTurn() - charGlVisData.LastTurnSeen >= 2)
            {
               isNewCharacter = true;
            }
         }

         if (!charGlVisData.SeenByEnemies.Contains(chr))
         {
            charGlVisData.SeenByEnemies.Add(chr);
            isNewObservator = true;
         }

         // The turn stamp and position are written before the events fire, so handlers already
         // read the updated entry. Both events can fire for one sighting.
         charGlVisData.LastTurnSeen = CTurnManager.GetCurrentTurn();
         charGlVisData.LastKnownPosition = item.transform.position;
         globalVisibility[item] = charGlVisData;

         if (isNewCharacter)
         {
            chr.GetAIComponent().EventNewEnemySpotted(true, item);
         }

         if (isNewObservator)
         {
            chr.GetAIComponent().EventNewEnemySpotted(false, item);
         }
      }
   }


   /// <summary>
   /// True only if the other side saw chr during the current turn; civilians leave globalVisibility
   /// null and throw.
   /// </summary>
   public static bool IsCharacterVisibleGlobally(CCharacter chr)
   {
      CCharacterVisDictionaryGlobal globalVisibility = null;
      switch (chr.GetCharType())
      {
         case ECharType.OPERATOR:
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;

         case ECharType.TERRORIST:
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;
      }

      TCharacterVisGlobal charGlVisData;
      if (!globalVisibility.TryGetValue(chr, out charGlVisData))
      {
         return false;
      }

      return charGlVisData.LastTurnSeen == CTurnManager.GetCurrentTurn();
   }


   public static int GetKnownEnemiesCount(ECharType enemiesType)
   {
      return GetKnownEnemies(enemiesType).Count;
   }
   /// <summary>
   /// enemiesType is the type of the enemies themselves: OPERATOR reads the opponent dictionary.
   /// Dead and sleeping entries are left out, as are those not seen this turn.
   /// </summary>
   public static List<CCharacter> GetKnownEnemies(ECharType enemiesType)
   {
      List<CCharacter> knownEnemies = new List<CCharacter>();

      CCharacterVisDictionaryGlobal globalVisibility = null;

      switch (enemiesType)
      {
         case ECharType.OPERATOR:
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;

         case ECharType.TERRORIST:
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;
      }

      foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> item in globalVisibility)
      {
         if (item.Key.GetCurrState() == ECharStates.DEAD || item.Key.GetCurrState() == ECharStates.SLEEPING)
         {
            continue;
         }

         if (item.Value.LastTurnSeen == CTurnManager.GetCurrentTurn())
         {
            knownEnemies.Add(item.Key);
         }
      }

      return knownEnemies;
   }


   /// <summary>
   /// Selected by the observer's type, the reverse of GetKnownEnemies: an operator reads the player
   /// dictionary. Counts living entries this character saw during the current turn.
   /// </summary>
   public static int GetVisibleEnemiesCountGlobaly(CCharacter character)
   {
      ECharType charType = character.GetCharType();

      CCharacterVisDictionaryGlobal globalVisibility = null;

      switch (charType)
      {
         case ECharType.OPERATOR:
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;

         case ECharType.TERRORIST:
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;
      }

      int visibles = 0;
      foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in globalVisibility)
      {
         if (pair.Key.GetCurrState() == ECharStates.DEAD)
         {
            continue;
         }

         TCharacterVisGlobal visibility = pair.Value;

         if (visibility.SeenByEnemies.Contains(character))
         {
            if (pair.Value.LastTurnSeen == CTurnManager.GetCurrentTurn())
            {
               visibles++;
            }
         }
      }

      return visibles;
   }

   /// <summary>
   /// Scans the scene with FindObjectsOfType rather than the stored lists, so unstored characters
   /// are toggled too.
   /// </summary>
   public static void ToggleCharactersVis(bool state)
   {
      CCharacter[] characters = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];

      foreach (CCharacter chr in characters)
      {
         // Skip sleeping and dead ones and don't change state of those, which are in invisible or ghost state
         if(chr.GetCurrState() == ECharStates.SLEEPING || 
            chr.GetCurrState() == ECharStates.DEAD || 
            chr.GetCurrenCharVisMode() == ECharVisualMode.INVISIBLE ||
            chr.GetCurrenCharVisMode() == ECharVisualMode.GHOST)
         {
            continue;
         }
         
         chr.ToggleCharVisibility(state);
      }
   }


   /// <summary>
   /// Returns the first terrorist in list order within reach; the alive list still contains
   /// sleeping terrorists.
   /// </summary>
   public static bool GetNearMeleeAttackableChar(Vector3 origPos, out CCharacter nearChar)
   {
      nearChar = null;
      List<CCharacter> alivTerrorists = GetAliveTerroristsList();

      foreach (CCharacter terr in alivTerrorists)
      {
         if (CanMeleeAttackChar(origPos, terr))
         {
            nearChar = terr;
            return true;
         }
      }

      return false;
   }


   /// <summary>
   /// Plain 3D distance, height included, compared against 2.5 units rather than a squared value.
   /// </summary>
   public static bool CanMeleeAttackChar(Vector3 origPos, CCharacter targetChar)
   {
      float dist = Vector3.Distance(origPos, targetChar.transform.position);
      return dist < 2.5f;
   }


   public static void ToggleBlobShadows()
   {
      CCharacter[] characters = GetAllChars();

      foreach (var chr in characters)
      {
         chr.ToggleBlobShadow();
      }
   }


   public static bool IsAnyOperatorIncap()
   {
      return s_Instance.m_IncapOperatorsCount > 0;
   }

   
   public static void OperatorIsIncap(CCharacter incap_operator)
   {
      ++s_Instance.m_IncapOperatorsCount;
   }


   public static bool GetNearIncapacitatedChar(Vector3 origPos, out CCharacter nearChar)
   {
      nearChar = null;
      List<CCharacter> operators = GetOperatorsList();
      

      foreach (CCharacter op in operators)
      {
         if (op.GetCurrState() == ECharStates.INCAPACITATED && CanHealIncapOperator(origPos, op))
         {
            nearChar = op;
            return true;
         }
      }

      return false;
   }


   /// <summary>
   /// Each incapacitated operator's countdown is reduced in list order; once one dies, it is
   /// returned and later operators are not reduced on this call.
   /// </summary>
   public static CCharacter CheckDeathCountdowns()
   {
      bool operatorDied = false;
      List<CCharacter> operators = GetOperatorsList();

      foreach (CCharacter op in operators)
      {
         if (op.GetCurrState() == ECharStates.INCAPACITATED)
         {
            operatorDied = op.GetCharDataComponent().ReduceDeathCountDown();
            if (operatorDied)
            {
               return op;
            }
         }
      }

      return null;
   }


   public static void OperatorIsHealed(CCharacter incap_operator)
   {
      --s_Instance.m_IncapOperatorsCount;
   }

   public static bool CanHealIncapOperator(Vector3 origPos, CCharacter incapOperator)
   {
      float dist = Vector3.Distance(origPos, incapOperator.transform.position);
      return dist < 2.5f;
   }

   /// <summary>
   /// The squared value: 9, a distance of 3 units.
   /// </summary>
   public static float GetActivateStKillSqrDist()
   {
      return c_StealthKillDistSqr;
   }

   public static void OperatorKilled()
   {
      CMissionState.MissionDone(EMissionDoneResult.FAIL_OPERATOR_KILLED);
   }


   /// <summary>
   /// Operators and terrorists are refreshed; civilians are not.
   /// </summary>
   public static void CheckSpawnEnts()
   {
      // Operator
      List<CCharacter> operators = GetOperatorsList();
      foreach (CCharacter op in operators)
      {
         op.RefreshTurnsToSpawn();
      }

      // Terrorist
      List<CCharacter> terrorists = GetTerroristsList();
      foreach (CCharacter terr in terrorists)
      {
         terr.RefreshTurnsToSpawn();
      }
   }

   /// <summary>
   /// Any operator with AP above 0 is put on overwatch, whatever its state.
   /// </summary>
   public static void PutOperatorsWithAPToOverwatchState()
   {
      List<CCharacter> operators = GetOperatorsList();
      foreach (CCharacter op in operators)
      {
         if (op.GetCharDataComponent().GetCurrAP() > 0)
         {
            op.GetStateManagerComponent().SetCurrentSpecialState(ESpecialStates.OVERWATCH);
         }
      }
   }

   /// <summary>
   /// Operators and civilians always lose their special state; terrorists lose it only when aware
   /// of an enemy. Types outside the three lists leave list null and the loop throws.
   /// </summary>
   public static void ResetSpecialStates(ECharType charType)
   {
      List<CCharacter> list = null;
      switch (charType)
      {
         case ECharType.OPERATOR:
            list = GetOperatorsList();
            break;
         case ECharType.TERRORIST:
            list = GetTerroristsList();
            break;
         case ECharType.CIVILIAN:
            list = GetCiviliansList();
            break;
      }

      foreach (CCharacter chr in list)
      {
         // operators are set OV and they remain in that state until the enemy appears
         // terrorists finished action with some special state, but they stay in that state until end of his action
         // ... but when he is aware of enemy (so he is not set OV in next op action) -> we should remove the overwatch state
         if (charType != ECharType.TERRORIST || (charType == ECharType.TERRORIST && chr.GetAIComponent().IsAwareOfEnemy()))
         {
            chr.GetStateManagerComponent().SetCurrentSpecialState(ESpecialStates.NONE);
         }
      }
   }

   /// <summary>
   /// True if any terrorist that is not dead, passive or sleeping is aware of an enemy.
   /// </summary>
   public static bool AreOperatorsUnderFire()
   {
      List<CCharacter> aliveTerrs = GetAliveTerroristsList();
      foreach (CCharacter terr in aliveTerrs)
      {
         if (terr.GetCurrState() != ECharStates.SLEEPING && terr.GetAIComponent().Get_IsAwareOfEnemy() == true)
         {
            return true;
         }
      }
      return false;
   }

   public static void SelectPrevEnemySeenThisTurn()
   {
      // Needs an active operator, whose type picks the dictionary to cycle through.
      CCharacter prevEnemy = GetNextEnemySeenThisTurn(GetActiveChar(), GetSelectedEnemy(), true);

      if (prevEnemy != null)
      {
         SetSelectedEnemy(prevEnemy);
      }
   }

   public static void SelectNextEnemySeenThisTurn()
   {
      CCharacter nextEnemy = GetNextEnemySeenThisTurn(GetActiveChar(), GetSelectedEnemy());

      if (nextEnemy != null)
      {
         SetSelectedEnemy(nextEnemy);
      }
   }

   /// <summary>
   /// Cycles through enemies seen this turn, in the dictionary's enumeration order, starting from
   /// the current selection. refList has room for 50 entries.
   /// </summary>
   private static CCharacter GetNextEnemySeenThisTurn(CCharacter byCharacter, CCharacter current_sel_enemy, bool get_prev = false)
   {
      CCharacterVisDictionaryGlobal globalVisibility = null;
      switch (byCharacter.GetCharType())
      {
         case ECharType.OPERATOR:
            globalVisibility = s_Instance.m_PlayerGlobalVisibility;
            break;

         case ECharType.TERRORIST:
            globalVisibility = s_Instance.m_OpponentGlobalVisibility;
            break;
      }

      int count = 0;
      int foundIdx = -1;
      CCharacter[] refList = new CCharacter[50];

      foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in globalVisibility)
      {
         if (pair.Value.LastTurnSeen == CTurnManager.GetCurrentTurn())
         {
            if (pair.Key == current_sel_enemy)
            {
               foundIdx = count;
            }

            refList[count] = pair.Key;
            ++count;
         }
      }

      if (refList.Length == 0)
      {
         return null;
      }

      // Worked case with count 3: selection at index 2 makes next wrap to 0 and previous give 1;
      // selection at 0 makes previous wrap to count - 1 = 2.
      if (get_prev)
      {
         if (foundIdx == -1)
         {
            if (count == 0)
            {
               return null;
            }
            return refList[count - 1];
         }
         else
         {
            if (foundIdx > 0)
            {
               return refList[foundIdx - 1];
            }
            return refList[count - 1];
         }
      }
      else
      {
         if (foundIdx == -1)
         {
            // With no entries seen this turn, refList[0] is still the array default, so this
            // returns null.
            return refList[0];
         }
         else
         {
            if (foundIdx < count - 1)
            {
               return refList[foundIdx + 1];
            }
            return refList[0];
         }
      }
   }

   public static void SelectEnemyFromScreenList(int enmIdx)
   {
      SetSelectedEnemy(CGUIEnemyButton.GetEnemyFromVisListForIdx(enmIdx));
   }
   /// <summary>
   /// When ignoreRevealer is false, the new target's revealer is switched on; with a null target,
   /// the old selection's revealer is switched off.
   /// </summary>
   public static void SetSelectedEnemy(CCharacter character, bool ignoreRevealer = false)
   {
      /*
       * Only in the last case is a valid character selected.
       * 
       * 1. If nothing contextual is performed - just return
       * 2. Toggle off, if any, else
       * 3. Toggle off old, if any, but
       * 4. Toggle on new, if any
       * 
       * */
      if (!ignoreRevealer)
      {
         if (character != null)
         {
            character.GetSelectionRevealer().isActive = true;
         }
         else if (s_Instance.m_SelectedEnemy != null)
         {
            s_Instance.m_SelectedEnemy.GetSelectionRevealer().isActive = false;
         }
      }

      // Clearing the selection closes the enemy panel only if it belongs to the enemy being
      // deselected.
      if (!character && CGUIEnemyPanel.PanelVisibleForChar() == s_Instance.m_SelectedEnemy)
      {
         CGUIEnemyPanel.ToggleEnemyCharPanel(false);
      }

      bool dontSetCamera = false;
      if (CCharDestGhost.GhostActive())
      {
         // hide the ghost if it is visibile
         CCharDestGhost.ShowGhost(false, Vector2.zero, false);
      }

      if (character)
      {
         // When the active operator can already see the target, this flag is passed to the panel
         // so it does not move the camera.
         dontSetCamera = GetActiveChar().GetAIComponent().GetSenses().CanSeeEnemy(character);
      }

      if (CGUIEnemyPanel.IsPanelVisible())
      {
         CGUIEnemyPanel.ToggleEnemyCharPanel(false);
      }

      // Passing the selected enemy again, or null when none is selected, toggles the selection off
      // and hides the ring.
      if (s_Instance.m_SelectedEnemy == character)
      {
         if (CGUIEnemyPanel.IsPanelVisible())
         {
            CGUIEnemyPanel.ToggleEnemyCharPanel(false);
         }

         if(s_Instance.m_SelectedEnemy != null)
         {
            s_Instance.m_SelectedEnemy.GetSelectionRevealer().isActive = false;
         }
         
         s_Instance.m_SelectedEnemy = null;
         EnableEnemySelRing(false, null);
      }
      else
      {
         s_Instance.m_SelectedEnemy = character;

         if (character != null)
         {
            // this has to be done befor displaying ghost
            CCameraManager.StopCamFocusListCor();

            CCameraManager.GetStrategyCamera().CenterTo(character.transform.position);

            EnableEnemySelRing(true, character);

            GetActiveChar().SetCanKnifeKillSelEnemyFlag();

            s_Instance.m_SelectedEnemyTransform = character.gameObject.transform;

            CGUIEnemyPanel.ToggleEnemyCharPanel(true, character, dontSetCamera);
         }
         else
         {
            EnableEnemySelRing(false, null);
         }
      }

      CGUIEnemyButton.RefreshVisibleEnemiesInfo();

      if(character)
      {
         character.ShowCharVision(true);
      }

      

      // Fog of war is updated at once, so the new selection's vision shows without waiting for the
      // next regular update.
      if(FOWSystem.instance)
      {
         FOWSystem.instance.ForcedUpdate();
      }
   }

   /// <summary>
   /// Counts terrorists neither dead nor sleeping within dist, measured in 3D.
   /// </summary>
   public static int GetAttackingEnemiesCount(Vector3 pos, float dist)
   {
      int cnt = 0;

      foreach (CCharacter chr in s_Instance.m_Terrorists)
      {
         if (chr.GetCurrState() == ECharStates.DEAD || chr.GetCurrState() == ECharStates.SLEEPING)
         {
            continue;
         }

         if (Vector3.Distance(chr.transform.position, pos) < dist)
         {
            cnt++;
         }
      }
      return cnt;
   }


   /// <summary>
   /// Terrorists shown as ghosts become fully invisible; other modes stay as they are.
   /// </summary>
   public static void HideUnseenEnemyGhostOverlays()
   {
      foreach (CCharacter enemy in s_Instance.m_Terrorists)
      {
         if (enemy.GetCurrenCharVisMode() == ECharVisualMode.GHOST)
         {
            enemy.SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
         }
      }
   }

   /// <summary>
   /// Dead characters lying on roofGO, or on a direct child of it, are hidden; a null roof returns
   /// at once.
   /// </summary>
   public static void RemoveDeadCharsFromRoof(GameObject roofGO)
   {
      if (!roofGO)
      {
         return;
      }

      CCharacter[] characters = GetAllChars();
      foreach (CCharacter chr in characters)
      {
         if (chr.GetCurrState() == ECharStates.DEAD)
         {
            GameObject roofStandsOn = chr.GetMovementComponent().GetRoofCharStandsOn();
            if (roofStandsOn)
            {
               if (roofStandsOn == roofGO || roofStandsOn.transform.parent == roofGO.transform)
               {
                  chr.ToggleCharVisibility(false);
               }
            }
         }
      }
   }

   public static CCharacter GetActCharStealthTargetChar()
   {
      return s_Instance.m_ActCharStealthTargetChar;
   }

   public static void SetActCharStealthTargetChar(CCharacter chr)
   {
      s_Instance.m_ActCharStealthTargetChar = chr;
   }

   /// <summary>
   /// Runs its side effects only once; later calls do nothing because the flag is never reset here.
   /// </summary>
   public static void SetTeamDetected()
   {
      if (!s_Instance.m_TeamDetected)
      {
         s_Instance.m_TeamDetected = true;
         GameShouter.Say(CText.GetText("ENEMY_ALERTED"));

         CDetectedTrigger.OperatorsDetected();

         CLevelSpecificLogic lvlLogic = CLevelSpecificLogic.GetScriptForCurrentLevel();
         
         if (lvlLogic != null)
         {
            lvlLogic.OnTeamDetected();
         }
      }
   }

   public static bool HasTeamBeenDetected()
   {
      return s_Instance.m_TeamDetected;
   }

   public static CCharacter GetSelectedEnemy()
   {
      return s_Instance.m_SelectedEnemy;
   }

   public static Transform GetSelectedEnemyTrans()
   {
      return s_Instance.m_SelectedEnemyTransform;
   }

   /// <summary>
   /// Throws if no operator is active, as do the component shortcuts below.
   /// </summary>
   public static int GetActiveCharAP()
   {
      return GetActiveChar().GetCharDataComponent().GetCurrAP();
   }

   /// <summary>
   /// Exposes the shared materials loaded in Awake; they are shared, so editing them affects every
   /// renderer that uses them.
   /// </summary>
   public Material ActorSelMatGreen
   {
      get
      {
         return m_SelMaterialGreen;
      }
   }

   public Material ActorSelMatGrey
   {
     get
     {
        return m_SelMaterialGrey;
     }
   }

   public Material ActorSelMatRed
   {
     get
     {
        return m_SelMaterialRed;
     }
   }

   public Material ActorSelMatYellow
   {
     get
     {
        return m_SelMaterialYellow;
     }
   }

   public Material ActorSelMatUnselected
   {
     get
     {
        return m_SelMaterialUnselected;
     }
   }

   public static CCharAnimation GetActiveCharAnimComp()
   {
      return GetActiveChar().GetAnimationComponent();
   }
   public static CCharMovement GetActiveCharMoveComp()
   {
      return GetActiveChar().GetMovementComponent();
   }
   public static CCharActionManager GetActiveCharActionManagerComp()
   {
      return GetActiveChar().GetActionManagerComponent();
   }

   /// <summary>
   /// These return the transforms cached at the last operator switch, or null before the first.
   /// </summary>
   public static Transform GetActiveCharSpineTransform()
   {
      return s_ActiveCharSpineTransform;
   }
   public static Transform GetActiveCharHeadTransform()
   {
      return s_ActiveCharHeadTransform;
   }
   public static Transform GetActiveCharTransform()
   {
      return s_ActiveCharTransform;
   }

   public static void SetFirstDeadOperator(CCharacter chr)
   {
      s_FirstDeadOperator = chr;
   }
   public static CCharacter GetFirstDeadOperator()
   {
      return s_FirstDeadOperator;
   }

   /// <summary>
   /// Returns the same object as GetPlayerGlobalVisibility, typed as a plain Dictionary.
   /// </summary>
   public static Dictionary<CCharacter, TCharacterVisGlobal> Get_PlayerGlobalVisibility()
   {
      return s_Instance.m_PlayerGlobalVisibility;
   }

   public static Dictionary<CCharacter, TCharacterVisGlobal> Get_OpponentGlobalVisibility()
   {
      return s_Instance.m_OpponentGlobalVisibility;
   }

   /// <summary>
   /// Empties the dictionary without resetting visual modes, unlike ClearGlobalVisibilities.
   /// </summary>
   public static void ClearPlayerGlobalVisList()
   {
      s_Instance.m_PlayerGlobalVisibility.Clear();
   }

   public static void ClearOpponentGlobalVisList()
   {
      s_Instance.m_OpponentGlobalVisibility.Clear();
   }

   /// <summary>
   /// Rebuilds a visibility entry from stored data, resolving observer names through
   /// GetAnyCharForName; a character already present keeps its existing entry, and the new data is
   /// dropped.
   /// </summary>
   public static void AddToGlobalVisList(bool addToPlayer, CCharacter chr, int lastTurnSeen, Vector3 lastKnownPosition, List<string> seenByEnemies)
   {
      if(!chr)
      {
         return;
      }

      Debug.Log(" AddToGlobalVisList ");
      
      TCharacterVisGlobal visStruct = new TCharacterVisGlobal();
      visStruct.SeenByEnemies = new List<CCharacter>();
      visStruct.LastTurnSeen = lastTurnSeen;
      visStruct.LastKnownPosition = lastKnownPosition;

      foreach (string enemyName in seenByEnemies)
      {
         visStruct.SeenByEnemies.Add(CCharacterManager.GetAnyCharForName(enemyName));
      }
      
      if (addToPlayer)
      {
         if (!s_Instance.m_PlayerGlobalVisibility.ContainsKey(chr))
         {
            s_Instance.m_PlayerGlobalVisibility.Add(chr, visStruct);
         }
      }
      else
      {
         if (!s_Instance.m_OpponentGlobalVisibility.ContainsKey(chr))
         {
            s_Instance.m_OpponentGlobalVisibility.Add(chr, visStruct);
         }
      }
   }


   public static void ShowCharacterSelectParticle()
   {
      // On the first call two copies of the arrow effect are instantiated; later calls reuse them.
      if(!s_Instance.m_CharChangeArrowsParticle)
      {
         s_Instance.m_CharChangeArrowsParticle = Instantiate(Resources.Load("Prefabs/Particles/Select_char_arrow")) as GameObject;
         s_Instance.m_CharChangeArrowsParticle2 = Instantiate(s_Instance.m_CharChangeArrowsParticle.gameObject) as GameObject;
      }

      if (s_Instance.m_CharChangeArrowsParticle)
      {
         if (s_Instance.m_UseArrowPartObjOne)
         {
            s_Instance.m_CharSelectionParticle = s_Instance.m_CharChangeArrowsParticle.GetComponent<ParticleSystem>();
         }
         else
         {
            s_Instance.m_CharSelectionParticle = s_Instance.m_CharChangeArrowsParticle2.GetComponent<ParticleSystem>();
         }
         s_Instance.m_UseArrowPartObjOne = !s_Instance.m_UseArrowPartObjOne;
      }

      if (!s_Instance.m_CharSelectionParticle)
      {
         return;
      }

      // Placed 0.1 units above the active operator, then stopped and played again, so an instance
      // still running restarts from the beginning.
      s_Instance.m_CharSelectionParticle.gameObject.transform.position = GetActiveCharTransform().position + Vector3.up * 0.1f;
      s_Instance.m_CharSelectionParticle.Stop();
      s_Instance.m_CharSelectionParticle.Play();
      // Cleared so the next call has to pick one of the two instances again.
      s_Instance.m_CharSelectionParticle = null;
      
   }


   /// <summary>
   /// Clears only the instance; unlike ResetStaticVars, the other static fields keep their values.
   /// </summary>
   public static void ResetInstance()
   {
      s_Instance = null;
   }
   
}
