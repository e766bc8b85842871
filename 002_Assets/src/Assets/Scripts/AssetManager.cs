/*
 * Keeps the game's asset bundles in Unity's writable persistent-data folder up to date and loads
 * them back. At start-up it compares the art version built into Resources with the one stored on
 * disk. If the built-in one is newer, it deletes old bundles and copies the packaged bundles and
 * ArtBundles.zip out, either through an Android call or by direct file copy, then extracts the zip
 * on a worker thread. The worker only sets static flags, which Update reads on the main thread to
 * stamp the art version and start the server check. The server check downloads a verify table and
 * a data zip when the server version is higher, MD5-checks each bundle, copies passing files into
 * DataClass and records the new data version.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Threading;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using SimpleJson;

using GOLib.DynamicResource;

public class AssetManager
{
    /// <summary>
    /// The first argument is the WWW error text, and the second is the loaded object, which is null
    /// when the bundle could not be opened or loading it threw.
    /// </summary>
    public delegate void LoadBandleFinishedHandler(string error, UnityEngine.Object loadObject);

    private const string DATA_VERSION_FILE_NAME = "AssetBundleVersion.txt";

    private const string ART_VERSION_FILE_NAME = "ArtAssetsVersion.txt";

    /// <summary>
    /// Starts at 150 as a progress total; CopyStandaloneResource replaces it with the real bundle
    /// count plus one for the zip.
    /// </summary>
    public static int ASSETBUNDLE_TOTAL_COUNT = 150;

    /// <summary>
    /// Progress counter shown against ASSETBUNDLE_TOTAL_COUNT; it is set equal to the total when no
    /// art copy is needed, so progress reads full.
    /// </summary>
    public static int ASSETBUNDLE_COPIED_COUNT = 0;

    public static int SERVER_DATA_VERSION = 0;

    public static int LOCAL_DATA_VERSION = 0;

    public static int COPIED_DATA_VERSION = 0;

    /// <summary>
    /// Files written so far by ExtractZipFile; it may be updated from the extraction thread.
    /// </summary>
    public static int extractNumber = 0;

    /// <summary>
    /// Entry count of the archive being extracted, including directory entries, so extractNumber
    /// can finish below it.
    /// </summary>
    public static int extractCount = 0;

    public static int DOWNLOAD_SERVER_DATA_COUNT = 0;

    private static string STREAMING_ASSETS_PATH;

    public static string PERSISTENT_DATA_PATH;

    /// <summary>
    /// Table from the server keyed by bundle path relative to the unzip folder with forward
    /// slashes; each value is the file's MD5 as lowercase hex.
    /// </summary>
    private static JsonObject verifyInfo;

    /// <summary>
    /// Set by the extraction thread when it ends, whether it succeeded or not, and consumed and
    /// cleared by Update on the main thread.
    /// </summary>
    private static bool zipExtracted = false;

    /// <summary>
    /// Written before zipExtracted becomes true, so by the time Update sees the flag this already
    /// holds the outcome.
    /// </summary>
    private static bool artExtractSucceeded = false;

    public static System.Action Event_ProcessHotDataFinish;

    public static System.Action<int> Event_ArtVersionChanged;

    public static System.Action<int> Event_DataVersionChanged;

    /// <summary>
    /// Must run before any other member, because every path below is built from these two cached
    /// roots; caching them also lets the worker thread use the paths.
    /// </summary>
    public static void Init()
    {
        PERSISTENT_DATA_PATH = Application.persistentDataPath;
        STREAMING_ASSETS_PATH = Application.streamingAssetsPath;
    }

    /// <summary>
    /// A version file that holds 0 counts as missing, the same as an absent file.
    /// </summary>
    public static bool dataVersionFileExist()
    {
        return GetLocalDataVersion() != 0;
    }

    public static bool artVersionFileExist()
    {
        return GetLocalArtVersion() != 0;
    }

    // 获取本地，可读写目录的美术版本
    public static int GetLocalArtVersion()
    {
        // An absent file yields 0; text that is not an integer makes Convert.ToInt32 throw rather
        // than return 0.
        string path = PERSISTENT_DATA_PATH + "/" + ART_VERSION_FILE_NAME;
        int version;
        if (File.Exists(path))
        {
            string versionStr = File.ReadAllText(path);
            version = System.Convert.ToInt32(versionStr);
            return version;
        }
        return 0;
    }

    // 获取本地，可读写目录的数据版本
    public static int GetLocalDataVersion()
    {
        string path = PERSISTENT_DATA_PATH + "/" + DATA_VERSION_FILE_NAME;
        if (File.Exists(path))
        {
            string versionStr = File.ReadAllText(path);
            int version = System.Convert.ToInt32(versionStr);
            return version;
        }
        return 0;
    }

    /// <summary>
    /// Extracts every file entry of the archive into outFolder, recreating subfolders and
    /// overwriting existing files, and reports progress through extractCount and extractNumber; a
    /// null or empty password leaves the archive unencrypted.
    /// </summary>
    private static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
    {
        ZipFile zf = null;
        try
        {
            FileStream fs = File.OpenRead(archiveFilenameIn);
            zf = new ZipFile(fs);
            if (!string.IsNullOrEmpty(password))
            {
                zf.Password = password;
            }

            // Example: an archive with 10 entries, 2 of them directories, sets extractCount to 10,
            // while extractNumber ends at 8.
            extractCount = (int)zf.Count;
            extractNumber = 0;

            foreach (ZipEntry zipEntry in zf)
            {
                if (!zipEntry.IsFile)
                {
                    continue;           // Ignore directories
                }

                string entryFileName = zipEntry.Name;
                // Resolves the target path and requires it to start with outFolder plus a
                // separator; an entry named "../x" resolves outside the folder and is skipped.
                if (!Path.GetFullPath(Path.Combine(outFolder, entryFileName)).StartsWith(Path.GetFullPath(outFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar))
                {
                    continue;
                }

                byte[] buffer = new byte[4096];
                Stream zipStream = zf.GetInputStream(zipEntry);

                string fullZipToPath = Path.Combine(outFolder, entryFileName);
                string directoryName = Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                // The "using" will close the stream even if an exception occurs.
                using (FileStream streamWriter = File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }

                extractNumber++;
            }
        }
        finally
        {
            if (zf != null)
            {
                // Closing the ZipFile with IsStreamOwner set also closes the FileStream opened
                // above.
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
            }
        }
    }

    // 加载可读写目录的AB
    public static UnityEngine.Object LoadData(string assetFilePath, string dataFileName)
    {
        // Reads only the hot-updated copy under DataClass and does not fall back to the packaged
        // bundle, so a missing file gives null.
        string bundleFullPath = string.Format("{0}/DataClass/{1}", PERSISTENT_DATA_PATH, assetFilePath);
        AssetBundle bundle = AssetBundle.CreateFromFile(bundleFullPath);
        if (bundle != null)
        {
            UnityEngine.Object obj = bundle.Load(dataFileName);
            // Unload(false) releases the bundle's file data but keeps the already loaded object
            // usable.
            bundle.Unload(false);
            return obj;
        }
        else
        {
            Debug.Log("LoadData " + dataFileName + " get null!");
            return null;
        }
    }

    // 加载那个大的AB包
    public static IEnumerator LoadPackedData(string assetFilePath, string dataFileName, LoadBandleFinishedHandler onFinish, bool justPackage = false)
    {
        // 相对路径
        string assetPath = string.Format("DataClass/{0}", assetFilePath);
        // 完整路径
        string bundlePath = AssetBundleTool.GetAssetBundleFullPath(assetPath);
        // 本地路径
        string localPath = Application.persistentDataPath + "/" + assetPath;
        string localWWWPath = "file:///" + localPath;
        WWW www = null;
        try
        {
            // justPackage forces the packaged bundle; otherwise a downloaded copy in persistent
            // DataClass takes precedence when it exists.
            if (justPackage)
                www = new WWW(bundlePath);
            else {
                if (File.Exists(localPath))
                    www = new WWW(localWWWPath);
                else
                    www = new WWW(bundlePath);
            }
        }
        catch (System.Exception e)
        {
            // The dialog's confirm button runs ExceptionConfirmCallback, which wipes persistent
            // data.
            UISystem.ShowDialog(
                "LoadPackedData WWW Exception, game will restart",
                string.Empty,
                ConfirmStyle.Yes,
                XiaoChanStyle.normal,
                ExceptionConfirmCallback,
                null,
                "OK",string.Empty);
        }
            
        yield return www;

        // Without a callback the bundle is never opened, so the request only waits on the
        // download.
        if (onFinish != null)
        {
            UnityEngine.Object loadObject = null;
            if (www.assetBundle != null)
            {
                try
                {
                    loadObject = www.assetBundle.Load(dataFileName);
                    www.assetBundle.Unload(false);
                }
                catch(System.Exception e)
                {
                    UISystem.ShowDialog(
                        "LoadPackedData Exception, game will restart",
                        string.Empty,
                        ConfirmStyle.Yes,
                        XiaoChanStyle.normal,
                        ExceptionConfirmCallback,
                        null,
                        "OK",string.Empty);                }
            }
            else Debug.Log("LoadPackedData " + dataFileName + " get null!");
            // Called even when loading failed, in which case loadObject is null.
            onFinish(www.error, loadObject);
        }
    }

    /// <summary>
    /// Recursively deletes every file under persistent data, including both version files, so the
    /// next ProcessHotData treats the device as a first install; folders remain, and the result
    /// argument is not used.
    /// </summary>
    public static void ExceptionConfirmCallback(bool result)
    {
		// 删除所有存储文件
        foreach (string filePath in Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories))
        {
            File.Delete(filePath);
        }
    }

    private static void EnsurePathExist(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    public static void Update()
    {
        // Polled every frame so the work after extraction runs on the thread that calls Update,
        // not on the extraction thread.
        if (zipExtracted)
        {
            OnZipExtracted();
            zipExtracted = false;
        }
    }

    // 处理热更新
    public static void ProcessHotData()
    {
        // True on first run or when the built-in art version exceeds the stored one; only then are
        // the bundles copied and unpacked.
        bool artUpdate = artDataUpgrade();
        if (artUpdate)
        {
            Debug.Log("开始解包本地Assets");
            GameManager.Phase = GamePhase.CopyLocalData;

            ASSETBUNDLE_COPIED_COUNT = 0;
            // 删除旧的外置资源
            DeleteOldAssetBundles();
            // 判断是否第一次
            bool firstTime = !dataVersionFileExist();
            // 如果是第一次启动的话，需要把本地的数据全部复制到外置目录
            // 开始复制
            if (Application.platform == RuntimePlatform.Android)
                AndroidInterfaces.CallStartCopyAssetBundles(firstTime);
            else
                CopyStandaloneResource();
        }
        else
        {
            // No copy is needed, so progress is marked complete and the flow goes straight to the
            // server version check.
            ASSETBUNDLE_COPIED_COUNT = ASSETBUNDLE_TOTAL_COUNT;
            StartUpdateRemoteAsset();
        }
    }

    /// <summary>
    /// Example: built-in version 5 with stored 4 returns true, and stored 5 or 6 returns false. A
    /// missing stored file returns true; Resources.Load takes the name without its extension.
    /// </summary>
    public static bool artDataUpgrade()
    {
        // 可读写目录
        string path = PERSISTENT_DATA_PATH + "/" + ART_VERSION_FILE_NAME;
        // 包体中版本文件
        string versionStr = (UnityEngine.Resources.Load(ART_VERSION_FILE_NAME.Replace(".txt", "")) as UnityEngine.TextAsset).text;
        int localArtVersion = System.Convert.ToInt32(versionStr);
        // 读取资源中的AB包的版本
        if (File.Exists(path))
        {
            string localVersionStr = File.ReadAllText(path);
            int currentArtVersion = System.Convert.ToInt32(localVersionStr);
            bool update = localArtVersion > currentArtVersion;
            return update;
        }
        return true;
    }

    // 更新本地美术版本号
    public static void updateArtVersion()
    {
        string path = PERSISTENT_DATA_PATH + "/" + ART_VERSION_FILE_NAME;
        string versionStr = (UnityEngine.Resources.Load(ART_VERSION_FILE_NAME.Replace(".txt", "")) as UnityEngine.TextAsset).text;
        int version = System.Convert.ToInt32(versionStr);

        // Listeners are notified before the file is written, with the built-in version that is
        // about to be stored.
        if (Event_ArtVersionChanged != null)
            Event_ArtVersionChanged(version);
        File.WriteAllText(path, version.ToString());
    }

    // 删除旧的AB包
    private static void DeleteOldAssetBundles()
    {
        // 如果有数据文件，表示不是第一次，那么跳过DataClass文件夹，否则全部删除
        if (dataVersionFileExist())
        {
            //（不是第一次安装）不删除persistentDataPath中的数据文件
            string[] fileNames = Directory.GetFiles(PERSISTENT_DATA_PATH, "*.unity3d", SearchOption.AllDirectories);
            foreach (string file in fileNames)
            {
                // When a data version exists, bundles whose path contains DataClass are
                // hot-updated data and survive; on a first install every bundle is removed.
                if (!file.Contains("DataClass"))
                    File.Delete(file);
            }
        }
        else
        {
            //（第一次安装）删除persistentDataPath中的所有文件
            string[] fileNames = Directory.GetFiles(PERSISTENT_DATA_PATH, "*.unity3d", SearchOption.AllDirectories);
            foreach (string file in fileNames)
            {
                File.Delete(file);
            }
        }

        // 安装包里存在这个文件的，将其删除
        DeleteArtZipFile();
    }

    // 删掉以前的美术zip包
    private static void DeleteArtZipFile()
    {
        string file = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }

    // 复制PC端资源，仅限客户端使用
    private static void CopyStandaloneResource()
    {
        Debug.Log("复制Editor版的Assets");

        string[] nonJARInStreamingAssetsPaths = Directory.GetFiles(STREAMING_ASSETS_PATH, "*.unity3d", SearchOption.AllDirectories);
        string artZipFilePath = STREAMING_ASSETS_PATH + "/ArtBundles.zip";
        string bandleDestinPath = PERSISTENT_DATA_PATH + "/ArtBundles.zip";

        // The extra one counts the zip. For example, 40 bundles give a total of 41.
        ASSETBUNDLE_TOTAL_COUNT = nonJARInStreamingAssetsPaths.Length + 1;
        foreach (string file in nonJARInStreamingAssetsPaths)
        {
            // Swapping the root keeps each bundle's relative folder layout under persistent data.
            string toPath = file.Replace(STREAMING_ASSETS_PATH, PERSISTENT_DATA_PATH);
            EnsurePathExist(Path.GetDirectoryName(toPath));
            File.Copy(file, toPath, true);
            ASSETBUNDLE_COPIED_COUNT++;
        }
        EnsurePathExist(Path.GetDirectoryName(bandleDestinPath));
        ASSETBUNDLE_COPIED_COUNT++;
        File.Copy(artZipFilePath, bandleDestinPath, true);
        // Copying is synchronous, so extraction can start immediately afterwards.
        CopyAssetBundleFinish();
    }

    // 通知资源已赋值到可读写，开始解压
    public static void CopyAssetBundleFinish()
    {
        // Cleared before the thread starts so that a stale true cannot trigger OnZipExtracted
        // before this extraction ends.
        zipExtracted = false;
        
        // Extraction runs on a background thread; its result reaches the main thread only through
        // the static flags read by Update.
        Thread thread = new Thread(ExtractArtFiles);
        thread.Start();
    }

    // 解压美术文件
    private static void ExtractArtFiles()
    {
        Debug.Log("开始解包美术资源");

        GameManager.Phase = GamePhase.UnzipLocalData;

        string bundleDestinPath = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
        try
        {
            ExtractZipFile(bundleDestinPath, null, PERSISTENT_DATA_PATH);
            artExtractSucceeded = true;
        }
        catch (System.Exception e)
        {
            artExtractSucceeded = false;
            Debug.LogError(e);
        }
        // Set last, after artExtractSucceeded, so Update never acts on a half-finished result.
        zipExtracted = true;

        Debug.Log("解包美术资源完成");
    }

    // 主线程触发
    public static void OnZipExtracted()
    {
        // 更新本地美术版本
        if (artExtractSucceeded)
            updateArtVersion();
        // Records the data version as copied and notifies listeners whether or not extraction
        // succeeded.
        COPIED_DATA_VERSION = LOCAL_DATA_VERSION;
        if (Event_DataVersionChanged != null)
            Event_DataVersionChanged(COPIED_DATA_VERSION);
        // The flow continues even after a failed extraction; because the art version is then left
        // unstamped, the next launch copies and extracts again.
        StartUpdateRemoteAsset();
    }

    // 开始更新服务端的美术数据
    public static void StartUpdateRemoteAsset()
    {
        Debug.Log("开始请求服务端热更数据版本");
        GameManager.Phase = GamePhase.CheckSeverDataVersion;
        NetworkManager.Instance.GetDataVersion(HandleGetDataVersionFinish);
    }

    // 获取数据版本回调
    private static void HandleGetDataVersionFinish(JsonObject data)
    {
        Debug.Log("GetDataVersionFinish --------------- " + data.ToString());
        // A code other than CODE_OK leaves the flow stopped, with no download and no finish event.
        int code = System.Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            SERVER_DATA_VERSION = System.Convert.ToInt32(data["version"]);
            int localDataVersion = GetLocalDataVersion();
            // Example: server 12 and local 10 start the download, while equal or lower versions
            // finish immediately.
            if (SERVER_DATA_VERSION > localDataVersion)
            {
                Debug.Log("开始下载热更校验文件");
                DownloadManager.Instance.DownloadDataVerifyFile(HandleDownloadDataVerifyFileFinish);
            }
            else
            {
                if (Event_ProcessHotDataFinish != null)
                    Event_ProcessHotDataFinish();
            }
        }
    }

    private static void HandleDownloadDataVerifyFileFinish(JsonObject data)
    {
        verifyInfo = data;
        Debug.Log("开始下载热更数据");
        // The callback receives the downloaded file's name relative to persistent data.
        DownloadManager.Instance.DownloadDataFile(VerifyDownloadedDataFile);
    }

    private static void VerifyDownloadedDataFile(string fileName)
    {
        Debug.Log("开始校验热更数据");
        GameManager.Phase = GamePhase.VerifyDownloadedData;
        string downloadFilePath = PERSISTENT_DATA_PATH + "/" + fileName;
        // Unpacks into a scratch unzip folder so that nothing reaches DataClass before it passes
        // the check.
        ExtractZipFile(downloadFilePath, null, PERSISTENT_DATA_PATH + "/unzip");

        string unzipDirPath = PERSISTENT_DATA_PATH + "/unzip";
        string[] filePaths = Directory.GetFiles(unzipDirPath, "*.unity3d", SearchOption.AllDirectories);

        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        bool isVerifySucceeded = true;

        foreach (string file in filePaths)
        {
            // Formats the hash as lowercase hex without dashes to match the values in verifyInfo.
            string md5Str = System.BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", string.Empty).ToLower();

            // Drops the unzip folder and its separator and turns backslashes into slashes, so the
            // path matches the table keys.
            string relativePath = file.Substring(unzipDirPath.Length + 1);
            relativePath = relativePath.Replace('\\', '/');
            bool containsKey = verifyInfo.ContainsKey(relativePath);
            if (containsKey)
            {
                string verifyKey = ((object)verifyInfo[relativePath]).ToString();
                // A mismatch ends the loop, but files already copied to DataClass in earlier
                // iterations stay there.
                isVerifySucceeded = md5Str.Equals(verifyKey);

                // MD5校验通过
                if (isVerifySucceeded)
                {
                    // 复制到Datacalss目录
                    string destPath = file.Replace("unzip", "DataClass");
                    // The destination mirrors the file's place under unzip with DataClass
                    // substituted for the unzip folder.
                    try
                    {
                        string destDirPath = Path.GetDirectoryName(destPath);
                        if (!Directory.Exists(destDirPath))
                        {
                            Directory.CreateDirectory(destDirPath);
                        }
                        File.Copy(file, destPath, true);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                        isVerifySucceeded = false;
                        break;
                    }
                }
                else
                    break;
            }
            else
            {
                // A file missing from the table fails the whole batch; this dialog has no buttons.
                UISystem.ShowDialog(
                        TextManager.GetText("verify_server_data_failed"),
                        null,
                        ConfirmStyle.NoButton,
                        XiaoChanStyle.normal,
                        null,
                        null,
                        string.Empty,string.Empty);
                isVerifySucceeded = false;
                break;
            }
        }

        // The downloaded zip and the scratch folder are removed whether verification passed or
        // failed.
        File.Delete(downloadFilePath);
        Directory.Delete(unzipDirPath, true);

        // The new data version is written only when every file passed; otherwise the data file is
        // downloaded and verified again.
        if (isVerifySucceeded)
        {
            string path = PERSISTENT_DATA_PATH + "/" + DATA_VERSION_FILE_NAME;
            File.WriteAllText(path, SERVER_DATA_VERSION.ToString());
            if (Event_ProcessHotDataFinish != null)
                Event_ProcessHotDataFinish();
        }
        else
            DownloadManager.Instance.DownloadDataFile(VerifyDownloadedDataFile);
    }

}
