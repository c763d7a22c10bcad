using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void DifficultyChangedInTheMenuOptionsComesBackOnTheNextStart()
        {
            string data = GameRuntime.Begin();
            Start();
            OpenOptions();

            Assert.True(UICamera.Click(GameObject.Find(c_Options + "ButtonDifficulty")));
            LevelScene.RunUntil(() => !Registry.HasChanges());

            Restart(data);
            Assert.True(CLevelInit.IsVeteranModeEnabled());
        }

        [Fact]
        public void LanguageChangedInTheMenuOptionsShowsOnTheNextStart()
        {
            string data = GameRuntime.Begin();
            Start();
            OpenOptions();
            Assert.Equal("Fog of war", Caption("ButtonFOW"));

            Assert.True(UICamera.Click(GameObject.Find(c_Options + "ButtonLanguage")));
            Assert.Equal("Français", Caption("ButtonLanguage"));
            Assert.Equal("Brouillard de guerre", Caption("ButtonFOW"));
            LevelScene.RunUntil(() => !Registry.HasChanges());

            Restart(data);
            OpenOptions();
            Assert.Equal("Français", Caption("ButtonLanguage"));
            Assert.Equal("Brouillard de guerre", Caption("ButtonFOW"));
        }

        private const string c_Options = "UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/";

        private static string Caption(string button)
        {
            return GameObject.Find(c_Options + button + "/Label").GetComponent<UILabel>().text;
        }

        private static void Restart(string data)
        {
            EngineHost.Reset();
            EngineHost.DataPath = data;
            Start();
        }

        private static void Start()
        {
            MainMenuScene.Register();
            GameRuntime.Boot(1);
            LevelScene.RunUntil(() => CLevelInit.storedDataRestored);
        }

        private static void OpenOptions()
        {
            EngineHost.Step(45); // the menu is ready a second after its start, once the stored data are restored
            UICamera.Click(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions"));
            LevelScene.RunUntil(() => CGUIOptions.GetOptionsPanel().activeInHierarchy);
            EngineHost.Step();
        }
    }
}
