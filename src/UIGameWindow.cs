using UnityEngine;
using TNet;

/// <summary>
/// The game's main window: its popup list, and who is online.
/// </summary>

public class UIGameWindow : MonoBehaviour
{
	static public UIPopupList popupList;

	void Awake () { popupList = GetComponent<UIPopupList>(); }

	/// <summary>
	/// List the players in that region (-1 for all) in the chat.
	/// </summary>

	static public void ShowWho (int channelID) { ShowWho(channelID == -1 || channelID == TNManager.channelID ? "" : null); }

	/// <summary>
	/// List the players whose name holds that text in the chat.
	/// </summary>

	static public void ShowWho (string name)
	{
		System.Collections.Generic.List<GamePlayer> found = GamePlayer.list.FindAll(p => name != null &&
			p.name.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) != -1);

		for (int i = 0; i < found.Count; ++i)
		{
			UIGameChat.AddCurrent(found[i].name + " [Region " + TNManager.channelID + "]", Color.yellow);
		}
		UIGameChat.AddCurrent(Localization.Format("Who X", found.Count), Color.yellow);
	}
}
