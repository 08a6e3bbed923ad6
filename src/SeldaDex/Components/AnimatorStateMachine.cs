/*
 * Awake scans the public and non-public instance methods of every MonoBehaviour on this GameObject
 * for the three state attributes and stores, per attribute, a call keyed by the hash of its state
 * path. LateUpdate compares layer 0's current full path hash with the last one seen: on a change
 * it runs the old state's exit calls, then the new state's enter calls, and every frame it runs
 * the current state's update calls. Other animator layers are never watched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SeldaDex.Components {
    /// <summary>
    /// Watches the Animator's current state and calls the methods tagged on this object's
    /// components ([StateEnterMethod], [StateUpdateMethod], [StateExitMethod] with a state's full
    /// path) and the registered exit methods when a state is entered, runs and is left.
    /// </summary>
    public class AnimatorStateMachine : MonoBehaviour {
        public Animator Animator { get; private set; }

        private List<StateMethod> enterMethods = new List<StateMethod>();
        private List<StateMethod> updateMethods = new List<StateMethod>();
        private List<StateMethod> exitMethods = new List<StateMethod>();
        private int currentStateHash;

        private void Awake() {
            Animator = GetComponentInChildren<Animator>();
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) {
                foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    MonoBehaviour target = behaviour;
                    // Invoke passes no arguments, so a tagged method must take no parameters or
                    // the reflection call throws when its state is reached.
                    Action call = () => method.Invoke(target, null);
                    foreach (StateEnterMethod attr in method.GetCustomAttributes<StateEnterMethod>()) {
                        enterMethods.Add(new StateMethod { stateHash = Animator.StringToHash(attr.state), method = call });
                    }
                    foreach (StateUpdateMethod attr in method.GetCustomAttributes<StateUpdateMethod>()) {
                        updateMethods.Add(new StateMethod { stateHash = Animator.StringToHash(attr.state), method = call });
                    }
                    foreach (StateExitMethod attr in method.GetCustomAttributes<StateExitMethod>()) {
                        exitMethods.Add(new StateMethod { stateHash = Animator.StringToHash(attr.state), method = call });
                    }
                }
            }
            // The state the animator starts in counts as already entered.
            currentStateHash = Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        }

        public void RegisterStateExitMethod(string stateFullPath, Action callback) {
            exitMethods.Add(new StateMethod { stateHash = Animator.StringToHash(stateFullPath), method = callback });
        }

        private void LateUpdate() {
            // While a transition plays, the current state info still gives the source state, so
            // exit and enter fire only when the transition ends.
            int stateHash = Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            if (stateHash != currentStateHash) {
                int leftHash = currentStateHash;
                currentStateHash = stateHash;
                Invoke(exitMethods, leftHash);
                Invoke(enterMethods, stateHash);
            }
            // Example: going from Idle to Run, one frame runs Idle's exit, then Run's enter, then
            // Run's update.
            Invoke(updateMethods, stateHash);
        }

        private void Invoke(List<StateMethod> methods, int stateHash) {
            // A copy is walked so a callback may register further exit methods without breaking
            // the loop.
            foreach (StateMethod stateMethod in methods.ToArray()) {
                if (stateMethod.stateHash == stateHash) {
                    stateMethod.method();
                }
            }
        }
    }
}
