using UnityEngine;
using TNet;

/// <summary>
/// Game-wide state.
/// </summary>

public class GlobalManager : MonoBehaviour
{
	static public GlobalManager instance;

	/// <summary>
	/// Kept on the server as the option "motd".
	/// </summary>

	static public string messageOfTheDay
	{
		get { return TNManager.GetServerOption<string>("motd"); }
		set { TNManager.SetServerOption("motd", value); }
	}

	void Awake () { instance = this; }
}
