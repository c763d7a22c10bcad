// The start: plays Unity's part at launch. It registers the boot scene Scene_Prestarter with the
// engine stand-in (the objects that scene holds and PrestarterScript looks up by name), loads it
// and runs the frame loop until the game quits, asks for a scene that is not in the build, or the
// frame limit is reached. The log goes to the console.
//
// usage: dotnet run --project player [-- [--data FOLDER] [--frames N]]
using System;
using UnityEngine;

public static class Program
{
    public const string c_BootScene = "Scene_Prestarter";

    //-------------------------------------------------------------------------------------//
    public static void BuildBootScene()
    {
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>().orthographic = true;

        GameObject bcgTexture = new GameObject("BcgTexture");
        bcgTexture.AddComponent<UITexture>().enabled = false;

        GameObject prestarter = new GameObject("Prestarter");
        prestarter.AddComponent<PrestarterScript>();
    }

    //-------------------------------------------------------------------------------------//
    public static int Main(string[] args)
    {
        int maxFrames = 100000;

        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": EngineHost.DataPath = args[i + 1]; break;
                case "--frames": maxFrames = int.Parse(args[i + 1]); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        EngineHost.RegisterScene(c_BootScene, BuildBootScene);
        EngineHost.LoadScene(c_BootScene);
        int frames = EngineHost.RunUntilQuit(maxFrames);

        if (EngineHost.MissingSceneRequested != null)
        {
            Console.WriteLine("player: the game asked for scene '" + EngineHost.MissingSceneRequested
                + "', which is not in this build; stopping after " + frames + " frames");
        }
        else if (EngineHost.QuitRequested)
        {
            Console.WriteLine("player: the game quit after " + frames + " frames");
        }
        else
        {
            Console.WriteLine("player: stopped at the frame limit (" + frames + " frames)");
        }
        return 0;
    }
}
