/// <summary>
/// A character's values: health, mana and the two shields (locked at 0 until upgraded), resists,
/// speed and the element of its shield.
/// </summary>
public class CharacterProperty {
    public ValueMeter healthMeter = new ValueMeter(100f);
    public ValueMeter manaMeter = new ValueMeter(100f);
    public ValueMeter physicShield = new ValueMeter(0f);
    public ValueMeter magicShield = new ValueMeter(0f);
    public float physicResist = 1f;
    public float magicResist = 1f;
    public float moveSpeed = GlobalConfigs.CHARACTER_MOVE_BASE_SPEED;
    public int magicEnhance;
    public int shieldElement;
}
