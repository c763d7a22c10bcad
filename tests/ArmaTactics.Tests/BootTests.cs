using System.IO;
using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootBringsTheGameUpAndAsksForTheMainMenu()
        {
            string data = GameRuntime.Begin();

            GameRuntime.Boot();

            Assert.Equal("Scene_Starter", EngineHost.MissingSceneRequested);
            Assert.Equal(EGameServicesName.LOCAL, CGameServicesAbstraction.GetServicesName());
            Assert.Equal(Registry.EStatus.Online, Registry.GetStatus());
            Assert.True(CText.Ready());
            Assert.Equal("Hint: ", CText.GetText("LOADING_HINT_PREFIX"));
            Assert.NotNull(CTransLevelData.s_Instance);
            Assert.NotEqual(EDownloadStatus.READY, CGameServicesAbstraction.GetDownloadStatus(EFileId.AUTOSAVE));
            Assert.True(File.Exists(Path.Combine(data, "registry.sav")));
        }

        [Fact]
        public void SecondBootRestoresTheRegistrySavedByTheFirst()
        {
            string data = GameRuntime.Begin();
            GameRuntime.Boot();
            Registry.StoreInt("AT_GameStartedTimes", 3);
            Registry.Save();

            EngineHost.Reset();
            EngineHost.DataPath = data;
            Registry.DeleteAll();
            Assert.Equal(0, Registry.RestoreInt("AT_GameStartedTimes", 0));
            GameRuntime.Boot();

            Assert.Equal(3, Registry.RestoreInt("AT_GameStartedTimes", 0));
        }
    }
}
