using System.Collections.Generic;

/// <summary>One tile layer of a map: its cells by StageMapCell.CompileID.</summary>
public class StageMapLayer {
    /// <summary>Layer type codes; the structure layer (1) holds the walls.</summary>
    public static class MapLayerType {
        public const int MapBGLayer = 0;
        public const int MapStructureLayer = 1;
        public const int MapObjectLayer = 2;
    }

    public string layerTitle;
    public int layerType;
    public int layerPriority;
    public Dictionary<string, StageMapCell> layerCells = new Dictionary<string, StageMapCell>();

    public StageMapLayer() { }

    public StageMapLayer(string title, int type, int priority) {
        layerTitle = title;
        layerType = type;
        layerPriority = priority;
    }
}
