/*
 * Wraps a ParticleSystem so that callbacks fire at set times during playback and once when it
 * stops. Update adds frame time to playTime while the system plays and fires each registered event
 * the first time its point is passed; once the system is no longer playing, the finish callback
 * runs once, triggers are re-armed and the object may destroy itself. StartPlay restarts the clock
 * and re-arms the finish path.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleController : MonoBehaviour {
    private ParticleSystem pSys;
    private List<ParticleEvent> eventList;
    private Action<GameObject> particleFinishCallback;
    private float playTime;
    /// <summary>
    /// isDone starts false, so the stop branch can also run before StartPlay if the system is not
    /// playing.
    /// </summary>
    private bool isDone;
    private bool isAutoDestory;

    public bool isPlaying => pSys.isPlaying;

    void Awake(){
        pSys = GetComponent<ParticleSystem>();
        eventList = new List<ParticleEvent>();
    }

    void Update(){
        if (pSys.isPlaying) {
            playTime += Time.deltaTime;
            for (int i = 0; i < eventList.Count; i++) {
                ParticleEvent currentEvent = eventList[i];
                // An event fires on the first frame whose accumulated time reaches its point, not
                // exactly at that point.
                if (!currentEvent.isTriggered && playTime >= currentEvent.timePoint) {
                    currentEvent.eventCallback?.Invoke(gameObject);
                    currentEvent.isTriggered = true;
                }
            }
        }
        else {
            // isDone makes the finish path run once per play.
            if (!isDone) {
                particleFinishCallback?.Invoke(gameObject);
                ResetEventTrigger();
                isDone = true;
                if (isAutoDestory) {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void RegisterEvent(float timePoint, Action<GameObject> callback) {
        ParticleEvent particleEvent = new ParticleEvent(timePoint, callback);
        // Events accumulate across plays and none are removed; each fires at most once per play.
        eventList.Add(particleEvent);
    }

    public void RegisterFinishCallback(Action<GameObject> callback) {
        // Only one finish callback is kept; registering again replaces it.
        particleFinishCallback = callback;
    }

    public void SetupAutoDestory() {
        isAutoDestory = true;
    }

    public void StartPlay() {
        // Stopping first re-arms every event, so a restart fires them all again.
        StopPlay();
        pSys?.Play();
        playTime = 0;
        isDone = false;
    }

    public void StopPlay() {
        pSys?.Stop();
        ResetEventTrigger();
    }

    public void ResetEventTrigger() {
        for (int i = 0; i < eventList.Count; i++) {
            eventList[i].isTriggered = false;
        }
    }

    private class ParticleEvent {
        public float timePoint;
        public Action<GameObject> eventCallback;
        public bool isTriggered;

        public ParticleEvent(float point, Action<GameObject> callback) {
            timePoint = point;
            eventCallback = callback;
            isTriggered = false;
        }
    }
}
