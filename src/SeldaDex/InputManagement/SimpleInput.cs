/*
 * Tracked AxisInput and ButtonInput objects only hold a value that their owner sets. The first
 * StartTracking creates a hidden Updater that survives scene loads and calls UpdateFrame every
 * frame on unscaled time. Each frame OnUpdate fires first, then the held-button set is rebuilt and
 * every smoothed axis steps toward its raw value. All queries also read Unity's Input under the
 * same name, so real devices keep working beside the on-screen controls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SeldaDex.InputManagement {
    /// <summary>
    /// Named virtual axes and buttons, fed by on-screen controls (AxisInput, ButtonInput) and read
    /// like Unity's Input. GetAxisRaw is the fed value, GetAxis moves toward it at a fixed speed;
    /// a button is down on the first frame it is held and up on the first frame it is let go.
    /// </summary>
    public class SimpleInput {
        private class Updater : MonoBehaviour {
            private void Update() {
                SimpleInput.UpdateFrame(Time.unscaledDeltaTime);
            }
        }

        public class AxisInput {
            public string name;
            public float value;

            public AxisInput(string name) {
                this.name = name;
            }

            public void StartTracking() {
                EnsureUpdater();
                // Several axis objects may share a name; GetAxisRaw adds their values.
                if (!axes.Contains(this)) {
                    axes.Add(this);
                }
            }

            public void StopTracking() {
                axes.Remove(this);
            }
        }

        public class ButtonInput {
            public string name;
            public bool value;

            public ButtonInput(string name) {
                this.name = name;
            }

            public void StartTracking() {
                EnsureUpdater();
                if (!buttons.Contains(this)) {
                    buttons.Add(this);
                }
            }

            public void StopTracking() {
                buttons.Remove(this);
            }
        }

        // Units per second the smoothed axis moves toward the raw one.
        private const float AXIS_SENSITIVITY = 3f;

        public static event Action OnUpdate;

        private static List<AxisInput> axes = new List<AxisInput>();
        private static List<ButtonInput> buttons = new List<ButtonInput>();
        private static Dictionary<string, float> smoothedAxes = new Dictionary<string, float>();
        private static HashSet<string> heldButtons = new HashSet<string>();
        private static HashSet<string> lastHeldButtons = new HashSet<string>();
        private static Updater updater;

        private static void EnsureUpdater() {
            if (updater == null) {
                updater = new GameObject("SimpleInput").AddComponent<Updater>();
                UnityEngine.Object.DontDestroyOnLoad(updater.gameObject);
            }
        }

        private static void UpdateFrame(float deltaTime) {
            OnUpdate?.Invoke();
            // Swapping in a fresh set instead of clearing the old one keeps last frame's holds for
            // GetButtonDown and GetButtonUp.
            lastHeldButtons = heldButtons;
            heldButtons = new HashSet<string>();
            foreach (ButtonInput button in buttons) {
                if (button.value) {
                    heldButtons.Add(button.name);
                }
            }
            // Keys are copied because a dictionary can't be written while its keys are enumerated;
            // an axis stays smoothed after StopTracking and eases toward Unity's value alone.
            foreach (string name in new List<string>(smoothedAxes.Keys)) {
                smoothedAxes[name] = Mathf.MoveTowards(smoothedAxes[name], GetAxisRaw(name), AXIS_SENSITIVITY * deltaTime);
            }
            foreach (AxisInput axis in axes) {
                if (!smoothedAxes.ContainsKey(axis.name)) {
                    // A new axis starts from 0: raw 1 at 60 fps gives 3 × 1/60 = 0.05 on its first
                    // frame and reaches 1 after 20 frames.
                    smoothedAxes[axis.name] = Mathf.MoveTowards(0f, GetAxisRaw(axis.name), AXIS_SENSITIVITY * deltaTime);
                }
            }
        }

        public static float GetAxisRaw(string name) {
            // Unity's Input throws for a name that is not set up in the Input Manager, so every
            // virtual axis and button needs an entry there.
            float value = Input.GetAxisRaw(name);
            foreach (AxisInput axis in axes) {
                if (axis.name == name) {
                    value += axis.value;
                }
            }
            // Example: 0.8 from a stick plus 0.5 from the screen sums to 1.3 and is clamped to 1.
            return Mathf.Clamp(value, -1f, 1f);
        }

        public static float GetAxis(string name) {
            return smoothedAxes.TryGetValue(name, out float value) ? value : Input.GetAxis(name);
        }

        public static bool GetButton(string name) {
            return heldButtons.Contains(name) || Input.GetButton(name);
        }

        public static bool GetButtonDown(string name) {
            // Example: a button held on frames 5 to 7 is down on frame 5 and up on frame 8.
            return (heldButtons.Contains(name) && !lastHeldButtons.Contains(name)) || Input.GetButtonDown(name);
        }

        public static bool GetButtonUp(string name) {
            return (!heldButtons.Contains(name) && lastHeldButtons.Contains(name)) || Input.GetButtonUp(name);
        }

        public static bool GetMouseButtonDown(int button) {
            return Input.GetMouseButtonDown(button);
        }
    }
}
