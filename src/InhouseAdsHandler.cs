/*
 * Downloads a JSON ads list, caches it and the app icons on disk, and shows other apps' icons on
 * two groups of UI images, rotating which entry appears from one run to the next. Start either
 * loads the saved config and runs updateUI, or downloads first when no config exists.
 * DownloadJsonDescriptor hands the text to updateMoreAppsPage, which compares the version and
 * configured URL with what is saved, rewrites the config, deletes stale icons when needed and then
 * calls updateUI. updateUI picks the next eligible entry for main and back ads and waits for
 * missing icons through WaitForImageToDownload and downloadImage. ShowAd then binds each image's
 * button to the store page or the install canvas, while PlayerPrefs keeps the rotation positions
 * between runs.
 */
using System;
using System.IO;
using MyCustomCode;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class InhouseAdsHandler : MonoBehaviour
{
    /// <summary>
    /// Keys read from the downloaded JSON root; the apps array key is KEY_APPLIST joined with a
    /// platform suffix, giving "AppsList-Android".
    /// </summary>
    private const string KEY_VERSION="Version";
    private const string KEY_APPLIST="AppsList";
    private const string KEY_IOS = "-iOS";
    private const string KEY_ANDROID = "-Android";

    /// <summary>
    /// Static, so the value from the last parsed download carries over to later scene loads; while
    /// it is false, updateUI returns before showing anything.
    /// </summary>
    static bool showAds = false;
    /// <summary>
    /// Compared with the URL saved in PlayerPrefs by IsAccountUrlChanged; pointing it somewhere new
    /// resets both rotation indices.
    /// </summary>
    public string configFileUrl ="https://ads-host.example/InhouseAds/Testads.json";

    /// <summary>
    /// Gates only the informational logs; errors are logged regardless.
    /// </summary>
    public bool LogOn;

    [SerializeField] [Header ("Main Ads")]
    private bool showMainAds;
    [SerializeField]
    private Image[] mainAds; 

    [SerializeField] [Header ("Back Ads")]
    private bool showBackAds;
    [SerializeField]
    private Image[] backAds;

    /// <summary>
    /// One entry of the apps array: AdType decides which slot may show it, and Id is the package id
    /// used for the installed check and the store link.
    /// </summary>
    private class AppItem
    {
        public string AdType { get; set; }
        public string AppTitle { get; set; }
        public string IconUrl { get; set; }
        public string Id { get; set; }

        public void Print()
        {
            Debug.Log("Title: " + AppTitle + ", icon url: " + IconUrl + ", id: " + Id);
        }
    }

    /// <summary>
    /// After parseResponse, AppsCount equals Items.Count; a Version of 0 or below turns display
    /// off.
    /// </summary>
    private class MoreAppsDescriptor
    {
        public int AppsCount { get; set; }
        public int Version { get; set; }
        public List<AppItem> Items { get; set; }

        public MoreAppsDescriptor()
        {
            Items = new List<AppItem>();
        }

        public void Print()
        {
            Debug.Log("Version: " + Version + ", AppsCount: " + AppsCount);
        }
    }

    /// <summary>
    /// The list in use, from the saved file or the latest accepted download; an index into Items is
    /// also the index of its cached icon file.
    /// </summary>
    private MoreAppsDescriptor _currentDesc;
    /// <summary>
    /// Set by checkForUpdates; once true, updateUI no longer starts downloads itself.
    /// </summary>
    static bool _updatesChecked;

    /// <summary>
    /// Indices rejected during the current main ad search; its count bounds that search.
    /// </summary>
    private List<int> installedMainAdApps = new List<int>();
    private List<int> installedBackAdApps = new List<int>();

    /// <summary>
    /// Copies the four string fields of one array element; an entry whose AdType matches neither
    /// Prefs.MainAd nor Prefs.BackAd is skipped by both searches in updateUI.
    /// </summary>
    private static AppItem parseItem(JSONNode node)
    {
        var item = new AppItem();

        item.AdType = node["AdType"];
        item.AppTitle = node["AppTitle"];
        item.IconUrl = node["IconUrl"];
        item.Id = node["Id"];

        return item;
    }

    /// <summary>
    /// Reads only the Android list; any exception while parsing or walking the array is logged and
    /// turns into null, which every caller checks for.
    /// </summary>
    private static MoreAppsDescriptor parseResponse(string json)
    {
        var platformKey = (KEY_ANDROID);

        try
        {
            var rec = new MoreAppsDescriptor();
            var root = JSON.Parse(json);
            // A Version of 3 against a saved Version of 2 counts as newer in updateMoreAppsPage.
            rec.Version = root[KEY_VERSION].AsInt;
            var apps = root[KEY_APPLIST + platformKey].AsArray;
            rec.AppsCount = apps.Count;

            for (int i = 0; i < apps.Count; i++)
            {
                var item = parseItem(apps[i]);
                rec.Items.Add(item);
            }

            return rec;
        }
        catch (Exception)
        {
            Debug.LogError("MoreAppsPage: Json parse error");
        }

        return null;
    }

    /// <summary>
    /// Checks if account url has been changed
    /// </summary>
    bool IsAccountUrlChanged()
    {
        // The first call only records the URL; a later call with a different configFileUrl resets
        // both rotation indices, stores the new URL and returns true.
        if (!PlayerPrefs.HasKey(Prefs.AccountUrl))
        {
            PlayerPrefs.SetString(Prefs.AccountUrl, configFileUrl);
            return false;
        }
        else if (PlayerPrefs.GetString(Prefs.AccountUrl) != configFileUrl)
        {
            // Clears only the ad keys; the rest of the game's saved data stays.
            PlayerPrefs.DeleteKey(Prefs.MainAdId);
            PlayerPrefs.DeleteKey(Prefs.BackAdId);
            PlayerPrefs.SetString(Prefs.AccountUrl, configFileUrl);
            return true;
        }

        return false;
    }

    // [STEP 1] Downloads remote ads-list file.
    IEnumerator DownloadJsonDescriptor()
    {
        // Yielding the WWW object suspends the coroutine until the request finishes; on an error
        // nothing further in the chain runs.
        WWW www = new WWW(configFileUrl);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("MoreAppsPage: WWW error: " + www.error);
        }
        else
        {
            if (LogOn)
            {
                Debug.Log("MoreAppsPage: Descriptor downloaded");
            }

            // [STEP 2] Once remote file has been downloaded check if local config exists
            yield return StartCoroutine(updateMoreAppsPage(www.text));
        }
    }

    /// <summary>
    /// The closure captures the package id, so each button opens its own store page.
    /// </summary>
    UnityAction getBtnAction(string id)
    {
        UnityAction btnAction = () =>
        {
            Application.OpenURL(GetUrl(id));
        };

        return btnAction;
    }

    string GetUrl(string id)
    {
        return "market://details?id=" + id;
    }
    /// <summary>
    /// Stores the id in appId before showing the canvas, so UiOpenAd later opens the app the player
    /// tapped.
    /// </summary>
    UnityAction GetBtnActionShowCanvas(string id)
    {
        UnityAction btnAction = () =>
        {
            appId = id;
            if (CnvInstallApp != null)
                ShowCanvas(CnvInstallApp);
            else
                UiOpenAd();
        };

        return btnAction;
    }

    /// <summary>
    /// The flag is set before the download starts, so the updateUI run at the end of this chain
    /// does not start another check.
    /// </summary>
    void checkForUpdates()
    {
        _updatesChecked = true;
        StartCoroutine(DownloadJsonDescriptor());
    }

    /// <summary>
    /// A parse failure leaves _currentDesc null, which updateUI reports before stopping.
    /// </summary>
    void loadConfig()
    {
        // Read configuration file
        string json = System.IO.File.ReadAllText(Utils.GetSettingsFilePath());

        // Parse config file
        _currentDesc = parseResponse(json);
    }

    // [STEP 3] Once config has been read, compare downloaded file with local config and update data accordingly
    IEnumerator updateMoreAppsPage(string responseJson)
    {
        // Parse downloaded file
        var dlDesc = parseResponse(responseJson);
        // The chain stops here and showAds keeps its earlier value.
        if (dlDesc == null)
        {
            Debug.LogError("MoreAppsPage: Error parsing downloaded descriptor file");
            yield break;
        }
        // A version of 0 or below hides ads even though the file is still saved below.
        showAds = dlDesc.Version > 0;

        // If ads-list file exists, load it
        if (Utils.ConfigFileExists())
        {
            // Check if account url has changed
            if (IsAccountUrlChanged() || (dlDesc.Version > _currentDesc.Version && dlDesc.Version > 0))
            {
                // Deletes icons by index of the old list so fresh ones are fetched; an old
                // AppsCount of 5 removes image files 0 to 4.
                for (int i = 0; i < _currentDesc.AppsCount; i++)
                {
                    var path = Utils.GetImagePath(i);
                    if (System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                }

                // Save newly downloaded data
                System.IO.File.WriteAllText(Utils.GetSettingsFilePath(), responseJson);
                // Replacing the reference lets a waiting updateUI notice, by reference comparison,
                // that the new list has been shown.
                _currentDesc = dlDesc;

                // forceReplace re-downloads each shown icon and skips the nested update check.
                yield return StartCoroutine(updateUI(true));
            }
            else
            {
                // If version of downloaded file is not greater than saved file, do nothing
                if (LogOn)
                {
                    Debug.Log("MoreAppsPage: Downloaded version is not new.");
                }
            }
        }
        // If file does not exist, save and assign newly downloaded data
        else
        {
            if (LogOn)
            {
                Debug.Log("MoreAppsPage: First time file load");
            }

            System.IO.File.WriteAllText(Utils.GetSettingsFilePath(), responseJson);
            _currentDesc = dlDesc;

            // checkForUpdates has already set _updatesChecked, so this updateUI neither downloads
            // first nor starts a check at its end.
            yield return StartCoroutine(updateUI());
        }
    }

    // Updates ads image data and downloads/writes new files if needed.
    // [ARG] forceReplace: If TRUE local image will be force replaced with downloaded one
    // [STEP 4] Show ads on UI
    IEnumerator updateUI(bool forceReplace = false)
    {
        // Null when the saved config failed to parse.
        if (_currentDesc == null)
        {
            Debug.LogError("MoreAppsPage: desciptor is NULL");
            yield break;
        }
        if (!forceReplace && !_updatesChecked)
        {
            // Kept for a reference comparison after the nested download, which may replace
            // _currentDesc.
            var cachedDesc = _currentDesc;
            yield return StartCoroutine(DownloadJsonDescriptor());
            // A newer list replaced the config and has been shown by updateMoreAppsPage already.
            if (_currentDesc != cachedDesc)
            {
                yield break;
            }
        }

        if (!showAds)
        {
            yield break;
        }

        // The running app's own package id, compared with each entry so the game never advertises
        // itself.
        string PackageName = Application.identifier;

        if (_currentDesc.Version > 0 && _currentDesc.AppsCount > 0)
        {
            int adsId;

            if(showMainAds)
            {
                // A missing key reads as 0; an out-of-range value, such as a saved 7 after the
                // list shrank to 5 entries, restarts at 0.
                adsId = PlayerPrefs.GetInt(Prefs.MainAdId);
                if (adsId >= _currentDesc.AppsCount || adsId < 0)
                {
                    adsId = 0;
                }
                // Skips entries that are not main ads, are this app itself, or are already
                // installed, wrapping past the end to index 0. Each skipped index is added to the
                // list, cleared for each search, so after AppsCount skips the whole coroutine ends.
                // That also leaves back ads and the later update check undone.
                installedMainAdApps.Clear();
                while (_currentDesc.Items[adsId].AdType != Prefs.MainAd || (PackageName == _currentDesc.Items[adsId].Id || IsAppInstalled(_currentDesc.Items[adsId].Id)))
                {
                    installedMainAdApps.Add(adsId);
                    if (installedMainAdApps.Count >= _currentDesc.AppsCount)
                    {
                        yield break;
                    }
                    adsId++;
                    if (adsId >= _currentDesc.AppsCount)
                    {
                        adsId = 0;
                    }
                }
                if (installedMainAdApps.Contains(adsId))
                {
                    installedMainAdApps.Remove(adsId);
                }

                // The icon file must exist before ShowAd loads it as a sprite.
                yield return StartCoroutine(WaitForImageToDownload(adsId, forceReplace));
                for (int i = 0; i < mainAds.Length; i++)
                {
                    ShowAd(mainAds[i], adsId);
                }

                // Saves the index after the one shown, wrapping; with 4 entries and index 3 shown,
                // the next run starts at 0.
                adsId++;

                if (adsId >= _currentDesc.AppsCount)
                {
                    adsId = 0;
                }

                PlayerPrefs.SetInt(Prefs.MainAdId,adsId);
            }
            if(showBackAds)
            {
                adsId = PlayerPrefs.GetInt(Prefs.BackAdId);
                if (adsId >= _currentDesc.AppsCount || adsId < 0)
                {
                    adsId = 0;
                }

                for (int i = 0; i < backAds.Length; i++)
                {

                    // Each back image searches from the index after the previous one, so
                    // consecutive images get different entries when enough are eligible; the skip
                    // list starts empty for each image.
                    installedBackAdApps.Clear();
                    while (_currentDesc.Items[adsId].AdType != Prefs.BackAd || (PackageName == _currentDesc.Items[adsId].Id || IsAppInstalled(_currentDesc.Items[adsId].Id)))
                    {
                        installedBackAdApps.Add(adsId);
                        if (installedBackAdApps.Count >= _currentDesc.AppsCount)
                        {
                            yield break;
                        }
                        adsId++;
                        if (adsId >= _currentDesc.AppsCount)
                        {
                            adsId = 0;
                        }
                    }
                    if (installedBackAdApps.Contains(adsId))
                    {
                        installedBackAdApps.Remove(adsId);
                    }

                    yield return StartCoroutine(WaitForImageToDownload(adsId, forceReplace));

                    ShowAd(backAds[i], adsId);

                    adsId++;

                    if (adsId >= _currentDesc.AppsCount)
                    {
                        adsId = 0;
                    }

                    // Saved after every image, so the next run continues from the last one shown.
                    PlayerPrefs.SetInt(Prefs.BackAdId, adsId);
                }
            }
            
        }

        // The download at the top of this method does not set _updatesChecked, so this call starts
        // another check and sets the flag; a newer version found then refreshes the images.
        if (!forceReplace && !_updatesChecked)
        {
            checkForUpdates();
        }
    }

    // Check if image exists if not, download it.
    // [ARG] forceReplace: If TRUE local image will be force replaced with downloaded one
    IEnumerator WaitForImageToDownload(int id, bool forceReplace = false)
    {
        // The single | evaluates both sides; the icon is fetched when its file is missing or
        // forceReplace is set, otherwise the cached file is kept.
        if (!File.Exists(Utils.GetImagePath(id)) | forceReplace)
        {
            // CoroutineWithData keeps the last value downloadImage yields, which is true or false.
            var cd = new CoroutineWithData(this, downloadImage(id));
            yield return cd.coroutine;
            if (!(bool)cd.result)
                Debug.LogError("MoreAppsPage: Failed to load image");
        }
    }

    // Assign loaded data to the ads
    // [ARG] targetImage Image comonents that will hold and display icon
    // [ARG] adId Ads-list respective index 
    void ShowAd(Image targetImage, int adId)
    {

        if (LogOn)
        {
            Debug.Log("Ad id: " + adId);
        }

        ItemContainer item = new ItemContainer();
        item.appName = _currentDesc.Items[adId].AppTitle;
        var id = _currentDesc.Items[adId].Id;
        item.btnAction = getBtnAction(id);
        // Loads the sprite by the same index used for the image path.
        item.sprite = Utils.GetSprite(adId);
        item.AdType = _currentDesc.Items[adId].AdType;

        // Makes the image visible again after HideAllAdButtons set its alpha to zero.
        targetImage.color = new Color(255, 255, 255, 255);
        targetImage.sprite = item.sprite;
        Button button = targetImage.GetComponent<Button>();
        // The listener of an ad shown before on this image is replaced, so a tap opens one app.
        button.onClick.RemoveAllListeners();
        // With an install canvas assigned, a tap shows it and remembers the id instead of opening
        // the store at once.
        if (CnvInstallApp == null)
        button.onClick.AddListener(item.btnAction);
        else
        button.onClick.AddListener(GetBtnActionShowCanvas(id));
    }

    // Download ad image
    // [ARG] index - Ads-list respective index
    // [RETURN] True if iamge has been downloaded
    IEnumerator downloadImage(int index)
    {
        // Writes the raw bytes to this index's image path, overwriting any earlier icon.
        WWW www = new WWW(_currentDesc.Items[index].IconUrl);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("MoreAppsPage: WWW error: " + www.error);
            // The last yielded value is the result read through CoroutineWithData.
            yield return false;
        }
        else
        {
            System.IO.File.WriteAllBytes(Utils.GetImagePath(index), www.bytes);
            yield return true;
        }
    }

    void Start()
    {
        // Images stay hidden until updateUI assigns a sprite, so a slot with no eligible entry
        // never appears.
        HideAllAdButtons();

       // Check if config file exists, if not download
        if (Utils.ConfigFileExists())
        {
            // The cached list is shown first; updateUI itself runs the remote check.
            loadConfig();
            StartCoroutine(updateUI());
        }
        else
        {
            // With no cache, nothing shows until the download chain finishes.
            checkForUpdates();
        }

        if (LogOn)
        {
            Debug.Log("MoreAppsPage: data path: " + Utils.GetSettingsFilePath());
        }
    }

    /// <summary>
    /// Asks Android's PackageManager for a launch intent for the package; a null intent or an
    /// exception counts as not installed. The search loops in updateUI call this for each
    /// candidate.
    /// </summary>
    public bool IsAppInstalled(string bundleID)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (Exception ex)
        {
            Debug.Log("exception" + ex.Message);
        }

        if (launchIntent == null)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Sets alpha to zero on every ad image while keeping its sprite and listeners.
    /// </summary>
    void HideAllAdButtons()
    {
        for (int i = 0; i < mainAds.Length; i++)
        {
            mainAds[i].color = new Color(255, 255, 255, 0);
        }

        for (int i = 0; i < backAds.Length; i++)
        {
            backAds[i].color = new Color(255, 255, 255, 0);
        }
    }

    /// <summary>
    /// PlayerPrefs keys, plus the AdType values that updateUI matches against.
    /// </summary>
    class Prefs
    {
        public const string AccountUrl = "AccountUrl";
        public const string MainAdId = "MainAdId";
        public const string BackAdId = "BackAdId";
        public const string MainAd = "MainAd";
        public const string BackAd = "BackAd";
    }

    #region UI Canvases
    [Header("Canvases")]
    public Canvas CnvInstallApp;
    #endregion UI Canvases

    #region MyDev
    /// <summary>
    /// Opens the store page for the id stored by the last tapped button; appId stays unset until a
    /// tap.
    /// </summary>
    public void UiOpenAd()
    {
        if (LogOn)
        {
            Debug.Log("AppLink: " + appId);
        }
        Application.OpenURL(GetUrl(appId));
    }
    /// <summary>
    /// Toggles only Canvas.enabled, so the canvas object itself stays active.
    /// </summary>
    void ShowCanvas(Canvas can, bool isOn = true)
    {
        can.enabled = isOn;
    }
    #endregion MyDev

    #region OtherFunctions
    string appId;
    [Header("Test (Deletable)")]
    public InputField IF_AppName;
    public string TargetAppBundleId;
    public Image AppInstalledIndicator;
    /// <summary>
    /// Test hook: checks the package name typed into the input field and colours the indicator
    /// green if installed, red otherwise.
    /// </summary>
    public void UiCheckInstalledApps()
    {
        TargetAppBundleId = IF_AppName.text;
        if (IsAppInstalled(TargetAppBundleId))
        {
            AppInstalledIndicator.color = Color.green;
        }
        else
        {
            AppInstalledIndicator.color = Color.red;
        }
    }

    /// <summary>
    /// Starts a new remote check; only a newer version or a changed URL refreshes the images.
    /// </summary>
    public void UiUpdateAds()
    {
        checkForUpdates();
    }

    public void UiLoadScene(int id)
    {
        SceneManager.LoadScene(id);
    }

    public void UiQuitGame()
    {
        Application.Quit();
    }

    public class ItemContainer
    {
        public Sprite sprite;
        public string appName;
        public UnityAction btnAction;
        public string AdType;
    }

    /// <summary>
    /// Runs target inside a wrapper coroutine, re-yielding each value so Unity still waits on
    /// yields such as WWW, and keeps the last one in result.
    /// </summary>
    class CoroutineWithData
    {
        public Coroutine coroutine { get; private set; }
        public object result;
        IEnumerator target;
        public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
        {
            this.target = target;
            this.coroutine = owner.StartCoroutine(Run());
        }

        IEnumerator Run()
        {
            while (target.MoveNext())
            {
                result = target.Current;
                yield return result;
            }
        }
    }

    #endregion OtherFunctions
}
