/// <summary>What the player has gathered in the current run.</summary>
public class PlayerResource {
    public int magicEssenceCount;
    public int commonMaterialCount;
}
