/// <summary>
/// A monster's values at a level, from its template: health by family (bosses have more), a
/// magic shield of its element, resists, speed, and what it drops.
/// </summary>
public class MonsterData {
    // 每个怪物类型的基础生命值：骷髅、哥布林、食尸鬼、地狱犬、巫妖、炎魔、深渊
    private static readonly float[] baseHealthList = new float[] { 60f, 50f, 80f, 300f, 120f, 500f, 800f };

    public int monsterLevel;
    public CharacterProperty monsterProperty = new CharacterProperty();
    public PlayerResource monsterResource = new PlayerResource();

    public MonsterData(MonsterBaseData data, int level) {
        monsterLevel = level;
        float health = baseHealthList[data.monsterType] * (1f + 0.5f * level);
        monsterProperty.healthMeter = new ValueMeter(health);
        monsterProperty.shieldElement = data.monsterElement;
        // A monster without a shield element has no magic shield.
        monsterProperty.magicShield = new ValueMeter(data.monsterElement != ElementConfig.ELEMENT_NONE ? health * 0.5f : 0f);
        monsterProperty.physicShield = new ValueMeter(0f);
        monsterProperty.physicResist = 1f + 0.2f * level;
        monsterProperty.magicResist = 1f + 0.2f * level;
        monsterProperty.moveSpeed = GlobalConfigs.CHARACTER_MOVE_BASE_SPEED * 0.75f;
        monsterProperty.magicEnhance = level;
        monsterResource.magicEssenceCount = 1 + level / 2;
        monsterResource.commonMaterialCount = 1;
    }
}
