using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace SeldaDex.Utils {
    public static class AssetUtils {
        /// <summary>
        /// Gets the scriptable object.
        /// </summary>
        /// <returns>The scriptable object.</returns>
        /// <param name="fileName">File name.</param>
        /// <param name="resourcesPath">Resource path e.g: Assets/Resources/ </param>
        /// <param name="saveAssetDatabase">Save asset database : true / false</param>
        /// <param name="refreshAssetDatabase">Refresh asset database : true / false</param>
        /// <typeparam name="T">scriptable object class</typeparam>
        public static T GetScriptableObject<T>(string fileName, string resourcesPath, bool saveAssetDatabase, bool refreshAssetDatabase)
        where T : ScriptableObject {
        
            // An empty path or file name returns null instead of throwing.
            if(string.IsNullOrEmpty(resourcesPath)) {
                return null;
            }

            if(string.IsNullOrEmpty(fileName)) {
                return null;
            }

            resourcesPath = AssetUtils.CleanPath(resourcesPath);        // clean path

            // First tries fileName directly from the root of any Resources folder.
            T asset = (T)Resources.Load(fileName, typeof(T));
            if(asset == null) {
                // The path must contain "Resources", or Substring throws. Example:
                // Assets/Resources/Data becomes Assets/Resources/Data/, then Resources/Data/, then
                // /Data/, and finally Data/.
                string deepPathFromResources = resourcesPath.Substring(resourcesPath.LastIndexOf("Resources", StringComparison.Ordinal))
                                                    .Replace("Resources", "").Remove(0, 1);

                asset = (T)Resources.Load(Path.Combine(deepPathFromResources, fileName), typeof(T));
            }
            return asset;
        }

        //Load a resource at the given resources path
	   public static T GetResource<T>(string resourcesPath, string fileName) where T : ScriptableObject {
		  if(string.IsNullOrEmpty(resourcesPath)) {
			 return null;
		  }

		  if(string.IsNullOrEmpty(fileName)) {
			 return null;
		  }

		  resourcesPath = AssetUtils.CleanPath(resourcesPath);        // clean path

		  // CleanPath leaves a trailing slash, so "Configs" plus "Level" loads "Configs/Level".
		  return (T)Resources.Load(resourcesPath + fileName , typeof(T));
	   }

	   /// <summary>
	   /// Adds a trailing backslash unless the path already ends in a separator, then turns every
	   /// backslash into a forward slash. Assets\Resources\Data becomes Assets/Resources/Data/. An
	   /// empty path throws on indexing, which is why callers reject it first.
	   /// </summary>
	   public static string CleanPath(string path) {
		  if (path[(path.Length - 1)] != '\\' && path[(path.Length - 1)] != '/') {
			 path += "\\";
		  }
		  // Collapses doubled backslashes before the conversion so they do not become "//".
		  path = path.Replace("\\\\", "\\");
		  path = path.Replace("\\", "/");
		  return path;
	   }
    }
}
