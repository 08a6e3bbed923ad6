// Stand-in for the Unity engine's tile maps (UnityEngine.Tilemaps): tiles are blank art; a Tilemap
// keeps the tiles set on its cells and draws nothing; a TilemapCollider2D makes each cell with a
// tile a unit box.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tile : TileBase
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Tilemap : Behaviour
    {
        public Color color = Color.white;
        internal readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position); else tiles[position] = tile;
        }

        public void ClearAllTiles() => tiles.Clear();
    }

    public class TilemapRenderer : Renderer { }

    public class TilemapCollider2D : Collider2D
    {
        internal override IEnumerable<Physics2D.Shape> Shapes()
        {
            Tilemap map = GetComponent<Tilemap>();
            if (map == null) yield break;
            Vector3 origin = transform.position;
            foreach (Vector3Int cell in map.tiles.Keys)
            {
                yield return Physics2D.Shape.Box(new Vector2(origin.x + cell.x + 0.5f, origin.y + cell.y + 0.5f), new Vector2(0.5f, 0.5f), 0);
            }
        }
    }
}
