// Stand-in for the Steam client, written from this project's calls alone: no overlay, so a URL is
// logged, and the player's stats start at zero.
using UnityEngine;

static public class Steamworks
{
	static public int contribution, kills, deaths, quests, trades;

	static public void OpenURL (string url) { Debug.Log("[Steam] " + url); }
}
