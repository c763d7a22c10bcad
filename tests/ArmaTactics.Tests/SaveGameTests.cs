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

        [Fact]
        public void ResumedShellDueInTwoTurnsIsStillDueAfterTheNextTurnWhenAnotherExplodes()
        {
            CMortarExplosion late = null, early = null;
            LevelScene.Load(chars =>
            {
                LevelScene.AddOperators(chars);
                LevelScene.AddCharacter(chars, "Terrorist1", ECharType.TERRORIST, new Vector3(0f, 0f, 12f));
                late = Shell(chars, "Mortar1", new Vector3(40f, 0f, 40f));
                early = Shell(chars, "Mortar2", new Vector3(-40f, 0f, 40f));
            });
            CMortarExplosion.SetFromSave("Mortar1", true, false, 2, 0);    // as a resumed autosave sets the shelling
            CMortarExplosion.SetFromSave("Mortar2", true, false, 1, 0);

            LevelScene.Click("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BR/EndTurn/ButtonEndTurn");
            LevelScene.RunUntil(() => CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY);
            LevelScene.RunUntil(() => !early.m_Active);   // the next player turn's countdown

            Assert.True(late.m_Active);
            Assert.Equal(1, late.m_TurnsTillExplodes);
        }

        /// <summary>A level's mortar spot: the script with its "Particle" child.</summary>
        private static CMortarExplosion Shell(GameObject parent, string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = position;
            GameObject particle = new GameObject("Particle");
            particle.transform.parent = go.transform;
            particle.AddComponent<ParticleSystem>();
            return go.AddComponent<CMortarExplosion>();
        }
    }
}
