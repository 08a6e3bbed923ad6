// Stand-in for the A* Pathfinding Project (Pathfinding): the scene's AstarPath holds one grid graph;
// a scan marks each node walkable when no collider of the collision mask covers its centre, and a
// Seeker searches that grid (8 neighbours; no corner cutting unless allowed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Pathfinding
{
    public enum ColliderType { Sphere, Capsule, Ray }

    public class GraphCollision
    {
        public bool use2D;
        public ColliderType type;
        public LayerMask mask;
    }

    public class GridGraph
    {
        public bool cutCorners = true;
        public Vector3 rotation;
        public Vector3 center;
        public GraphCollision collision = new GraphCollision();
        public int width, depth;
        public float nodeSize = 1;
        internal bool[,] walkable;

        public void SetDimensions(int width, int depth, float nodeSize)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
        }

        internal Vector2 NodePosition(int x, int y)
            => new Vector2(center.x + (x - width / 2f + 0.5f) * nodeSize, center.y + (y - depth / 2f + 0.5f) * nodeSize);

        internal (int, int) NodeAt(Vector2 p)
            => (Mathf.Clamp(Mathf.FloorToInt((p.x - center.x) / nodeSize + width / 2f), 0, width - 1),
                Mathf.Clamp(Mathf.FloorToInt((p.y - center.y) / nodeSize + depth / 2f), 0, depth - 1));

        /// <summary>
        /// The stub tests only the point at each node's centre and ignores collision.type, use2D
        /// and rotation; the real grid graph checks a collider shape of the chosen type and applies
        /// the graph's rotation.
        /// </summary>
        public void Scan()
        {
            walkable = new bool[width, depth];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < depth; y++)
                    walkable[x, y] = Physics2D.OverlapPointAll(NodePosition(x, y), collision.mask).All(c => c.isTrigger);
        }

        /// <summary>A* over the nodes; null when the end can't be reached.</summary>
        internal List<Vector3> Search(Vector2 start, Vector2 end)
        {
            if (walkable == null || width == 0 || depth == 0) return null;
            var from = NodeAt(start);
            var to = NodeAt(end);
            if (!walkable[to.Item1, to.Item2]) return null;
            var open = new SortedSet<(float f, int x, int y)>();
            var cost = new Dictionary<(int, int), float> { [from] = 0 };
            var came = new Dictionary<(int, int), (int, int)>();
            float H((int, int) n) => Vector2.Distance(new Vector2(n.Item1, n.Item2), new Vector2(to.Item1, to.Item2));
            open.Add((H(from), from.Item1, from.Item2));
            while (open.Count > 0)
            {
                var cur = open.Min;
                open.Remove(cur);
                var node = (cur.x, cur.y);
                if (node == to)
                {
                    var cells = new List<Vector3>();
                    for (var n = to; n != from; n = came[n]) cells.Add(NodePosition(n.Item1, n.Item2));
                    cells.Reverse();
                    return cells;
                }
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        if (dx == 0 && dy == 0) continue;
                        int nx = node.Item1 + dx, ny = node.Item2 + dy;
                        if (nx < 0 || ny < 0 || nx >= width || ny >= depth || !walkable[nx, ny]) continue;
                        if (dx != 0 && dy != 0 && !cutCorners && (!walkable[node.Item1 + dx, node.Item2] || !walkable[node.Item1, node.Item2 + dy])) continue;
                        float c = cost[node] + (dx != 0 && dy != 0 ? 1.4142f : 1f);
                        var next = (nx, ny);
                        if (cost.TryGetValue(next, out float old) && old <= c) continue;
                        if (cost.ContainsKey(next)) open.Remove((old + H(next), nx, ny));
                        cost[next] = c;
                        came[next] = node;
                        open.Add((c + H(next), nx, ny));
                    }
            }
            return null;
        }
    }

    public class AstarData
    {
        public GridGraph gridGraph { get; private set; }

        /// <summary>
        /// Only GridGraph is created here, any other type is ignored, nothing is returned, and a
        /// second call replaces the one grid; the real AddGraph adds a new graph on each call and
        /// returns it.
        /// </summary>
        public void AddGraph(Type type)
        {
            if (type == typeof(GridGraph)) gridGraph = new GridGraph();
        }

        /// <summary>A saved graph: "centerX centerY width depth nodeSize" (UTF-8 text).</summary>
        public void DeserializeGraphs(byte[] bytes)
        {
            // The stub reads five space-separated numbers as UTF-8 text, unlike the real
            // AstarData, which reads its own serialized graph data.
            string[] v = Encoding.UTF8.GetString(bytes).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (gridGraph == null) AddGraph(typeof(GridGraph));
            float F(int i) => float.Parse(v[i], CultureInfo.InvariantCulture);
            gridGraph.center = new Vector3(F(0), F(1));
            gridGraph.SetDimensions((int)F(2), (int)F(3), F(4));
        }
    }
}

public class AstarPath : MonoBehaviour
{
    public static AstarPath active { get; private set; }
    public Pathfinding.AstarData data = new Pathfinding.AstarData();

    void Awake() { active = this; }
    void OnDestroy() { if (active == this) active = null; }

    public void Scan() => data.gridGraph?.Scan();
}
