/// <summary>
/// Makes the regions' terrain.
/// </summary>

static public class ZoneCreator
{
	static public int terrainSize = 256;
}
