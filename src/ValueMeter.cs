using UnityEngine;

/// <summary>A value between 0 and its total, such as health, mana or a shield.</summary>
public class ValueMeter {
    public float currentValue;
    public float totalValue;

    public ValueMeter(float total) {
        totalValue = total;
        currentValue = total;
    }

    /// <summary>0 for a meter whose total is 0.</summary>
    public float GetPercentage() {
        return totalValue > 0f ? currentValue / totalValue : 0f;
    }

    /// <summary>Adds delta (negative to take away), kept within 0 and the total.</summary>
    public void ChangeCurrentValue(float delta) {
        currentValue = Mathf.Clamp(currentValue + delta, 0f, totalValue);
    }

    public void ResetCurrentValue() {
        currentValue = totalValue;
    }

    public void SetupTotalValue(float total) {
        totalValue = total;
        currentValue = Mathf.Min(currentValue, totalValue);
    }
}
