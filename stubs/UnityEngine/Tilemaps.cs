// Stand-in for the Unity engine's tile maps (UnityEngine.Tilemaps): tiles are blank art, a Tilemap
// keeps the tiles set on its cells and draws nothing.
namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
