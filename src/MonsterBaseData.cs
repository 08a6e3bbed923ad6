/// <summary>
/// A monster template from the monster data package: its family (monsterType 0-6 picks the
/// actor), its shield element and its weapon.
/// </summary>
public class MonsterBaseData {
    public int monsterIdentifier;
    public int monsterType;
    public int monsterElement;
    public WeaponData monsterWeapon = new WeaponData();

    public MonsterBaseData() { }

    public MonsterBaseData(int id) {
        monsterIdentifier = id;
    }

    /// <summary>Copies the template src into this one; the weapon is copied, not shared.</summary>
    public void DeepClone(MonsterBaseData src) {
        monsterType = src.monsterType;
        monsterElement = src.monsterElement;
        monsterWeapon = new WeaponData {
            weaponType = src.monsterWeapon.weaponType,
            weaponElement = src.monsterWeapon.weaponElement
        };
    }
}
