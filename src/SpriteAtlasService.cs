/*
 * Caches Unity sprite atlases under names the caller chooses and serves sprites from them,
 * alongside a map from atlas name to sprite names read from a JSON resource. InitService must run
 * before any atlas is loaded or cached, because it creates the cache. The sprite map stays null
 * until LoadSpriteMapFromResource runs.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using UnityEngine;
using UnityEngine.U2D;
using Newtonsoft.Json;
using System.Collections.Generic;

public class SpriteAtlasService : EmptyService {
    public const string TAG_SERVICE_NAME = "SpriteAtlasService";

    // 图集缓存表.
    private Dictionary<string, SpriteAtlas> atlasCache;

    // SpriteMap
    private Dictionary<string, List<string>> spriteMap;

    public override void InitService() {
        LogUtils.LogNotice("Sprite Atlas Service Init...");
        atlasCache = new Dictionary<string, SpriteAtlas>();
    }

    public override void KillService() {
        LogUtils.LogNotice("Sprite Atlas Service Kill...");
    }

    public void LoadSpriteMapFromResource() {
        TextAsset json = ResourceUtils.LoadResource<TextAsset>("SpriteMap");
        spriteMap = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(json.text);
    }

    /// <summary>
    /// Stores whatever ResourceUtils returns under the given name, replacing any atlas already
    /// cached with that name.
    /// </summary>
    public void LoadAtlasFromResource(string name, string uri) {
        SpriteAtlas atlas = ResourceUtils.LoadResource<SpriteAtlas>(uri);
        atlasCache[name] = atlas;
    }

    /// <summary>
    /// Removes the cache entry first, then calls Resources.UnloadAsset only if an atlas was found.
    /// </summary>
    public void UnloadAtlas(string name) {
        SpriteAtlas atlas = atlasCache.TryGetElement(name);
        atlasCache.Remove(name);
        if (atlas != null) {
            Resources.UnloadAsset(atlas);
        }
    }

    /// <summary>
    /// Lets callers register an atlas they loaded themselves; it overwrites any entry with the same
    /// name.
    /// </summary>
    public void CacheAtlas(string name, SpriteAtlas atlas) {
        this.atlasCache[name] = atlas;
    }

    public bool CheckAtlas(string name) {
        return TextUtils.HasData(name) && atlasCache.ContainsKey(name);
    }

    public Sprite GetSprite(string atlasName, string spriteName) {
        if (atlasCache.ContainsKey(atlasName)) {
            return atlasCache[atlasName].GetSprite(spriteName);
        }
        return null;
    }

    /// <summary>
    /// Expects "atlas.sprite": the part before the first dot names the atlas and the second part
    /// names the sprite. A path with no dot makes names[1] throw IndexOutOfRangeException.
    /// </summary>
    public Sprite GetSprite(string fullPath) {
        if (TextUtils.HasData(fullPath)) {
            string[] names = fullPath.Split('.');
            return GetSprite(names[0], names[1]);
        }
        return null;
    }

    /// <summary>
    /// Both sprite map queries return null until LoadSpriteMapFromResource has run, through the ?.
    /// operator.
    /// </summary>
    public ICollection<string> GetAtlasCollection() {
        return spriteMap?.Keys;
    }

    public List<string> GetSpriteList(string atlasName) {
        return spriteMap?.TryGetElement(atlasName);
    }

    /// <summary>
    /// Returns the sprite from the first cached atlas, in dictionary enumeration order, that has
    /// one with this name, or null if none does.
    /// </summary>
    public Sprite SearchSprite(string spriteName) {
        Sprite sprite = null;
        foreach (string atlasName in atlasCache.Keys) {
            sprite = atlasCache[atlasName].GetSprite(spriteName);
            if (sprite != null) {
                break;
            }
        }
        return sprite;
    }

    public int GetSpriteCountInAtlas(string atlasName) {
        if (atlasCache.ContainsKey(atlasName)) {
            return atlasCache[atlasName].spriteCount;
        }
        return 0;
    }
}
