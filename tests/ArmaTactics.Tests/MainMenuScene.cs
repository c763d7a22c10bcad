using System;
using System.Collections.Generic;
using UnityEngine;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The main menu scene Scene_Starter as the game's scene holds it: the level init, the menu's camera, soldier and
    /// audio, and the menu's panels under "UI Root (2D)" with CGUIMainMenu and the options panel (CGUIOptions loads its
    /// content, the options' buttons, from the shipped prefab).
    /// </summary>
    public static class MainMenuScene
    {
        public const string c_Name = "Scene_Starter";
        private const string c_Anchor = "UI Root (2D)/Camera/Anchor/";
        private static readonly Dictionary<string, Transform> s_Made = new Dictionary<string, Transform>();

        /// <summary>Registers the scene, so that the boot's request for the main menu loads it.</summary>
        public static void Register()
        {
            EngineHost.RegisterScene(c_Name, Build);
        }

        private static void Build()
        {
            s_Made.Clear();
            GameObject root = Add("UI Root (2D)");
            root.SetActive(false);
            new GameObject("_GeneralManager").AddComponent<CLevelInit>();
            Add("Camera Main", typeof(Animation));
            Add("Soldier_Anim/Heads", typeof(MeshRenderer)).transform.parent.gameObject.AddComponent<Animation>();
            foreach (string sound in new[] { "AmbientSounds", "RadioMusic", "RadioTalk" })
                Add("Audio/" + sound, typeof(AudioSource));

            Add("UI Root (2D)/Camera", typeof(Camera), typeof(UICamera));
            foreach (string button in new[] { "ButtonBack", "ButtonG+", "ButtonAchievements", "ButtonLeaderboards" })
                Add(c_Anchor + "PanelGoogle/" + button, typeof(UIButtonKeys), typeof(UIButtonColor));
            foreach (string button in new[] { "ButtonG+", "ButtonAchievements", "ButtonLeaderboards" })
                Add(c_Anchor + "PanelGoogle/" + button + "/Name", typeof(UILabel));

            CGUIMainMenu menu = root.AddComponent<CGUIMainMenu>();
            menu.m_MMPanel = Add(c_Anchor + "PanelMainMenu", typeof(UIPlayAnimation));
            foreach (string button in new[] { "ButtonPlay", "ButtonContinue", "ButtonOptions", "ButtonGooglePlay", "ButtonExit", "ButtonBuy" })
                Add(c_Anchor + "PanelMainMenu/" + button, typeof(UIButtonKeys));
            Send(c_Anchor + "PanelMainMenu/ButtonOptions", root, "OpenOptionsMenuDelayed");
            Send(c_Anchor + "PanelMainMenu/ButtonOptions", root, "RefreshOptions");
            menu.m_ContinueGameButton = Add(c_Anchor + "PanelMainMenu/ButtonContinue");
            menu.m_ExitButton = Add(c_Anchor + "PanelMainMenu/ButtonExit");
            menu.m_DemoMMBuyButton = Add(c_Anchor + "PanelMainMenu/ButtonBuy");
            menu.m_Foreground = Add(c_Anchor + "Foreground", typeof(UISprite)).GetComponent<UISprite>();
            menu.m_DbgCleanInstallButton = Add(c_Anchor + "DbgCleanInstall");
            menu.m_DbgUnlockAllButton = Add(c_Anchor + "DbgUnlockAll");
            menu.m_DbgAddXPButton = Add(c_Anchor + "DbgAddXP");

            menu.m_TeamPanelBio = Add(c_Anchor + "PanelTeam/Bio");
            menu.m_TeamPanelStats = Add(c_Anchor + "PanelTeam/Stats");
            menu.m_SoldierName = Label("PanelTeam/Bio/Name");
            menu.m_SoldierNameSuff = Label("PanelTeam/Bio/NameSuffix");
            menu.m_SoldierSpec = Label("PanelTeam/Bio/Spec");
            menu.m_SkillListValuesLabels = new[] { Label("PanelTeam/SkillsPanel/ValuesAR") };
            Send(c_Anchor + "PanelTeam/SkillsPanel/ButtonAR", root, "ClickedSkillAR");
            foreach (string button in new[] { "ButtonBack", "ButtonPrev", "ButtonReset" })
                Add(c_Anchor + "PanelTeam/SkillsPanel/" + button, typeof(UIButtonKeys));
            menu.m_ResetSkillsButton = Add(c_Anchor + "PanelTeam/SkillsPanel/ButtonReset");
            menu.m_SkillDetailPanel = Add(c_Anchor + "PanelTeam/SkillDetailWindow");
            menu.m_SkillDetailBackButton = Add(c_Anchor + "PanelTeam/SkillDetailWindow/ButtonBack", typeof(UIButtonKeys));
            menu.m_RaiseSkillButton = Add(c_Anchor + "PanelTeam/SkillDetailWindow/ButtonRaise", typeof(UIButtonKeys));
            menu.m_SkillDetail_SkillName = Label("PanelTeam/SkillDetailWindow/SkillName");
            menu.m_SkillDetail_SkillCurrEffect = Label("PanelTeam/SkillDetailWindow/CurrEffect");
            menu.m_SkillDetail_SkillBonusActive = Label("PanelTeam/SkillDetailWindow/BonusActive");
            menu.m_SkillDetail_SkillNextBonusActiveAt = Label("PanelTeam/SkillDetailWindow/NextBonus");
            menu.m_SkillRaiseInfo = Label("PanelTeam/SkillDetailWindow/RaiseInfo");
            menu.m_SkillRaiseInfoWarning = Label("PanelTeam/SkillDetailWindow/RaiseWarning");

            menu.m_MissionGeneratorTypeName = Label("PanelCreateMission/TypeName");
            menu.m_MissionGeneratorTypeDesc = Label("PanelCreateMission/TypeDesc");
            menu.m_MissionGeneratorMapName = Label("PanelCreateMission/MapName");
            menu.m_MissionGeneratorMapDesc = Label("PanelCreateMission/MapDesc");
            menu.m_MissionGeneratorMapDescInfo = Label("PanelCreateMission/MapDescInfo");

            GameObject options = Add(c_Anchor + "PanelOptions");
            Add(c_Anchor + "PanelOptions/ButtonBack", typeof(UIButtonKeys));
            Add(c_Anchor + "PanelOptions/ButtonCredits", typeof(UIButtonKeys));
            menu.m_OptionsPanel = options;
            CGUIOptions optionsPanel = options.AddComponent<CGUIOptions>();
            optionsPanel.m_OptionsBackButton = Add(c_Anchor + "PanelOptions/ButtonBack");
            optionsPanel.m_OptionsCreditsButton = Add(c_Anchor + "PanelOptions/ButtonCredits");

            root.SetActive(true);
        }

        /// <summary>The object at the path (made with its parents if missing), with the components added.</summary>
        private static GameObject Add(string path, params Type[] components)
        {
            if (!s_Made.TryGetValue(path, out Transform t))
            {
                int slash = path.LastIndexOf('/');
                t = new GameObject(path.Substring(slash + 1)).transform;
                if (slash > 0)
                    t.parent = Add(path.Substring(0, slash)).transform;
                s_Made[path] = t;
            }
            foreach (Type type in components)
                t.gameObject.AddComponent(type);
            return t.gameObject;
        }

        private static UILabel Label(string path)
        {
            return Add(c_Anchor + path, typeof(UILabel)).GetComponent<UILabel>();
        }

        /// <summary>A button that sends the message to the target when clicked, as NGUI's UIButtonMessage does.</summary>
        private static void Send(string path, GameObject target, string functionName)
        {
            UIButtonMessage message = Add(path).AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = functionName;
        }
    }
}
