using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The autosave of a level (CSaveGame) and the resume of the level from it (CLoadGame).
    /// </summary>
    public class SaveGameTests
    {
        [Fact]
        public void MortarFireActiveAtTheAutosaveIsActiveAgainWhenTheLevelIsResumed()
        {
            LevelScene.Load(chars => LevelScene.AddOperators(chars));
            CGameServicesAbstraction.RequestInstance();
            LevelScene.RunUntil(CGameServicesAbstraction.Ready);
            CMortarExplosion.EnableMortarFire(true);    // as a level's script starts the shelling

            Assert.True(CSaveGame.Save());
            CMortarExplosion.ResetStaticVars();         // as a new load of the level starts
            Assert.True(CGameServicesAbstraction.StartDownload(EFileId.AUTOSAVE));
            LevelScene.RunUntil(() => CGameServicesAbstraction.IsDownloadResolved(EFileId.AUTOSAVE));
            Assert.True(CLoadGame.Load());

            Assert.True(CMortarExplosion.IsMortarFireActive());
        }
    }
}
