using System;
using UnityEngine;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// A small level scene as the game's level scenes hold it: the general manager with the level's managers, the
    /// control hints, and the characters under "_Characters" (made as CCharacterCreator does). The
    /// rest (camera, HUD, music, weapons, effects) the game loads itself from the plain prefabs in Resources, and its own
    /// start plays the mission intro.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>A playable level's name (Scene_CAMPAIGN_LEVEL), not one of the game's own levels.</summary>
        public const string c_Name = "Scene_9_1";

        /// <summary>Loads the level and runs its start until the intro shows the mission text.</summary>
        public static void Start(Action<GameObject> addCharacters)
        {
            GameRuntime.Begin();
            CLevelInit.ResetAllStaticVars();
            EngineHost.RegisterScene(c_Name, () => Build(addCharacters));
            EngineHost.LoadScene(c_Name);
            CGameSounds.EnableSounds(false); // the player's option: no sound is shipped
            RunUntil(CGUIHUD.IsMissionTextVisible);
        }

        /// <summary>Loads the level and plays its intro as the user does (continue on the mission text, exit on the
        /// equip screen), then runs the loop until the first operator is the active one, in the player's turn.</summary>
        public static void Load(Action<GameObject> addCharacters)
        {
            Start(addCharacters);
            // The equip screen (GUIEquipMenu) is not shipped yet: what the mission text's continue and the equip screen's exit do.
            CGUIHUD.ShowMissionText(false);
            CCharInventory.EquipOperatorPrimaryWeapons();
            CGUIIngameMenu.EnableBcg(false);
            CGUIHUD.EnableHUDButtons(true);
            CLevelInit.SetTimePlayerGotControls(Time.time);
            Time.timeScale = 1;
            RunUntil(() => !CGUIEquipScreen.IsEquipScreenActive() && CLevelInit.GetTimePlayerGotControls() > 0.0f
                           && CCharacterManager.GetActiveCharIdx() != -1 && Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<CCharAI>(), ai => ai.GetSenses() != null));
            EngineHost.Step(30); // the activation's camera move and walk range
        }

        /// <summary>Clicks the GUI object at the path as the user does (once it has been on screen for a frame), through
        /// NGUI; fails if it cannot be reached.</summary>
        public static void Click(string path)
        {
            EngineHost.Step();
            if (!UICamera.Click(GameObject.Find(path)))
                throw new InvalidOperationException(path + " cannot be clicked");
            EngineHost.Step();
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
            manager.AddComponent<CLevelInit>();
            manager.AddComponent<CCharacterManager>();
            manager.AddComponent<CTurnManager>();
            manager.AddComponent<CComputerBrain>();
            manager.AddComponent<CCameraManager>();
            manager.AddComponent<CInput>();
            manager.AddComponent<CControls>();
            manager.AddComponent<CCharDestGhost>();

            GameObject hints = Inactive("_CtrlHints");
            CGUICtrlHints ctrlHints = hints.AddComponent<CGUICtrlHints>();
            ctrlHints.m_HintImage = hints.AddComponent<UISprite>();
            ctrlHints.m_HintText = hints.AddComponent<UILabel>();

            GameObject characters = Inactive("_Characters");
            addCharacters(characters);

            manager.SetActive(true);
            hints.SetActive(true);
            characters.SetActive(true);
        }

        /// <summary>The four operators of a level (IAN, MARCO, STAN, DEREK), a few metres apart from the origin on.</summary>
        public static CCharacter[] AddOperators(GameObject characters)
        {
            CCharacter[] operators = new CCharacter[4];
            for (int i = 0; i < operators.Length; i++)
                operators[i] = AddCharacter(characters, "Operator" + (i + 1), ECharType.OPERATOR, new Vector3(3.0f * i, 0.0f, 2.0f * i));
            return operators;
        }

        /// <summary>A character as CCharacterCreator.CreateFromWizard makes one in the editor: the shipped model (operator or
        /// African militia) with the character's scripts, its blob shadow, FOW revealer and ragdoll.</summary>
        public static CCharacter AddCharacter(GameObject characters, string name, ECharType type, Vector3 position)
        {
            bool op = type == ECharType.OPERATOR;
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(op ? "Prefabs/Characters/Soldier_Anim" : "Prefabs/Characters/NigerSoldier_Anim"));
            go.transform.parent = characters.transform;
            go.name = name;
            go.tag = op ? "CharacterOperator" : "CharacterTerrorist";
            go.transform.position = position;

            Child(go, "Pivot").AddComponent<CCharCameraPivot>();
            go.AddComponent<NavMeshAgent>();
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
            GameObject shadow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Characters/Soldier_shadow_fixed"));
            shadow.transform.parent = go.transform;
            shadow.name = "BlobShadow";
            go.AddComponent<CPhysicalLayers>().m_Character = true;
            if (op)
            {
                FOWRevealer revealer = Child(go, "FOW Revealer").AddComponent<FOWRevealer>();
                revealer.range = new Vector2(2.0f, 26.0f);
                revealer.lineOfSightCheck = FOWSystem.LOSChecks.EveryUpdate;
            }

            CapsuleCollider coll = go.AddComponent<CapsuleCollider>();
            coll.radius = 0.4f;
            coll.height = 2.14f;
            coll.center = new Vector3(0.0f, 0.81f, 0.05f);
            coll.isTrigger = true;
            CRagdollCreator.WizardCreateRagdoll(go);
            return character;
        }

        /// <summary>Puts the level in the build, for the loader to load it (Scene_Loader, as CLevelInit.LoadScene does).</summary>
        public static void Register(Action<GameObject> addCharacters)
        {
            EngineHost.RegisterScene(c_Name, () => Build(addCharacters));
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
