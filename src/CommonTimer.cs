/*
 * Counts elapsed time upward from zero toward a target length and latches Done once the target is
 * reached; callers feed it frame time through UpdateTimer and can reset, finish or resize it.
 */
using UnityEngine;

public class CommonTimer {  
    float targetTime;
	float timer;
	public bool Done { get; private set;}
    
    public CommonTimer(float length, bool startDone = false) {
        targetTime = length;
        if (startDone) {
            timer = targetTime;
            Done = true;
        }
        else {
            timer = 0f;
            Done = false;
        }
    }

    public void UpdateTimer(float deltaTime) {
        if (!Done) {
            timer += deltaTime;
            // Once Done is set, later updates add nothing until ResetTimer; e.g. length 1 fed 0.6
            // twice ends at 1.2, so GetPercentage returns 1.2.
            if (timer >= targetTime) Done = true;
        }
    }

    public float GetPercentage() {
        return timer / targetTime;
    }

    public float GetTotalTime() {
        return targetTime;
    }

    public void ChangeTotalTime(float time){
        targetTime = time;
        if (timer > targetTime) timer = targetTime;
    }

    public void ResetTimer() {
        timer = 0f;
        Done = false;
    }

    public void FinishTimer() {
        timer = targetTime;
        Done = true;
    }
}
