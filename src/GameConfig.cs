/*
 * Holds the game's shared settings and answers the region's messages: Awake registers the
 * instance, caches the TNObject that GameZone and MyPlayer send through, and fills the faction
 * table. Its RFCs turn reports, bugs, duels, ban votes and awards into yellow chat lines, and a
 * summons into travel to that channel.
 */
using UnityEngine;
using TNet;

/// <summary>
/// The game's settings, and the receiving end of the region's messages.
/// </summary>

public class GameConfig : MonoBehaviour
{
	static public GameConfig instance;

	/// <summary>
	/// A child a faction, 0 the pirates; its value is its text colour.
	/// </summary>

	static public DataNode factions = new DataNode("Factions");
	static public bool useBetaFeatures;
	static System.Random mRandom = new System.Random();
	static string[] mFirst = { "Swift", "Salty", "Black", "Golden", "Iron", "Silent" };
	static string[] mSecond = { "Gull", "Tide", "Anchor", "Wind", "Reef", "Kraken" };

	public TNObject tno;

	void Awake ()
	{
		instance = this;
		tno = GetComponent<TNObject>();
		// Children are appended in call order, which fixes the IDs: Pirates 0, Navy 1, Merchants
		// 2, Explorers 3.
		factions.SetChild("Pirates", Color.gray);
		factions.SetChild("Navy", new Color(0.4f, 0.6f, 1f));
		factions.SetChild("Merchants", new Color(1f, 0.8f, 0.3f));
		factions.SetChild("Explorers", new Color(0.4f, 1f, 0.5f));
	}

	/// <summary>
	/// An ID outside 0..3, or a call before Awake has filled the table, indexes past the list and
	/// throws.
	/// </summary>
	static public Color GetFactionTextColor (int faction) { return (Color)factions.children[faction].value; }

	static public string GenerateRandomName (System.Random rand)
	{
		rand = rand ?? mRandom;
		return mFirst[rand.Next(mFirst.Length)] + " " + mSecond[rand.Next(mSecond.Length)];
	}

	static public PlayerItem GenerateRandomSymbol (System.Random rand)
	{
		rand = rand ?? mRandom;
		// Next(n) returns 0..n-1, so symbol is 0..255 and gold 100..999.
		return new PlayerItem { symbol = rand.Next(256), gold = 100 + rand.Next(900) };
	}

	[RFC] void Report (string playerName, string text) { UIGameChat.AddMisc(Localization.Format("Report X", playerName, text), Color.yellow); }

	[RFC] void Bug (string playerName, string text) { UIGameChat.AddMisc(Localization.Format("Bug X", playerName, text), Color.yellow); }

	[RFC] void Summon (int channelID) { MyPlayer.TravelTo(channelID, GameZone.regionType); }

	[RFC] void Duel (string playerName, bool accept)
	{
		UIGameChat.AddCurrent(Localization.Format(accept ? "Duel accepted" : "Duel challenge", playerName), Color.yellow);
	}

	[RFC] void GiveAward (int award) { MyPlayer.GiveAward(award); }

	[RFC] void BanVote (string voter, int playerID)
	{
		GamePlayer gp = GamePlayer.list.Find(p => p.netPlayer.id == playerID);
		// A vote naming an unknown player ID posts nothing.
		if (gp != null) UIGameChat.AddCurrent(Localization.Format("Ban vote", voter, gp.name), Color.yellow);
	}
}
