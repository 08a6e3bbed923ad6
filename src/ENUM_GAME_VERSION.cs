/// <summary>Build flavour of GlobalConfigs.GAME_VERSION: 0 test, 1 release.</summary>
public enum ENUM_GAME_VERSION {
    TEST_VERSION,
    RELEASE_VERSION
}
