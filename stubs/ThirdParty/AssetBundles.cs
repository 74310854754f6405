// Stand-in for the AssetBundles manager (third-party Unity asset-bundle helper): a bundle's assets are
// served from Resources under the bundle's name, Resources.Load<T>("<bundle>/<asset>"); an asset that
// is not there gives Success false and a null asset. Operations finish at once and are yieldable.
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : CustomYieldInstruction
    {
        public override bool keepWaiting { get { return !IsDone(); } }

        public virtual bool IsDone() { return true; }
    }

    public class AssetBundleLoadAssetOperation<T> : AssetBundleLoadOperation where T : Object
    {
        readonly T _asset;

        public AssetBundleLoadAssetOperation(string assetBundleName, T asset)
        {
            AssetBundleName = assetBundleName;
            _asset = asset;
        }

        /// <summary>
        /// The bundle's name with the active variant, as IsAssetBundleDownloaded and UnloadAssetBundle take it.
        /// </summary>
        public string AssetBundleName { get; private set; }
        public bool Success { get { return _asset != null; } }
        public float Progress { get { return 1f; } }

        public T GetAsset() { return _asset; }
    }

    public static class AssetBundleManager
    {
        class Done : AssetBundleLoadOperation { }

        static readonly HashSet<string> s_loaded = new HashSet<string>();

        public static string[] ActiveVariants = { "" };
        public static bool IsInitialized { get; private set; }

        public static AssetBundleLoadOperation Initialize()
        {
            IsInitialized = true;
            return new Done();
        }

        public static AssetBundleLoadAssetOperation<T> LoadAssetAsync<T>(string assetBundleName, string assetName) where T : Object
        {
            var asset = Resources.Load<T>(assetBundleName + "/" + assetName);
            var name = GetAssetbundleVaraintName(assetBundleName, ActiveVariants);
            if (asset != null)
                s_loaded.Add(name);
            return new AssetBundleLoadAssetOperation<T>(name, asset);
        }

        public static AssetBundleLoadOperation LoadAssetBundle(string assetBundleName)
        {
            return new Done();
        }

        public static bool IsAssetBundleDownloaded(string assetBundleName) { return s_loaded.Contains(assetBundleName); }

        public static void UnloadAssetBundle(string assetBundleName) { s_loaded.Remove(assetBundleName); }

        public static string GetAssetbundleVaraintName(string assetBundleName, string[] variants)
        {
            return string.IsNullOrEmpty(variants[0]) ? assetBundleName : assetBundleName + "." + variants[0];
        }
    }
}
