/// <summary>One cell of a map layer: its grid coordinates and its tile value.</summary>
public class StageMapCell {
    public int xCoord;
    public int yCoord;
    public int tValue;

    public StageMapCell() { }

    public StageMapCell(int x, int y, int tValue) {
        xCoord = x;
        yCoord = y;
        this.tValue = tValue;
    }

    /// <summary>The key of the cell at (x, y) in a layer's cell table.</summary>
    public static string CompileID(int x, int y) {
        return string.Format("{0}_{1}", x, y);
    }

    public string GetIndentifier() {
        return CompileID(xCoord, yCoord);
    }
}
