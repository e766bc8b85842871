using UnityEngine;

namespace GOLib.DynamicResource
{
    public static class AssetBundleTool
    {
        // The URL of a bundle shipped in the streaming assets, for WWW. On Android the streaming assets
        // path is already a URL into the package.
        public static string GetAssetBundleFullPath(string relativePath)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/" + relativePath;
            }
            return "file://" + Application.streamingAssetsPath + "/" + relativePath;
        }
    }
}
