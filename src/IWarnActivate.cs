using UnityEngine;

/// <summary>A monster's robot that another can alert to a target.</summary>
public interface IWarnActivate {
    void WarnActivate(GameObject src);
}
