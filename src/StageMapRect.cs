/// <summary>The inclusive cell bounds of a map.</summary>
public class StageMapRect {
    public int leftEdge;
    public int rightEdge;
    public int topEdge;
    public int botEdge;
}
