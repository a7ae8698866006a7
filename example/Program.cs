// The host's part for the game's scripts: builds the scene the way its scene file would, runs the
// engine stand-in's frame loop, and takes the player's taps from standard input, one a line: a
// line that names an object taps it, "NAME TEXT" types TEXT into that input field.
// Usage: Example DATA_FOLDER ADS_LIST_URL [INSTALLED_PACKAGE...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds one run's scene: BuildScene fills Objects with fresh GameObjects, and Input and
/// PrintScreen look names up there. Launch hooks BuildScene to scene reloads, so after LoadScene(0)
/// the same names point at the rebuilt objects.
/// </summary>
public static class Example
{
    // The scene's objects by name, as the player can tap them.
    public static readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

    public static void Main(string[] args)
    {
        // Fewer than two arguments exits with status 2. With exactly two, args[2..] below is an
        // empty array and no package counts as installed.
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example DATA_FOLDER ADS_LIST_URL [INSTALLED_PACKAGE...]");
            Environment.Exit(2);
        }
        Launch(args[0], args[1], args[2..]);
        // Runs the frames that Awake and Start have queued, such as coroutines and downloads, so
        // the first printed screen shows the settled scene.
        Host.RunUntilIdle();
        PrintScreen();

        string line;
        // Stops at end of input, or as soon as a script has called Application.Quit, whichever
        // comes first.
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            // Echoing the line puts each command in the output ahead of the logs it causes.
            Console.WriteLine("> " + line);
            Input(line);
            Host.RunUntilIdle();
            PrintScreen();
        }
        // Running out of input still ends with a quit, so each active, enabled script gets
        // OnApplicationQuit.
        if (!Host.HasQuit)
            Application.Quit();
    }

    // What the screen shows, printed when it changes: the panels, texts, images and canvases that
    // are switched on and seen, with the indicator's colour, and the coins.
    static string lastScreen;

    /// <summary>
    /// Prints only on change. lastScreen starts null, so the first call always prints.
    /// </summary>
    static void PrintScreen()
    {
        // The bool test drops objects destroyed since BuildScene; they stay in Objects until the
        // next rebuild.
        var shown = Objects.Where(o => o.Value && o.Value.activeInHierarchy && Shows(o.Value)).Select(o => o.Key + Colour(o.Value));
        var screen = "Screen: " + string.Join(", ", shown) + "; TotalCoins " + PlayerPrefs.GetInt("TotalCoins");
        if (screen != lastScreen)
            Console.WriteLine(lastScreen = screen);
    }

    /// <summary>
    /// The first of these components found decides. An Image shows while its alpha is above 0, a
    /// Canvas while enabled, and a CanvasGroup only at full alpha, so an alpha of 0.5 counts as
    /// hidden. An object with none of them shows only if it has no Button and no script, as with
    /// empty panels and Text objects.
    /// </summary>
    static bool Shows(GameObject go) =>
        go.GetComponent<Image>() is Image image ? image.color.a > 0
        : go.GetComponent<Canvas>() is Canvas canvas ? canvas.enabled
        : go.GetComponent<CanvasGroup>() is CanvasGroup group ? group.alpha >= 1
        : go.GetComponent<Button>() == null && go.GetComponent<MonoBehaviour>() == null;

    static string Colour(GameObject go)
    {
        // With no Image the nullable colour is null and matches neither colour. Only exact values
        // match: (0, 1, 0, 1) prints " green", while (0, 0.9, 0, 1) prints nothing.
        var colour = go.GetComponent<Image>()?.color;
        return colour.Equals(Color.green) ? " green" : colour.Equals(Color.red) ? " red" : "";
    }

    // One start of the game on a device: its data folder, this app's id, the installed apps, and
    // scene 0, which a LoadScene(0) builds again.
    public static void Launch(string dataFolder, string adsListUrl, params string[] installedPackages)
    {
        // Reset comes first because it destroys the old objects and clears the installed packages
        // that the next lines set.
        Host.Reset();
        // CreateDirectory also accepts an existing folder. Its absolute path becomes the data
        // folder, so from here on PlayerPrefs reads the values saved in that folder.
        Application.persistentDataPath = Directory.CreateDirectory(dataFolder).FullName;
        Application.identifier = ProductInfo.PackageName;
        Host.InstalledPackages.UnionWith(installedPackages);
        // Only index 0 is rebuilt; loading any other index leaves just the objects kept by
        // DontDestroyOnLoad.
        Host.SceneLoaded = index =>
        {
            if (index == 0)
                BuildScene(adsListUrl);
        };
        BuildScene(adsListUrl);
    }

    public static void Input(string line)
    {
        // Splitting at the first space only keeps any further spaces in the typed text:
        // "AppNameField my app" gives the name AppNameField and the text "my app". An empty line
        // gives an empty name, which is unknown.
        var words = line.Split(' ', 2);
        // The bool test also rejects a name whose object has been destroyed.
        if (!Objects.TryGetValue(words[0], out var target) || !target)
            Debug.Log("Unknown object: " + words[0]);
        else if (words.Length == 1)
            Host.Tap(target);
        else if (target.GetComponent<InputField>() is InputField field)
            field.text = words[1];
        else
            Debug.Log(words[0] + " is not an input field");
    }

    static void BuildScene(string adsListUrl)
    {
        // The old entries point at objects that a scene load has already destroyed, so they are
        // dropped before the new ones are added.
        Objects.Clear();

        // Ads: both networks in test mode, and the game's screen hands in the reward delegates.
        Add<AdsManager>("AdsManager", manager =>
        {
            manager.IncludedAdNetworks = new List<AdNetworks> { AdNetworks.Admob, AdNetworks.Unity };
            manager.ClsAdmob = new ClassAdmob { IsTest = true };
            manager.ClsUnity = new ClassUnity { IsTest = true, AppId = "" };
            manager.DelRewardPlayer = result => Debug.Log("Reward result: " + result);
            // Each call adds the amount to the saved total, so a call with 5 on a total of 20
            // saves 25.
            manager.delChangeMoneyInBank = amount =>
            {
                PlayerPrefs.SetInt("TotalCoins", PlayerPrefs.GetInt("TotalCoins") + amount);
                Debug.Log("TotalCoins: " + PlayerPrefs.GetInt("TotalCoins"));
            };
        });
        AdButton("BannerTop", AdTypes.Banner, handler => handler.BannerPosition = BannerPositions.Top);
        AdButton("BannerBottom", AdTypes.Banner, handler => handler.BannerPosition = BannerPositions.Bottom);
        AdButton("BannerHide", AdTypes.Banner, handler => handler.BannerAction = BannerActions.Hide);
        AdButton("BannerDestroy", AdTypes.Banner, handler => handler.BannerAction = BannerActions.Destroy);
        AdButton("Interstitial", AdTypes.Interstitial);
        AdButton("InterstitialDelayed", AdTypes.Interstitial, handler => handler.ActionDelay = 2);
        AdButton("InterstitialSplash", AdTypes.InterstitialSplash);
        // Built switched off, so this handler's Awake and OnEnable wait until ShowRewarded
        // switches it on.
        var rewarded = AdButton("Rewarded", AdTypes.Rewarded, active: false);
        Tappable("ShowRewarded", () => rewarded.SetActive(true));
        Tappable("UnityAd", () => GenericSingleton<AdsManager>.Instance.ShowUnityAd());
        Tappable("UnityRewarded", () => GenericSingleton<AdsManager>.Instance.ShowRewardedAd());
        // The editor's context menu item "Get Ad-Ids (ProdcutInfo)".
        Tappable("GetAdIds", () => GenericSingleton<AdsManager>.Instance.FncGetAdIdsFromProductInfo());

        // In-house ads.
        var installCanvas = Add<Canvas>("InstallCanvas", canvas => canvas.enabled = false);
        // Every field below is set before Awake runs, as the scene file would have them.
        var inhouse = Add<InhouseAdsHandler>("InhouseAds", handler =>
        {
            handler.configFileUrl = adsListUrl;
            handler.LogOn = true;
            // Set reaches private fields by reflection. A name that is not a private instance
            // field declared on the handler's own class makes GetField return null, and the call
            // throws.
            Set(handler, "showMainAds", true);
            Set(handler, "mainAds", new[] { AdImage("MainAd") });
            Set(handler, "showBackAds", true);
            Set(handler, "backAds", new[] { AdImage("BackAd1"), AdImage("BackAd2") });
            handler.CnvInstallApp = installCanvas;
            handler.IF_AppName = Add<InputField>("AppNameField");
            handler.AppInstalledIndicator = Add<Image>("InstalledIndicator");
        });
        Tappable("OpenAd", inhouse.UiOpenAd);
        Tappable("CheckInstalled", inhouse.UiCheckInstalledApps);
        Tappable("UpdateAds", inhouse.UiUpdateAds);
        Tappable("LoadScene", () => inhouse.UiLoadScene(0));
        Tappable("Quit", inhouse.UiQuitGame);

        // Car controls.
        Add<CarController>("Car");
        Add<AccelerationIndicator>("AccelerationIndicator");
        // The Contoller's setup below receives these panels. The hide image starts switched off,
        // while the show image starts on.
        var selection = Empty("ControlSelection");
        selection.transform.localPosition = new Vector3(0, 100, 0);
        var hideImage = Empty("HideControlSelectionImage");
        hideImage.SetActive(false);
        var controller = Add<Contoller>("Controls", controls =>
        {
            controls.Ui = new Contoller.ClsUi
            {
                Panels = new Contoller.ClsPanels
                {
                    ControlSelection = selection,
                    ControlsAcclerometer = Empty("AccelerometerControls"),
                    ControlsButtons = Empty("ButtonControls"),
                    ControlsSteering = Empty("SteeringControls"),
                },
                Buttons = new Contoller.ClsButtons
                {
                    Accelerometer = Add<CanvasGroup>("Accelerometer"),
                    Buttons = Add<CanvasGroup>("Buttons"),
                    SteeringWheel = Add<CanvasGroup>("Steering"),
                },
                Images = new Contoller.ClsImages
                {
                    ShowControlSelection = Empty("ShowControlSelectionImage"),
                    HideControlSelection = hideImage,
                },
            };
            controls.originalPositions = new Vector3[3];
            controls.TargetControlsPosition = new Vector3(0, -400, 0);
            controls.pauseTimerText = Add<Text>("PauseTimer");
        });
        // These objects got a CanvasGroup inside the Contoller's setup, so they receive their
        // Button only now, after its Awake. Shows still judges them by the CanvasGroup, which it
        // checks before the Button.
        Listen("Accelerometer", controller.SelectAccelerometerControl);
        Listen("Buttons", controller.SelectButtonControl);
        Listen("Steering", controller.SelectSteerControl);
        Tappable("ShowController", controller.ShowController);
        Tappable("AcceleratePress", () => controller.UiAccelerate(true));
        Tappable("AccelerateRelease", () => controller.UiAccelerate(false));
        Tappable("BrakePress", () => controller.UiBrakes(true));
        Tappable("BrakeRelease", () => controller.UiBrakes(false));

        // First play: the reward's Start comes before the achievement's.
        Add<FirstTimePlayReward>("FirstTimePlayReward");
        // The panel is built before the achievement so that the setup can receive its transform.
        // The close button is made the panel's child, so it is active only while the panel is.
        var panel = Empty("AchievementPanel");
        var achievement = Add<FirstAchievement>("FirstAchievement", first => first.achievementPanel = panel.transform);
        Tappable("CloseAchievement", achievement.CloseAchievementDialog, panel.transform);

        // Screenshots, saved in the data folder.
        var camera = Add<Camera>("MainCamera");
        var screenshot = Add<ScreenshotHandler>("Screenshot", handler =>
        {
            handler.targetCamera = camera;
            Set(handler, "path", Application.persistentDataPath);
        });
        Tappable("Capture", screenshot.CaptureScreenShot);

        // The garage's "new" tag, with a button for each car.
        var newCar = Add<SetNewCarStatus>("NewCarStatus", status =>
        {
            Set(status, "newText", Add<Text>("NewText"));
            status.newCarIndex = new[] { 1, 3 };
        });
        for (int i = 0; i < 4; i++)
        {
            // A copy per pass is needed because the lambdas would otherwise share the loop
            // variable, and every one would call ApplyStatus(4).
            int carIndex = i;
            Tappable("Car" + i, () => newCar.ApplyStatus(carIndex));
        }
    }

    // An object as the scene file holds it: its component has the inspector values before Awake.
    static T Add<T>(string name, Action<T> setup = null, Transform parent = null, bool active = true) where T : Component
    {
        // Empty replaces any entry of the same name in Objects. The earlier object stays in the
        // scene but can no longer be tapped by name.
        var go = Empty(name);
        go.transform.parent = parent;
        // Switching off before AddComponent holds back Awake and OnEnable until setup has filled
        // in the fields. SetActive(active) then runs them, or leaves them for later when active is
        // false or the parent is off.
        go.SetActive(false);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(active);
        return component;
    }

    static GameObject Empty(string name) => Objects[name] = new GameObject(name);

    // A private [SerializeField] value, as the scene file sets it.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The listener is added in setup, before the object is switched on.
    /// </summary>
    static GameObject Tappable(string name, UnityAction onClick, Transform parent = null) =>
        Add<Button>(name, button => button.onClick.AddListener(onClick), parent).gameObject;

    /// <summary>
    /// The object must already be in Objects, or the lookup throws KeyNotFoundException.
    /// </summary>
    static void Listen(string name, UnityAction onClick) =>
        Objects[name].AddComponent<Button>().onClick.AddListener(onClick);

    /// <summary>
    /// AdType is set before the caller's setup, and both happen before the handler's Awake.
    /// </summary>
    static GameObject AdButton(string name, AdTypes adType, Action<AdHandler> setup = null, bool active = true) =>
        Add<AdHandler>(name, handler =>
        {
            handler.AdType = adType;
            setup?.Invoke(handler);
        }, null, active).gameObject;

    /// <summary>
    /// The added Button has no listener here. Shows judges the object by its Image, which it checks
    /// first.
    /// </summary>
    static Image AdImage(string name)
    {
        var image = Add<Image>(name);
        image.gameObject.AddComponent<Button>();
        return image;
    }
}
