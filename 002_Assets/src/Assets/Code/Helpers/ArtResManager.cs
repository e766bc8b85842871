/*
 * Loads and caches Unity AssetBundles from Application.persistentDataPath for UI atlases, fonts,
 * hero portraits, city level images and map images. It does this through static members and static
 * dictionaries that every caller shares. Most loads run synchronously with
 * AssetBundle.CreateFromFile and then call a LoadBandleFinishedHandler before returning. The hero,
 * city and map paths pass the texture name in the callback's text slot, so the handler can find
 * the UITexture queued for it and assign the loaded Texture. LoadFirstRequiredData is a coroutine
 * instead: it fetches through WWW, shares one request per path between concurrent callers and
 * saves downloaded bytes under persistentDataPath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ArtResManager : MonoBehaviour
{
    private static ArtResManager instance;

    private static ArtResManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ArtResManager();
            }

            return instance;
        }
    }


    /// <summary>
    /// True once a city level bundle has been created and stored; stays false if the city level
    /// file was missing, since CreateFromFile then yields null.
    /// </summary>
    public static bool InGameResourceLoaded()
    {
        return cityLevelAssetBundle != null;
    }

    #region Login

    /// <summary>
    /// 登录资源
    /// </summary>
    private static AssetBundle loginAssetBundle = null;
    /// <summary>
    /// Fallback portrait, used when a hero's own bundle file is missing or has no texture under the
    /// hero's name.
    /// </summary>
    public static string default_hero_sprite_name = "hero_1000";  // default hero picture name
    /// <summary>
    /// Hero portrait bundles keyed by sprite name; the default portrait's entry may hold null if
    /// its file was missing as well.
    /// </summary>
    private static Dictionary<string, AssetBundle> heroAssetBundleDict = new Dictionary<string, AssetBundle>(100);
    /// <summary>
    /// First texture found for each hero key; later loads for the same key do not replace it.
    /// </summary>
    private static Dictionary<string, Texture> heroTextureDict = new Dictionary<string, Texture>(100);
    /// <summary>
    /// UITextures waiting for a portrait, listed per sprite name; HeroBundleLoaded removes a list
    /// once its texture has been applied.
    /// </summary>
    private static Dictionary<string, List<TextureParam>> heroTexturePool = new Dictionary<string, List<TextureParam>>(100);
    /// <summary>
    /// Main布局资源
    /// </summary>
    private static Dictionary<string, AssetBundle> assetBundleDict = new Dictionary<string, AssetBundle>(100);

    public static AssetBundle LoginAssetBundle
    {
        get { return loginAssetBundle; }
        set { loginAssetBundle = value; }
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundle, such as textures shown by
    /// widgets; pass false to keep them. A null bundle is ignored.
    /// </summary>
    public static void UnLoadRes(AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        if (assetBundleToUnload != null)
            assetBundleToUnload.Unload(unloadAll);
    }

    #endregion


    #region Atlas

    /// <summary>
    /// 加载Atlas资源
    /// </summary>
    /// <param name="resName"></param>
    /// <param name="callback"></param>
    public static void LoadAtlasRes(string resName, LoadBandleFinishedHandler callback)
    {
        // Runs synchronously: the callback fires before this returns.
        LoadAssetBundle(resName, callback);
    }

    /// <summary>
    /// Only the bundle passed in is unloaded; the cached entry for resPath is dropped so the next
    /// LoadAtlasRes reads the file again.
    /// </summary>
    public static void UnloadAtlasRes(string resPath, AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        UnLoadRes(assetBundleToUnload, unloadAll);
        if (assetBundleDict.ContainsKey(resPath))
        {
            assetBundleDict.Remove(resPath);
        }
    }

    /// <summary>
    /// 首阶段资源加载，进入主游戏前加载
    /// </summary>
    private static Dictionary<string, WWWRef> firstLoadingWWWDict = new Dictionary<string, WWWRef>();
    public static IEnumerator LoadFirstRequiredData(string assetFilePath, LoadBandleFinishedHandler onFinish)
    {
        string assetPath = assetFilePath;
        // Each "//" in the resolved bundle path becomes "///".
        string bundlePath = GOLib.DynamicResource.AssetBundleTool.GetAssetBundleFullPath(assetPath).Replace("//", "///");

        // Local copy target; for example assetFilePath "ArtRes/Login.unity3d" gives
        // persistentDataPath + "/ArtRes/Login.unity3d".
        string localPath = Application.persistentDataPath + "/" + assetPath;
        string localPathWWW = "file:///" + localPath;

        bool isLoadFromLocal = false;

        WWWRef wwwRef = null;
        string loadPath;
        // isLoadFromLocal records whether that copy already exists, which decides below whether
        // downloaded bytes get saved.
        if (System.IO.File.Exists(localPath))
        {
            loadPath = localPathWWW;
            isLoadFromLocal = true;
        }
        else
        {
            loadPath = bundlePath;
            isLoadFromLocal = false;
        }

        loadPath = bundlePath;
        // Reuse a request already in flight for this path instead of starting a second download.
        if (firstLoadingWWWDict.ContainsKey(loadPath))
        {
            wwwRef = firstLoadingWWWDict[loadPath];
            wwwRef.refCount++;
        }
        else
        {
            wwwRef = new WWWRef();
            wwwRef.www = new WWW(loadPath);
            wwwRef.refCount++;
            firstLoadingWWWDict.Add(loadPath, wwwRef);
        }
        // Wait for download to complete
        yield return wwwRef.www;

        // Save to disk only when no local copy existed and the request returned bytes without
        // error; the parent folders are created first.
        if (!isLoadFromLocal && string.IsNullOrEmpty(wwwRef.www.error) && wwwRef.www.bytes != null && wwwRef.www.bytes.Length > 0)
        {
            EnsureFolderExist(localPath, Application.persistentDataPath);
            System.IO.File.WriteAllBytes(localPath, wwwRef.www.bytes);
        }

        if (onFinish != null)
        {
            // Release this caller's share: with two callers, the first leaves refCount at 1 and
            // keeps the entry, the second reaches 0 and removes it.
            wwwRef.refCount--;
            if (wwwRef.refCount <= 0)
            {
                firstLoadingWWWDict.Remove(loadPath);
            }

            // Unload(false) releases the bundle's file data but keeps objects already loaded from
            // it.
            if (wwwRef.www.assetBundle != null && wwwRef.refCount <= 0)
            {
                wwwRef.www.assetBundle.Unload(false);
            }
            else if (wwwRef.www.assetBundle == null)
            {
                Debug.Log("LoadFirstRequiredData " + assetFilePath + " get null!");
            }
                        
            onFinish(wwwRef.www.error, wwwRef.www.text, wwwRef.www.assetBundle);
        }

        if (wwwRef.refCount <= 0)
        {
            wwwRef.www.Dispose();
        }
    }

    /// <summary>
    /// Creates the folders between existedParentPath and the file in targetFilePath. Both paths are
    /// split on '/', empty segments are skipped, and the parent's segments must match the start of
    /// the target's; on the first mismatch nothing is created. Example: target
    /// "/d/app/ArtRes/Atlas/x.unity3d", parent "/d/app": after "d" and "app" match, i points at
    /// "ArtRes", so "/d/app/ArtRes" and then "/d/app/ArtRes/Atlas" are created.
    /// </summary>
    public static void EnsureFolderExist(string targetFilePath, string existedParentPath)
    {
        string[] fileNameArray = targetFilePath.Split(new char[] { '/' });
        string[] parentPathNameArray = existedParentPath.Split(new char[] { '/' });

        int i = 0;
        int j = 0;

        while (j < parentPathNameArray.Length)
        {
            // Empty segments from leading or doubled slashes are skipped in either path without
            // moving the other index.
            if (string.IsNullOrEmpty(fileNameArray[i]))
            {
                i++;
                continue;
            }

            if (string.IsNullOrEmpty(parentPathNameArray[j]))
            {
                j++;
                continue;
            }

            if (fileNameArray[i] != parentPathNameArray[j])
            {
                return;
            }

            i++;
            j++;
        }

        string currentTraceFolder = existedParentPath;
        // Stops one short of the end so the file name is not made into a folder.
        for (; i < fileNameArray.Length - 1; ++i)
        {
            if (string.IsNullOrEmpty(fileNameArray[i]))
            {
                continue;
            }

            currentTraceFolder = currentTraceFolder + "/" + fileNameArray[i];
            if (!System.IO.Directory.Exists(currentTraceFolder))
            {
                System.IO.Directory.CreateDirectory(currentTraceFolder);
            }
        }
    }

    #endregion

    #region Font

    /// <summary>
    /// 加载字体资源
    /// </summary>
    /// <param name="resName"></param>
    /// <param name="callback"></param>
    public static void LoadFontRes(string resName, LoadBandleFinishedHandler callback)
    {
        // Fonts share the atlas cache in assetBundleDict.
        LoadAssetBundle(resName, callback);
    }

    /// <summary>
    /// Same steps as UnloadAtlasRes, since fonts and atlases use one cache.
    /// </summary>
    public static void UnloadFontRes(string resPath, AssetBundle assetBundleToUnload, bool unloadAll = true)
    {
        UnLoadRes(assetBundleToUnload, unloadAll);
        if (assetBundleDict.ContainsKey(resPath))
        {
            assetBundleDict.Remove(resPath);
        }
    }

    #endregion

    #region Hero Image

    /// <summary>
    /// 加载Hero图片
    /// </summary>
    /// <param name="heroSpriteName"></param>
    /// <param name="texture"></param>
    /// <param name="needOriginPixcel"></param>
    /// <param name="scale"></param>
    public static void LoadHeroImage(string heroSpriteName, UITexture texture, bool needOriginPixcel = false, float scale = 1)
    {
        // The widget is queued before the load starts. Because the load calls back synchronously,
        // the queue is normally applied and cleared before this returns. If no texture is found,
        // the widget stays queued until a later load for this name succeeds.
        if (!heroTexturePool.ContainsKey(heroSpriteName))
        {
            heroTexturePool.Add(heroSpriteName, new List<TextureParam>());
        }

        heroTexturePool[heroSpriteName].Add(new TextureParam(texture, needOriginPixcel,scale));

        LoadHeroImageBundle(heroSpriteName, HeroBundleLoaded);
    }

    /// <summary>
    /// Applies the loaded hero texture to the waiting UITextures
    /// </summary>
    /// <param name="error"></param>
    /// <param name="key"></param>
    /// <param name="bundle"></param>
    private static void HeroBundleLoaded(string error, string key, AssetBundle bundle)
    {
        // A null bundle leaves the waiting widgets queued.
        if (bundle == null)
            return;
        // key is the requested sprite name even when the default bundle was loaded instead, so
        // this lookup can fail and fall back to the default texture name.
        UnityEngine.Object obj = bundle.Load(key, typeof(Texture));
        if (obj == null)
        {
            // default hero sprite didn't add to bundle
            obj = bundle.Load(default_hero_sprite_name, typeof(Texture));
        }

        Texture texture = obj as Texture;
        if (texture != null)
        {
            // Keep the first texture per key.
            if (!heroTextureDict.ContainsKey(key))
            {
                heroTextureDict.Add(key, texture);
            }

            if (heroTexturePool.ContainsKey(key))
            {
                List<TextureParam> param = heroTexturePool[key];
                foreach (var tex in param)
                {
                    // Each waiting widget gets the texture, then MakePixelPerfect when
                    // needOriginSize is set, then scaling. Convert.ToInt32 rounds half to even:
                    // width 101 at scale 0.5 gives 50.5, which becomes 50. Without needOriginSize
                    // the scale applies to the widget's current size.
                    tex.tex.mainTexture = texture;
                    if (tex.needOriginSize)
                        tex.tex.MakePixelPerfect();
                    tex.tex.width = Convert.ToInt32(tex.tex.width * tex.scale);
                    tex.tex.height = Convert.ToInt32(tex.tex.height * tex.scale);
                }
                // Dropping the list means a later load for the same name only serves widgets
                // queued after this point.
                heroTexturePool.Remove(key);
            }
        }
    }

    #endregion

    #region City Level Image
    // 攻城关卡图片
    public static void LoadCityLevelTexture(int cityLevel, UITexture uiTexture)
    {
        // Reloads only when the level differs from the last request, which is stored before
        // loading. Levels below 1 use image 1, so 0 followed by -1 loads the same file twice,
        // while repeating a level does nothing even if its file was missing.
        if (loadedCityLevel != cityLevel)
        {
            loadedCityLevel = cityLevel;

            // exception handle
            string textureName = string.Format("city_level_{0}", cityLevel < 1 ? 1 : cityLevel);

            // The last widget passed for a texture name is the one that receives it.
            cityLevelTexturePool[textureName] = uiTexture;

            if (cityLevelAssetBundle != null)
            {
                // The previous level's bundle is unloaded with unloadAll true, which destroys its
                // texture before the new one is loaded.
                UnLoadRes(cityLevelAssetBundle);
            }

            string filePath = string.Format("{0}/ArtRes/CityLevelImage/city_level_{1}.unity3d", Application.persistentDataPath, cityLevel < 1 ? 1 : cityLevel);

            // Synchronous; it yields null if the file is missing, and CityLevelBundleLoaded
            // ignores a null bundle.
            cityLevelAssetBundle = AssetBundle.CreateFromFile(filePath);
            CityLevelBundleLoaded(string.Empty, textureName, cityLevelAssetBundle);
        }
    }

    private static void CityLevelBundleLoaded(string error, string textureName, AssetBundle bundle)
    {
        if (bundle == null)
            return;
        // Exception handle
        UnityEngine.Object obj = bundle.Load(textureName, typeof(Texture));
        Texture texture = obj as Texture;
        if (texture != null)
        {
            // Loads the same texture a second time from the stored bundle to keep it in
            // loadedCityLevelTexture.
            loadedCityLevelTexture = cityLevelAssetBundle.Load(textureName, typeof(Texture)) as Texture;
            cityLevelTexturePool[textureName].mainTexture = texture;
        }
    }
    #endregion

    #region World Map Image
    // 加载地图图片
    public static void LoadMapTexture(int mapIndex, UITexture uiTexture)
    {
        // Index 0 selects the world map, which has its own bundle field. Any other index maps to
        // map_N, with N below 1 treated as 1, so -3 gives map_1. Repeating the last index does
        // nothing.
        if (loadedMapIndex != mapIndex)
        {
            loadedMapIndex = mapIndex;

            // exception handle
            string textureName = "";
            if (mapIndex == 0)  // world map
            {
                textureName = "world_map";

                if (worldMapAssetBundle != null)
                {
                    UnLoadRes(worldMapAssetBundle);
                }
            }
            else  // second map
            {
                textureName = string.Format("map_{0}", mapIndex < 1 ? 1 : mapIndex);

                // Only the bundle for this same map name is unloaded; other second-map bundles
                // stay cached until UnloadAllMap.
                if (mapAssetBundle.ContainsKey(textureName) && mapAssetBundle[textureName] != null)
                {
                    UnLoadRes(mapAssetBundle[textureName]);
                }
            }

            // Replaces any widget queued earlier under this name.
            mapTexturePool[textureName] = uiTexture;

            string filePath;
            AssetBundle assetBundle;
            if (mapIndex == 0)  // world map
            {
                filePath = string.Format("{0}/ArtRes/MapImage/world_map.unity3d", Application.persistentDataPath);
                assetBundle = worldMapAssetBundle = AssetBundle.CreateFromFile(filePath);
            }
            else  // second map
            {
                filePath = string.Format("{0}/ArtRes/MapImage/map_{1}.unity3d", Application.persistentDataPath, mapIndex < 1 ? 1 : mapIndex);
                var bundle = AssetBundle.CreateFromFile(filePath);
                // Replaces the unloaded bundle; a null result from a missing file is stored as
                // well.
                mapAssetBundle[textureName] = bundle;
                assetBundle = bundle;
            }

            MapBundleLoaded(string.Empty, textureName, assetBundle);
        }
    }

    private static void MapBundleLoaded(string error, string textureName, AssetBundle bundle)
    {
        if (bundle == null)
            return;
        // The texture goes to the widget queued under textureName in LoadMapTexture just before
        // this call.
        UnityEngine.Object obj = bundle.Load(textureName, typeof(Texture));
        Texture texture = obj as Texture;
        if (texture != null)
        {
            loadedMapTexture = texture;
            mapTexturePool[textureName].mainTexture = texture;
        }
    }

    /// <summary>
    /// Unloads every second-map bundle with unloadAll true and clears the widget and bundle maps.
    /// It also resets loadedMapIndex to -1, so the next LoadMapTexture call loads whatever index it
    /// gets. The world map bundle is not held in mapAssetBundle and stays loaded.
    /// </summary>
    public static void UnloadAllMap()
    {
        mapTexturePool.Clear();

        foreach (var bundle in mapAssetBundle.Values)
        {
            UnLoadRes(bundle);
        }
        mapAssetBundle.Clear();
        loadedMapIndex = -1;
    }
    #endregion

    /// <summary>
    /// Callback shape for every loader: an error text, then a string carrying the texture key in
    /// the hero, city and map paths and WWW text or an empty string elsewhere, then the bundle,
    /// which may be null.
    /// </summary>
    public delegate void LoadBandleFinishedHandler(string error, string text, AssetBundle bundle);

    #region LoadAssetBundle
    private static AssetBundle cityLevelAssetBundle = null;
    private static Dictionary<string, UITexture> cityLevelTexturePool = new Dictionary<string, UITexture>();
    private static Texture loadedCityLevelTexture;
    /// <summary>
    /// Last city level requested, or -1 before any request; it is compared with the raw argument,
    /// not the clamped one.
    /// </summary>
    private static int loadedCityLevel = -1;
    private static AssetBundle worldMapAssetBundle = null;
    /// <summary>
    /// Second-map bundles keyed by texture name such as "map_2"; the world map is kept in
    /// worldMapAssetBundle instead.
    /// </summary>
    private static Dictionary<string, AssetBundle> mapAssetBundle = new Dictionary<string, AssetBundle>(12);
    private static Dictionary<string, UITexture> mapTexturePool = new Dictionary<string, UITexture>(12);
    private static Texture loadedMapTexture;
    /// <summary>
    /// -1 before any load and after UnloadAllMap, so the next call with any other index goes
    /// through.
    /// </summary>
    private static int loadedMapIndex = -1;

    /// <summary>
    /// Looks up or creates the bundle for a path relative to persistentDataPath and calls back
    /// synchronously in both cases; callback must not be null.
    /// </summary>
    public static void LoadAssetBundle(string path, LoadBandleFinishedHandler callback)
    {
        if (!assetBundleDict.ContainsKey(path))
        {
            string filePath = string.Format("{0}/{1}", Application.persistentDataPath, path);

            assetBundleDict[path] = AssetBundle.CreateFromFile(filePath);
            callback(string.Empty, string.Empty, assetBundleDict[path]);
        }
        else
        {
            callback(string.Empty, string.Empty, assetBundleDict[path]);
        }
    }

    /// <summary>
    /// Loads the hero's own bundle, or falls back to the default portrait bundle when that file is
    /// missing. The fallback is cached only under the default name, so a missing hero file is tried
    /// again on each call. The callback receives heroSpriteName in both cases, so HeroBundleLoaded
    /// fills the widgets queued under the requested name.
    /// </summary>
    private static void LoadHeroImageBundle(string heroSpriteName, LoadBandleFinishedHandler callback)
    {
        string key = heroSpriteName;

        string filePath = string.Format("{0}/ArtRes/HeroImage/{1}.unity3d", Application.persistentDataPath, key);
        if (!heroAssetBundleDict.ContainsKey(key))
        {
            AssetBundle bundle = AssetBundle.CreateFromFile(filePath);
            if (bundle == null) // hero dict not exist
            {
                key = default_hero_sprite_name;
                if (heroAssetBundleDict.ContainsKey(key) && heroAssetBundleDict[key] != null)
                {
                    bundle = heroAssetBundleDict[key];
                }
                else
                {
                    filePath = string.Format("{0}/ArtRes/HeroImage/{1}.unity3d", Application.persistentDataPath, default_hero_sprite_name);

                    bundle = AssetBundle.CreateFromFile(filePath);
                    heroAssetBundleDict[key] = bundle;
                }

            }
            else
            {
                heroAssetBundleDict.Add(key, bundle);
            }

            callback(string.Empty, heroSpriteName, bundle);
        }
        else
        {
            // A cached null bundle, which is possible for the default name, gets no callback and
            // leaves the widgets queued.
            if (heroAssetBundleDict[key] != null)
            {
                callback(string.Empty, key, heroAssetBundleDict[key]);
            }
        }
    }

    /// <summary>
    /// Coroutine: waits for the WWW download, caches any bundle under key in assetBundleDict, then
    /// reports the WWW error and text.
    /// </summary>
    private static IEnumerator DoDownloadSingleAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        // 从指定URL下载解压(LZMA压缩)AssetBundle
        WWW www = new WWW(url);

        yield return www;

        if (www.assetBundle != null)
        {
            assetBundleDict[key] = www.assetBundle;
        }

        if (onFinish != null)
        {
            onFinish(www.error, www.text, www.assetBundle);
        }
    }

    /// <summary>
    /// Like DoDownloadSingleAssetBundle, but caches in heroAssetBundleDict and passes key as the
    /// text argument, the shape HeroBundleLoaded expects.
    /// </summary>
    private static IEnumerator DoDownloadHeroAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        // 从指定URL下载解压(LZMA压缩)AssetBundle
        WWW www = new WWW(url);

        yield return www;

        if (www.assetBundle != null)
        {
            heroAssetBundleDict[key] = www.assetBundle;
        }

        if (onFinish != null)
        {
            onFinish(www.error, key, www.assetBundle);
        }
    }

    /// <summary>
    /// Stores the result in the single city level field, replacing any bundle reference held there.
    /// </summary>
    private static IEnumerator DoDownloadCityAssetBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        // 从指定URL下载解压(LZMA压缩)AssetBundle
        WWW www = new WWW(url);

        yield return www;

        if (www.assetBundle != null)
        {
            cityLevelAssetBundle = www.assetBundle;
        }

        if (onFinish != null)
        {
            onFinish(www.error, key, www.assetBundle);
        }
    }

    /// <summary>
    /// Stores the result in worldMapAssetBundle whatever key is given.
    /// </summary>
    private static IEnumerator DoDownloadMapBundle(string key, string url, LoadBandleFinishedHandler onFinish)
    {
        Debug.Log("Attempting to download this file: " + url);

        // 从指定URL下载解压(LZMA压缩)AssetBundle
        WWW www = new WWW(url);

        yield return www;

        if (www.assetBundle != null)
        {
            worldMapAssetBundle = www.assetBundle;
        }

        if (onFinish != null)
        {
            onFinish(www.error, key, www.assetBundle);
        }
    }
    #endregion

    #region 资源路径
    /// <summary>
    /// Paths are relative to persistentDataPath, which LoadAssetBundle prepends.
    /// </summary>
    public static string Login_Res_Path = "ArtRes/Atlas/Login.unity3d";
    public static string City_Res_Path = "ArtRes/Atlas/City.unity3d";
    public static string World_Map_Res_Path = "ArtRes/Atlas/WorldMap.unity3d";
    public static string Activity_Res_Path = "ArtRes/Atlas/Activity.unity3d";
    public static string Building_Res_Path = "ArtRes/Atlas/Building.unity3d";
    public static string LessUsed_Res_Path = "ArtRes/Atlas/LessUsed.unity3d";
    public static string Family_Res_Path = "ArtRes/Atlas/Family.unity3d";
    public static string AttackCity_Res_Path = "ArtRes/Atlas/AttackCity.unity3d";
    public static string Portral_Res_Path = "ArtRes/Atlas/Portral.unity3d";
    public static string Battle_Res_Path = "ArtRes/Atlas/Battle.unity3d";
    public static string Main_Res_Path = "ArtRes/Atlas/Main.unity3d";
    /// <summary>
    /// Same file as Main_Res_Path, so both resolve to one cache entry.
    /// </summary>
    public static string MainGray_Res_Path = "ArtRes/Atlas/Main.unity3d";
    public static string Person_Res_Path = "ArtRes/Atlas/Person.unity3d";
    public static string PersonAnimation_Res_Path = "ArtRes/Atlas/PersonAnimation.unity3d";
    public static string Resource_Res_Path = "ArtRes/Atlas/Resource.unity3d";
    public static string StableUse_Res_Path = "ArtRes/Atlas/StableUse.unity3d";
    public static string Task_Res_Path = "ArtRes/Atlas/Task.unity3d";
    public static string VIP_Res_Path = "ArtRes/Atlas/VIP.unity3d";
    #endregion



    #region Font
    public static string FZL2JW_Res_Path = "Font/FZL2JW.unity3d";
    public static string LTHJ_Res_Path = "Font/FZY3JW.unity3d";
    #endregion

    #region login
    public static string loginMain_Res_Path = "ArtRes/Login.unity3d";
    #endregion

}
