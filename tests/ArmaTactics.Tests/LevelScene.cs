using System;
using System.Collections.Generic;
using UnityEngine;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// A small level scene as the game's level scenes hold it: the general manager with the level's managers, the
    /// music, the control hints, and the characters under "_Characters" (assembled as CCharacterCreator does). The
    /// rest (camera, HUD, weapons, effects) the game loads itself from the plain prefabs in Resources.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>A playable level's name (Scene_CAMPAIGN_LEVEL), not one of the game's own levels.</summary>
        public const string c_Name = "Scene_9_1";

        /// <summary>Loads the level and runs the loop until the first operator is the active one, in the player's turn.</summary>
        public static void Load(Action<GameObject> addCharacters)
        {
            GameRuntime.Begin();
            CLevelInit.ResetAllStaticVars();
            EngineHost.RegisterScene(c_Name, () => Build(addCharacters));
            EngineHost.LoadScene(c_Name);
            CGameSounds.EnableSounds(false); // the player's option: no sound is shipped
            RunUntil(() => CLevelInit.storedDataRestored && Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<CCharAI>(), ai => ai.GetSenses() != null));

            // What the end of the mission intro does: the level runs, the player's turn.
            CLevelInit.SetLevelReadyToRun(true);
            CLevelInit.SetTimePlayerGotControls(Time.time);
            CTurnManager.EnableTurnMode(true);
            RunUntil(() => CCharacterManager.GetActiveCharIdx() != -1);
            EngineHost.Step(30); // the activation's camera move and walk range

        }

        /// <summary>Runs the loop until the condition holds (at most a minute of game time).</summary>
        public static void RunUntil(Func<bool> condition)
        {
            for (int frame = 0; frame < 1800 && !condition(); frame++)
                EngineHost.Step();
            if (!condition())
                throw new TimeoutException("the level did not get there in a minute of game time");
        }

        private static void Build(Action<GameObject> addCharacters)
        {
            GameObject manager = Inactive("_GeneralManager");
            // The level init's Start plays the mission intro (fades, datapad, mission text, armory) on GUI
            // that is not shipped: Load does what the intro's end does instead.
            manager.AddComponent<CLevelInit>().enabled = false;
            manager.AddComponent<CCharacterManager>();
            manager.AddComponent<CTurnManager>();
            manager.AddComponent<CComputerBrain>();
            manager.AddComponent<CCameraManager>();
            manager.AddComponent<CInput>();
            manager.AddComponent<CControls>();
            manager.AddComponent<CCharDestGhost>();

            GameObject music = Inactive("_Music");
            GameObject track = Child(music, "Track");
            track.AddComponent<AudioSource>();
            CMusic jukebox = music.AddComponent<CMusic>();
            jukebox.m_AmbientTracks = new List<GameObject> { track };
            jukebox.m_ActionTracks = new List<GameObject> { track };
            jukebox.m_MissionFailedTrack = jukebox.m_MissionSuccessTrack = track;

            GameObject hints = Inactive("_CtrlHints");
            CGUICtrlHints ctrlHints = hints.AddComponent<CGUICtrlHints>();
            ctrlHints.m_HintImage = hints.AddComponent<UISprite>();
            ctrlHints.m_HintText = hints.AddComponent<UILabel>();

            GameObject characters = Inactive("_Characters");
            addCharacters(characters);

            manager.SetActive(true);
            music.SetActive(true);
            hints.SetActive(true);
            characters.SetActive(true);
        }

        /// <summary>A character as CCharacterCreator.CreateFromWizard assembles one, with the model's parts the code looks up.</summary>
        public static CCharacter AddCharacter(GameObject characters, string name, ECharType type, Vector3 position)
        {
            GameObject go = Child(characters, name);
            go.tag = type == ECharType.OPERATOR ? "CharacterOperator" : "CharacterTerrorist";
            go.transform.position = position;

            Child(go, "Body").AddComponent<MeshRenderer>();
            Child(go, "Heads").AddComponent<MeshRenderer>();
            GameObject hips = Child(go, "Hips");
            foreach (string side in new[] { "Right", "Left" })
                Child(Child(hips, side + "UpLeg"), side + "Leg");
            GameObject spine2 = Child(Child(Child(hips, "Spine"), "Spine1"), "Spine2");
            Child(Child(spine2, "Neck"), "Head");
            foreach (string side in new[] { "Right", "Left" })
                Child(Child(Child(Child(spine2, side + "Shoulder"), side + "Arm"), side + "ForeArm"), side + "Hand");
            go.AddComponent<Animation>();

            Child(go, "Pivot").AddComponent<CCharCameraPivot>();
            go.AddComponent<NavMeshAgent>();
            Child(go, "BlobShadow").AddComponent<MeshRenderer>();
            go.AddComponent<CCharVisAdjust>().m_CharVariant = CCharVisAdjust.ECharacterVariant.KEEP_CURRENT;
            go.AddComponent<CCharMovement>();
            go.AddComponent<CCharStateManager>();
            go.AddComponent<CCharAnimation>();
            go.AddComponent<CCharTalk>();
            go.AddComponent<CCharIdleState>();
            go.AddComponent<CCharActionManager>();
            go.AddComponent<CCharInventory>();
            go.AddComponent<CCharInteractionIcons>();
            go.AddComponent<CCharSkills>();
            go.AddComponent<CCharRing>();
            go.AddComponent<CCharActionShoot>();
            go.AddComponent<CCharActionKnifeAttack>();
            go.AddComponent<CCharActionReload>();
            go.AddComponent<CCharActionThrowGrenade>();
            go.AddComponent<CCharPatrolling>();
            CCharData data = go.AddComponent<CCharData>();
            data.m_Weapon = EWeaponList.WEAP_M4A1_CARBINE;
            data.SetCharType(type);
            go.AddComponent<CCharAI>();
            go.AddComponent<CCharWeaponManager>();
            CCharacter character = go.AddComponent<CCharacter>();
            go.AddComponent<CPhysicalLayers>().m_Character = true;

            CapsuleCollider coll = go.AddComponent<CapsuleCollider>();
            coll.radius = 0.4f;
            coll.height = 2.14f;
            coll.center = new Vector3(0.0f, 0.81f, 0.05f);
            coll.isTrigger = true;
            return character;
        }

        private static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
