using System;
using System.IO;
using UnityEngine;

// The engine stand-in and the game keep static state: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ArmaTactics.Tests
{
    /// <summary>
    /// Starts each test on a clean engine with a data folder of its own.
    /// </summary>
    public static class GameRuntime
    {
        public static string Begin()
        {
            EngineHost.Reset();
            string data = Path.Combine(Path.GetTempPath(), "at-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            EngineHost.DataPath = data;
            return data;
        }

        /// <summary>
        /// Boots the game through the player's boot scene, as a user starting the program.
        /// </summary>
        public static int Boot(int maxFrames = 2000)
        {
            EngineHost.RegisterScene(Program.c_BootScene, Program.BuildBootScene);
            EngineHost.LoadScene(Program.c_BootScene);
            return EngineHost.RunUntilQuit(maxFrames);
        }
    }
}
