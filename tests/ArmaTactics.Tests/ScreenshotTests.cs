using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace ArmaTactics.Tests
{
    /// <summary>
    /// The F11 screenshot (CInput's in-level key handler calls CTools.TakeScreenshot).
    /// </summary>
    public class ScreenshotTests
    {
        [Fact]
        public void ScreenshotIsNamedWithTheGameStartsCountedByLevelInit()
        {
            string data = GameRuntime.Begin();
            GameRuntime.Boot();
            EngineHost.Step(2);     // the registry's own Start (PrestarterScript called it early) reloads it once more
            Registry.StoreInt("AT_GameStartedTimes", 4);    // as counted by the earlier starts
            CLevelInit.RequestInstance();                   // counts this start in its first frames
            EngineHost.Step(2);

            // Application.CaptureScreenshot draws nothing here: the name is read from the game's log of it
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                CTools.TakeScreenshot();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("SCREENSHOT saved as: " + data + "/screenshot_g_5_", log.ToString());
        }
    }
}
