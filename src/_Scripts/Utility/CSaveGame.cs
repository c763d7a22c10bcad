/*
 * Builds an XML snapshot of the running level, rooted at a "SavedGame" element, and stores it as
 * the autosave through the game services layer. Save first checks that the level is in a saveable
 * state and the service is ready, then serialises into a memory stream and passes the bytes to
 * StoreFile. The stream and compressed overloads wrap an indented XmlWriter around their target
 * and call Write(XmlWriter), which runs the section writers in a fixed order. Most sections scan
 * the scene for components of one type and write one child element per object. Each child is keyed
 * by the object's name or scene path, so any reader has to locate objects by those same strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ionic.Zlib;
using UnityEngine;

/// <summary>
/// Every member is static; deriving from MonoBehaviour lets the section writers call the inherited
/// FindObjectsOfType without qualifying it.
/// </summary>
public class CSaveGame : MonoBehaviour
{
	public const string SaveFileName = "savefile";

	/// <summary>
	/// Removes whatever is stored under EFileId.AUTOSAVE, the same id that Save writes to.
	/// </summary>
	public static void InvalidateSave()
	{
		CGameServicesAbstraction.RemoveFile(EFileId.AUTOSAVE);
	}

	/// <summary>
	/// Writes one SavedGame element whose children are the sections, in the order of the calls
	/// below. The caller owns the writer and must dispose or flush it afterwards; the Stream
	/// overload and WriteToMemory do this with a using block.
	/// </summary>
	public static void Write(XmlWriter writer)
	{
		writer.WriteStartElement("SavedGame");

		// Save gen. game state info like campaign/level/turn etc.
		SaveGenGameStateInfo(writer);

		// Save game conditions
		SaveGameConditions(writer);

		// Save general AI info
		SaveGeneralAIData(writer);

		// Save game stats
		SaveGameStats(writer);

		// Save character data
		SaveCharacters(writer);

		// Save all kill triggers
		SaveKillTriggers(writer);

		// Save all event triggers
		SaveEventTriggers(writer);

		// Save all objectives
		SaveObjectives(writer);

		// Save all trigger zones
		SaveTriggerZone(writer);

		// Save detected triggers
		SaveDetectedTrigger(writer);

		// Save mortar explosions
		SaveMortarExplosions(writer);

        // Save statistics about loot boxes
        SaveLootBoxes(writer);

		// Closes SavedGame; every section method closes each element it opens, so nesting stays
		// balanced.
		writer.WriteEndElement();
	}

	/// <summary>
	/// Disposing the writer at the end of the using block flushes buffered XML into ostream.
	/// CloseOutput keeps its default of false, so the caller's stream stays open for reading
	/// afterwards.
	/// </summary>
	public static void Write(Stream ostream)
	{
		var settings = new XmlWriterSettings();
		settings.Indent = true;
		using (XmlWriter w = XmlWriter.Create(ostream, settings))
		{
            Write(w);
		}
	}

	/// <summary>
	/// Because leaveOpen is false, disposing the GZip stream also closes ostream. Write(Stream)
	/// disposes its XmlWriter first, which flushes the XML into zstream; the gzip stream is then
	/// finished when zstream is disposed here.
	/// </summary>
	public static void WriteCompressed(Stream ostream)
	{
		using (GZipStream zstream = new GZipStream(ostream, CompressionMode.Compress, false))
		{
			Write(zstream);
		}
	}

	/// <summary>
	/// Same writer setup as Write(Stream). ToArray is called after the using block so the array
	/// includes everything the writer had buffered.
	/// </summary>
	public static byte[] WriteToMemory()
	{
		var settings = new XmlWriterSettings();
		settings.Indent = true;
		MemoryStream memStream = new MemoryStream();		
		using (XmlWriter w = XmlWriter.Create(memStream, settings))
		{
			Write(w);
		}
		return memStream.ToArray();
	}

	/// <summary>
	/// Returns false when either gate below fails, and true once the snapshot has been passed to
	/// StoreFile.
	/// </summary>
	public static bool Save(bool debugSave = false)
	{
		// If saving is not allowed right now, simply do nothung
		if (CLevelInit.IsLevelInSaveableState() == false)
		{
			Debug.Log("*** WOULD SAVE GAME *** (level is not in saveable state)");
			return false;
		}
		// Both statuses are logged, so a refused save shows why the service was not ready.
		if (CGameServicesAbstraction.GetStatus() != EServiceStatus.Ready)
		{
			Debug.Log("*** WOULD SAVE GAME *** (service is not ready: " + CGameServicesAbstraction.GetStatus() + ", " + CGameServicesAbstraction.GetLoginStatus() + ")");
			return false;
		}
		Debug.Log(" *** SAVING GAME ***");

		// realtimeSinceStartup is not affected by time scale, so the logged duration is wall-clock
		// time. For example, a start of 12.500 and an end of 12.734 logs "0.234" under the F3
		// format.
		float ts = Time.realtimeSinceStartup;
						
		MemoryStream memStream = new MemoryStream();
		// Writes uncompressed XML. Write(Stream) has disposed its writer by the time it returns,
		// so ToArray below sees the complete document.
		Write(memStream);
		
		CGameServicesAbstraction.StoreFile(EFileId.AUTOSAVE, memStream.ToArray());

		Debug.Log(" *** SAVING DONE in " + (Time.realtimeSinceStartup - ts).ToString("F3"));

        return true;
	}

	/// <summary>
	/// Each value becomes its own child element of GenGameState, holding the campaign, level, turn,
	/// active character index and the full strategy-camera setup.
	/// </summary>
	static void SaveGenGameStateInfo(XmlWriter writer)
	{
		writer.WriteStartElement("GenGameState");
		writer.WriteElementString("CurrentCamp", CLevelInit.GetCurrCampaignIdx().ToString());
		writer.WriteElementString("CurrentLvl", CLevelInit.GetCurrLevelIdx().ToString());
		writer.WriteElementString("CurrentTurn", CTurnManager.GetCurrentTurn().ToString());
		writer.WriteElementString("ActiveCharIdx", CCharacterManager.GetActiveCharIdx().ToString());
		// The camera's pivot position and pivot rotation are written separately from the
		// transform's own rotation below.
		writer.WriteElementString("CameraPosX", CCameraManager.GetStrategyCamera().GetPivotPosition().x.ToString());
		writer.WriteElementString("CameraPosY", CCameraManager.GetStrategyCamera().GetPivotPosition().y.ToString());
		writer.WriteElementString("CameraPosZ", CCameraManager.GetStrategyCamera().GetPivotPosition().z.ToString());
		writer.WriteElementString("CameraAngle", CCameraManager.GetStrategyCamera().GetPivotRotation().ToString());
		// The rotation is stored as the raw quaternion components x, y, z, w rather than Euler
		// angles, so a reader has to rebuild it from all four values.
		writer.WriteElementString("CameraRotX", CCameraManager.GetStrategyCamera().transform.rotation.x.ToString());
		writer.WriteElementString("CameraRotY", CCameraManager.GetStrategyCamera().transform.rotation.y.ToString());
		writer.WriteElementString("CameraRotZ", CCameraManager.GetStrategyCamera().transform.rotation.z.ToString());
		writer.WriteElementString("CameraRotW", CCameraManager.GetStrategyCamera().transform.rotation.w.ToString());
		writer.WriteElementString("CameraFOW", CCameraManager.GetStrategyCamera().GetCameraComponent().fieldOfView.ToString());
		writer.WriteElementString("CameraMode", CCameraManager.GetStrategyCamera().GetCameraMode().ToString());
		writer.WriteElementString("MortarFireActive", CMortarExplosion.IsMortarFireActive().ToString());
		// GeneratedMissionType is always written; "none" marks a level that is not a generated
		// mission, so the element is present in every save.
		if (CLevelInit.IsGeneratedMission())
		{
			writer.WriteElementString("GeneratedMissionType", CLevelInit.GetGeneratedMissionType().ToString());
		}
		else
		{
			writer.WriteElementString("GeneratedMissionType", "none");
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each stat becomes an element named by its internal name with its value as text, so every
	/// stat name must be a valid XML element name or the writer throws.
	/// </summary>
	static void SaveGameStats(XmlWriter writer)
	{
		int statsCount = CStats.GetStatsCount();
		writer.WriteStartElement("GameStats");
		for (int i = 0; i < statsCount; ++i)
		{
			writer.WriteElementString(CStats.GetStatIntNameForIdx(i), CStats.GetStatValStrForIdx(i));
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each condition key is prefixed with "Cond_" to form the element name, so a key such as
	/// "door3" is written as the element Cond_door3. Dictionary enumeration order is not defined,
	/// so element order can vary between saves.
	/// </summary>
	static void SaveGameConditions(XmlWriter writer)
	{
		writer.WriteStartElement("GameConditions");
		Dictionary<string, string> conditionsList = CConditions.GetConditionsList();
		foreach (KeyValuePair<string, string> entry in conditionsList)
		{
			writer.WriteElementString("Cond_" + entry.Key, entry.Value);
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// spawnEventName and spawnEventIdx are only used in the inventory loop below, where they
	/// receive a slot's item name and its count.
	/// </summary>
	static void SaveCharacters(XmlWriter writer)
	{
		int spawnEventIdx = 0;
		string spawnEventName = string.Empty;
		
		// Find all characters and write their stats
		CCharacter[] allCharacters = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
		// FindObjectsOfType returns only active objects, so inactive characters get no Character
		// element.
		writer.WriteStartElement("Characters");
		Transform charTransform = null;
		CCharAI charAIComp = null;
		foreach (CCharacter character in allCharacters)
		{
			charTransform = character.transform;
			charAIComp = character.GetAIComponent();

			writer.WriteStartElement("Character");
			{
				writer.WriteElementString("CharName", character.name);
				writer.WriteElementString("CharPosX", charTransform.position.x.ToString());
				writer.WriteElementString("CharPosY", charTransform.position.y.ToString());
				writer.WriteElementString("CharPosZ", charTransform.position.z.ToString());
				writer.WriteElementString("CharRotX", charTransform.rotation.x.ToString());
				writer.WriteElementString("CharRotY", charTransform.rotation.y.ToString());
				writer.WriteElementString("CharRotZ", charTransform.rotation.z.ToString());
				writer.WriteElementString("CharRotW", charTransform.rotation.w.ToString());
				writer.WriteElementString("CharState", character.GetCharState().ToString());
				// CharTurnsBeforeSpawn is written only when the value is positive; its absence
				// means zero or less.
				if (character.GetTurnsToSpawn() > 0)
				{
					writer.WriteElementString("CharTurnsBeforeSpawn", character.GetTurnsToSpawn().ToString());
				}
				writer.WriteElementString("CharSpecState", character.GetStateManagerComponent().GetCurrentSpecialState().ToString());
				writer.WriteElementString("CharImpaired", character.GetMovementComponent().IsCharImpaired() ? "true" : "false");
				writer.WriteElementString("CharVisVariant", character.GetVisAdjustComponent().m_CharVariant.ToString());
				writer.WriteElementString("CharVisHeadCover", character.GetVisAdjustComponent().GetHeadCover().ToString());
				writer.WriteElementString("CharVisTextureVariant", character.GetVisAdjustComponent().GetTextureVariant().ToString());
				writer.WriteElementString("CharWeapon", character.GetCharDataComponent().m_Weapon.ToString());
				writer.WriteElementString("CharWeaponGroup", character.GetCharDataComponent().m_WeaponGroup.ToString());
				writer.WriteElementString("CharHP", character.GetCharDataComponent().GetHP().ToString());
				writer.WriteElementString("CharAP", character.GetCharDataComponent().GetCurrAP().ToString());
				writer.WriteElementString("CharAmmoCount", character.GetWeaponManagerComponent().GetAmmoCount().ToString());
				writer.WriteElementString("CharWeaponSilenced", character.GetWeaponManagerComponent().HasSilencerAttached() ? "true" : "false");
				writer.WriteElementString("CharTurnsBeforeDeath", character.GetCharDataComponent().GetTurnsBeforeDies().ToString());
				// The tutorial stage is global state, yet it is repeated inside every Character
				// element.
				writer.WriteElementString("TutorialStage", CTutorial.GetCurrTutorialStage().ToString());

				// A spawn-group name that is empty or contains a space is saved as an empty
				// string. For example, "Group A" is written as "", while "GroupA" is written
				// unchanged.
				if (string.IsNullOrEmpty(character.m_SpawnGroupName) || character.m_SpawnGroupName.Contains(" "))
				{
					// We don't have a spawn-group
					writer.WriteElementString("SpawnGroup", string.Empty);
				}
				else
				{
					writer.WriteElementString("SpawnGroup", character.m_SpawnGroupName);
				}
				writer.WriteElementString("CharHasSpawned", (character.HasSpawned() ? "true" : "false"));
				CCoverEnvelope currCoverEnv = character.GetMovementComponent().GetCurrCoverEnv();
				// The Unity object bool check treats a destroyed cover envelope the same as none
				// and writes "none".
				if (!currCoverEnv)
				{
					writer.WriteElementString("CharCurrCoverEnv", "none");
				}
				else
				{
					writer.WriteElementString("CharCurrCoverEnv", currCoverEnv.gameObject.name);
				}
				// AIData
				writer.WriteElementString("CharAIBehaviourType", charAIComp.m_AIBehaviourType.ToString());
				writer.WriteElementString("CharAIBehaviourSpecialType", charAIComp.m_AIBehaviourSpecialType.ToString());
				if (!charAIComp.m_SpecialBehaviourDestination)
				{
					writer.WriteElementString("CharASpecialBehaviourDestination", "null");
				}
				else
				{
					writer.WriteElementString("CharASpecialBehaviourDestination", charAIComp.m_SpecialBehaviourDestination.gameObject.name);
				}
				// CharScriptedBehavior is written only when a scripted behaviour is assigned, so
				// the element may be absent.
				if (charAIComp.m_ScriptedBehaviour)
				{
					writer.WriteElementString("CharScriptedBehavior", charAIComp.m_ScriptedBehaviour.name);
				}
				writer.WriteElementString("CharIsOblivious", charAIComp.m_Oblivious ? "true" : "false");
				writer.WriteElementString("CharIsAwareOfEnemy", charAIComp.Get_IsAwareOfEnemy() ? "true" : "false");
				// Target and attacker references are saved by object name, with the literal "null"
				// when unset, so names must be unique enough to resolve back to the right
				// character.
				writer.WriteElementString("CharLastTarget", (charAIComp.Get_LastTarget() == null) ? "null" : charAIComp.Get_LastTarget().name);
				writer.WriteElementString("CharLastTurnFired", charAIComp.Get_m_LastTurnFired().ToString());
				writer.WriteElementString("CharUnderFireCounter", charAIComp.Get_UnderFireCounter().ToString());
				writer.WriteElementString("CharLastAttacker", (charAIComp.Get_LastAttacker() == null) ? "null" : charAIComp.Get_LastAttacker().name);
				writer.WriteElementString("CharLastTurnUnderFire", charAIComp.Get_LastTurnUnderFire().ToString());
				writer.WriteElementString("CharPatrolWaitTurnCount", charAIComp.Get_PatrolWaitTurnCount().ToString());
				writer.WriteElementString("CharLastKnifeAttacker", (charAIComp.Get_LastKnifeAttacker() == null) ? "null" : charAIComp.Get_LastKnifeAttacker().name);
				writer.WriteElementString("CharAttackedByKnifeInTurn", charAIComp.Get_AttackedByKnifeInTurn().ToString());
				writer.WriteElementString("CharLastHeardShooter", (charAIComp.Get_LastHeardShooter() == null) ? "null" : charAIComp.Get_LastHeardShooter().name);
				writer.WriteElementString("CharExplosionHeard", charAIComp.Get_ExplosionHeard() ? "true" : "false");
				Vector3 vLastExplPos = charAIComp.Get_LastExplosionPosition();
				writer.WriteElementString("CharLastExplosionPositionX", vLastExplPos.x.ToString());
				writer.WriteElementString("CharLastExplosionPositionY", vLastExplPos.y.ToString());
				writer.WriteElementString("CharLastExplosionPositionZ", vLastExplPos.z.ToString());
				// Each object hidden by this character gets its own repeated CharHidingObj element
				// containing its scene path.
				foreach (GameObject go in character.GetGOsHiddenByChar())
				{
					writer.WriteElementString("CharHidingObj", CTools.GetObjectScenePath(go));
				}

				// Only operators get inventory entries. Slots 0 to 4 are checked, and a slot is
				// written only when its count is above zero. For example, slot 2 holding three
				// items writes CharInvItemNameSlot2 and CharInvItemCountSlot2 = "3", and empty
				// slots leave no element.
				if (character.GetCharType() == ECharType.OPERATOR)
				{
					// Save inventory
					for (int itemSlotIt = 0; itemSlotIt < 5; ++itemSlotIt)
					{
						spawnEventName = character.GetInventoryComponent().GetSlotItemIntName(itemSlotIt, out spawnEventIdx);
						if (spawnEventIdx > 0)
						{
							writer.WriteElementString("CharInvItemNameSlot" + itemSlotIt, spawnEventName);
							writer.WriteElementString("CharInvItemCountSlot" + itemSlotIt, spawnEventIdx.ToString());
						}
					}
				}
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes two groups, player characters and then opponents, each from a visibility dictionary
	/// keyed by character. The first child of each entry has the same name as its wrapper and holds
	/// the character's name. Destroyed observers in SeenByEnemies are skipped.
	/// </summary>
	static void SaveGeneralAIData(XmlWriter writer)
	{
		writer.WriteStartElement("GeneralAIData");
		Dictionary<CCharacter, TCharacterVisGlobal> plrVisInfo = CCharacterManager.Get_PlayerGlobalVisibility();
		foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in plrVisInfo)
		{
			writer.WriteStartElement("GeneralAIData_PlrChar");
			{
				writer.WriteElementString("GeneralAIData_PlrChar", pair.Key.name);
				writer.WriteElementString("GeneralAIData_PlrChar_LastTurnSeen", pair.Value.LastTurnSeen.ToString());
				writer.WriteElementString("GeneralAIData_PlrChar_LastKnownPositionX", pair.Value.LastKnownPosition.x.ToString());
				writer.WriteElementString("GeneralAIData_PlrChar_LastKnownPositionY", pair.Value.LastKnownPosition.y.ToString());
				writer.WriteElementString("GeneralAIData_PlrChar_LastKnownPositionZ", pair.Value.LastKnownPosition.z.ToString());
				foreach (CCharacter enemy in pair.Value.SeenByEnemies)
				{
					if (enemy)
					{
						writer.WriteElementString("GeneralAIData_PlrChar_SeenByEnemies", enemy.name);
					}
				}
			}
			writer.WriteEndElement();
		}
		Dictionary<CCharacter, TCharacterVisGlobal> opVisInfo = CCharacterManager.Get_OpponentGlobalVisibility();
		foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> pair in opVisInfo)
		{
			// An opponent entry whose character has been destroyed is skipped completely, wrapper
			// included.
			if (pair.Key)
			{
				writer.WriteStartElement("GeneralAIData_OpChar");
				{
					writer.WriteElementString("GeneralAIData_OpChar", pair.Key.name);
					writer.WriteElementString("GeneralAIData_OpChar_LastTurnSeen", pair.Value.LastTurnSeen.ToString());
					writer.WriteElementString("GeneralAIData_OpChar_LastKnownPositionX", pair.Value.LastKnownPosition.x.ToString());
					writer.WriteElementString("GeneralAIData_OpChar_LastKnownPositionY", pair.Value.LastKnownPosition.y.ToString());
					writer.WriteElementString("GeneralAIData_OpChar_LastKnownPositionZ", pair.Value.LastKnownPosition.z.ToString());
					foreach (CCharacter enemy in pair.Value.SeenByEnemies)
					{
						if (enemy)
						{
							writer.WriteElementString("GeneralAIData_OpChar_SeenByEnemies", enemy.name);
						}
					}
				}
				writer.WriteEndElement();
			}
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each kill trigger records its spawn group and its list of character names, omitting null or
	/// empty entries.
	/// </summary>
	static void SaveKillTriggers(XmlWriter writer)
	{
		CKillTrigger[] killTriggers = FindObjectsOfType(typeof(CKillTrigger)) as CKillTrigger[];
		writer.WriteStartElement("KillTriggers");
		foreach (CKillTrigger killTrigger in killTriggers)
		{
			writer.WriteStartElement("KillTrigger");
			{
				writer.WriteElementString("KillTrigName", killTrigger.name);
				writer.WriteElementString("KillTrigSpawnGroup", killTrigger.m_SpawnGroupName);
				string[] charList = killTrigger.GetCharList();
				for (int it = 0; it < charList.Length; ++it)
				{
					if (!string.IsNullOrEmpty(charList[it]))
					{
						writer.WriteElementString("KillTrigListChar", charList[it]);
					}
				}
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Only the two boolean flags are saved for each event trigger, keyed by the trigger's object
	/// name.
	/// </summary>
	static void SaveEventTriggers(XmlWriter writer)
	{
		CEventTrigger[] eventTriggers = FindObjectsOfType(typeof(CEventTrigger)) as CEventTrigger[];
		writer.WriteStartElement("EventTriggers");
		foreach (CEventTrigger eventTrigger in eventTriggers)
		{
			writer.WriteStartElement("EventTrigger");
			{
				writer.WriteElementString("EventTriggerName", eventTrigger.name);
				writer.WriteElementString("EventTriggerHasBeenTriggered", eventTrigger.HasBeenTriggered ? "true" : "false");
				writer.WriteElementString("EventTriggerHeardShooting", eventTrigger.HeardShooting ? "true" : "false");
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each objective is saved with its state value and whether it is active, keyed by the
	/// objective's object name.
	/// </summary>
	static void SaveObjectives(XmlWriter writer)
	{
		CMissionObjective[] objectives = FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[];
		writer.WriteStartElement("Objectives");
		foreach (CMissionObjective objective in objectives)
		{
			writer.WriteStartElement("Objective");
			{
				writer.WriteElementString("ObjectiveName", objective.name);
				writer.WriteElementString("ObjectiveState", objective.GetObjectiveState().ToString());
				writer.WriteElementString("ObjectiveIsActive", objective.IsActive() ? "true" : "false");
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Only the active flag is saved for each detected trigger.
	/// </summary>
	static void SaveDetectedTrigger(XmlWriter writer)
	{
		CDetectedTrigger[] detectedTriggers = FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[];
		writer.WriteStartElement("DetectedTriggers");
		foreach (CDetectedTrigger detectedTrigger in detectedTriggers)
		{
			writer.WriteStartElement("DetectedTrigger");
			{
				writer.WriteElementString("DetectedTriggerName", detectedTrigger.name);
				writer.WriteElementString("DetectedTriggerIsActive", detectedTrigger.IsActive() ? "true" : "false");
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// TriggerZoneCharsInside comes from GetCharsInside and is written before the list is filtered.
	/// If the list holds five entries and one was destroyed, the count still reads 5 while only
	/// four TriggerZoneInsideListChar elements follow.
	/// </summary>
	static void SaveTriggerZone(XmlWriter writer)
	{
		CTriggerZone[] triggerZones = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
		writer.WriteStartElement("TriggerZones");
		foreach (CTriggerZone triggerZone in triggerZones)
		{
			writer.WriteStartElement("TriggerZone");
			{
				writer.WriteElementString("TriggerZoneName", triggerZone.name);
				writer.WriteElementString("TriggerZoneIsActive", triggerZone.IsActive() ? "true" : "false");
				writer.WriteElementString("TriggerZoneCharsInside", triggerZone.GetCharsInside().ToString());
				List<CCharacter> charsInsideList = triggerZone.GetCharsInsideList();
				foreach (CCharacter charInside in charsInsideList)
				{
					// Sometimes deleted or missing characters get into our list. Let's print some debug info and ignore them.. :(
					if (!charInside)
					{
						Debug.LogWarning("SaveGame: deleted character in trigger zone list (ignoring, but this needs to be fixed!)");
						continue;
					}
					if (charInside.name == null || charInside.name.Length == 0)
					{
						Debug.LogWarning("SaveGame: anonymous character in trigger zone list (ignoring, but this needs to be fixed!)");
						continue;
					}
					writer.WriteElementString("TriggerZoneInsideListChar", charInside.name);
				}
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each mortar zone's countdown state is saved by object name, alongside the global
	/// MortarFireActive flag written in GenGameState.
	/// </summary>
	static void SaveMortarExplosions(XmlWriter writer)
	{
		CMortarExplosion[] mortarExplosions = FindObjectsOfType(typeof(CMortarExplosion)) as CMortarExplosion[];
		writer.WriteStartElement("MortarExplosions");
		foreach (CMortarExplosion mortarExpl in mortarExplosions)
		{
			writer.WriteStartElement("MortarExplosion");
			{
				writer.WriteElementString("MortarZoneName", mortarExpl.name);
				writer.WriteElementString("MortarZoneIsActive", mortarExpl.m_Active ? "true" : "false");
				writer.WriteElementString("MortarZoneKeepDisabled", mortarExpl.m_KeepDisabled ? "true" : "false");
				writer.WriteElementString("MortarZoneTurnsTillExpl", mortarExpl.m_TurnsTillExplodes.ToString());
				writer.WriteElementString("MortarZoneTurnsSinceActive", mortarExpl.m_TurnsSinceActive.ToString());
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

    /// <summary>
    /// Unlike the other sections, this uses Resources.FindObjectsOfTypeAll, which also returns
    /// inactive objects, so LootBoxActive can be false. It can also return objects outside the
    /// scene, such as loaded prefabs.
    /// </summary>
    static void SaveLootBoxes(XmlWriter writer)
    {
        // Find all loot boxes
        CLootBox[] lootBoxes = Resources.FindObjectsOfTypeAll<CLootBox>();
        writer.WriteStartElement("LootBoxes");
        foreach (CLootBox lootBox in lootBoxes)
        {
            writer.WriteStartElement("LootBox");
            {
                writer.WriteElementString("LootBoxName", lootBox.name);
                writer.WriteElementString("LootBoxBelongsToAltGroup", lootBox.m_BelongsToAltGroup.ToString());
                writer.WriteElementString("LootBoxLooted", lootBox.GetLooted() ? "true" : "false");
                writer.WriteElementString("LootBoxActive", lootBox.gameObject.activeSelf ? "true" : "false");
            }
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Records the activeSelf flag of every GameObject whose scene path starts with _Gameplay/,
    /// _Characters/ or Level/. Each object is keyed by that path, so objects outside these roots
    /// are never recorded.
    /// </summary>
    static void SaveOnOffStates(XmlWriter writer)
    {
        writer.WriteStartElement("GameObjectOnOffStates");
        List<GameObject> allObjects = new List<GameObject>();
        // FindObjectsOfTypeAll includes inactive objects, which this method needs so that
        // switched-off objects are recorded as "false".
        allObjects.AddRange(Resources.FindObjectsOfTypeAll<GameObject>());
        foreach (GameObject go in allObjects)
        {
            string scenePath = CTools.GetObjectScenePath(go);
            if (scenePath.StartsWith("_Gameplay/") || scenePath.StartsWith("_Characters/") || scenePath.StartsWith("Level/"))
            {
                writer.WriteStartElement("GameObjectOnOffState");
                writer.WriteElementString("GameObjectPath", CTools.GetObjectScenePath(go));
                writer.WriteElementString("GameObjectOn", go.activeSelf ? "true" : "false");
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
    }
}
