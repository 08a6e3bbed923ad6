using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using SeldaDex.Utils;

namespace SeldaDex.Services {
    /// <summary>
    /// Loads asset bundles (with the dependencies the manifest names) and finds an asset by name:
    /// the asset map tells which bundle holds it.
    /// </summary>
    public class AssetService : EmptyService {
        // 资源名 → 资源包名.
        private Dictionary<string, string> assetMap = new Dictionary<string, string>();
        private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
        private Dictionary<string, Object> assetCache = new Dictionary<string, Object>();
        private AssetBundleManifest manifest;

        /// <summary>Reads the JSON map of asset name to bundle name from Resources.</summary>
        public void LoadAssetMappingInfoSync(string resName) {
            TextAsset json = ResourceUtils.LoadResource<TextAsset>(resName);
            assetMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(json.text) ?? new Dictionary<string, string>();
        }

        public void LoadManifestLocal(string filePath) {
            AssetBundle manifestBundle = AssetBundle.LoadFromFile(filePath);
            if (manifestBundle == null) {
                LogUtils.LogError("Asset manifest missing: " + filePath);
                return;
            }
            manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }

        /// <summary>Loads a bundle once; the bundles it depends on are loaded first from its folder.</summary>
        public void LoadBundleLocal(string filePath) {
            string bundleName = Path.GetFileName(filePath);
            if (bundles.ContainsKey(bundleName)) {
                return;
            }
            if (manifest != null) {
                foreach (string dependency in manifest.GetAllDependencies(bundleName)) {
                    LoadBundleLocal(Path.Combine(Path.GetDirectoryName(filePath), dependency));
                }
            }
            AssetBundle bundle = AssetBundle.LoadFromFile(filePath);
            if (bundle == null) {
                LogUtils.LogError("Asset bundle missing: " + filePath);
                return;
            }
            bundles[bundleName] = bundle;
        }

        /// <summary>Null, with an error logged, when the asset is not mapped or its bundle is not loaded.</summary>
        public T LoadAssetByURI<T>(ResourceURI uri) where T : Object {
            if (uri.resType == ResourceType.Build_in) {
                return ResourceUtils.LoadResource<T>(uri.resPath);
            }
            if (assetMap.TryGetValue(uri.resPath, out string bundleName) && bundles.TryGetValue(bundleName, out AssetBundle bundle)) {
                T asset = bundle.LoadAsset<T>(uri.resPath);
                assetCache[uri.resPath] = asset;
                return asset;
            }
            LogUtils.LogError("Asset not found: " + uri);
            return null;
        }

        /// <summary>An asset already loaded through LoadAssetByURI, by its name.</summary>
        public T LoadAssetFromCache<T>(string key) where T : Object {
            return assetCache.TryGetValue(key, out Object asset) ? asset as T : null;
        }
    }
}
