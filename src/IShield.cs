/// <summary>Whether a character's shields still hold.</summary>
public interface IShield {
    bool CheckPhysicShield();
    bool CheckMagicShield();
}
