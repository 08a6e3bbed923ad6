/// <summary>
/// Implementers report through GetAlive whether the character is currently alive.
/// </summary>
public interface ICharacter {
    bool GetAlive();
}
