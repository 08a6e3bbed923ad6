/// <summary>A stage object that acts on what stands in its field.</summary>
public interface IField {
    void Activate();
}
