using UnityEngine;
using TNet;

/// <summary>
/// The network side of chat: messages go out as RFCs and come back to the chat window's listeners.
/// </summary>

public class GameChat : MonoBehaviour
{
	public enum Channel { Local, Team, Global, GlobalTeam, PM, AdminPublic, AdminPrivate }

	public delegate void OnChatDelegate (string playerName, int playerID, int factionID, string text);
	public delegate void OnErrorDelegate (string text);

	static public GameChat instance;
	static public OnChatDelegate onGlobal, onLocal, onTeam, onGlobalTeam, onPM, onAdminPublic, onAdminPrivate;
	static public OnErrorDelegate onError;
	static public string lastPlayerPM;

	TNObject mTNO;

	void Awake ()
	{
		instance = this;
		mTNO = GetComponent<TNObject>();
	}

	static public void SendLocal (string text, bool team = false) { Send(Target.All, team ? Channel.Team : Channel.Local, text); }

	static public void SendGlobal (string text, bool team) { Send(Target.Broadcast, team ? Channel.GlobalTeam : Channel.Global, text); }

	static public void SendAdminMsg (string text, bool isPrivate)
	{
		Send(isPrivate ? Target.Admin : Target.All, isPrivate ? Channel.AdminPrivate : Channel.AdminPublic, text);
	}

	/// <summary>
	/// Send a private message to the player of that name, if online.
	/// </summary>

	static public void SendPM (string playerName, string text)
	{
		if (playerName != TNManager.playerName && TNManager.players.Find(p => p.name == playerName) == null)
		{
			if (onError != null) onError(Localization.Format("Not online", playerName));
		}
		else instance.mTNO.Send("OnChat", playerName, Channel.PM, TNManager.playerName, TNManager.playerID, MyPlayer.factionID, text);
	}

	static void Send (Target target, Channel channel, string text)
	{
		instance.mTNO.Send("OnChat", target, channel, TNManager.playerName, TNManager.playerID, MyPlayer.factionID, text);
	}

	/// <summary>
	/// A chat message arrived: team chat is only for the same faction.
	/// </summary>

	[RFC] void OnChat (Channel channel, string playerName, int playerID, int factionID, string text)
	{
		if (channel == Channel.PM) lastPlayerPM = playerName;
		if ((channel == Channel.Team || channel == Channel.GlobalTeam) && factionID != MyPlayer.factionID) return;

		OnChatDelegate[] handlers = { onLocal, onTeam, onGlobal, onGlobalTeam, onPM, onAdminPublic, onAdminPrivate };
		OnChatDelegate handler = handlers[(int)channel];
		if (handler != null) handler(playerName, playerID, factionID, text);
	}
}
