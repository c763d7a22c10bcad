using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The main menu's team screen: the operators' skill values and their reset.
    /// </summary>
    public class SkillsTests
    {
        const string c_SkillsPanel = "UI Root (2D)/Camera/Anchor/PanelTeam/SkillsPanel";

        [Fact]
        public void ResettingAnOperatorsSkillsRefundsTheirExperience()
        {
            GameRuntime.Begin();
            GameRuntime.Boot();
            CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, "MARCO", 3);    // raised for 2 + 4 + 6 XP
            CCharSkills.StoreSkill(CCharSkills.ECharSkills.MEDICAL, "MARCO", 2);   // for 2 + 4 XP
            CExperiencePoints.Set(0);
            BuildTeamScreen();

            Click("ButtonReset");   // asks to confirm
            Click("ButtonReset");   // resets Marco's skills

            Assert.Equal((int)(18 * 0.8f), CExperiencePoints.GetCurrent());
            Assert.Equal(0, CCharSkills.GetSkillsTotal("MARCO"));
            Assert.False(GameObject.Find(c_SkillsPanel + "/ButtonReset"));
        }

        // The list reads each skill with CCharSkills.RestoreSkill's one-argument Registry.RestoreInt.
        [Fact]
        public void NextSoldierListsHisStoredSkillsAndZeroForTheOthers()
        {
            GameRuntime.Begin();
            GameRuntime.Boot();
            CCharSkills.StoreSkill(CCharSkills.ECharSkills.RIFLES, "STAN", 7);
            BuildTeamScreen();

            Click("ButtonNext");    // from Marco to Stan

            Assert.Equal("7", Text("ValuesAR"));
            Assert.Equal("0", Text("ValuesMedical"));
        }

        static void Click(string button)
        {
            Assert.True(UICamera.Click(GameObject.Find(c_SkillsPanel + "/" + button)));
        }

        static string Text(string label)
        {
            return GameObject.Find(c_SkillsPanel + "/" + label).GetComponent<UILabel>().text;
        }

        // The team screen as the main menu scene holds it: the skills panel with its buttons and value
        // labels, the soldier model, and the menu with the labels the team screen writes (Marco first).
        static void BuildTeamScreen()
        {
            Add(c_SkillsPanel + "/ButtonReset/Label").AddComponent<UILabel>();
            Add(c_SkillsPanel + "/ButtonReset/LabelPenalty").AddComponent<UILabel>();
            Add(c_SkillsPanel + "/ButtonPrev").AddComponent<UIButtonKeys>();
            Add(c_SkillsPanel + "/ButtonBack");
            Add("Soldier_Anim/Heads").AddComponent<MeshRenderer>();

            CGUIMainMenu menu = new GameObject("MainMenu").AddComponent<CGUIMainMenu>();
            menu.m_ResetSkillsButton = Add(c_SkillsPanel + "/ButtonReset");
            menu.m_SkillListValuesLabels = new[]
            {
                Add(c_SkillsPanel + "/ValuesAR").AddComponent<UILabel>(),
                Add(c_SkillsPanel + "/ValuesMedical").AddComponent<UILabel>()
            };
            menu.m_SoldierName = Add("SoldierName").AddComponent<UILabel>();
            menu.m_SoldierNameSuff = Add("SoldierNameSuff").AddComponent<UILabel>();
            menu.m_SoldierSpec = Add("SoldierSpec").AddComponent<UILabel>();
            menu.m_SkillDetail_SkillName = Add("SkillName").AddComponent<UILabel>();
            menu.m_SkillDetail_SkillNextBonusActiveAt = Add("NextBonus").AddComponent<UILabel>();
            menu.m_SkillRaiseInfo = Add("RaiseInfo").AddComponent<UILabel>();
            menu.m_SkillRaiseInfoWarning = Add("RaiseWarning").AddComponent<UILabel>();
            menu.m_RaiseSkillButton = Add("ButtonRaise");
            menu.m_SkillDetailBackButton = Add("SkillDetailBack");
            menu.m_SkillDetailBackButton.AddComponent<UIButtonKeys>();

            Send(menu.m_ResetSkillsButton, menu, "ResetCurrCharSkills");
            Send(Add(c_SkillsPanel + "/ButtonNext"), menu, "ShowNextSoldier");
        }

        static void Send(GameObject button, CGUIMainMenu menu, string function)
        {
            UIButtonMessage message = button.AddComponent<UIButtonMessage>();
            message.target = menu.gameObject;
            message.functionName = function;
        }

        // The object at a "/" path from a root, made with the missing objects on the way.
        static GameObject Add(string path)
        {
            Transform parent = null;
            foreach (string name in path.Split('/'))
            {
                Transform t = parent != null ? parent.Find(name) : GameObject.Find("/" + name)?.transform;
                if (t == null)
                {
                    t = new GameObject(name).transform;
                    t.SetParent(parent, false);
                }
                parent = t;
            }
            return parent.gameObject;
        }
    }
}
