/// <summary>The level of each player upgrade in the current run.</summary>
public class UpgradeRecord {
    public int healthUpgrade;
    public int manaUpgrade;
    public int magicUpgrade;
    public int physicShieldUpgrade;
    public int magicShieldUpgrade;
    public int physicResistUpgrade;
    public int magicResistUpgrade;
    public int moveSpeedUpgrade;
    public int damageUpgrade;
    public int dodgeCooldownUpgrade;
    public int hitHealthUpgrade;
}
