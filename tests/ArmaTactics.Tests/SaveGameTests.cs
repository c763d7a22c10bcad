using System.Globalization;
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

        [Fact]
        public void AutosaveMadeInFrenchIsResumedWithTheOperatorsWhereTheyWere()
        {
            LevelScene.Load(chars => LevelScene.AddOperators(chars));
            CGameServicesAbstraction.RequestInstance();
            LevelScene.RunUntil(CGameServicesAbstraction.Ready);
            Transform marco = GameObject.Find("_Characters/Operator2").transform;
            marco.position = new Vector3(4.5f, 0.0f, 2.25f);

            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");  // the device's language when the level was left
            try { Assert.True(CSaveGame.Save()); }
            finally { CultureInfo.CurrentCulture = culture; }
            marco.position = Vector3.zero;
            Assert.True(CGameServicesAbstraction.StartDownload(EFileId.AUTOSAVE));
            LevelScene.RunUntil(() => CGameServicesAbstraction.IsDownloadResolved(EFileId.AUTOSAVE));
            Assert.True(CLoadGame.Load());

            Assert.Equal(new Vector3(4.5f, 0.0f, 2.25f), GameObject.Find("_Characters/Operator2").transform.position);
        }
    }
}
