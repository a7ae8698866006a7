using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene in a data folder of its own, runs it on the engine
// stand-in's loop, taps as the player does and reads the log that the scripts print.
public abstract class SceneTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected SceneTest()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(data, true);
    }

    protected string[] Lines(string start) => log.ToString().Split(Environment.NewLine).Where(l => l.StartsWith(start)).ToArray();

    protected int Count(string text) => log.ToString().Split(text).Length - 1;

    // A start of the game; as in a new process, InhouseAdsHandler's statics begin cleared.
    protected void Launch(string adsListUrl = null, params string[] installedPackages)
    {
        foreach (var name in new[] { "showAds", "_updatesChecked" })
            typeof(InhouseAdsHandler).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Example.Launch(data, adsListUrl ?? "file://" + Path.Combine(data, "missing.json"), installedPackages);
    }

    protected void Start(string adsListUrl = null, params string[] installedPackages)
    {
        Launch(adsListUrl, installedPackages);
        Host.RunUntilIdle();
    }

    protected static void Tap(params string[] lines)
    {
        foreach (var line in lines)
        {
            Example.Input(line);
            Host.RunUntilIdle();
        }
    }

    protected static GameObject Scene(string name) => Example.Objects[name];

    protected static T Get<T>(string name) => Scene(name).GetComponent<T>();

    protected static AdsManager Manager => GenericSingleton<AdsManager>.Instance;

    protected static int Coins => PlayerPrefs.GetInt("TotalCoins");
}
