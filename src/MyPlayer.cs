/*
 * Keeps the local player's state as statics: faction, ship and items in fields, the observer and
 * anonymous flags in the player's network data, and options, awards and reputation in PlayerPrefs
 * as ints. Duels and awards for others go out by player name through GameConfig's TNObject and
 * land in GameConfig's RFCs.
 */
using UnityEngine;
using TNet;

/// <summary>
/// The local player.
/// </summary>

static public class MyPlayer
{
	static public int factionID;
	static public GameShip ship;
	static public TNet.List<PlayerItem> items = new TNet.List<PlayerItem>();

	/// <summary>
	/// The ship the player steers: its own.
	/// </summary>

	static public GameShip controlledShip { get { return ship; } }

	static public bool isObserver
	{
		// An unset flag reads false, as GetChild gives the default when the child is missing.
		get { return TNManager.player.dataNode.GetChild<bool>("observer"); }
		set { TNManager.SetPlayerData("observer", value); }
	}

	static public bool isAnonymous
	{
		get { return TNManager.player.dataNode.GetChild<bool>("anon"); }
		set { TNManager.SetPlayerData("anon", value); }
	}

	/// <summary>
	/// Any nonzero int reads true; def applies only to a key never set.
	/// </summary>
	static public bool GetOption (string name, bool def) { return PlayerPrefs.GetInt(name, def ? 1 : 0) != 0; }
	static public void SetOption (string name, bool val) { PlayerPrefs.SetInt(name, val ? 1 : 0); }

	static public void Observe (bool val) { isObserver = val; }
	static public void Observe (int val) { Observe(val != 0); }

	/// <summary>
	/// Whether a game action is bound to this key.
	/// </summary>

	static public bool HasBoundKey (KeyCode key) { return PlayerPrefs.GetInt("Key " + key) != 0; }

	static public void TravelTo (int channelID, GameZone.RegionType type)
	{
		// Set before joining so the new type is in place when the join is handled.
		GameZone.regionType = type;
		TNManager.JoinChannel(channelID);
	}

	/// <summary>
	/// The receiver's GameConfig.Duel gets this player's name as the other party.
	/// </summary>
	static public void Duel (string playerName, bool accept) { GameConfig.instance.tno.Send("Duel", playerName, TNManager.playerName, accept); }

	static public void GiveAward (string playerName, int award) { GameConfig.instance.tno.Send("GiveAward", playerName, award); }

	static public void GiveAward (int award)
	{
		PlayerPrefs.SetInt("Award " + award, 1);
		UIGameChat.AddMisc(Localization.Format("Award X", award), Color.yellow);
	}

	/// <summary>
	/// Bring in that many AI ships of that type.
	/// </summary>

	static public void SummonShip (int type, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			GameShip gs = new GameObject("AI Ship").AddComponent<GameShip>();
			gs.type = type;
			gs.Rename(GameConfig.GenerateRandomName(null));
			Debug.Log("Summoned " + gs.name);
		}
	}

	static public void AddItem (PlayerItem item, params bool[] options) { items.Add(item); }

	static public int GetReputation (int faction) { return PlayerPrefs.GetInt("Reputation " + faction); }
}
