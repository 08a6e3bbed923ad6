/*
 * Keeps one damage-over-time entry per integer type and, as frame time is fed to UpdateDOTState,
 * raises UpdateDOTCallback with the entry's type and damage once per second of its timer;
 * re-imposing a type keeps the larger of the two damages.
 */
using System.Collections.Generic;
using System;

public class DOTBuffer {

    private Dictionary<int, DOTState> dotCollection;

    public event Action<int, float> UpdateDOTCallback;

    public DOTBuffer() {
        dotCollection = new Dictionary<int, DOTState>();
    }

    public void ImposeDOT(int type, float dmg) {
        if (dotCollection.ContainsKey(type)) {
            // Finishing the timer makes the next UpdateDOTState tick this entry at once, the same
            // way a brand-new entry does.
            dotCollection[type].dotTimer.FinishTimer();
            if (dotCollection[type].dotDamage < dmg) {
                dotCollection[type].dotDamage = dmg;
            }
        }
        else {
            dotCollection[type] = new DOTState(type, dmg);
        }
    }

    public void RemoveDOT(int type) {
        dotCollection.Remove(type);
    }

    public void UpdateDOTState(float deltaTime) {

        foreach (int k in dotCollection.Keys) {
            dotCollection[k].dotTimer.UpdateTimer(deltaTime);
            if (dotCollection[k].dotTimer.Done) {
                dotCollection[k].dotTimer.ResetTimer();
                UpdateDOTCallback?.Invoke(dotCollection[k].dotType, dotCollection[k].dotDamage);
            } 
        }
    }

    public class DOTState {
        public int dotType;
        public float dotDamage;
        public CommonTimer dotTimer;

        public DOTState(int type, float dmg) {
            dotType = type;
            dotDamage = dmg;
            // Starting done means the first update ticks immediately; the reset then makes the
            // timer count a full second from zero before the next tick.
            dotTimer = new CommonTimer(1f, true);
        }
    }
}
