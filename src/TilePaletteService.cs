using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Tilemaps;
using SeldaDex.Services;

/// <summary>
/// The tile palette: tile value → tile asset name, read from the "TilePalette" asset of the loaded
/// palette bundle. Loading also puts every tile in the asset cache, where the map builder takes them.
/// </summary>
public class TilePaletteService : EmptyService {
    private Dictionary<int, string> tilePalette = new Dictionary<int, string>();

    public void LoadPaletteData() {
        AssetService assetService = GameSystem.Instance.assetService;
        TextAsset palette = assetService.LoadAssetByURI<TextAsset>(new ResourceURI("TilePalette", ResourceType.Asset_Bundle));
        tilePalette = JsonConvert.DeserializeObject<Dictionary<int, string>>(palette.text);
        foreach (string tileName in tilePalette.Values) {
            assetService.LoadAssetByURI<Tile>(new ResourceURI(tileName, ResourceType.Asset_Bundle));
        }
    }

    /// <summary>The asset name of a tile value; null for a value the palette does not have.</summary>
    public string GetTileURI(int tValue) {
        return tilePalette.TryGetElement(tValue);
    }
}
