/// <summary>A request for a path between two map cells.</summary>
public class PathFindingRequest {
    public int startX, startY;
    public int finishX, finishY;

    public PathFindingRequest(int startX, int startY, int finishX, int finishY) {
        this.startX = startX;
        this.startY = startY;
        this.finishX = finishX;
        this.finishY = finishY;
    }
}
