using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    public class GameServicesTests
    {
        [Fact]
        public void LocalServicesStoreTheAutosaveAndReadItBack()
        {
            GameRuntime.Begin();
            StartServices();
            byte[] saved = Encoding.UTF8.GetBytes("<SavedGame><Turn>3</Turn></SavedGame>");

            Assert.Equal(EGameServicesName.LOCAL, CGameServicesAbstraction.GetServicesName());
            Assert.True(CGameServicesAbstraction.StoreFile(EFileId.AUTOSAVE, saved));

            Assert.Equal(EDownloadStatus.READY, Download(EFileId.AUTOSAVE));
            Assert.Equal(saved, CGameServicesAbstraction.GetDownloadedFile(EFileId.AUTOSAVE));
        }

        [Fact]
        public void AutosaveIsNotFoundBeforeItIsStoredAndAfterItIsRemoved()
        {
            GameRuntime.Begin();
            StartServices();

            Assert.Equal(EDownloadStatus.NOT_FOUND, Download(EFileId.AUTOSAVE));

            CGameServicesAbstraction.StoreFile(EFileId.AUTOSAVE, new byte[] { 1, 2, 3 });
            CSaveGame.InvalidateSave();

            Assert.NotEqual(EDownloadStatus.READY, CGameServicesAbstraction.GetDownloadStatus(EFileId.AUTOSAVE));
            Assert.Null(CGameServicesAbstraction.GetDownloadedFile(EFileId.AUTOSAVE));
            Assert.Equal(EDownloadStatus.NOT_FOUND, Download(EFileId.AUTOSAVE));
        }

        [Fact]
        public void InAppTestPurchaseIsRefusedByBillingAndNothingIsBought()
        {
            GameRuntime.Begin();
            GoogleIAB.approvePurchases = false;
            GoogleIAB.purchases.Clear();
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                new GameObject("InAppTest").AddComponent<InAppTest>();
                EngineHost.Step(5);

                GUI.PressButton("Test1");
                EngineHost.Step(5);
            }
            finally
            {
                Console.SetOut(console);
            }

            string text = log.ToString();
            Assert.Contains("CInAppAndroid - PurchaseFailed: ", text);
            Assert.DoesNotContain("CInAppAndroid - PurchaseSucceeded", text);
            Assert.Empty(GoogleIAB.purchases);
        }

        //----------------------------------------------------------------------

        /// <summary>Brings the services up as PrestarterScript does: request, then frames until ready.</summary>
        private static void StartServices()
        {
            CGameServicesAbstraction.RequestInstance();
            for (int frame = 0; !CGameServicesAbstraction.Ready(); frame++)
            {
                Assert.True(frame < 100, "game services never became ready");
                EngineHost.Step();
            }
        }

        /// <summary>Asks for a file and lets frames pass until the download is resolved, as PrestarterScript does.</summary>
        private static EDownloadStatus Download(EFileId fileId)
        {
            Assert.True(CGameServicesAbstraction.StartDownload(fileId));
            for (int frame = 0; !CGameServicesAbstraction.IsDownloadResolved(fileId); frame++)
            {
                Assert.True(frame < 100, "download never resolved");
                EngineHost.Step();
            }
            return CGameServicesAbstraction.GetDownloadStatus(fileId);
        }
    }
}
