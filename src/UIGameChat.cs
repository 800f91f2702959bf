/*
 * Runs the in-game chat panel on Unity with NGUI and TNet. It turns typed input into chat sends or
 * slash commands, formats incoming chat, admin and error messages, and routes them to the chat
 * filter tabs. The component registers itself as the static instance and as the GameChat message
 * handlers in OnEnable, and clears both in OnDisable, so the static helpers only act while a panel
 * is enabled. Incoming lines embed "[url=x:...]" links that OnClickLabel later parses. The ignore
 * list is loaded from disk on Awake and saved after each change. Window size persists through
 * PlayerPrefs between sessions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using TNet;

/// <summary>
/// Instant Messaging panel.
/// </summary>

public class UIGameChat : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable; static helpers such as Show, PM, Ignore and Resize
	/// check it for null and do nothing, or fall back, when no panel is enabled.
	/// </summary>
	static public UIGameChat instance;

	/// <summary>
	/// Receives the slash command text without its leading '/'; a handler sets handled to true to
	/// stop the "Invalid command" error.
	/// </summary>
	public delegate void OnCommandDelegate (string msg, ref bool handled);

	/// <summary>
	/// Fallback hook for slash commands that no branch of OnSubmit recognises; every subscriber
	/// shares the same handled flag.
	/// </summary>
	static public OnCommandDelegate onCommand;

	public UIInput input;
	public UIWidget window;
	public UIWidget showButton;
	public Color globalColor = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color localColor = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color pmColor = new Color(0f, 1f, 1f, 1f);
	public AudioClip messageSound;

	/// <summary>
	/// One-shot flag, set just before code selects the input and fills it itself, so OnSelectInput
	/// leaves that text alone once and then resets the flag.
	/// </summary>
	bool mSkipPrefix = false;
	/// <summary>
	/// Prefix of the last channel command used, such as "/team ", put back into an empty input on
	/// focus so the next line goes to the same channel; cleared by plain chat.
	/// </summary>
	string mLastPrefix = string.Empty;
	/// <summary>
	/// Names of ignored players plus keywords: "global" mutes all global chat and "join" mutes join
	/// and leave notices.
	/// </summary>
	TNet.List<string> mIgnore = new TNet.List<string>();

	/// <summary>
	/// Hook up the input field and load the ignore list.
	/// </summary>

	void Awake ()
	{
		// Routes focus changes of the input field to OnSelectInput, which restores the last
		// channel prefix.
		UIEventListener.Get(input.gameObject).onSelect = OnSelectInput;
		// Keeps focus from selecting the text, so a restored prefix is not overwritten by the
		// first key typed.
		input.selectAllTextOnFocus = false;
		Tools.LoadList("ClientConfig/ignore.txt", mIgnore);
	}

	/// <summary>
	/// Opens the chat on joining a channel, unless this client hosts a local server with only
	/// itself connected.
	/// </summary>
	void OnNetworkJoinChannel (bool success, string msg)
	{
		if (window != null)
		{
			if (!TNServerInstance.isActive || TNServerInstance.playerCount > 1)
			{
				Show();
			}
		}
	}
	
	/// <summary>
	/// Register the listener for chat messages.
	/// </summary>

	protected void OnEnable ()
	{
		instance = this;
		// Each GameChat message kind gets its own handler; OnDisable nulls these same fields.
		GameChat.onGlobal = OnGlobal;
		GameChat.onLocal = OnLocal;
		GameChat.onTeam = OnTeam;
		GameChat.onGlobalTeam = OnGTeam;
		GameChat.onPM = OnPM;
		GameChat.onError = OnError;
		GameChat.onAdminPublic = OnAnnounce;
		GameChat.onAdminPrivate = OnAdminTalk;
	}

	void Start ()
	{
        if (window != null)
        {
			// Saved size goes into the right and top anchor offsets, falling back to the current
			// size when nothing is saved; UpdateAnchors applies it at once.
			window.rightAnchor.absolute = PlayerPrefs.GetInt("ChatWidth", window.width);
			window.topAnchor.absolute = PlayerPrefs.GetInt("ChatHeight", window.height);
			window.UpdateAnchors();
		}
	}

	/// <summary>
	/// Remove this listener.
	/// </summary>

	protected void OnDisable ()
	{
		// Clears the handlers so GameChat stops calling into a disabled panel.
		instance = null;
		GameChat.onGlobal = null;
		GameChat.onLocal = null;
		GameChat.onTeam = null;
		GameChat.onGlobalTeam = null;
		GameChat.onPM = null;
		GameChat.onError = null;
		GameChat.onAdminPublic = null;
		GameChat.onAdminPrivate = null;

		if (window != null)
		{
			// Saves the size so Start or a later session can restore it.
			PlayerPrefs.SetInt("ChatWidth", window.width);
			PlayerPrefs.SetInt("ChatHeight", window.height);
		}
	}

	/// <summary>
	/// Input field selected or deselected.
	/// </summary>

	void OnSelectInput (GameObject go, bool isSelected)
	{
		// The caller has already written its own text into the field, so this selection must not
		// insert the remembered prefix.
		if (mSkipPrefix)
		{
			mSkipPrefix = false;
			return;
		}

		// Restores the prefix only when the field is empty; for example, after "/team hi" is sent,
		// focusing the field again shows "/team ".
		if (isSelected && string.IsNullOrEmpty(input.value) && !string.IsNullOrEmpty(mLastPrefix))
		{
			input.value = mLastPrefix;
		}
	}

	/// <summary>
	/// Mark the input field as having been submitted, sending out the message on enter.
	/// </summary>

	public void OnSubmit ()
	{
        // UIInput.current is the NGUI input that raised this submit event, so this method must be
        // called from that event.
        string text = UIInput.current.value;

        // Removes NGUI markup symbols from the typed text before it is parsed or sent.
        text = NGUIText.StripSymbols(text);

		if (!string.IsNullOrEmpty(text))
		{
			// Command
			if (text[0] == '/')
			{
				// The leading '/' is dropped; both command chains and onCommand receive the text
				// without it.
				text = text.Substring(1);

				// Split using spaces
				string[] args = text.Split(new char[] { ' ' }, 2, System.StringSplitOptions.RemoveEmptyEntries);

				if (args.Length == 2)
				{
					string cmd = args[0].Trim();
					string rest = args[1].Trim();

					// Each channel command remembers its prefix so OnSelectInput can refill it for
					// the next message.
					if (cmd == "g" || cmd == "global")
					{
						mLastPrefix = "/global ";
						GameChat.SendGlobal(args[1], false);
					}
					else if (cmd == "gt" || cmd == "globalTeam")
					{
						mLastPrefix = "/gt ";
						GameChat.SendGlobal(args[1], true);
					}
					else if (cmd == "t" || cmd == "team")
					{
						mLastPrefix = "/team ";
						GameChat.SendLocal(args[1], true);
					}
					else if (TNManager.isAdmin && cmd == "ad")
					{
						// Admin public message
						mLastPrefix = "/ad ";
						// Calls SetAdmin before sending the admin message.
						TNManager.SetAdmin(GameTools.adminKey);
                        GameChat.SendAdminMsg(args[1], false);
					}
					else if (TNManager.isAdmin && cmd == "pac")
					{
						// Admin private message
						mLastPrefix = "/pac ";
						TNManager.SetAdmin(GameTools.adminKey);
                        GameChat.SendAdminMsg(args[1], true);
					}
					else if (cmd == "who")
					{
						// "/who all" shows -1, "/who 3" shows region 3, and any other text is
						// passed on as a name.
						int val = -1;
						if(rest == "all")
						{
							UIGameWindow.ShowWho(-1);
						}
						else if(int.TryParse(rest, out val))
						{
							UIGameWindow.ShowWho(val);
						}
						else
						{
							UIGameWindow.ShowWho(rest);
						}
					}
					else if (TNManager.isAdmin && cmd == "admin")
					{
						// Find the player with the specified attributes
						GamePlayer gp = GamePlayer.Find(rest);

						// Have the server add the player to the admin list
						if (gp != null)
						{
							// A known player's steamID is written as the RequestCreateAdmin
							// payload.
							BinaryWriter w = TNManager.BeginSend(Packet.RequestCreateAdmin);
							w.Write(gp.steamID);
							TNManager.EndSend();
						}
						else if (rest.Length == "00000000000000000".Length)
						{
							BinaryWriter w = TNManager.BeginSend(Packet.RequestCreateAdmin);
							w.Write(rest);
							TNManager.EndSend();
						}
						else AddCurrent(rest + " was not found. Did you mean /ad?", Color.yellow);
					}
					else if (cmd == "stats")
					{
						GamePlayer gp = GamePlayer.Find(rest);

						if (gp != null)
						{
							gp.CheckStats(TNManager.playerID);
						}
					}
					else if (TNManager.isAdmin && cmd == "info")
					{
						GamePlayer gp = GamePlayer.Find(rest);

						if (gp != null)
						{
							// Details include the player's address and resource counts; they are
							// logged to file and shown only on this client.
							string m0 = gp.name + " (" + gp.ipAddress + "), Steam: " + gp.steamUser + " (" + GameTools.GetLinkToSteamProfile(gp.steamID) + ")";
							string m1 = "(G) " + gp.gold.ToString("N0") + ", (W) " + gp.wood.ToString("N0") + ", (S) " + gp.stone.ToString("N0") + ", (P) " + gp.powder.ToString("N0");
							Tools.LogFile(m0 + " -- " + m1);
							AddCurrent(m0, Color.yellow);
							AddCurrent(m1, Color.yellow);
						}
					}
					else if (TNManager.isAdmin && cmd == "kick")
					{
						GamePlayer gp = GamePlayer.Find(rest);

						// The packet is started before the branch; a known player is written by
						// network id, otherwise a zero id followed by the raw text.
						BinaryWriter w = TNManager.BeginSend(Packet.RequestKick);

						if (gp != null)
						{
							w.Write(gp.netPlayer.id);
							TNManager.EndSend();
							AddCurrent("Kicking " + gp.name + " (" + gp.ipAddress + ")", Color.yellow);
						}
						else
						{
							w.Write(0);
							w.Write(rest);
							TNManager.EndSend();
							AddCurrent("Kicking " + rest, Color.yellow);
						}
					}
					else if (cmd == "report")
					{
						GamePlayer gp = GamePlayer.Find(rest);

						// A matched player is replaced by name and steamID; for example, with
						// channelID 7 the report reads "[Region 7]: Name (id)".
						rest = (gp != null) ? gp.name + " (" + gp.steamID + ")" : rest;
						rest = "[Region " + TNManager.channelID + "]: " + rest;

						// Report and bug text is sent by RFC to admins, logged, and echoed to the
						// active tabs.
						GameConfig.instance.tno.Send("Report", Target.Admin, TNManager.playerName, rest);
						TNManager.Log("REPORT: " + rest);
						AddCurrent(rest, Color.yellow);
					}
					else if (cmd == "bug")
					{
						rest = "[Region " + TNManager.channelID + "]: " + rest;
						GameConfig.instance.tno.Send("Bug", Target.Admin, TNManager.playerName, rest);
						TNManager.Log("BUG: " + rest);
						AddCurrent(rest, Color.yellow);
					}
					else if (cmd == "log")
					{
						rest = "[Region " + TNManager.channelID + "]: " + rest;
						// Only writes to the local log.txt, tagged with the region id.
						GameTools.Log(rest, "log.txt");
						AddCurrent(rest, Color.yellow);
					}
					else if (cmd == "ban")
					{
						// Find the player with the specified attributes
						GamePlayer gp = GamePlayer.Find(rest);

						if (TNManager.isAdmin)
						{
							// Non-admins never send a ban packet; they start a ban vote instead.
							BinaryWriter w = TNManager.BeginSend(Packet.RequestBan);

							if (gp != null)
							{
								// Have the server add the player to the ban list
								w.Write(0);
								// First packet carries a zero id and the steamID; a second
								// RequestBan then carries the player's network id.
								w.Write(gp.steamID);
								TNManager.EndSend();

								// Kick the player
								w = TNManager.BeginSend(Packet.RequestBan);
								w.Write(gp.netPlayer.id);
								TNManager.EndSend();

								AddCurrent("Banning " + gp.name + " (" + gp.steamUser + ", " + gp.steamID + ")", Color.yellow);
							}
							else
							{
								w.Write(0);
								w.Write(rest);
								TNManager.EndSend();
								AddCurrent("Banning " + rest, Color.yellow);
							}
						}
						else
						{
							// Non-admins can only vote against a known player other than
							// themselves; unknown names are dropped silently.
							if (gp != null && gp != GamePlayer.me)
							{
								GameZone.BeginBanVote(gp.netPlayer.id);
							}
						}
					}
					else if (TNManager.isAdmin && cmd == "unban")
					{
						BinaryWriter w = TNManager.BeginSend(Packet.RequestUnban);
						w.Write(rest);
						TNManager.EndSend();
						AddCurrent("Unbanning " + rest, Color.yellow);
					}
					else if (TNManager.isAdmin && cmd == "rename")
					{
						// When controlling a ship, the argument is the new ship name; otherwise it
						// names a player, who is told to rename to a generated random name.
						if (MyPlayer.controlledShip != null)
						{
							MyPlayer.controlledShip.Rename(rest);
						}
						else
						{
							GamePlayer player = GamePlayer.Find(rest);

							if (player != null)
							{
								player.tno.Send("RenameSelf", player.netPlayer.id, "WSS " + GameConfig.GenerateRandomName(null));
							}
						}
					}
					else if (cmd == "r" || cmd == "reply")
					{
						// Replies go to the last player who sent a PM; with none, only the error
						// sound plays.
						if (!string.IsNullOrEmpty(GameChat.lastPlayerPM))
						{
							GameTools.ReplaceLinks(ref rest);
                            text = Localization.Format("Chat To", GameChat.lastPlayerPM, rest);

							// The outgoing line is echoed locally to private tabs and the active
							// tab, since GameChat.SendPM does not show it to the sender here.
							for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
							{
								UIChatFilterTab tab = UIChatFilterTab.list[i];
								if (tab.privateChat || tab.isActive) tab.Add(text, pmColor);
							}

							GameChat.SendPM(GameChat.lastPlayerPM, rest);
						}
						else
						{
							NGUITools.PlaySound(GameAudio.instance.error);
						}
					}
					else if (cmd == "pm" || cmd == "w" || cmd == "whisper")
					{
						// The recipient and message are split at the first colon: "Bob: hi" gives
						// "Bob" and " hi". Only the message is trimmed, so "Bob : hi" targets "Bob
						// ".
						args = rest.Split(new char[] { ':' }, 2, System.StringSplitOptions.RemoveEmptyEntries);

						if (args.Length == 2)
						{
							args[1] = args[1].Trim();
							GameTools.ReplaceLinks(ref args[1]);

							// Pirate translation applies when the player has no faction (id 0),
							// has the pirateSpeak option on, or the server enables it.
							if (MyPlayer.factionID == 0 || MyPlayer.GetOption("pirateSpeak", false) || TNManager.GetServerOption<bool>("pirateSpeak"))
							{
								args[1] = PirateTranslator.Translate(args[1]);
							}

                            // The echo is built after translation, so the sender sees the same
                            // text the recipient gets.
                            text = Localization.Format("Chat To", args[0], args[1]);

							for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
							{
								UIChatFilterTab tab = UIChatFilterTab.list[i];
								if (tab.privateChat || tab.isActive) tab.Add(text, pmColor);
							}

							GameChat.SendPM(args[0], args[1]);
						}
						else Error("Invalid command");
					}
					else if (cmd == "duel")
					{
						MyPlayer.Duel(rest, false);
					}
					else if (cmd == "invite")
					{
						Invite(rest);
					}
					else if (cmd == "observe" || cmd == "obs")
					{
						// Support for "/obs 0" and "/obs 1"
						int val = -1;

						// Parses the argument as a number; anything else gives an error.
						if (int.TryParse(rest, out val))
						{
							MyPlayer.Observe(val);
						}
						else
						{
							Error("Invalid command");
						}
					}
					else if (cmd == "award2")
					{
						MyPlayer.GiveAward(rest, 12);
					}
					else if (cmd == "award3")
					{
						MyPlayer.GiveAward(rest, 13);
					}
					else if (cmd == "award4")
					{
						MyPlayer.GiveAward(rest, 14);
					}
					else if (cmd == "award5")
					{
						MyPlayer.GiveAward(rest, 15);
					}
					else if (cmd == "summon0")
					{
						int count = 0;
						// int.TryParse leaves count at 0 when the argument is not a number, so the
						// summon still runs with a count of zero.
						int.TryParse(rest, out count);
						MyPlayer.SummonShip(0, count);
					}
					else if (cmd == "summon1")
					{
						int count = 0;
						int.TryParse(rest, out count);
						MyPlayer.SummonShip(1, count);
					}
					else if (cmd == "summon2")
					{
						int count = 0;
						int.TryParse(rest, out count);
						MyPlayer.SummonShip(2, count);
					}
					else if (cmd == "summon3")
					{
						int count = 0;
						int.TryParse(rest, out count);
						MyPlayer.SummonShip(3, count);
					}
					else if (TNManager.isAdmin && cmd == "uploadSymbol")
					{
						// Reads a local file under Symbols/ and saves it to the server under the
						// same relative path.
						string file = "Symbols/" + rest + ".png";
						byte[] bytes = TNet.Tools.ReadFile(file, false);

						if (bytes != null)
						{
							TNManager.SaveFile(file, bytes);
							AddCurrent("Uploaded " + file, Color.yellow);
						}
						else
						{
							AddCurrent("Unable to find " + file, Color.yellow);
						}
					}
					else if (TNManager.isAdmin && cmd == "createSymbol")
					{
						// A random symbol item is created, given the argument as its info text and
						// zero gold, then added to the player.
						PlayerItem pi = GameConfig.GenerateRandomSymbol(null);
						pi.info = rest;
						pi.gold = 0;
						MyPlayer.AddItem(pi, true, false, true);
					}
					else if (cmd == "ignore")
					{
						// "/ignore name" toggles: an ignored name is un-ignored, any other name is
						// ignored.
						if (mIgnore.Contains(rest))
						{
							Unignore(rest);
						}
						else Ignore(rest);
					}
					else if (TNManager.isAdmin && cmd == "summon")
					{
						TNManager.Log("[DEV] Summoning " + rest + " to " + TNManager.channelID);
						TNManager.SetAdmin(GameTools.adminKey);
						GameConfig.instance.tno.Send("Summon", rest, TNManager.channelID);
					}
					else if (TNManager.isAdmin && cmd == "goto")
					{
						int val = -1;

						if (int.TryParse(rest, out val))
						{
							TNManager.Log("[DEV] Goto " + rest);
							TNManager.SetAdmin(GameTools.adminKey);
							MyPlayer.TravelTo(val, GameZone.RegionType.World);
						}
						else
						{
							Error("Invalid command");
						}
					}
					else if (TNManager.isAdmin && cmd == "motd")
					{
						// Turns a typed backslash-n into a real line break, so "Hello\nWorld"
						// shows as two lines.
						rest = rest.Replace("\\n", "\n");
						GameTools.ReplaceLinks(ref rest);
						GlobalManager.messageOfTheDay = rest;
					}
					else if (TNManager.isAdmin && cmd == "set")
					{
						// The argument is parsed as a DataNode; nothing is set when parsing gives
						// no node or a node without a value.
						StringReader r = new StringReader(rest);
						DataNode node = DataNode.Read(r);

						if (node != null && node.value != null)
						{
							TNManager.SetServerOption(node.name, node.value);
						}
					}
					else if (TNManager.isAdmin && cmd == "get")
					{
						// Looks up one server option by name and prints it in "[name] = [ value ]"
						// form.
						DataNode node = TNManager.client.serverOptions.GetChild(rest);

						if (node == null)
						{
							AddCurrent("No such option", Color.yellow);
						}
						else
						{
							AddCurrent("[" + node.name + "] = [ " + node.value + " ]", Color.yellow);
						}
					}
					else if (TNManager.isAdmin && cmd == "remove")
					{
						TNManager.RemoveServerOption(rest);
					}
					else if (TNManager.isAdmin && cmd == "deleteRegion")
					{
						TNManager.Log("[DEV] Delete " + rest);
						TNManager.SetAdmin(GameTools.adminKey);
						int val = 0;

						// Region ids must parse as an integer; other text is only written to the
						// debug log.
						if (int.TryParse(rest, out val))
						{
							AddCurrent("Deleting region [ " + val + " ]", Color.yellow);
							TNManager.DeleteChannel(val, true);
						}
						else
						{
							Debug.Log("Not recognized");
						}
					}
					else if (cmd == "global" || cmd == "g" || cmd == "gt" || cmd == "team" || cmd == "at") { }
					else // Unrecognized command
					{
						// Anything unmatched goes to onCommand first, and errors only when no
						// subscriber sets handled.
						bool handled = false;
						if (onCommand != null) onCommand(text, ref handled);
						if (!handled) Error("Invalid command");
					}
				}
				else if (text == "help")
				{
					// Prints a help link in the active tabs and opens the same page through
					// Steamworks.
					AddCurrent("Windward Help is [u][url=https://help.example/guide/edit]available here[/url][/u].", Color.yellow);
					Steamworks.OpenURL("https://help.example/guide/edit?usp=sharing");
				}
				else if (text == "observe" || text == "obs")
				{
					// Without an argument, observer mode toggles instead of being set.
					MyPlayer.Observe(!MyPlayer.isObserver);
				}
				else if (text == "who")
				{
					// A bare "/who" shows the current channel.
					UIGameWindow.ShowWho(TNManager.channelID);
				}
				else if (TNManager.isAdmin && text == "log")
				{
					TNManager.BeginSend(Packet.RequestLogPlayers);
					TNManager.EndSend();
				}
				else if (text == "info")
				{
					GamePlayer me = GamePlayer.me;

					if (me != null)
					{
						AddCurrent(me.steamUser + ", " + GameTools.GetLinkToSteamProfile(me.steamID), Color.yellow);
					}

					AddCurrent("Contribution: " + Steamworks.contribution.ToString("N0") +
					", kills: " + Steamworks.kills.ToString("N0") +
					", deaths: " + Steamworks.deaths.ToString("N0") +
					", quests: " + Steamworks.quests.ToString("N0") +
					", trades: " + Steamworks.trades.ToString("N0"), Color.yellow);
				}
				else if (text == "admin")
				{
					TNManager.SetAdmin(GameTools.adminKey);
				}
				else if (text == "beta")
				{
					// Toggles the beta flag and echoes its new state.
					GameConfig.useBetaFeatures = !GameConfig.useBetaFeatures;
					AddCurrent("Beta opt-in: " + GameConfig.useBetaFeatures, new Color(1f, 1f, 0f));
				}
				else if (text == "award2")
				{
					MyPlayer.GiveAward(12);
				}
				else if (text == "award3")
				{
					MyPlayer.GiveAward(13);
				}
				else if (text == "award4")
				{
					MyPlayer.GiveAward(14);
				}
				else if (text == "award5")
				{
					MyPlayer.GiveAward(15);
				}
				else if (text == "pirateSpeak")
				{
					// Flips the stored pirateSpeak option, which the /pm branch checks.
					MyPlayer.SetOption("pirateSpeak", !MyPlayer.GetOption("pirateSpeak", false));
				}
				else if (text == "resetChat")
				{
					Resize(500, 212);
				}
				else if (text == "fps")
				{
					GlobalManager gm = GlobalManager.instance;

					if (gm != null)
					{
						// Toggles the FPS display by adding or destroying the ShowFPS component on
						// the global manager.
						ShowFPS sh = gm.GetComponent<ShowFPS>();
						if (sh == null) gm.gameObject.AddComponent<ShowFPS>();
						else Destroy(sh);
					}
				}
				else if (text == "noui")
				{
					// The input is deselected before the UI is hidden.
					UIInput.current.isSelected = false;
					UIScreenshotTools.ToggleUI();
				}
				else if (TNManager.isAdmin && text == "safe")
				{
					GameZone.isSafe = !GameZone.isSafe;
					AddCurrent("Safe: " + GameZone.isSafe, Color.yellow);
				}
				else if (text == "get")
				{
					// Lists every server option, one line per child node.
					DataNode root = TNManager.client.serverOptions;

					for (int i = 0; i < root.children.size; ++i)
					{
						DataNode node = root.children[i];
						AddCurrent("[" + node.name + "] = [ " + node.value + " ]", Color.yellow);
					}
				}
				else if (TNManager.isAdmin && text == "reloadServerData")
				{
					TNManager.BeginSend(Packet.RequestReloadServerData);
					TNManager.EndSend();
				}
				else if (text == "rep" || text == "reputation")
				{
					// Faction index i is used both for the reputation lookup and for the name
					// colour.
					DataNode root = GameConfig.factions;

					for (int i = 0; i < root.children.size; ++i)
					{
						DataNode node = root.children[i];
						float rep = MyPlayer.GetReputation(i);
                        AddCurrent(NGUIText.EncodeColor(Localization.Get(node.name), GameConfig.GetFactionTextColor(i)) + ": " + rep.ToString("N0"), localColor);
					}
				}
				else if (text == "die")
				{
					if (MyPlayer.ship != null)
						MyPlayer.ship.AdjustHP(-1f, 0f, MyPlayer.ship, 1f);
				}
				else if (text == "anon" || text == "anonymous")
				{
					// Toggles anonymity; join and leave notices are skipped for players flagged
					// "anon".
					bool val = !MyPlayer.isAnonymous;
					MyPlayer.isAnonymous = val;
					AddCurrent("Anonymous: " + (val ? "ON" : "OFF"), globalColor);
				}
				else if (text == "global ") { }
				else // Unrecognized command
				{
					// Same fallback as in the two-part chain, here with the single-word text.
					bool handled = false;
					if (onCommand != null) onCommand(text, ref handled);
					if (!handled) Error("Invalid command");
				}
			}
			else // Not a command, regular chat
			{
				// Plain chat drops the remembered prefix so the next focus starts empty.
				mLastPrefix = string.Empty;
				GameChat.SendLocal(text);
			}
			// The field is cleared only after a non-empty submit; deselection happens in every
			// case.
			UIInput.current.value = string.Empty;
		}
		UIInput.current.isSelected = false;
	}

	/// <summary>
	/// Add a new global chat message to the list.
	/// </summary>

	protected void OnGlobal (string playerName, int playerID, int factionID, string text)
	{
		// Ignored players don't get to talk
		if (mIgnore.Contains(playerName)) return;

		// Global chat can be ignored as a whole
		if (mIgnore.Contains("global")) return;

		// Open the client window so the player knows what's going on
		Show();

		// Faction 0 is shown in gray; other factions use their own text colour.
		Color color = (factionID != 0) ? GameConfig.GetFactionTextColor(factionID) : Color.gray;
		// The name is wrapped in a "p:" url so OnClickLabel can offer PM, ignore and invite for
		// it.
		text = "[" + Localization.Get("Global") + "][[c][" + NGUIText.EncodeColor(color) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;
		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			if (tab.globalChat) tab.Add(text, globalColor);
		}
	}

	/// <summary>
	/// Show the chat window.
	/// </summary>

	static public void Show ()
	{
        // With fewer than two players, the window opens only when the "Start Chat" preference is
        // non-zero; GetInt returns 0 when it is unset.
        if (TNManager.players.size < 2 && PlayerPrefs.GetInt("Start Chat") == 0) return;

        // Acts only when the window is inactive, so repeated calls do not rebind anything.
        if (instance != null && instance.window != null && !instance.window.gameObject.activeSelf)
		{
			instance.window.gameObject.SetActive(true);

			for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
			{
				UIChatFilterTab tab = UIChatFilterTab.list[i];
				// Every tab's text list sends clicks to OnClickLabel, which handles the links
				// embedded in messages.
				UIEventListener.Get(tab.textList.gameObject).onClick = instance.OnClickLabel;
			}
		}
	}

	/// <summary>
	/// Add a new local chat message to the list.
	/// </summary>

	protected void OnLocal (string playerName, int playerID, int factionID, string text)
	{
		// Ignored players don't get to talk
		if (mIgnore.Contains(playerName)) return;
		// Incoming local chat opens the window only when the player list is non-empty; Show
		// applies its own player-count rule as well.
		if (TNManager.players.size > 0) Show();

		// A message with no sender is added unchanged, without a name prefix or link.
		if (string.IsNullOrEmpty(playerName))
		{
			for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
			{
				UIChatFilterTab tab = UIChatFilterTab.list[i];
				if (tab.localChat) tab.Add(text, localColor);
			}
		}
		else
		{
			Color color = (factionID != 0) ? GameConfig.GetFactionTextColor(factionID) : Color.gray;
			text = "[[c][" + NGUIText.EncodeColor(color) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;

			for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
			{
				UIChatFilterTab tab = UIChatFilterTab.list[i];
				if (tab.localChat) tab.Add(text, localColor);
			}
		}
	}

	/// <summary>
	/// Team chat -- only visible to the same faction.
	/// </summary>

	protected void OnTeam (string playerName, int playerID, int factionID, string text)
	{
		// Ignored players don't get to talk
		if (mIgnore.Contains(playerName)) return;

		// Open the client window so the player knows what's going on
		Show();
		// Team and global-team lines play the message sound and go only to tabs with teamChat set.
		NGUITools.PlaySound(messageSound);

		Color color = (factionID != 0) ? GameConfig.GetFactionTextColor(factionID) : Color.gray;
		text = "[" + Localization.Get("Team") + "][[c][" + NGUIText.EncodeColor(color) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;

		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			if (tab.teamChat) tab.Add(text, globalColor);
		}
	}

	/// <summary>
	/// Team chat -- only visible to the same faction.
	/// </summary>

	protected void OnGTeam (string playerName, int playerID, int factionID, string text)
	{
		// Ignored players don't get to talk
		if (mIgnore.Contains(playerName)) return;

		// Open the client window so the player knows what's going on
		Show();
		NGUITools.PlaySound(messageSound);

		Color color = (factionID != 0) ? GameConfig.GetFactionTextColor(factionID) : Color.gray;
		text = "[" + Localization.Get("GTeam") + "][[c][" + NGUIText.EncodeColor(color) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;

		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			if (tab.teamChat) tab.Add(text, globalColor);
		}
	}

	/// <summary>
	/// Public Admin announcement.
	/// </summary>

	protected void OnAnnounce (string playerName, int playerID, int factionID, string text)
	{
		Show();
		NGUITools.PlaySound(messageSound);
		// Admin announcements bypass the ignore list and go to every tab, not just filtered ones.
		Color color = Color.Lerp(Color.white, Color.white, 0.35f);
        string admin = Localization.Get("Admin");
        text = "[" + admin + "][[c][" + NGUIText.EncodeColor(Color.white) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;
		
		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			tab.Add(text, color);
		}
	}

	/// <summary>
	/// Privated Admin talk.
	/// </summary>

	protected void OnAdminTalk (string playerName, int playerID, int factionID, string text)
	{
		Show();
		NGUITools.PlaySound(messageSound);
		Color color = Color.Lerp(Color.white, Color.white, 0.25f);
		// Private admin messages have no channel label but otherwise match announcements: sound,
		// every tab, white name.
		text = "[[c][" + NGUIText.EncodeColor(Color.white) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;

		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			tab.Add(text, color);
		}
	}

	/// <summary>
	/// Add a new private or personal message.
	/// </summary>

	protected void OnPM (string playerName, int playerID, int factionID, string text)
	{
		// Ignored players don't get to talk
		if (mIgnore.Contains(playerName)) return;

		// Open the client window so the player knows what's going on
		Show();
		NGUITools.PlaySound(messageSound);

		// Incoming PMs are filtered by the ignore list and shown only in tabs with privateChat
		// set.
		Color color = (factionID != 0) ? GameConfig.GetFactionTextColor(factionID) : Color.gray;
		text = "[" + Localization.Get("Private") + "][[c][" + NGUIText.EncodeColor(color) + "][url=p:" + playerName + "]" + playerName + "[/url][-][/c]]: " + text;

		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			if (tab.privateChat) tab.Add(text, pmColor);
		}
	}

	void Error (string msg)
	{
		// Treats msg as a localization key and shows the translated text.
		OnError(Localization.Get(msg));
	}

	/// <summary>
	/// All chat errors get displayed alone.
	/// </summary>

	protected void OnError (string msg)
	{
		// Orange
		Color orange = new Color(1f, 0.65f, 0f);

		// The error always reaches the active tabs; admins also get it in every misc tab.
		AddCurrent(msg, orange);

		// Admins get all errors statically so they can know sooner than the player about account verification issues
		if (TNManager.isAdmin)
		{
			for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
			{
				UIChatFilterTab tab = UIChatFilterTab.list[i];
				if (tab.miscInfo) tab.Add(msg, orange);
			}
		}
	}

	/// <summary>
	/// The player has clicked on one of the labels.
	/// </summary>

	protected void OnClickLabel (GameObject go)
	{
		UILabel lbl = go.GetComponent<UILabel>();

		if (lbl != null)
		{
			// Finds the url under the last click position, such as "p:Name" or "j:12,3,1".
			string url = lbl.GetUrlAtPosition(UICamera.lastWorldPosition);

			// At least three characters are needed so the type letter, the colon and one payload
			// character can be read.
			if (url == null || url.Length < 3) return;
			// Web links are opened directly, without the letter-and-colon check.
			if (url.StartsWith("http"))
			{
				Steamworks.OpenURL(url);
				return;
			}

			// Strips the letter and colon, so "p:Bob" leaves type 'p' and payload "Bob".
			if (url[1] != ':') return;
			char c = url[0];
			url = url.Substring(2);

			// Anything other than a right-click
			if (UICamera.currentTouchID != -2)
			{
				// A touch id of -2 marks a right-click; any other click on a "p:" link prefills a
				// PM to that name.
				if (c == 'p')
				{
					// Set before selecting so OnSelectInput does not replace the prefilled text.
					mSkipPrefix = true;
					input.isSelected = true;
					input.value = "/pm " + url + ": ";
				}
				else if (c == 'j')
				{
					// A join link must hold channel, level and region type; extra fields are
					// ignored, fewer abort.
					string[] args = url.Split(new char[] { ',' });
					if (args.Length < 3) return; // Wrong format

					int ch, level, type;

					// For example "j:12,3,1" travels to channel 12 with initial level 3 and region
					// type 1, leaving observer mode first.
					if (int.TryParse(args[0], out ch) &&
						int.TryParse(args[1], out level) &&
						int.TryParse(args[2], out type))
					{
						GameZone.initialLevel = level;
						MyPlayer.isObserver = false;
						MyPlayer.TravelTo(ch, (GameZone.RegionType)type);
					}
				}
			}
			else if (c == 'p')
			{
				UIPopupList ppl = UIGameWindow.popupList;

				// A right-click on your own name opens no menu.
				if (ppl != null && TNManager.playerName != url)
				{
					ppl.Clear();
					ppl.AddItem(Localization.Get("PM"), "PM");

					if (IsIgnoring(url))
					{
						ppl.AddItem(Localization.Get("Un-ignore"), "Un-ignore");
					}
					else
					{
						ppl.AddItem(Localization.Get("Ignore"), "Ignore");
					}

					// Invite is offered only outside the World region and only when not observing,
					// matching what Invite requires.
					if (GameZone.regionType != GameZone.RegionType.World && !MyPlayer.isObserver)
					{
						ppl.AddItem(Localization.Get("Invite"), "Invite");
					}

					// Replaces the popup's previous handlers; the chosen item's data string picks
					// the action for this url.
					EventDelegate.Set(ppl.onChange, delegate ()
					{
						string val = UIPopupList.current.data as string;

						if (val == "PM")
						{
							PM(url);
						}
						else if (val == "Invite")
						{
							Invite(url);
						}
						else if (val == "Ignore")
						{
							Ignore(url);
						}
						else if (val == "Un-ignore")
						{
							Unignore(url);
						}

						// Clears the UI selection after any choice.
						UICamera.selectedObject = null;
					}
					);
					ppl.Show();
				}
			}
		}
	}

	/// <summary>
	/// Send a personal message to the specified player name.
	/// </summary>

	static public void PM (string name, string extra = "")
	{
		if (instance != null)
		{
			// Same order as OnClickLabel: flag, select, then fill the field with "/pm name: " and
			// the extra text.
			instance.mSkipPrefix = true;
			instance.input.isSelected = true;
            // Italic markup "[i]" is removed so names shown in italics still address the right
            // player.
            instance.input.value = "/pm " + name.Replace("[i]", string.Empty) + ": " + extra;
		}
	}

	/// <summary>
	/// Invite the specified player.
	/// </summary>

	static public void Invite (string targetPlayerName)
	{
		// Invites to the player's current channel, challenge level and region type; in the World
		// region only an error is shown.
		if (GameZone.regionType != GameZone.RegionType.World)
		{
			Invite(targetPlayerName, TNManager.channelID, GameZone.challengeLevel, GameZone.regionType);
		}
		else AddCurrent(Localization.Get("Invite Error"), Color.yellow);
	}

	/// <summary>
	/// Invite the specified player.
	/// </summary>

	static public void Invite (string targetPlayerName, int channelID, int level, GameZone.RegionType type)
	{
		// Observers cannot invite. The player cap is the larger of 15 and terrainSize*15/256 in
		// integer math: size 512 gives 30, size 128 gives 7, so 15.
		if (MyPlayer.isObserver)
		{
			AddCurrent(Localization.Get("Not as observer"), Color.yellow);
		}
		else if (GamePlayer.CountNonObservers() < Mathf.Max(15, ZoneCreator.terrainSize * 15 / 256))
		{
			AddCurrent(Localization.Format("Invited X", targetPlayerName), Color.yellow);
			// Questing regions use a combined label; other types use their enum name as the
			// localization key.
			string areaName = Localization.Get(type == GameZone.RegionType.Questing ? "Questing / Trading" : type.ToString());
			// The level is shown times three, so level 4 reads "(TP) 12".
			string text = Localization.Format("Invite Msg", TNManager.playerName, "(TP) " + level * 3 + " " + areaName);

			// Appends a "j:channel,level,type" link that OnClickLabel parses when the recipient
			// clicks it.
			text += " [url=j:" + channelID + "," + level + "," + (int)GameZone.regionType + "][u]" + Localization.Format("Invite Msg2") + "[/u][/url]";
			
			GameChat.SendPM(targetPlayerName, text);
		}
		else
		{
			AddCurrent(Localization.Get("Instance full"), Color.yellow);
		}
	}

	/// <summary>
	/// Ignore chat messages from the specified player.
	/// </summary>

	static public void Ignore (string s)
	{
		if (instance != null)
		{
			// Duplicates are skipped, so adding an ignored name twice prints nothing.
			if (!instance.mIgnore.Contains(s))
			{
				instance.mIgnore.Add(s);
				s = Localization.Format("Ignore X", s);

				for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
				{
					UIChatFilterTab tab = UIChatFilterTab.list[i];
					tab.Add(s, Color.yellow);
				}
				// The whole list is written back after each change, matching the file Awake loads
				// from.
				Tools.SaveList("ClientConfig/ignore.txt", instance.mIgnore);
			}
		}
	}

	/// <summary>
	/// Stop ignoring chat messages from the specified player.
	/// </summary>

	static public void Unignore (string s)
	{
		if (instance != null)
		{
			// Only names already in the list are removed, announced and saved.
			if (instance.mIgnore.Contains(s))
			{
				instance.mIgnore.Remove(s);
				s = Localization.Format("Unignore X", s);

				for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
				{
					UIChatFilterTab tab = UIChatFilterTab.list[i];
					tab.Add(s, Color.yellow);
				}
				Tools.SaveList("ClientConfig/ignore.txt", instance.mIgnore);
			}
		}
	}

	/// <summary>
	/// Is the specified player being ignored?
	/// </summary>

	static public bool IsIgnoring (string s)
	{
		// Returns false when no panel is enabled.
		if (instance == null) return false;
		return instance.mIgnore.Contains(s);
	}

	/// <summary>
	/// Add text to the currently active chat tabs.
	/// </summary>

	static public void AddCurrent (string text, Color c)
	{
        // Only the tab currently shown gets the text; hidden tabs never see it.
        for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
        {
            UIChatFilterTab tab = UIChatFilterTab.list[i];
            if (tab.isActive) tab.Add(text, c);
        }
	}

	/// <summary>
	/// Adds text only to tabs with miscInfo set, used for join and leave notices.
	/// </summary>
	static public void AddMisc(string text, Color c)
	{
		for (int i = 0; i < UIChatFilterTab.list.Count; ++i)
		{
			UIChatFilterTab tab = UIChatFilterTab.list[i];
			if (tab.miscInfo) tab.Add(text, c);
		}
	}

	/// <summary>
	/// Process key-press events.
	/// </summary>

	protected void Update ()
	{
		// Hotkeys work only while no input field has focus, so typing a slash or R in a text box
		// is not intercepted.
		if (!UICamera.inputHasFocus)
		{
			// Keys bound to a game action are left to that action.
			if (UICamera.GetKeyDown(KeyCode.Slash) && !MyPlayer.HasBoundKey(KeyCode.Slash))
			{
				if (input != null && !input.gameObject.activeInHierarchy) Show();
				// The slash is written on a later call rather than now, after Show has activated
				// the window.
				Invoke("AddSlashToChat", 0.001f);
			}
			else if (UICamera.GetKeyUp(KeyCode.R) && !MyPlayer.HasBoundKey(KeyCode.R))
			{
				if (input != null && !input.gameObject.activeInHierarchy) Show();
                // R opens a reply to the last PM sender, with the flag set so the prefix logic
                // does not interfere.
                mSkipPrefix = true;
                input.isSelected = true;
                input.value = "/pm " + GameChat.lastPlayerPM + ": ";
            }
			else if (UICamera.GetKeyDown(KeyCode.Return))
			{
				if (input != null && !input.gameObject.activeInHierarchy) Show();
			}
		}
	}

	/// <summary>
	/// Hopefully the ui will be fully generated by this point
	/// </summary>
	void AddSlashToChat()
	{
		// Flag first, so the select callback keeps the "/".
		mSkipPrefix = true;
		input.isSelected = true;
		input.value = "/";
	}

	void OnNetworkPlayerJoin (TNet.Player p)
	{
		Show();
		// Players flagged "anon" trigger no notice, though the window still opens.
		if (!p.dataNode.GetChild<bool>("anon"))
		{
			// The "join" ignore keyword mutes both join and leave notices.
			if (mIgnore.Contains("join"))
				return;
			string text = p.dataNode.GetChild<bool>("observer") ? "Observer join" : "Player join";
			AddMisc(Localization.Format(text, p.name), globalColor);
		}
	}

	void OnNetworkPlayerLeave (TNet.Player p)
	{
		if (!p.dataNode.GetChild<bool>("anon"))
		{
			if (mIgnore.Contains("join"))
				return;
			// Observer or player wording is chosen from the player's "observer" flag.
			string text = p.dataNode.GetChild<bool>("observer") ? "Observer leave" : "Player leave";
			AddMisc(Localization.Format(text, p.name), globalColor);
		}
	}

	/// <summary>
	/// Toggle the visibility of the chat window.
	/// </summary>

	public void ToggleVisibility ()
	{
		// An inactive window is opened; an active one toggles its alpha between 0 and 1.
		if (instance != null && instance.window != null && !instance.window.gameObject.activeSelf)
		{
			Show();
		}
		else window.alpha = (window.alpha == 1f) ? 0f : 1f;
	}

	/// <summary>
	/// Sets the window's right and top anchor offsets to the given size.
	/// </summary>
	public static void Resize(int width, int height)
	{
		if (instance != null && instance.window != null)
		{
			instance.window.rightAnchor.absolute = width;
			instance.window.topAnchor.absolute = height;
			instance.window.UpdateAnchors();
		}
		else
		{
			// With no live window, the size is only saved, and the next Start applies it.
			PlayerPrefs.SetInt("ChatWidth", width);
			PlayerPrefs.SetInt("ChatHeight", height);
		}
	}
}
