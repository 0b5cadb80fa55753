/// <summary>One cell of a GridController.displayGrid: its indices, shot state, the ship on it and
/// the index of the network shot that hit it.</summary>
public class GridTile
{
	public int x;
	public int y;
	public tileState state;
	public ShipController ship;
	public int networkShotIndex;
}
