// Program.cs: the start: reads the options, builds and loads the scenes, then runs typed commands from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        // Android is used when no --platform option is given.
        var platform = RuntimePlatform.Android;
        for (int i = 0; i < args.Length; i++)
        {
            // Only these three platforms are accepted; any other argument, a missing value or an
            // unknown name falls through to the usage message and exit code 2.
            if (args[i] == "--platform" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out platform)
                && (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.WindowsEditor))
            {
                i++;
                continue;
            }
            Console.Error.WriteLine("usage: dotnet run --project example [--platform Android|IPhonePlayer|WindowsEditor] < commands");
            return 2;
        }
        // The host is reset before the platform is set and the scenes are registered, and scene 0
        // is then loaded and stepped one frame so it starts before any command is read.
        EngineHost.Reset();
        Application.platform = platform;
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.Step();
        string line;
        // Input ends at end of stream, on a line that is "quit" after trimming, or as soon as the
        // game asks to quit.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Commands.Execute(line);
        return 0;
    }
}
