using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SeldaDex.Widgets {
    /// <summary>
    /// The child toggles of this object as one choice: turning one on turns the others off and
    /// tells OnGroupChange its index (in child order).
    /// </summary>
    public class CheckGroup : MonoBehaviour {
        public event Action<int> OnGroupChange;

        private List<Toggle> toggles;
        private int selectedIndex = -1;

        private void Awake() {
            CollectToggles();
        }

        private void CollectToggles() {
            if (toggles != null) {
                return;
            }
            toggles = new List<Toggle>(GetComponentsInChildren<Toggle>(true));
            for (int i = 0; i < toggles.Count; i++) {
                int index = i;
                toggles[i].onValueChanged.AddListener(isOn => OnToggleChange(index, isOn));
            }
        }

        private void OnToggleChange(int index, bool isOn) {
            if (isOn) {
                Select(index, false);
            }
            else if (index == selectedIndex) {
                // The chosen toggle stays on; a choice is changed by picking another one.
                toggles[index].SetIsOnWithoutNotify(true);
            }
        }

        /// <summary>Chooses a toggle; silently, OnGroupChange is not told. An index out of range does nothing.</summary>
        public void SetToggleSelected(int index, bool isSilent) {
            CollectToggles();
            if (index >= 0 && index < toggles.Count) {
                Select(index, isSilent);
            }
        }

        private void Select(int index, bool isSilent) {
            selectedIndex = index;
            for (int i = 0; i < toggles.Count; i++) {
                toggles[i].SetIsOnWithoutNotify(i == index);
            }
            if (!isSilent) {
                OnGroupChange?.Invoke(index);
            }
        }

        public void SetToggleNavigation(Navigation navigation) {
            CollectToggles();
            foreach (Toggle toggle in toggles) {
                toggle.navigation = navigation;
            }
        }
    }
}
