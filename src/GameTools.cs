using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Helpers shared by the game's classes.
/// </summary>

static public class GameTools
{
	/// <summary>
	/// The key the server checks against its admin list: the player's Steam ID.
	/// </summary>

	static public string adminKey { get { return GamePlayer.me != null ? GamePlayer.me.steamID : null; } }

	static public string GetLinkToSteamProfile (string steamID)
	{
		string url = "https://steamcommunity.com/profiles/" + steamID;
		return "[url=" + url + "]" + url + "[/url]";
	}

	static public void Log (string text, string file) { File.AppendAllText(file, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + "\n"); }

	/// <summary>
	/// Turn http(s) links into clickable ones.
	/// </summary>

	static public void ReplaceLinks (ref string text) { text = Regex.Replace(text, @"https?://[^\s\[\]]+", "[url=$0][u]$0[/u][/url]"); }
}
