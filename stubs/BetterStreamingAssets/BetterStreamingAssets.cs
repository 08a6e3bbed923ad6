// Stand-in for BetterStreamingAssets: reads files under Application.streamingAssetsPath by their
// relative path. Only the members the game calls.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    static string root;

    public static void Initialize() => root = Application.streamingAssetsPath;

    static string PathOf(string relativePath)
    {
        if (root == null) throw new System.InvalidOperationException("BetterStreamingAssets is not initialized.");
        return Path.Combine(root, relativePath);
    }

    public static string ReadAllText(string path) => File.ReadAllText(PathOf(path));
}
