using UnityEngine;
using TNet;

/// <summary>
/// A player in the region.
/// </summary>

public class GamePlayer : MonoBehaviour
{
	static public TNet.List<GamePlayer> list = new TNet.List<GamePlayer>();

	static public GamePlayer me { get { return list.Find(p => p.netPlayer == TNManager.player); } }

	public Player netPlayer;
	public TNObject tno;
	public string steamID, steamUser, ipAddress;
	public int gold, wood, stone, powder;

	new public string name { get { return netPlayer.name; } }

	void Awake () { tno = GetComponent<TNObject>(); }
	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	/// <summary>
	/// The player with that name (any case) or Steam ID, else null.
	/// </summary>

	static public GamePlayer Find (string text)
	{
		return list.Find(p => string.Equals(p.name, text, System.StringComparison.OrdinalIgnoreCase) || p.steamID == text);
	}

	static public int CountNonObservers () { return list.FindAll(p => !p.netPlayer.dataNode.GetChild<bool>("observer")).Count; }

	/// <summary>
	/// Ask this player to send its stats to the requester.
	/// </summary>

	public void CheckStats (int requesterID) { tno.Send("SendStats", netPlayer.id, requesterID); }

	[RFC] void SendStats (int requesterID)
	{
		tno.Send("ShowStats", requesterID, name + ": contribution " + Steamworks.contribution + ", kills " + Steamworks.kills +
			", deaths " + Steamworks.deaths + ", quests " + Steamworks.quests + ", trades " + Steamworks.trades);
	}

	[RFC] void ShowStats (string text) { UIGameChat.AddCurrent(text, Color.yellow); }

	[RFC] void RenameSelf (string newName) { netPlayer.name = newName; }
}
