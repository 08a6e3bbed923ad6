// Stand-in for Cinemachine: camera rig components that keep the values they are given.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow;
    }
}
