// Stand-in for the A* Pathfinding Project (Pathfinding): a Seeker answers a path request on a
// later frame, never inside StartPath, with the straight segment from start to end.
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
            path.vectorPath.Add(end);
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
