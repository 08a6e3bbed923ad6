using System.Collections.Generic;

/// <summary>
/// A stage map: its type ("Tiny" … "Large", "Boss", "Guide"), its target ("Clear" or "Escape"),
/// tile layers, objects, cell bounds and, optionally, a saved path-finding graph (Base64).
/// </summary>
public class StageMapData {
    public int stageIdentifier;
    public string stageType;
    public string stageTarget;
    public StageMapRect stageMapRect = new StageMapRect();
    public List<StageMapLayer> mapLayers = new List<StageMapLayer>();
    public Dictionary<int, StageMapObject> mapObjects = new Dictionary<int, StageMapObject>();
    public string mapNodeGraph;

    /// <summary>Replaces the layers with the empty floor (0), structure (1) and wall (2) layers.</summary>
    public void InitMapLayers() {
        mapLayers = new List<StageMapLayer>();
        mapLayers.Add(new StageMapLayer("Floor", StageMapLayer.MapLayerType.MapBGLayer, 0));
        mapLayers.Add(new StageMapLayer("Structure", StageMapLayer.MapLayerType.MapStructureLayer, 1));
        mapLayers.Add(new StageMapLayer("Wall", StageMapLayer.MapLayerType.MapObjectLayer, 2));
    }

    /// <summary>Sets the bounds to the inclusive bounding box of the structure layer's cells.</summary>
    public void UpdateMapRect() {
        bool first = true;
        foreach (StageMapCell cell in mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells.Values) {
            if (first || cell.xCoord < stageMapRect.leftEdge) stageMapRect.leftEdge = cell.xCoord;
            if (first || cell.xCoord > stageMapRect.rightEdge) stageMapRect.rightEdge = cell.xCoord;
            if (first || cell.yCoord < stageMapRect.botEdge) stageMapRect.botEdge = cell.yCoord;
            if (first || cell.yCoord > stageMapRect.topEdge) stageMapRect.topEdge = cell.yCoord;
            first = false;
        }
    }
}
