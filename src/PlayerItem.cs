/// <summary>
/// An item the player holds.
/// </summary>

public class PlayerItem
{
	public string info;
	public int gold;
	public int symbol;
}
