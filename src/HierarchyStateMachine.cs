using System;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Basics;

/// <summary>
/// A state machine on a BaseObject. States and triggers are enum values of any enum types, told
/// apart by type and value. A trigger moves the machine only along a grant of the current state;
/// ChangeState moves it anyway. Each frame runs OnMachineUpdate, then the current state's update.
/// Awake runs OnMachineAwake and Start runs OnMachineStart.
/// </summary>
public abstract class HierarchyStateMachine : BaseObject {
    /// <summary>One state: its grants (trigger → next state) and its entry, update and exit actions.</summary>
    public class StateConfig {
        internal Dictionary<System.Enum, System.Enum> grants = new Dictionary<System.Enum, System.Enum>();
        internal Action entryAction;
        internal Action updateAction;
        internal Action exitAction;

        public StateConfig Grant(System.Enum toState, System.Enum trigger) {
            grants[trigger] = toState;
            return this;
        }

        public StateConfig OnEntry(Action action) {
            entryAction += action;
            return this;
        }

        public StateConfig OnUpdate(Action action) {
            updateAction += action;
            return this;
        }

        public StateConfig OnExit(Action action) {
            exitAction += action;
            return this;
        }
    }

    private Dictionary<System.Enum, StateConfig> states = new Dictionary<System.Enum, StateConfig>();
    private System.Enum entryState;
    private Action<GameObject> destroyCallback;

    /// <summary>Null until the machine starts.</summary>
    public System.Enum CurrentState { get; private set; }

    public System.Enum PreviousState { get; private set; }

    protected sealed override void OnAwake() {
        base.OnAwake();
        OnMachineAwake();
    }

    protected sealed override void OnStart() {
        base.OnStart();
        OnMachineStart();
    }

    protected sealed override void OnUpdate() {
        base.OnUpdate();
        OnMachineUpdate();
        if (CurrentState != null) {
            states[CurrentState].updateAction?.Invoke();
        }
    }

    protected virtual void OnMachineAwake() { }

    protected virtual void OnMachineStart() { }

    protected virtual void OnMachineUpdate() { }

    /// <summary>The config of a state; asking again for a state gives the same config, to add to.</summary>
    public StateConfig SetupState(System.Enum state) {
        StateConfig config;
        if (!states.TryGetValue(state, out config)) {
            config = new StateConfig();
            states[state] = config;
        }
        return config;
    }

    public void SetupEntryState(System.Enum state) {
        entryState = state;
    }

    public void StartMachine() {
        CurrentState = entryState;
        SetupState(entryState).entryAction?.Invoke();
    }

    /// <summary>A trigger the current state does not grant, or one before the start, does nothing.</summary>
    public void FireTrigger(System.Enum trigger) {
        System.Enum target;
        if (CurrentState != null && states[CurrentState].grants.TryGetValue(trigger, out target)) {
            ChangeState(target);
        }
    }

    public void ChangeState(System.Enum state) {
        if (CurrentState != null) {
            states[CurrentState].exitAction?.Invoke();
        }
        PreviousState = CurrentState;
        CurrentState = state;
        SetupState(state).entryAction?.Invoke();
    }

    /// <summary>Called with the object when it is destroyed.</summary>
    public void RegisterDestroyCallback(Action<GameObject> callback) {
        destroyCallback += callback;
    }

    protected override void Release() {
        destroyCallback?.Invoke(gameObject);
        destroyCallback = null;
        base.Release();
    }
}
