/*
 * Fetches cross-promotion settings with a POST request and, when the response enables it, fills
 * the promotion textures from files cached under the persistent data path or by downloading them.
 * LoadData starts the request. Its callback parses the JSON into data, sets IsEnable, and either
 * starts the image coroutine or marks loading complete. Update notifies registered observers once
 * both flags are true, then clears the list. GetTexture hands out the textures, and OnPressBanner
 * opens the promotion link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

public class FFCrossPromotion : MonoSingleton<FFCrossPromotion>
{
    public bool IsEnable;
    public bool IsCompleted;
    /// <summary>
    /// Sent as app_key in the info request, and appended as the c parameter when a promotion link
    /// opens.
    /// </summary>
    readonly string APP_KEY = "MCP";
    public FFCPData data = new FFCPData();
    List<IFFCrossPromotionObserver> listObserver = new List<IFFCrossPromotionObserver>();
    /// <summary>
    /// Only sources in this list are read from cache or downloaded; with just Banner here, the icon
    /// and popup textures stay null.
    /// </summary>
    List<FFXPMSource> listEnableSource = new List<FFXPMSource>
    {
        FFXPMSource.Banner
    };
    Texture2D textureBanner;
    Texture2D textureIcon;
    Texture2D texturePopup;

    void Start() { }

    void Update()
    {
        // Observers wait until loading finishes; if the server leaves the promotion disabled,
        // IsEnable stays false and SetImage is never called.
        if (IsEnable && IsCompleted)
        {
            for (int i = 0; i < listObserver.Count; i++)
            {
                listObserver[i].SetImage();
            }

            // Clearing means each observer is notified once; one added later is notified on the
            // following frame.
            listObserver.Clear();
        }
    }

    public void AddObserver(IFFCrossPromotionObserver obj)
    {
        // Duplicate registrations are ignored.
        if (!listObserver.Contains(obj))
            listObserver.Add(obj);
    }

    public void LoadData()
    {
        var req = new HTTPRequest(new Uri("https://ff_xpm.promo-server.example/ff_xpm/get_xpm_info"), OnRequestFinishedXPMInfo);
        req.MethodType = HTTPMethods.Post;

        req.AddField("app_key", APP_KEY);

        req.Send();
    }

    /// <summary>
    /// A failed request, a null parse result or a show_on other than 1 falls through to mark
    /// loading complete with nothing to show.
    /// </summary>
    void OnRequestFinishedXPMInfo(HTTPRequest originalrequest, HTTPResponse response)
    {
        if (originalrequest.State == HTTPRequestStates.Finished && response.IsSuccess)
        {
            data = JsonUtility.FromJson<FFCPData>(response.DataAsText);
            if (data != null)
            {
                IsEnable = data.show_on == 1;
                if (IsEnable)
                {
                    // Returning here leaves IsCompleted false until the coroutine sets it after
                    // the images are handled.
                    StartCoroutine(ImageCachingOrDownload());
                    return;
                }
            }
        }

        IsCompleted = true;
    }

    public Texture2D GetTexture(FFXPMSource source)
    {
        switch (source)
        {
            case FFXPMSource.Icon:
                return textureIcon;
            case FFXPMSource.Banner:
                return textureBanner;
            case FFXPMSource.Popup:
                return texturePopup;
            // Message shares the popup texture.
            case FFXPMSource.Message:
                return texturePopup;
            default:
                throw new ArgumentOutOfRangeException("source", source, null);
        }
    }

    IEnumerator ImageCachingOrDownload()
    {
        bool iconImageDownload = true;
        bool bannerImageDownload = true;
        bool popupImageDownload = true;

        // Cached files are used only when the saved version equals the server's table_version, and
        // nothing saved reads as 0. For example, saved 3 with server 3 reads existing files, while
        // server 4 downloads everything.
        if (PlayerPrefs.GetInt("FFXPMVer", 0) == data.data_version.table_version)
        {
            if (listEnableSource.Contains(FFXPMSource.Icon))
            {
                var path = GetCachePath(data.xpm_image_info.icon_name);

                if (path != null && System.IO.File.Exists(path))
                {
                    iconImageDownload = false;
                    var bytes = System.IO.File.ReadAllBytes(path);
                    // LoadImage replaces the 2x2 placeholder size with the decoded image's size.
                    textureIcon = new Texture2D(2, 2);
                    textureIcon.LoadImage(bytes);
                    Debug.Log("[XPM] icon image completed from local file");
                }
            }

            if (listEnableSource.Contains(FFXPMSource.Banner))
            {
                var path = GetCachePath(data.xpm_image_info.banner_name);

                if (path != null && System.IO.File.Exists(path))
                {
                    bannerImageDownload = false;
                    var bytes = System.IO.File.ReadAllBytes(path);
                    textureBanner = new Texture2D(2, 2);
                    textureBanner.LoadImage(bytes);
                    Debug.Log("[XPM] banner image completed from local file");
                }
            }

            if (listEnableSource.Contains(FFXPMSource.Popup))
            {
                var path = GetCachePath(data.xpm_image_info.front_popup_name);

                if (path != null && System.IO.File.Exists(path))
                {
                    popupImageDownload = false;
                    var bytes = System.IO.File.ReadAllBytes(path);
                    texturePopup = new Texture2D(2, 2);
                    texturePopup.LoadImage(bytes);
                    Debug.Log("[XPM] popup image completed from local file");
                }
            }
        }

        // The version is saved before downloads finish; a failed download is still retried on the
        // next run, because the cache check also needs the file to exist.
        PlayerPrefs.SetInt("FFXPMVer", data.data_version.table_version);

        // Each yield return waits for its download coroutine, so files are fetched one after
        // another.
        if (iconImageDownload)
        {
            if (listEnableSource.Contains(FFXPMSource.Icon))
                yield return StartCoroutine(downloadImage(data.xpm_image_info.url, data.xpm_image_info.icon_name, FFXPMSource.Icon));
        }

        if (bannerImageDownload)
        {
            if (listEnableSource.Contains(FFXPMSource.Banner))
                yield return StartCoroutine(downloadImage(data.xpm_image_info.url, data.xpm_image_info.banner_name, FFXPMSource.Banner));
        }

        if (popupImageDownload)
        {
            if (listEnableSource.Contains(FFXPMSource.Popup))
                yield return StartCoroutine(downloadImage(data.xpm_image_info.url, data.xpm_image_info.front_popup_name, FFXPMSource.Popup));
        }

        // Set whether or not each download succeeded, so GetTexture can return null for a failed
        // source.
        IsCompleted = true;
    }

    /// <summary>
    /// The request URL is the base url with the file name appended directly. On error, nothing is
    /// assigned or cached.
    /// </summary>
    IEnumerator downloadImage(string url, string fileName, FFXPMSource source)
    {
        WWW www = new WWW(url + fileName);

        yield return www;

        if (www.error == null)
        {
            if (source == FFXPMSource.Banner)
                textureBanner = www.texture;
            else if (source == FFXPMSource.Icon)
                textureIcon = www.texture;
            else if (source == FFXPMSource.Popup)
                texturePopup = www.texture;

            // The texture is already assigned, so a name rejected by GetCachePath still shows the
            // image but is not cached.
            var filePath = GetCachePath(fileName);

            if (filePath == null)
            {
                www.Dispose();
                yield break;
            }

            if (System.IO.File.Exists(filePath))
                System.IO.File.Delete(filePath);

            // The key is the enum name plus "Name", e.g. Banner gives "BannerName"; an empty
            // stored name yields a null path and is skipped.
            var oldFileName = PlayerPrefs.GetString(source + "Name", string.Empty);
            var fullPath = GetCachePath(oldFileName);

            if (fullPath != null && System.IO.File.Exists(fullPath))
            {
                System.IO.File.Delete(fullPath);
            }

            System.IO.File.WriteAllBytes(filePath, www.bytes);
            // Recording the name lets the next download for this source delete this file.
            PlayerPrefs.SetString(source + "Name", fileName);

            Debug.Log("[XPM] completed download file : " + fileName);
        }
        www.Dispose();
    }

    /// <summary>
    /// Returns the absolute path of fileName inside the persistent data folder, or null for an
    /// empty name or one that resolves outside it, e.g. "../x.png". The prefix gets a trailing
    /// separator, so a sibling folder whose name merely starts with the base name does not pass.
    /// </summary>
    string GetCachePath(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return null;

        var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(Application.persistentDataPath) ? "." : Application.persistentDataPath);
        var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
        var prefix = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + System.IO.Path.DirectorySeparatorChar;

        if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            return null;

        return fullPath;
    }

    public void OnPressBanner(FFXPMSource xpmSource)
    {
        string adset = string.Empty;

        switch (xpmSource)
        {
            case FFXPMSource.Icon:
                adset = "icon";
                break;
            case FFXPMSource.Banner:
                adset = "banner";
                break;
            case FFXPMSource.Popup:
                adset = "front_popup";
                break;
            case FFXPMSource.Message:
                adset = "message";
                break;
            default:
                throw new ArgumentOutOfRangeException("xpmSource", xpmSource, null);
        }

        // The link is xpm_url plus "&c=MCP&af_adset=" and the label, e.g. ending
        // "&c=MCP&af_adset=banner" for Banner; nothing opens when xpm_url is empty.
        if (!string.IsNullOrEmpty(data.xpm_url))
        {
            var strPromoteUrl = data.xpm_url + string.Format("&c={0}&af_adset={1}", APP_KEY, adset);
            Application.OpenURL(strPromoteUrl);
        }
    }
}
