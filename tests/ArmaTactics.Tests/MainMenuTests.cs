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
            MainMenuScene.Register();
            GameRuntime.Boot(1);
            LevelScene.RunUntil(() => CLevelInit.storedDataRestored);
            EngineHost.Step(45); // the menu is ready a second after its start, once the stored data are restored
            UICamera.Click(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelMainMenu/ButtonOptions"));
            LevelScene.RunUntil(() => CGUIOptions.GetOptionsPanel().activeInHierarchy);
            EngineHost.Step();

            Assert.True(UICamera.Click(GameObject.Find("UI Root (2D)/Camera/Anchor/PanelOptions/OptionsContent/BasicOptions/ButtonDifficulty")));
            LevelScene.RunUntil(() => !Registry.HasChanges());

            EngineHost.Reset();
            EngineHost.DataPath = data;
            MainMenuScene.Register();
            GameRuntime.Boot(1);
            LevelScene.RunUntil(() => CLevelInit.storedDataRestored);
            Assert.True(CLevelInit.IsVeteranModeEnabled());
        }
    }
}
