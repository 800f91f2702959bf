using TNet;

/// <summary>
/// The region the player is in.
/// </summary>

static public class GameZone
{
	public enum RegionType { World, Questing }

	static public RegionType regionType;
	static public int challengeLevel, initialLevel;
	static public bool isSafe;

	/// <summary>
	/// Tell the region that this player votes to ban that one.
	/// </summary>

	static public void BeginBanVote (int playerID) { GameConfig.instance.tno.Send("BanVote", Target.All, TNManager.playerName, playerID); }
}
