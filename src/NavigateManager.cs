/*
 * Queues navigation requests and, while the game is executing, takes at most
 * NAVI_PROCESS_PER_FRAME of them each frame and passes their endpoints to the map service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SeldaDex.Basics;
using UnityEngine;

public class NavigateManager : BaseObject {

    public class NaviRequest {
        public Vector2 src;
        public Vector2 dst;
        public Action<List<Vector3>> naviCallback;

        public NaviRequest(Vector2 src, Vector2 dst, Action<List<Vector3>> action = null) {
            this.src = src;
            this.dst = dst;
            naviCallback = action;
        }
    }
    /// <summary>
    /// With 1, a backlog of N requests takes N executing frames to drain.
    /// </summary>
    private const int NAVI_PROCESS_PER_FRAME = 1;
    public const string OBJECT_IDENTIFIER = "NavigateManager";

    private StageMapService mapService;

    private Queue<NaviRequest> naviQueue;

    protected override void OnAwake() {
        base.OnAwake();
        naviQueue = new Queue<NaviRequest>();
    }

    protected override void OnStart() {
        base.OnStart();
        mapService = GameSystem.Instance.mapService;
    }

    public void SubmitRequest(NaviRequest request) {
        naviQueue.Enqueue(request);
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        // While the game is not executing, requests stay in the queue untouched.
        if (GameSystem.Instance.isGameExecute) {
            for (int i = 0; i < NAVI_PROCESS_PER_FRAME; i++) {
                if (naviQueue.Count <= 0) break;
                NaviRequest naviRequest = naviQueue.Dequeue();
                // A request without a callback is dequeued and dropped without reaching the map
                // service.
                if (naviRequest.naviCallback != null) {
                    mapService.GetRequest(naviRequest.src, naviRequest.dst);
                }
            }
        }

    }
}
