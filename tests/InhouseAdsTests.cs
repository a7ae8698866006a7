/*
 * Checks the in-house ads: each test writes an ads list as JSON under data/served, passes its file
 * URL and a set of installed packages to the launch, and reads back the saved config, the
 * downloaded icons and the errors. OpenedApp reads the store link that a tapped ad opens. Icons
 * are file URLs; by default they point to ads/icon.png beside the test binaries. Because Serve
 * keeps the same file name, serving again replaces the list that the earlier URL points to.
 */
using System;
using System.IO;
using System.Linq;
using MyCustomCode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InhouseAdsTests : SceneTest
{
    static readonly string Icon = Path.Combine(AppContext.BaseDirectory, "ads", "icon.png");

    /// <summary>
    /// The id is used both as the app title and as its Id.
    /// </summary>
    static string App(string adType, string id, string icon = null) =>
        $"{{ \"AdType\": \"{adType}\", \"AppTitle\": \"{id}\", \"IconUrl\": \"file://{icon ?? Icon}\", \"Id\": \"{id}\" }}";

    // Serves the ads list from a file, as the ads host would; returns its URL.
    string Serve(string json, string name = "Testads.json")
    {
        string path = Path.Combine(data, "served", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, json);
        return "file://" + path;
    }

    /// <summary>
    /// Lists for other platforms are never written here, only the Android list.
    /// </summary>
    string Serve(int version, params string[] apps) =>
        Serve($"{{ \"Version\": {version}, \"AppsList-Android\": [ {string.Join(", ", apps)} ] }}");

    string OpenedApp(string image)
    {
        Tap(image, "OpenAd");
        return Lines("Application.OpenURL: market://details?id=").Last().Split('=').Last();
    }

    [Fact]
    public void EligibleAdsShowFromTheKeptListAndRotateAtTheNextStart()
    {
        string url = Serve(1, App("MainAd", ProductInfo.PackageName), App("MainAd", "com.installed"), App("BackAd", "com.c"),
            App("MainAd", "com.a"), App("BackAd", "com.d"), App("MainAd", "com.b"));
        Start(url, "com.installed");
        // The saved config is the served JSON, byte for byte.
        Assert.Equal(File.ReadAllText(new Uri(url).LocalPath), File.ReadAllText(Utils.GetSettingsFilePath()));
        Assert.Equal(64, Get<Image>("MainAd").sprite.texture.width);
        // Entries 0 and 1 are left out: 0 is this game's own package and 1 is installed. Only the
        // icons for entries 2, 3 and 4 are saved, and entry 5 gets none on this start.
        Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 6).Where(i => File.Exists(Utils.GetImagePath(i))));

        Tap("MainAd");
        Assert.True(Get<Canvas>("InstallCanvas").enabled);
        Assert.Equal("com.a", OpenedApp("MainAd"));
        Assert.Equal("com.c", OpenedApp("BackAd1"));
        Assert.Equal("com.d", OpenedApp("BackAd2"));
        // After the first start the main ad shows com.a, and the saved MainAdId is 4.
        Assert.Equal(4, PlayerPrefs.GetInt("MainAdId"));

        Start(url, "com.installed");
        // The next start moves the main ad on to com.b and saves MainAdId as 0.
        Assert.Equal("com.b", OpenedApp("MainAd"));
        Assert.Equal(0, PlayerPrefs.GetInt("MainAdId"));
    }

    [Fact]
    public void WithoutAnInstallCanvasATapOpensTheStorePage()
    {
        Launch(Serve(1, App("MainAd", "com.a")));
        // The canvas is cleared before the loop runs, so taps go straight to the store.
        Get<InhouseAdsHandler>("InhouseAds").CnvInstallApp = null;
        Host.RunUntilIdle();
        Tap("MainAd");
        Serve(2, App("MainAd", "com.b"));
        // UpdateAds fetches the rewritten list, so the second tap opens com.b.
        Tap("UpdateAds", "MainAd");
        Assert.Equal(new[] { "Application.OpenURL: market://details?id=com.a", "Application.OpenURL: market://details?id=com.b" },
            Lines("Application.OpenURL"));
    }

    [Fact]
    public void OnlyTheAndroidListOfAPositiveVersionIsShownAndBadJsonIsReported()
    {
        Start(Serve("{ \"Version\": 1, \"AppsList-iOS\": [ " + App("MainAd", "id1") + " ] }"));
        Assert.Equal(1, Count("MoreAppsPage: Json parse error"));
        // A list with no Android entries is reported as a parse error and is not saved.
        Assert.False(Utils.ConfigFileExists());

        Start(Serve(0, App("MainAd", "com.a")));
        Assert.True(Utils.ConfigFileExists());
        // A list with version 0 is saved, but the main ad stays fully transparent.
        Assert.Equal(0, Get<Image>("MainAd").color.a);

        Start(Serve("{ not json"));
        Assert.Equal(2, Count("MoreAppsPage: Json parse error"));
        Assert.Equal(0, Get<Image>("MainAd").color.a);
    }

    [Fact]
    public void ANewerListOrAnotherAccountReplacesTheConfigAndTheIcons()
    {
        string first = Serve(1, App("MainAd", "com.a"));
        Start(first);
        string newer = Path.Combine(data, "newer.png");
        File.WriteAllBytes(newer, new byte[] { 2 });
        Serve(2, App("MainAd", "com.b", newer), App("MainAd", "com.c"));
        // The same URL now serves version 2, which replaces the saved config and the icon at index
        // 0.
        Start(first);
        Assert.Contains("com.b", File.ReadAllText(Utils.GetSettingsFilePath()));
        Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Utils.GetImagePath(0)));
        Assert.Equal("com.b", OpenedApp("MainAd"));

        string other = Path.Combine(data, "other.png");
        File.WriteAllBytes(other, new byte[] { 3 });
        // The same contents served under another file name still replace the icon. The 30000 coins
        // show the launch was otherwise normal.
        Start(Serve(File.ReadAllText(new Uri(first).LocalPath).Replace(newer, other), "Other.json"));
        Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(Utils.GetImagePath(0)));
        Assert.Equal(30000, Coins);
    }

    [Fact]
    public void FailedDownloadsAreReported()
    {
        Start();
        // The default URL points at a missing file, so the list download fails once.
        Assert.Equal(1, Count("Error: MoreAppsPage: WWW error: "));

        Start(Serve(1, App("MainAd", "com.a", Path.Combine(data, "missing.png"))));
        Assert.Equal(2, Count("Error: MoreAppsPage: WWW error: "));
        // A missing icon adds a second download error and a failed image load.
        Assert.Equal(1, Count("Error: MoreAppsPage: Failed to load image"));
    }

    [Fact]
    public void IndicatorShowsWhetherTheTypedAppIsInstalled()
    {
        Start(null, "com.example.chess");
        Tap("AppNameField com.example.chess", "CheckInstalled");
        // Green means the typed package is in the installed list, and red means it is not.
        Assert.Equal(Color.green, Get<Image>("InstalledIndicator").color);
        Tap("AppNameField com.example.go", "CheckInstalled");
        Assert.Equal(Color.red, Get<Image>("InstalledIndicator").color);
    }

    [Fact]
    public void MenuUpdatesTheAdsLoadsTheSceneAndQuits()
    {
        string url = Serve(1, App("MainAd", ProductInfo.PackageName), App("MainAd", "com.a"));
        Start(url);
        Serve(2, App("MainAd", ProductInfo.PackageName), App("MainAd", "com.b"));
        Tap("UpdateAds");
        Assert.Contains("com.b", File.ReadAllText(Utils.GetSettingsFilePath()));
        Assert.Equal("com.b", OpenedApp("MainAd"));

        var oldScene = Scene("MainAd");
        Tap("LoadScene");
        Assert.Equal(new[] { "SceneManager: loaded scene 0" }, Lines("SceneManager"));
        // The old object compares false because the scene load destroyed it, while a new MainAd
        // exists.
        Assert.False(oldScene);
        Assert.True(Scene("MainAd"));

        Tap("Quit");
        Assert.True(Host.HasQuit);
    }
}
