/*
 * Restores a level's state from the autosave XML fetched through CGameServicesAbstraction, and
 * answers small queries about that save: the campaign and level indices, the generated mission
 * type, and whether its scene can be loaded. Load reads the file in one flat forward pass. Leaf
 * elements fill local staging variables, and the end tag of each record element (Character,
 * TriggerZone, LootBox and so on) pushes the staged values into the scene through that type's
 * setter. After the stream ends, the active character, the turn, the camera mode and the HUD are
 * set, and then s_LoadingIsDone becomes true. Every query reopens the save from freshly fetched
 * bytes, so the calls share no reader state.
 */
#region Namespaces

using System.IO;
using System.Xml;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;

#endregion // Namespaces

/// <summary>
/// All members are static. FindObjectsOfType and Instantiate are called unqualified through the
/// MonoBehaviour base.
/// </summary>
public class CLoadGame : MonoBehaviour
{
    /// <summary>
    /// Set true only at the very end of Load(Stream), after every record and the HUD refresh. Being
    /// static, it outlives scene loads and stays true until ResetStaticVars clears it.
    /// </summary>
    public static bool s_LoadingIsDone = false;

    #region public stuff

    /// <summary>
    /// Clears the completion flag, so IsLoadingDone reports false until the next Load that reads a
    /// save finishes.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_LoadingIsDone = false;
    }

    /// <summary>
    /// Returns a MemoryStream over the AUTOSAVE bytes, or null when the download gives null or zero
    /// bytes. Each call fetches the bytes again and builds a new stream at position 0, so every
    /// reader in this class starts at the top of the file.
    /// </summary>
    static Stream OpenSaveFile()
    {
        byte[] bytes = CGameServicesAbstraction.GetDownloadedFile(EFileId.AUTOSAVE);

        // A zero-length download is treated like a missing one, so callers only ever get null or a
        // non-empty stream.
        if (bytes == null || bytes.Length == 0)
        {
            return null;
        }

        Stream stream = new MemoryStream(bytes);

        return stream;
    }

    /// <summary>
    /// Returns false without touching the scene when there is no save data; otherwise it parses and
    /// applies the save and returns true. Parsing exceptions, such as a FormatException from
    /// int.Parse or an XmlException from malformed XML, are not caught here. They reach the caller,
    /// possibly after part of the scene has already been changed.
    /// </summary>
    public static bool Load()
    {
        Stream saveStream = OpenSaveFile();

        if (saveStream == null)
        {
            return false;
        }

        // Load(Stream) runs synchronously, so by the time true is returned s_LoadingIsDone has
        // already been set.
        Load(saveStream);
        return true;
    }

    /// <summary>
    /// Resets the scene to a state with no saved data: found trigger zones are switched off, both
    /// global visibility lists and the conditions are cleared, and then labels and HUD are
    /// refreshed. Unlike Load(Stream), it does not set s_LoadingIsDone.
    /// </summary>
    static void LoadEmpty()
    {
        // FindObjectsOfType returns only active loaded objects, so zones on inactive GameObjects
        // are left as they are.
        CTriggerZone[] trigZones = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
        foreach (CTriggerZone iZone in trigZones)
        {
            iZone.SetActiveState(false);
        }

        CCharacterManager.ClearPlayerGlobalVisList();
        CCharacterManager.ClearOpponentGlobalVisList();
        CConditions.Clear();

        CCharFloatName.RefreshLabels();
        CGUIHUD.RefreshOperatorButtons();
        CGUIHUD.EnableHUDButtons(true);
    }

    /// <summary>
    /// Parses the XML in a single forward pass. Leaf elements are read as text into the locals
    /// below, and a record element's end tag applies what has been staged. So within a record every
    /// field must come before its closing tag. A record uses the values read since the last reset,
    /// and any field it omits keeps its default or whatever an earlier record left behind.
    /// </summary>
    static void Load(Stream inStream)
    {
        // Wall-clock start, used only for the duration logged at the end.
        float l_fTime = Time.realtimeSinceStartup;

        // Every trigger zone starts inactive. Zones named in the save get their state back through
        // ForceSetZone at each TriggerZone end tag, so a zone absent from the save stays off.
        CTriggerZone[] trigZones = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
        foreach (CTriggerZone iZone in trigZones)
        {
            iZone.SetActiveState(false);
        }

        // Both stay -1 unless ActiveCharIdx and CurrentTurn are read, and -1 is then passed on
        // unchanged after the loop.
        int currActiveCharIdx = -1;
        int currTurn = -1;

        // Camera
        Vector3 cameraPos = Vector3.zero;
        Quaternion cameraRot = Quaternion.identity;
        string cameraMode = string.Empty;

        // Characters
        string charName = string.Empty;
        // charAP and charHP start at -1 and reach SetAP and SetHP as is when a Character record
        // lacks them.
        int charAP = -1;
        int charHP = -1;
        Vector3 charPos = Vector3.zero;
        Quaternion charRot = Quaternion.identity;
        string charVisVariant = string.Empty;
        string charVisHeadCover = string.Empty;
        string charVisTexVariant = string.Empty;
        string charSpawnGroup = string.Empty;
        string charCurrCoverEnv = string.Empty;
        bool charIsImpaired = false;
        int charTurnsBeforeSpawn = -1;
        int charTurnsBeforeDies = -1;
        // Collects one name per CharHidingObj element. The names are replayed one by one through
        // SetHiddingGosFromLoad and cleared after each character.
        List<string> charHidingObjs = new List<string>();
        int charAmmoCount = -1;
        bool charWeaponSilenced = false;
        // Five fixed inventory slots, indexed 0 to 4 by the Slot suffix of the element name. A
        // slot is restored only when its count is above 0, so a name without a positive count is
        // ignored.
        string[] charInvItemNames = new string[5];
        int[] charInvItemCounts = new int[5] { 0, 0, 0, 0, 0 };
        string charState = string.Empty;
        string charSpecState = string.Empty;
        string charWeapon = string.Empty;
        string charWeaponGroup = string.Empty;

        // AI Char save vars
        string charAIBehaviourType = string.Empty;
        string charAIBehaviourSpecialType = string.Empty;
        string charAISpecialBehaviourDestination = string.Empty;
        string charScriptedBehavior = string.Empty;
        bool charOblivious = false;
        bool aiIsAwareOfEnemy = false;
        // References to other characters are resolved by name when the element is read, against
        // whatever GetAnyCharForName finds at that point in the file.
        CCharacter aiLastTarget = null;
        int aiLastTurnFired = 0;
        int aiUnderFireCounter = 0;
        CCharacter aiLastAttacker = null;
        int aiLastTurnUnderFire = 0;
        CCharacter aiLastKnifeAttacker = null;
        int aiAttackedByKnifeInTurn = 0;
        int aiPatrolWaitTurnCount = 0;
        bool hasSpawned = false;
        CCharacter aiLastHeardShooter = null;
        bool aiExplosionHeard = false;
        float aiLastExplosionPositionX = 0f;
        float aiLastExplosionPositionY = 0f;
        float aiLastExplosionPositionZ = 0f;

        // General AI Data
        CCharacterManager.ClearPlayerGlobalVisList();
        CCharacterManager.ClearOpponentGlobalVisList();

        // Staging for one GeneralAIData_PlrChar record; both visibility lists were cleared just
        // above, so saved entries replace earlier ones instead of merging. The scalar values are
        // not reset after a record. The SeenByEnemies list is replaced by a new instance rather
        // than cleared, so the list already handed to AddToGlobalVisList is left untouched.
        string strategyActiveChar = string.Empty;
        int strategySeenAtTurn = 0;
        float strategySeenLastKnPosX = 0f;
        float strategySeenLastKnPosY = 0f;
        float strategySeenLastKnPosZ = 0f;
        List<string> strategySeenByEnemies = new List<string>();

        // Same staging for GeneralAIData_OpChar records, which are added to the opponent-side list
        // with the false flag.
        string tacticalActiveChar = string.Empty;
        int tacticalSeenAtTurn = 0;
        float tacticalSeenLastKnPosX = 0f;
        float tacticalSeenLastKnPosY = 0f;
        float tacticalSeenLastKnPosZ = 0f;
        List<string> tacticalSeenByEnemies = new List<string>();

        // KillTrigger
        string killTrZoneName = string.Empty;
        // killTrListChar and killTrListSpawnGroup are reset at each KillTrigger end tag;
        // killTrZoneName is only overwritten by the next record's name.
        List<string> killTrListChar = new List<string>();
        string killTrListSpawnGroup = string.Empty;

        // TriggerZone
        string trZoneName = string.Empty;
        // Only the inside-list is cleared after each TriggerZone; the name, active flag and count
        // keep their last values if a later record omits them.
        bool trZoneIsActive = false;
        int trZoneCharsInside = 0;
        List<string> trZoneInsideListChar = new List<string>();

        // DetectedTrigger
        string detTriggerName = string.Empty;
        // Defaults to true, so the first DetectedTrigger record without an IsActive element
        // restores its trigger as active. The value is not reset between records.
        bool detTriggerIsActive = true;

        // MissionObjectives
        string missionObjName = string.Empty;
        // The objective values stay as strings here; converting them is left to
        // CMissionObjective.RestoreObjFromString.
        string missionObjstate = string.Empty;
        string missiomObjIsActive = string.Empty;

        // MortarExplosion Points
        string mortarZoneName = string.Empty;
        bool mortarZoneIsActive = false;
        bool mortarZoneKeepDisabled = true;
        // 99 is the turns-till-explosion value passed to SetFromSave when the first
        // MortarExplosion record lacks MortarZoneTurnsTillExpl.
        int mortarZoneTurnsTillExploction = 99;
        int mortarZoneTurnsSinceIsActive = 0;

        // AltGroup
        int lootBox_BelongsToAltGroup = -1;
        string lootBox_name = string.Empty;
        bool lootBox_is_Looted = false;
        bool lootBox_is_Active = false;

        // Conditions
        CConditions.Clear();

        // Trigger Event
        string eventTrigger_name = string.Empty;
        bool eventTrigger_heardShooting = false;
        bool eventTrigger_hasBeenTriggered = false;

        Debug.Log("Reading save file");

        // XmlReader over the in-memory stream; the using block ends the pass. Any XmlException
        // raised by malformed XML leaves Load at that point.
        using (XmlReader reader = XmlReader.Create(inStream))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    // For an element, the name is taken and the reader is moved one node on to its
                    // content. For a leaf element that node is the Text node whose Value is the
                    // field. For a record element it is usually indentation whitespace, and the
                    // record name matches no leaf case below, so nothing is staged.
                    case XmlNodeType.Element:
                        {
                            string elementName = reader.Name;

                            reader.Read();

                            // Prefix routing comes first. Any name containing Stat_ anywhere goes
                            // to CStats, and any containing Cond_ goes to CConditions, so such
                            // names never reach the switch below. The condition value is trimmed;
                            // the stat value is passed exactly as read.
                            if (elementName.Contains("Stat_"))
                            {
                                RestoreSavedStat(elementName, reader.Value);
                            }
                            else if (elementName.Contains("Cond_"))
                            {
                                RestoreSavedCondition(elementName, reader.Value.Trim());
                            }
                            else
                            {
                                switch (elementName)
                                {
                                    #region cases for each xml tag read

                                    // int.Parse uses the current culture and throws on empty or
                                    // non-numeric text, which aborts the whole load.
                                    case "ActiveCharIdx":
                                        currActiveCharIdx = int.Parse(reader.Value);
                                        break;
                                    case "CurrentTurn":
                                        currTurn = int.Parse(reader.Value);
                                        break;
                                    // Applied at once while reading instead of being staged for a
                                    // record end tag.
                                    case "TutorialStage":
                                        {
                                            int currTutStage = int.Parse(reader.Value);
                                            CTutorial.SetCurrTutorialStage(currTutStage);
                                            break;
                                        }
                                    case "CameraPosX":
                                        // Decimal commas are turned into points before an
                                        // invariant-culture parse, so a value written as 1,25 on a
                                        // comma-decimal system reads as 1.25. Every float field in
                                        // this method goes through the same conversion.
                                        cameraPos.x = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CameraPosY":
                                        cameraPos.y = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CameraPosZ":
                                        cameraPos.z = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharTurnsBeforeDeath":
                                        charTurnsBeforeDies = int.Parse(reader.Value);
                                        break;
                                    // The four quaternion components are stored directly as read,
                                    // with no normalisation.
                                    case "CameraRotX":
                                        cameraRot.x = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CameraRotY":
                                        cameraRot.y = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CameraRotZ":
                                        cameraRot.z = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CameraRotW":
                                        cameraRot.w = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    // After the loop only the exact text INDOOR is tested;
                                    // anything else, including a missing element, selects OUTDOOR.
                                    case "CameraMode":
                                        cameraMode = reader.Value;
                                        break;

                                    // Character Infos
                                    case "CharWeapon":
                                        charWeapon = reader.Value;
                                        break;
                                    case "CharWeaponGroup":
                                        charWeaponGroup = reader.Value;
                                        break;

                                    // bool.Parse accepts true or false in any letter case and
                                    // throws on any other text. The == "true" comparisons used for
                                    // other flags instead treat every other text as false,
                                    // including True. Mortar fire is switched as soon as this
                                    // element is read.
                                    case "MortarFireActive":
                                        CMortarExplosion.EnableMortarFire(bool.Parse(reader.Value), false);
                                        break;

                                    // Mortar values are applied at the MortarExplosion end tag and
                                    // are not reset afterwards, so a record missing a field reuses
                                    // the previous record's value.
                                    case "MortarZoneName":
                                        mortarZoneName = reader.Value;
                                        break;
                                    case "MortarZoneIsActive":
                                        mortarZoneIsActive = reader.Value == "true";
                                        break;
                                    case "MortarZoneKeepDisabled":
                                        mortarZoneKeepDisabled = reader.Value == "true";
                                        break;
                                    case "MortarZoneTurnsTillExpl":
                                        mortarZoneTurnsTillExploction = int.Parse(reader.Value);
                                        break;
                                    case "MortarZoneTurnsSinceActive":
                                        mortarZoneTurnsSinceIsActive = int.Parse(reader.Value);
                                        break;
                                    // Loot box values are applied at the LootBox end tag and, like
                                    // the mortar values, are not reset between records.
                                    case "LootBoxName":
                                        lootBox_name = reader.Value;
                                        break;
                                    case "LootBoxLooted":
                                        lootBox_is_Looted = (reader.Value == "true");
                                        break;
                                    case "LootBoxActive":
                                        lootBox_is_Active = (reader.Value == "true");
                                        break;
                                    case "LootBoxBelongsToAltGroup":
                                        lootBox_BelongsToAltGroup = int.Parse(reader.Value);
                                        break;
                                    // Event trigger values are applied at the EventTrigger end tag
                                    // without being reset.
                                    case "EventTriggerName":
                                        eventTrigger_name = reader.Value;
                                        break;
                                    case "EventTriggerHeardShooting":
                                        eventTrigger_heardShooting = (reader.Value == "true");
                                        break;
                                    case "EventTriggerHasBeenTriggered":
                                        eventTrigger_hasBeenTriggered =  (reader.Value == "true");
                                        break;
                                    // PlrChar fields feed the player-side global visibility list
                                    // (flag true at the end tag); the OpChar fields below feed the
                                    // opponent side.
                                    case "GeneralAIData_PlrChar":
                                        strategyActiveChar = reader.Value;
                                        break;
                                    case "GeneralAIData_PlrChar_LastTurnSeen":
                                        strategySeenAtTurn = int.Parse(reader.Value);
                                        break;
                                    case "GeneralAIData_PlrChar_LastKnownPositionX":
                                        strategySeenLastKnPosX = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "GeneralAIData_PlrChar_LastKnownPositionY":
                                        strategySeenLastKnPosY = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "GeneralAIData_PlrChar_LastKnownPositionZ":
                                        strategySeenLastKnPosZ = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    // Repeated element; each occurrence appends one enemy name to
                                    // the current record's list.
                                    case "GeneralAIData_PlrChar_SeenByEnemies":
                                        strategySeenByEnemies.Add(reader.Value);
                                        break;

                                    case "GeneralAIData_OpChar":
                                        tacticalActiveChar = reader.Value;
                                        break;
                                    case "GeneralAIData_OpChar_LastTurnSeen":
                                        tacticalSeenAtTurn = int.Parse(reader.Value);
                                        break;
                                    case "GeneralAIData_OpChar_LastKnownPositionX":
                                        tacticalSeenLastKnPosX = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "GeneralAIData_OpChar_LastKnownPositionY":
                                        tacticalSeenLastKnPosY = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "GeneralAIData_OpChar_LastKnownPositionZ":
                                        tacticalSeenLastKnPosZ = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "GeneralAIData_OpChar_SeenByEnemies":
                                        tacticalSeenByEnemies.Add(reader.Value);
                                        break;

                                    // The name selects the scene object _Characters/<name> when
                                    // the Character end tag is reached.
                                    case "CharName":
                                        charName = reader.Value;
                                        break;
                                    case "CharAP":
                                        charAP = int.Parse(reader.Value);
                                        break;
                                    case "CharHP":
                                        charHP = int.Parse(reader.Value);
                                        break;
                                    case "CharPosX":
                                        charPos.x = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharPosY":
                                        charPos.y = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharPosZ":
                                        charPos.z = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharRotX":
                                        charRot.x = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharRotY":
                                        charRot.y = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharRotZ":
                                        charRot.z = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharRotW":
                                        charRot.w = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharVisVariant":
                                        charVisVariant = reader.Value;
                                        break;
                                    case "CharVisHeadCover":
                                        charVisHeadCover = reader.Value;
                                        break;
                                    case "CharVisTextureVariant":
                                        charVisTexVariant = reader.Value;
                                        break;
                                    // Stored raw; the Character end tag filters out empty or
                                    // whitespace-like values before assigning it.
                                    case "SpawnGroup":
                                        charSpawnGroup = reader.Value;
                                        break;

                                    case "CharCurrCoverEnv":
                                        charCurrCoverEnv = reader.Value;
                                        break;
                                    // Compared against lowercase true only, so True, 1 or
                                    // whitespace all count as false.
                                    case "CharImpaired":
                                        charIsImpaired = reader.Value == "true";
                                        break;
                                    case "CharTurnsBeforeSpawn":
                                        charTurnsBeforeSpawn = int.Parse(reader.Value);
                                        break;
                                    // Repeated element; each occurrence adds one hiding object
                                    // name for the current character.
                                    case "CharHidingObj":
                                        charHidingObjs.Add(reader.Value);
                                        break;
                                    case "CharAmmoCount":
                                        charAmmoCount = int.Parse(reader.Value);
                                        break;
                                    case "CharWeaponSilenced":
                                        charWeaponSilenced = reader.Value == "true";
                                        break;
                                    // Slot names pair with the CharInvItemCountSlot elements of
                                    // the same index.
                                    case "CharInvItemNameSlot0":
                                        charInvItemNames[0] = reader.Value;
                                        break;
                                    case "CharInvItemNameSlot1":
                                        charInvItemNames[1] = reader.Value;
                                        break;
                                    case "CharInvItemNameSlot2":
                                        charInvItemNames[2] = reader.Value;
                                        break;
                                    case "CharInvItemNameSlot3":
                                        charInvItemNames[3] = reader.Value;
                                        break;
                                    case "CharInvItemNameSlot4":
                                        charInvItemNames[4] = reader.Value;
                                        break;
                                    case "CharInvItemCountSlot0":
                                        charInvItemCounts[0] = int.Parse(reader.Value);
                                        break;
                                    case "CharInvItemCountSlot1":
                                        charInvItemCounts[1] = int.Parse(reader.Value);
                                        break;
                                    case "CharInvItemCountSlot2":
                                        charInvItemCounts[2] = int.Parse(reader.Value);
                                        break;
                                    case "CharInvItemCountSlot3":
                                        charInvItemCounts[3] = int.Parse(reader.Value);
                                        break;
                                    case "CharInvItemCountSlot4":
                                        charInvItemCounts[4] = int.Parse(reader.Value);
                                        break;
                                    // The state text is matched only against DEAD, SLEEPING and
                                    // INCAPACITATED at the end tag. Any other value forces no
                                    // state.
                                    case "CharState":
                                        charState = reader.Value;
                                        break;
                                    case "CharSpecState":
                                        charSpecState = reader.Value;
                                        break;

                                    // AI Char Data
                                    case "CharAIBehaviourType":
                                        // AI values are applied at the end tag only for characters
                                        // whose CharState is not DEAD.
                                        charAIBehaviourType = reader.Value;
                                        break;
                                    case "CharAIBehaviourSpecialType":
                                        charAIBehaviourSpecialType = reader.Value;
                                        break;
                                    case "CharASpecialBehaviourDestination":
                                        charAISpecialBehaviourDestination = reader.Value;
                                        break;
                                    case "CharScriptedBehavior":
                                        charScriptedBehavior = reader.Value;
                                        break;
                                    case "CharIsOblivious":
                                        charOblivious = reader.Value == "true";
                                        break;
                                    case "CharIsAwareOfEnemy":
                                        aiIsAwareOfEnemy = reader.Value == "true";
                                        break;
                                    // Resolved to a CCharacter immediately; the stored result is
                                    // whatever GetAnyCharForName returns for that name.
                                    case "CharLastTarget":
                                        aiLastTarget = CCharacterManager.GetAnyCharForName(reader.Value);
                                        break;
                                    case "CharLastTurnFired":
                                        aiLastTurnFired = int.Parse(reader.Value);
                                        break;
                                    case "CharUnderFireCounter":
                                        aiUnderFireCounter = int.Parse(reader.Value);
                                        break;
                                    case "CharLastAttacker":
                                        aiLastAttacker = CCharacterManager.GetAnyCharForName(reader.Value);
                                        break;
                                    case "CharLastTurnUnderFire":
                                        aiLastTurnUnderFire = int.Parse(reader.Value);
                                        break;
                                    case "CharLastKnifeAttacker":
                                        aiLastKnifeAttacker = CCharacterManager.GetAnyCharForName(reader.Value);
                                        break;
                                    case "CharAttackedByKnifeInTurn":
                                        aiAttackedByKnifeInTurn = int.Parse(reader.Value);
                                        break;
                                    case "CharPatrolWaitTurnCount":
                                        aiPatrolWaitTurnCount = int.Parse(reader.Value);
                                        break;
                                    case "CharHasSpawned":
                                        hasSpawned = reader.Value == "true";
                                        break;
                                    case "CharLastHeardShooter":
                                        aiLastHeardShooter = CCharacterManager.GetAnyCharForName(reader.Value);
                                        break;
                                    case "CharExplosionHeard":
                                        aiExplosionHeard = reader.Value == "true";
                                        break;
                                    case "CharLastExplosionPositionX":
                                        aiLastExplosionPositionX = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharLastExplosionPositionY":
                                        aiLastExplosionPositionY = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    case "CharLastExplosionPositionZ":
                                        aiLastExplosionPositionZ = float.Parse(reader.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                                        break;
                                    // KillTrigListChar repeats, one character name per element,
                                    // all collected for the current KillTrigger.
                                    case "KillTrigName":
                                        killTrZoneName = reader.Value;
                                        break;
                                    case "KillTrigListChar":
                                        killTrListChar.Add(reader.Value);
                                        break;
                                    case "KillTrigSpawnGroup":
                                        killTrListSpawnGroup = reader.Value;
                                        break;
                                    case "TriggerZoneName":
                                        trZoneName = reader.Value;
                                        break;
                                    case "TriggerZoneIsActive":
                                        trZoneIsActive = reader.Value == "true";
                                        break;
                                    // The inside count is passed separately from the name list,
                                    // and the two are not cross-checked here.
                                    case "TriggerZoneCharsInside":
                                        trZoneCharsInside = int.Parse(reader.Value);
                                        break;
                                    case "TriggerZoneInsideListChar":
                                        trZoneInsideListChar.Add(reader.Value);
                                        break;
                                    case "DetectedTriggerName":
                                        detTriggerName = reader.Value;
                                        break;
                                    case "DetectedTriggerIsActive":
                                        detTriggerIsActive = (reader.Value == "true");
                                        break;
                                    // Objective fields are handed over together at the Objective
                                    // end tag and are not reset between objectives.
                                    case "ObjectiveName":
                                        missionObjName = reader.Value;
                                        break;
                                    case "ObjectiveState":
                                        missionObjstate = reader.Value;
                                        break;
                                    case "ObjectiveIsActive":
                                        missiomObjIsActive = reader.Value;
                                        break;
                                    #endregion Cases for each xml element
                                    // Unknown element names are ignored. This includes record
                                    // container names such as Character, whose next node is
                                    // whitespace.
                                    default:
                                        break;
                                }
                            }
                            break;
                        }
                    // End tags of record elements apply the values staged since the record began;
                    // leaf end tags fall to the default case.
                    case XmlNodeType.EndElement:

                        switch (reader.Name)
                        {
                            #region Cases for each class end element of xml

                            // Looks up the character by name and adds one entry to the player-side
                            // global visibility list, with the last-seen turn, position and
                            // observer list. A new list is then created, so this record's list
                            // object is not reused by the next record.
                            case "GeneralAIData_PlrChar":
                                {
                                    CCharacter plrChar = CCharacterManager.GetAnyCharForName(strategyActiveChar);
                                    CCharacterManager.AddToGlobalVisList(true, plrChar, strategySeenAtTurn, new Vector3(strategySeenLastKnPosX, strategySeenLastKnPosY, strategySeenLastKnPosZ), strategySeenByEnemies);
                                    strategySeenByEnemies = new List<string>();
                                }
                                break;
                            case "GeneralAIData_OpChar":
                                {
                                    CCharacter opChar = CCharacterManager.GetAnyCharForName(tacticalActiveChar);
                                    CCharacterManager.AddToGlobalVisList(false, opChar, tacticalSeenAtTurn, new Vector3(tacticalSeenLastKnPosX, tacticalSeenLastKnPosY, tacticalSeenLastKnPosZ), tacticalSeenByEnemies);
                                    tacticalSeenByEnemies = new List<string>();
                                }
                                break;
                            // Applies the zone's activity, inside count and character list. The
                            // same list instance is then cleared and reused for the next
                            // TriggerZone.
                            case "TriggerZone":
                                CTriggerZone.ForceSetZone(trZoneName, trZoneIsActive, trZoneCharsInside, trZoneInsideListChar);
                                trZoneInsideListChar.Clear();
                                break;
                            case "DetectedTrigger":
                                CDetectedTrigger.ForceSetTrigg(detTriggerName, detTriggerIsActive);
                                break;
                            // Resets the character list and spawn group so the next KillTrigger
                            // starts empty.
                            case "KillTrigger":
                                CKillTrigger.ForceStoreListChars(killTrZoneName, killTrListChar, killTrListSpawnGroup);
                                killTrListChar.Clear();
                                killTrListSpawnGroup = string.Empty;
                                break;
                            case "Objective":
                                CMissionObjective.RestoreObjFromString(missionObjName, missionObjstate, missiomObjIsActive);
                                break;
                            case "MortarExplosion":
                                CMortarExplosion.SetFromSave(mortarZoneName, mortarZoneIsActive, mortarZoneKeepDisabled, mortarZoneTurnsTillExploction, mortarZoneTurnsSinceIsActive);
                                break;
                            case "LootBox":
                                CLootBox.SetFromSave(lootBox_name, lootBox_is_Active, lootBox_is_Looted, lootBox_BelongsToAltGroup);
                                break;
                            case "EventTrigger":
                                CEventTrigger.SetFromSave(eventTrigger_name, eventTrigger_hasBeenTriggered, eventTrigger_heardShooting);
                                break;
                            // Finds or creates the character and applies visuals first, because
                            // RefreshCharacterVisual returns the GameObject that every later
                            // component lookup uses. After that come the transform, cover, state,
                            // inventory and weapon, and finally, unless the character is DEAD, its
                            // AI memory.
                            case "Character":
                                {
                                    // A slash path makes GameObject.Find look for an object named
                                    // charName directly under a root named _Characters, and Find
                                    // returns only active objects.
                                    GameObject currCharGo = GameObject.Find("_Characters/" + charName);

                                    if (!currCharGo)
                                    {
                                        // A character missing from the scene is created from the
                                        // TerroristAfricanSet prefab at the origin and then
                                        // positioned from the save below. It is not renamed or
                                        // parented here.
                                        currCharGo = Instantiate(Resources.Load("Prefabs/Characters/TerroristAfricanSet"), Vector3.zero, Quaternion.identity) as GameObject;
                                    }

                                    CCharVisAdjust charVisAdjust = currCharGo.GetComponent<CCharVisAdjust>();
                                    charVisAdjust.SetCharVariant(charVisVariant);
                                    charVisAdjust.SetHeadCover(charVisHeadCover);
                                    charVisAdjust.SetTextureVariant(charVisTexVariant);
                                    // Reassigned because RefreshCharacterVisual returns a
                                    // GameObject. All components below are fetched from that
                                    // returned object, which is why charVisAdjust is fetched
                                    // again.
                                    currCharGo = charVisAdjust.RefreshCharacterVisual();

                                    NavMeshAgent charNavMeshAgent = currCharGo.GetComponent<NavMeshAgent>();
                                    // The NavMeshAgent is switched off before the transform is set
                                    // and is not switched back on in this method.
                                    charNavMeshAgent.enabled = false;

                                    // Get Char Data Comp and stote all data
                                    CCharData currCharData = currCharGo.GetComponent<CCharData>();
                                    CCharAI cCharAI = currCharGo.GetComponent<CCharAI>();
                                    charVisAdjust = currCharGo.GetComponent<CCharVisAdjust>();

                                    // Position and rotation come straight from the save and
                                    // default to the origin and identity when the record omits
                                    // them.
                                    currCharGo.transform.position = charPos;
                                    currCharGo.transform.rotation = charRot;

                                    // Keeps the character's existing spawn group when the value is
                                    // empty, equals the exact newline-plus-six-spaces string, or
                                    // contains two consecutive spaces. These are the forms
                                    // indentation whitespace takes when the element held no text.
                                    if (!string.IsNullOrEmpty(charSpawnGroup) && (charSpawnGroup != "\r\n      ") && !charSpawnGroup.Contains("  "))
                                    {
                                        currCharGo.GetComponent<CCharacter>().m_SpawnGroupName = charSpawnGroup;
                                    }

                                    // Impairment, AP and HP are written without range checks; -1
                                    // reaches SetAP and SetHP when the record lacks CharAP or
                                    // CharHP.
                                    currCharGo.GetComponent<CCharMovement>().SetIsCharImpaired(charIsImpaired);
                                    currCharData.SetAP(charAP);
                                    currCharData.SetHP(charHP);

                                    CCoverEnvelope currCovEnv = null;
                                    // Each saved hiding object name is handed to the character one
                                    // at a time, in save order.
                                    for (int i = 0; i < charHidingObjs.Count; i++)
                                    {
                                        currCharGo.GetComponent<CCharacter>().SetHiddingGosFromLoad(charHidingObjs[i]);
                                    }

                                    // The literal none means no cover. Any other name is searched
                                    // among the scene's CCoverEnvelope objects. If no match is
                                    // found, the character gets a null cover envelope, just as
                                    // with none, and nothing is occupied.
                                    if (charCurrCoverEnv != "none")
                                    {
                                        currCovEnv = GetCCoverEnv(charCurrCoverEnv);
                                        if (currCovEnv)
                                        {
                                            currCovEnv.OccupyByCharacter(currCharGo.GetComponent<CCharacter>());
                                        }
                                    }
                                    // SetHasSpawned runs before the state block below, whose
                                    // SLEEPING case also depends on hasSpawned.
                                    currCharGo.GetComponent<CCharacter>().SetHasSpawned(hasSpawned);

                                    // Only positive counts are applied; 0 or the reset value -1
                                    // leaves the character's own turns-to-spawn untouched.
                                    if (charTurnsBeforeSpawn > 0)
                                    {
                                        currCharGo.GetComponent<CCharacter>().SetTurnsToSpawn(charTurnsBeforeSpawn);
                                    }

                                    // Set even when currCovEnv is null, so a character saved
                                    // outside cover gets a null cover envelope.
                                    currCharGo.GetComponent<CCharMovement>().SetCurrCoverEnv(currCovEnv);
                                    currCharData.SetTurnsBeforeDies(charTurnsBeforeDies);

                                    // SLEEPING is forced only while the character has not spawned
                                    // yet, so a spawned character saved as SLEEPING gets no forced
                                    // state.
                                    if (charState == "DEAD")
                                    {
                                        currCharGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.DEAD);
                                    }
                                    else if (charState == "SLEEPING" && !hasSpawned)
                                    {
                                        currCharGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.SLEEPING);
                                    }
                                    else if (charState == "INCAPACITATED")
                                    {
                                        currCharGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.INCAPACITATED);
                                    }


                                    // Unlike the main state, the special state is always set.
                                    // Anything other than EXTRA_COVER or OVERWATCH, including an
                                    // empty value, becomes NONE.
                                    if (charSpecState == "EXTRA_COVER")
                                    {
                                        currCharGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.EXTRA_COVER);
                                    }
                                    else if (charSpecState == "OVERWATCH")
                                    {
                                        currCharGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.OVERWATCH);
                                    }
                                    else
                                    {
                                        currCharGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.NONE);
                                    }

                                    //=== Restore Inventory and weapon ====//

                                    CCharInventory charInventory = currCharGo.GetComponent<CCharInventory>();
                                    // Slot i gets name i and count i. For example, counts
                                    // {2,0,0,1,0} store items in slots 0 and 3 only. Slots with no
                                    // positive count are skipped, so anything the object already
                                    // holds there is not removed by this loop.
                                    for (int invSlotCount = 0; invSlotCount < 5; invSlotCount++)
                                    {
                                        if (charInvItemCounts[invSlotCount] > 0)
                                        {
                                            charInventory.ForceStoreItem(invSlotCount, charInvItemNames[invSlotCount], charInvItemCounts[invSlotCount]);
                                        }
                                    }

                                    // Weapon name and group are stored on the data component
                                    // before EquipStoredWeapon runs. The ammo count and silencer
                                    // are applied only after the equip call.
                                    currCharData.SetWeapon(charWeapon);
                                    currCharData.SetWeaponGroup(charWeaponGroup);
                                    currCharGo.GetComponent<CCharWeaponManager>().EquipStoredWeapon();
                                    currCharGo.GetComponent<CCharWeaponManager>().SetAmmoCount(charAmmoCount);
                                    currCharGo.GetComponent<CCharWeaponManager>().AttachSilencer(charWeaponSilenced);


                                    // Dead characters keep their AI memory as it was; none of the
                                    // staged AI values are written.
                                    if (charState != "DEAD")
                                    {
                                        cCharAI.Set_AIBehaviorType(charAIBehaviourType);
                                        cCharAI.Set_AIBehaviourSpecialType(charAIBehaviourSpecialType);
                                        cCharAI.Set_SpecialBehaviourDestination(charAISpecialBehaviourDestination);
                                        cCharAI.Set_SpecialScript(charScriptedBehavior);
                                        // m_Oblivious is written directly as a field, while the
                                        // other AI values go through setters.
                                        cCharAI.m_Oblivious = charOblivious;
                                        cCharAI.Set_IsAwareOfEnemy(aiIsAwareOfEnemy);
                                        cCharAI.Set_LastTarget(aiLastTarget);
                                        cCharAI.Set_m_LastTurnFired(aiLastTurnFired);

                                        cCharAI.Set_UnderFireCounter(aiUnderFireCounter);
                                        cCharAI.Set_LastAttacker(aiLastAttacker);
                                        cCharAI.Set_LastTurnUnderFire(aiLastTurnUnderFire);

                                        cCharAI.Set_LastKnifeAttacker(aiLastKnifeAttacker);
                                        cCharAI.Set_AttackedByKnifeInTurn(aiAttackedByKnifeInTurn);
                                        
                                        cCharAI.Set_LastHeardShooter(aiLastHeardShooter);
                                        cCharAI.Set_ExplosionHeard(aiExplosionHeard);
                                        // The explosion position is rebuilt from its three
                                        // separately saved components.
                                        cCharAI.Set_LastExplosionPosition(new Vector3(aiLastExplosionPositionX, aiLastExplosionPositionY, aiLastExplosionPositionZ));

                                        cCharAI.Set_PatrolWaitTurnCount(aiPatrolWaitTurnCount);
                                    }

                                    // Reset temporary variables
                                    charAP = -1;
                                    charHP = -1;
                                    charName = string.Empty;
                                    charIsImpaired = false;
                                    charPos = Vector3.zero;
                                    charRot = Quaternion.identity;
                                    charCurrCoverEnv = string.Empty;
                                    charWeaponSilenced = false;
                                    charAIBehaviourType = string.Empty;
                                    charAIBehaviourSpecialType = string.Empty;
                                    charAISpecialBehaviourDestination = string.Empty;
                                    charScriptedBehavior = string.Empty;
                                    charTurnsBeforeSpawn = -1;
                                    aiIsAwareOfEnemy = false;
                                    aiLastTarget = null;
                                    aiLastTurnFired = 0;
                                    aiLastHeardShooter = null;
                                    aiExplosionHeard = false;
                                    aiLastExplosionPositionX = 0f;
                                    aiLastExplosionPositionY = 0f;
                                    aiLastExplosionPositionZ = 0f;
                                    charVisVariant = string.Empty;
                                    charVisHeadCover = string.Empty;
                                    charHidingObjs.Clear();
                                    charVisTexVariant = string.Empty;
                                    hasSpawned = false;
                                    aiUnderFireCounter = 0;
                                    aiLastTurnUnderFire = 0;
                                    aiLastAttacker = null;
                                    aiAttackedByKnifeInTurn = 0;
                                    aiLastKnifeAttacker = null;
                                    aiPatrolWaitTurnCount = 0;
                                    charSpawnGroup = string.Empty;
                                    // Inventory staging is emptied so the next Character record
                                    // starts with no slots. charOblivious, charState,
                                    // charSpecState, charWeapon, charWeaponGroup, charAmmoCount
                                    // and charTurnsBeforeDies are not reset here, so they carry
                                    // over to a following record that omits them.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        charInvItemNames[i] = string.Empty;
                                        charInvItemCounts[i] = 0;
                                    }
                                }
                                break;
                            default:
                                break;
                            #endregion Cases for each xml element end tag
                        }
                        break;
                }
            }
        } // file is read and xml data extracted

        // Set Curr Active Char
        CCharacterManager.SetActiveChar(currActiveCharIdx);
        // Runs once, after all records are applied, and only for the active character. The result
        // of GetCharForIdx is dereferenced directly, so the saved index has to resolve to a
        // character.
        CCharacterManager.GetCharForIdx(currActiveCharIdx).ReHideHiddenByMe();

        // Set Current Turn
        CTurnManager.SetCurrentTurn(currTurn);

        // The camera mode is the only camera value applied after the loop; any text other than
        // INDOOR gives OUTDOOR.
        if (cameraMode == "INDOOR")
        {
            CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
        }
        else
        {
            CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.OUTDOOR);
        }

        // Labels and HUD refresh only after every record has been applied, and the completion flag
        // is set last.
        CCharFloatName.RefreshLabels();        
        CGUIHUD.RefreshOperatorButtons();
        CGUIHUD.EnableHUDButtons(true);
        s_LoadingIsDone = true;

        // Logs the elapsed real time to three decimals, for example 0.412s.
        Debug.Log(" *** LOADING DONE in " + (Time.realtimeSinceStartup - l_fTime).ToString("F3") + "s **** ");
    }

    /// <summary>
    /// Linear search over every active CCoverEnvelope in the scene, returning the first whose
    /// GameObject name equals envName exactly, or null. It runs once per Character record that
    /// names a cover.
    /// </summary>
    static CCoverEnvelope GetCCoverEnv(string envName)
    {
        CCoverEnvelope[] coverEnvs = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
        foreach (CCoverEnvelope currCE in coverEnvs)
        {
            if (currCE.name == envName)
            {
                return currCE;
            }
        }

        return null;
    }

    /// <summary>
    /// Scans the save for CurrentCamp and CurrentLvl, then asks Unity whether the scene named from
    /// them can be loaded. Returns false when there is no save, when reading or parsing throws (the
    /// error is logged), or when that scene cannot be loaded.
    /// </summary>
    public static bool IsSavedGameValid()
    {
        Stream saveStream = OpenSaveFile();

        if (saveStream == null)
        {
            return false;
        }

        int currCampaign = -1;
        int currMissLvl = -1;

        // Unlike Load, parsing here is wrapped, so a corrupt save reports invalid instead of
        // throwing.
        try
        {
            using (XmlReader reader = XmlReader.Create(saveStream))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                string elementName = reader.Name;

                                reader.Read(); 

                                // Only these two elements are read and every other element is
                                // passed over; a later occurrence overwrites an earlier one.
                                switch (elementName)
                                {
                                    case "CurrentCamp":
                                        currCampaign = int.Parse(reader.Value);
                                        break;
                                    case "CurrentLvl":
                                        currMissLvl = int.Parse(reader.Value);
                                        break;
                                }
                                break;
                            }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("error reading save file: " + e);
            return false;
        }        
  

        // The scene name is Scene_<campaign>_<level> plus the suffix from
        // CTools.DefaultSceneSuffix, so campaign 2 and level 5 give Scene_2_5 followed by that
        // suffix. If an element was absent, -1 is used, as in Scene_-1_5.
        if (!Application.CanStreamedLevelBeLoaded("Scene_" + currCampaign.ToString() + "_" + currMissLvl.ToString() + CTools.DefaultSceneSuffix()))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the same two indices as IsSavedGameValid but does not check the scene. Both outputs
    /// are -1 when there is no save or the element is absent. There is no try/catch, so malformed
    /// XML or a non-numeric index throws to the caller.
    /// </summary>
    public static void GetSavedGameLvlInfo(out int campIdx, out int lvlIdx)
    {
        campIdx = -1;
        lvlIdx = -1;

        Stream saveStream = OpenSaveFile();

        if (saveStream == null)
        {
            return;
        }

        using (XmlReader reader = XmlReader.Create(saveStream))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            string elementName = reader.Name;

                            reader.Read();

                            switch (elementName)
                            {
                                case "CurrentCamp":
                                    campIdx = int.Parse(reader.Value);
                                    break;
                                case "CurrentLvl":
                                    lvlIdx = int.Parse(reader.Value);
                                    break;
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Reports the generated mission type stored in the save. Returns true only if a
    /// GeneratedMissionType element holds one of the four names below; otherwise missionDefType
    /// stays RANDOM and false is returned.
    /// </summary>
    public static bool GetSavedGameGenMissionDef(out EGeneratedMissionType missionDefType, string saveGameName = "")
    {
        missionDefType = EGeneratedMissionType.RANDOM;

        bool retVal = false;

        Stream saveStream = OpenSaveFile();

        if (saveStream == null)
        {
            return retVal;
        }

        using (XmlReader reader = XmlReader.Create(saveStream))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            string elementName = reader.Name;

                            reader.Read();

                            switch (elementName)
                            {
                                case "GeneratedMissionType":
                                    {
                                        string currDef = reader.Value;

                                        // The match is exact and case-sensitive. An unrecognised
                                        // later value does not undo an earlier recognised one,
                                        // while a later recognised value replaces it.
                                        switch (currDef)
                                        {
                                            case "SEARCH_AND_DESTROY":
                                                retVal = true;
                                                missionDefType = EGeneratedMissionType.SEARCH_AND_DESTROY;
                                                break;
                                            case "HOLD_POSITION":
                                                retVal = true;
                                                missionDefType = EGeneratedMissionType.HOLD_POSITION;
                                                break;
                                            case "ESCAPE_AND_EVASION":
                                                retVal = true;
                                                missionDefType = EGeneratedMissionType.ESCAPE_AND_EVASION;
                                                break;
                                            case "MOVE_THROUGH":
                                                retVal = true;
                                                missionDefType = EGeneratedMissionType.MOVE_THROUGH;
                                                break;
                                        }

                                    }
                                    break;
                            }
                            break;
                        }
                }
            }
        }
        // No try/catch is used, so malformed XML throws to the caller instead of returning false.
        return retVal;
    }


    /// <summary>
    /// Forwards the full element name, prefix included, with the untrimmed text; mapping the name
    /// to a stat is left to CStats.
    /// </summary>
    private static void RestoreSavedStat(string elementName, string elementValue)
    {
        CStats.RestoreStatFromString(elementName, elementValue);
    }

    /// <summary>
    /// The value arrives already trimmed by the caller.
    /// </summary>
    private static void RestoreSavedCondition(string elementName, string elementValue)
    {
        CConditions.RestoreCondFromString(elementName, elementValue);
    }


    #endregion public stuff

    /// <summary>
    /// Reports s_LoadingIsDone. It turns true only at the end of a Load that read a save, never
    /// from LoadEmpty or a Load that found no data.
    /// </summary>
    public static bool IsLoadingDone() { return s_LoadingIsDone; }
}
