// Game.cs: test helper: starts the example's scenes on a fresh (or the same) save folder and feeds commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static string Folder;

    // The verified late-tap flight (score ~327, parachute) and the early-tap one (stays low).
    public static readonly string[] Late = { "wait 5.7", "tap", "wait 2.3", "tap", "wait 2.1", "tap", "wait 1.9", "tap", "wait 1.7", "tap", "wait 18" };
    public static readonly string[] Early = { "wait 3.2", "wait 0.6", "tap", "wait 0.55", "tap", "wait 0.5", "tap", "wait 0.45", "tap", "wait 0.4", "tap", "wait 15" };

    /// <summary>A fresh engine on a new save folder (or the same one), scene 0 loaded, then 2 s so the Menu is up.</summary>
    public static void Start(RuntimePlatform platform = RuntimePlatform.Android, string packages = null, bool sameFolder = false, string wait = "2")
    {
        if (!sameFolder)
        {
            if (Folder != null && Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder = Path.Combine(Path.GetTempPath(), "rocket-tests", Guid.NewGuid().ToString("N")));
        }
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Folder);
        Environment.SetEnvironmentVariable("INSTALLED_PACKAGES", packages);
        EngineHost.Reset();
        Application.platform = platform;
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.Step();
        Do("wait " + wait);
    }

    /// <summary>A second start on the same save folder, to see what was saved.</summary>
    public static void Restart() => Start(sameFolder: true);

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Commands.Execute(c);
    }

    /// <summary>Closes the tutorial if it shows, clicks start, then runs the commands.</summary>
    public static void Fly(params string[] commands)
    {
        if (Shown("TutorialCloseButton")) Do("click TutorialCloseButton");
        Do("click StartButton");
        Do(commands);
    }

    public static GameObject Find(string name) =>
        EngineHost.LiveObjects().FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);

    /// <summary>The object named so, active or not.</summary>
    public static GameObject Any(string name) => EngineHost.LiveObjects().FirstOrDefault(g => g && g.name == name);

    /// <summary>The n-th (from 1) slot of the customization page.</summary>
    public static CustomizationButton Slot(int n) => EngineHost.LiveObjects().Where(g => g.name == "ItemSlot(Clone)").ElementAt(n - 1).GetComponent<CustomizationButton>();

    public static bool Shown(string name) => Find(name) != null;

    public static int Count(string name) => EngineHost.LiveObjects().Count(g => g && g.activeInHierarchy && g.name == name);

    public static string Text(string name) => Find(name)?.GetComponent<Text>()?.text;

    public static int Mark => EngineHost.Log.Count;

    public static List<string> Since(int mark) => EngineHost.Log.Skip(mark).ToList();

    public static bool Logged(string line, int mark = 0) => Since(mark).Contains(line);

    public static bool LoggedStart(string start, int mark = 0) => Since(mark).Any(l => l.StartsWith(start));

    /// <summary>True when the intent line carries one of the captions that pick gives.</summary>
    public static bool CaptionFrom(string line, Func<string> pick) =>
        Enumerable.Range(0, 200).Select(_ => pick()).Distinct().Any(c => line.Contains("android.intent.extra.TEXT=" + c + " #"));

    /// <summary>Clicks ShareButton and returns the send intent's line.</summary>
    public static string Share()
    {
        int m = Mark;
        Do("click ShareButton");
        return Since(m).Single(l => l.StartsWith("[android] startActivity Intent { act=android.intent.action.CHOOSER"));
    }

    /// <summary>Run after each test (the classes' Dispose): the game logged no error, other than the expected one.</summary>
    public static void NoErrors() =>
        Xunit.Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("[error]") && !l.StartsWith("[error] Scene 'Tutorial'"));
}
