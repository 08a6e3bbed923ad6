/// <summary>The player's state in one run; a new run starts from a new PlayerData.</summary>
public class PlayerData {
    public CharacterProperty playerProperty = new CharacterProperty();
    public UpgradeRecord upgradeRecord = new UpgradeRecord();
    public PlayerResource playerResource = new PlayerResource();
    public WeaponData playerLeftWeapon = new WeaponData();
    public WeaponData playerRightWeapon = new WeaponData();
    public int completeStageCount;
}
