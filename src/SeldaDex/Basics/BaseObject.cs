using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;

namespace SeldaDex.Basics {
    /// <summary>
    /// Base of the game's behaviours. The framework does its own work in Unity's messages and
    /// calls the hooks from there: OnAwake, OnStart, OnLazyLoad (once, after every object's OnStart),
    /// OnUpdate, and Release when the object goes.
    /// </summary>
    public abstract class BaseObject : MonoBehaviour {
        /// <summary>
        /// Runs every BaseObject's update in one order each frame: the actions due from the last
        /// frame, the EARLY update functions, then every OnUpdate, then the FINAL update functions.
        /// </summary>
        private class UpdateDispatcher : MonoBehaviour {
            private void Update() {
                List<Action> due = nextFrameActions.FindAll(a => a.Key < Time.frameCount).ConvertAll(a => a.Value);
                nextFrameActions.RemoveAll(a => a.Key < Time.frameCount);
                foreach (Action action in due) {
                    action();
                }
                foreach (BaseObject obj in liveObjects.ToArray()) {
                    if (obj != null && obj.isLazyPending && obj.isActiveAndEnabled) {
                        obj.isLazyPending = false;
                        obj.OnLazyLoad();
                    }
                }
                RunSlots(slot => slot < ActiveUpdateType.FINAL);
                foreach (BaseObject obj in liveObjects.ToArray()) {
                    if (obj != null && obj.isStarted && obj.isActiveAndEnabled) {
                        obj.OnUpdate();
                    }
                }
                RunSlots(slot => slot >= ActiveUpdateType.FINAL);
            }

            private void RunSlots(Predicate<int> which) {
                foreach (BaseObject obj in liveObjects.ToArray()) {
                    if (obj == null || !obj.isStarted || !obj.isActiveAndEnabled) {
                        continue;
                    }
                    foreach (KeyValuePair<int, Action> fn in obj.updateFunctions.ToArray()) {
                        if (which(fn.Key)) {
                            fn.Value();
                        }
                    }
                }
            }
        }

        private static UpdateDispatcher dispatcher;
        private static List<BaseObject> liveObjects = new List<BaseObject>();
        private static List<KeyValuePair<int, Action>> nextFrameActions = new List<KeyValuePair<int, Action>>();

        private List<KeyValuePair<int, Action>> updateFunctions = new List<KeyValuePair<int, Action>>();
        private bool isLazyPending;
        private bool isStarted;
        private bool isReleased;

        public ObjectIdentifier identifier { get; private set; }

        protected BroadcastService broadcastService {
            get { return ServiceProvider.Instance.ProvideService<BroadcastService>("BroadcastService"); }
        }

        private void Awake() {
            UniverseController.Initialize();
            if (dispatcher == null) {
                dispatcher = new GameObject("BaseObjectDispatcher").AddComponent<UpdateDispatcher>();
                DontDestroyOnLoad(dispatcher.gameObject);
            }

            // An object with no identifier from its layout gets a unique one in the active scene.
            identifier = GetComponent<ObjectIdentifier>();
            if (identifier == null) {
                identifier = gameObject.AddComponent<ObjectIdentifier>();
                identifier.ObjectID = string.Format("{0}_{1}", gameObject.name, GetInstanceID());
                identifier.ObjectDomain = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                ObjectManagement.RegisterObject(identifier);
            }
            liveObjects.Add(this);

            OnFrameworkAwake();
            OnAwake();
        }

        private void Start() {
            OnStart();
            isStarted = true;
            isLazyPending = true;
        }

        private void OnDestroy() {
            if (!isReleased) {
                isReleased = true;
                Release();
            }
            ReleaseFramework();
        }

        /// <summary>The framework's own step of Awake in the subclasses, before OnAwake.</summary>
        internal virtual void OnFrameworkAwake() { }

        protected virtual void OnAwake() { }

        protected virtual void OnStart() { }

        protected virtual void OnLazyLoad() { }

        protected virtual void OnUpdate() { }

        /// <summary>Teardown when the object goes: receivers and update functions are dropped.</summary>
        protected virtual void Release() {
            ReleaseFramework();
        }

        private void ReleaseFramework() {
            broadcastService.UnregisterReceivers(this);
            updateFunctions.Clear();
            liveObjects.Remove(this);
        }

        protected void RegisterBroadcastReceiver(BroadcastFilter filter, Action<BroadcastInformation> receiver) {
            broadcastService.RegisterReceiver(this, filter, receiver);
        }

        /// <summary>Runs fn every frame while the object is active, in the given slot (ActiveUpdateType).</summary>
        protected void RegisterUpdateFunction(int slot, Action fn) {
            updateFunctions.Add(new KeyValuePair<int, Action>(slot, fn));
        }

        /// <summary>Runs the action once, on the next frame.</summary>
        protected void ExecuteNext(Action action) {
            nextFrameActions.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        protected void ExecuteDelay(float seconds, Action action) {
            StartCoroutine(DelayRoutine(seconds, action));
        }

        private IEnumerator DelayRoutine(float seconds, Action action) {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>The component on the child at a '/'-separated path below this object.</summary>
        protected T FindComponent<T>(string childPath) {
            Transform child = transform.Find(childPath);
            return child != null ? child.GetComponent<T>() : default(T);
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }
    }
}
