// Stand-in for the A* Pathfinding Project (Pathfinding): a Seeker answers a path request on a
// later frame, never inside StartPath: through the scanned grid of the scene's AstarPath, or the
// straight segment when there is no scanned grid. A path that can't be found has an error and only
// its start.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var path = new Path();
            path.vectorPath.Add(start);
            Pathfinding.GridGraph grid = AstarPath.active != null ? AstarPath.active.data.gridGraph : null;
            List<Vector3> cells = grid != null && grid.walkable != null ? grid.Search(start, end) : new List<Vector3>();
            if (cells == null) path.error = true;
            else
            {
                path.vectorPath.AddRange(cells);
                path.vectorPath.Add(end);
            }
            StartCoroutine(Deliver(path, callback));
            return path;
        }

        IEnumerator Deliver(Path path, OnPathDelegate callback)
        {
            yield return null;
            callback?.Invoke(path);
        }
    }
}
