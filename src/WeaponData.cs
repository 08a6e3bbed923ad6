using System;

/// <summary>A weapon choice: its type (WeaponConfig.WEAPON_TYPE_*) and its element.</summary>
[Serializable]
public class WeaponData {
    public int weaponType;
    public int weaponElement;
}
