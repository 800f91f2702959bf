/*
 * Exercises the chat panel end to end. Each test builds a scene through Program.Build and feeds it
 * typed lines, incoming OnChat messages, clicks or key presses, then compares what is printed to
 * the console. The constructor runs before every test: it clears the assembly's writable statics,
 * reruns static initializers and moves into an empty temporary folder, so config and log files
 * written by one test never reach another. Run is the single capture point, and Type, Receive and
 * Click all go through it. Assertions then read the returned text, PlayerPrefs, files or static
 * game state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using TNet;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the chat panel, each from a fresh scene built by the start, then the rules they rest on.
/// </summary>

public class ChatTests
{
	/// <summary>
	/// Panel returned by the latest Build; tests read and set its input and window directly.
	/// </summary>
	UIGameChat chat;

	/// <summary>
	/// Every static back to its first value (a type initializer runs again only when called from IL),
	/// and a fresh working folder.
	/// </summary>

	public ChatTests ()
	{
		// Each type in the assembly that declares the panel is visited. Clearing comes before the
		// initializer call, so fields the initializer sets get their first value back while the
		// rest stay cleared.
		foreach (Type t in typeof(UIGameChat).Assembly.GetTypes())
		{
			// Open generic types have no concrete static storage to set and no initializer to
			// call, so they are skipped.
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
			if (t.TypeInitializer == null) continue;
			// The last argument skips visibility checks, which lets the emitted call reach a
			// private static constructor.
			DynamicMethod init = new DynamicMethod("Init", null, null, t.Module, true);
			init.GetILGenerator().Emit(OpCodes.Call, t.TypeInitializer);
			init.GetILGenerator().Emit(OpCodes.Ret);
			init.Invoke(null, null);
		}
		// Relative paths used by the game and the tests (ServerConfig, ClientConfig, Symbols,
		// Log.txt) now resolve inside this new, empty folder.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
	}

	void Build (params string[] others)
	{
		// "Me" is the local player. Bob, passed first, is the player with id 2: the id that
		// Receive sends as and that /kick reports.
		chat = Program.Build("Me", others);
		// Captures and drops whatever startup prints, so each later capture holds only what one
		// test step adds.
		Run(() => { });
	}

	static string Run (Action action)
	{
		TextWriter old = Console.Out;
		StringWriter text = new StringWriter();
		Console.SetOut(text);
		// Print runs inside the capture so its output is returned too. The finally restores the
		// real console even when the action throws, so a failing step never leaves output
		// redirected.
		try { action(); Program.Print(); }
		finally { Console.SetOut(old); }
		return text.ToString();
	}

	/// <summary>
	/// One entered line plus everything it causes the panel to print.
	/// </summary>
	static string Type (string line) { return Run(() => Program.Enter(line)); }

	/// <summary>
	/// Type over what the input holds, as a player clearing a remembered prefix would.
	/// </summary>

	string Retype (string line)
	{
		// Selecting the input fills in the remembered channel prefix, as
		// ChannelsRememberTheirPrefix shows, so the clear has to come after the selection.
		chat.input.isSelected = true;
		chat.input.value = "";
		return Type(line);
	}

	static string Receive (GameChat.Channel channel, string text, int factionID = 1)
	{
		// The sender is always Bob with id 2. factionID defaults to 1, and tests pass 2 to show
		// that team chat from another faction is dropped.
		return Run(() => GameChat.instance.gameObject.SendMessage("OnChat", channel, "Bob", 2, factionID, text));
	}

	static void Admin ()
	{
		Directory.CreateDirectory("ServerConfig");
		// The listed key is the one /info prints for Me, so the /admin that follows grants admin;
		// without this file /admin changes nothing.
		File.WriteAllText("ServerConfig/admin.txt", "76561198000000001\n");
		Type("/admin");
	}

	/// <summary>
	/// Click the first letter of the word on the last line of the "All" tab that holds it.
	/// </summary>

	static string Click (string word, int touchID)
	{
		UILabel label = UIChatFilterTab.list[0].textList.textLabel;
		// StripSymbols removes markup such as link tags, so the column found by IndexOf matches
		// the visible text. Bracketed names like "[Bob]" stay in place, which is why Click can
		// search for "Bob]".
		string[] lines = NGUIText.StripSymbols(label.text).Split('\n');
		// If no line holds the word, the index is -1 and the next line throws, failing the test.
		int y = Array.FindLastIndex(lines, l => l.Contains(word));
		// x carries the character column and y the line index of the word's first letter.
		UICamera.lastWorldPosition = new Vector3 { x = lines[y].IndexOf(word), y = y };
		// Following NGUI's convention, -1 is a left click and -2 a right click, which opens the
		// popup.
		UICamera.currentTouchID = touchID;
		return Run(() => label.gameObject.SendMessage("OnClick"));
	}

	static void Press (KeyCode key)
	{
		// Both down and up report only this key, so one frame sees a full press and release.
		// Resetting afterwards keeps later frames from seeing it.
		UICamera.GetKeyDown = UICamera.GetKeyUp = k => k == key;
		GameObject.RunFrame();
		UICamera.GetKeyDown = UICamera.GetKeyUp = k => false;
	}

	[Fact]
	public void StartReadsIgnoreListAndKeepsWindowSize ()
	{
		// The ignore list and size prefs are written before Build because startup reads them.
		Directory.CreateDirectory("ClientConfig");
		File.WriteAllText("ClientConfig/ignore.txt", "Bob\n");
		PlayerPrefs.SetInt("ChatWidth", 300);
		PlayerPrefs.SetInt("ChatHeight", 100);
		Build("Bob");
		Assert.Same(chat, UIGameChat.instance);
		Assert.True(UIGameChat.IsIgnoring("Bob"));
		Assert.Equal(300, chat.window.width);
		Assert.Equal(100, chat.window.height);
		UIGameChat.Resize(400, 150);
		// The size from Resize reaches PlayerPrefs once the panel is deactivated, which is checked
		// next.
		chat.gameObject.SetActive(false);
		Assert.Equal(400, PlayerPrefs.GetInt("ChatWidth"));
		Assert.Equal(150, PlayerPrefs.GetInt("ChatHeight"));
	}

	[Fact]
	public void LocalChat ()
	{
		Build("Bob");
		Assert.Equal("All> [Me]: hello\n", Type("hello"));
		// An empty line sends nothing and prints nothing.
		Assert.Equal("", Type(""));
	}

	[Fact]
	public void ChannelsRememberTheirPrefix ()
	{
		Build("Bob");
		Assert.Equal("All> [Global][Me]: hi\n", Type("/g hi"));
		// Selecting the input restores the prefix of the last channel used.
		chat.input.isSelected = true;
		Assert.Equal("/global ", chat.input.value);
		Assert.Equal("All> [Global][Me]: there\n", Type("there"));
		Assert.Contains("All> [Global Team][Me]: b", Retype("/gt b"));
		Assert.Contains("All> [Team][Me]: d", Retype("/t d"));
		// A line with no prefix sends locally and forgets the remembered channel, so selecting
		// afterwards leaves the input empty.
		Assert.Equal("All> [Me]: plain\n", Retype("plain"));
		chat.input.isSelected = true;
		Assert.Equal("", chat.input.value);
	}

	[Fact]
	public void PrivateMessages ()
	{
		Build("Bob");
		string o = Type("/pm Bob: hi");
		Assert.Contains("[TNet] Bob <- OnChat(PM, Me, 1, 1, hi)", o);
		Assert.Contains("All> To Bob: hi\nPrivate> To Bob: hi\n", o);
		Assert.Contains("Private> [Private][Me]: yo", Type("/w Me: yo"));
		// Receiving a PM makes Bob the reply target, so /r goes to him.
		Receive(GameChat.Channel.PM, "hey");
		Assert.Contains("[TNet] Bob <- OnChat(PM, Me, 1, 1, back)", Type("/r back"));
		// Without the colon after the name the PM command is rejected.
		Assert.Equal("All> Invalid command\n", Type("/pm Bob hi"));
		Assert.Contains("All> Zed is not online", Type("/whisper Zed: x"));
		// With factionID 0 the outgoing text passes through the pirate translation.
		MyPlayer.factionID = 0;
		Assert.Contains("All> To Bob: Ahoy me matey", Type("/pm Bob: Hello my friend"));
	}

	[Fact]
	public void AdminNeedsAListedKey ()
	{
		Build("Bob");
		Assert.Equal("All> Invalid command\n", Type("/ad hi"));
		Type("/admin");
		// The first /admin fails because ServerConfig/admin.txt does not exist yet.
		Assert.False(TNManager.isAdmin);
		Admin();
		Assert.True(TNManager.isAdmin);
		Assert.Contains("All> [Admin][Me]: hi\nPrivate> [Admin][Me]: hi\n", Type("/ad hi"));
		Assert.Contains("All> [Me]: psst", Retype("/pac psst"));
	}

	[Fact]
	public void Moderation ()
	{
		Build("Bob");
		// Before becoming admin, /ban only casts a vote.
		Assert.Equal("All> Me votes to ban Bob\n", Type("/ban Bob"));
		Admin();
		// A player name is resolved to its key before the request is sent; an unknown name falls
		// back to a suggestion.
		Assert.Contains("[TNet] RequestCreateAdmin 76561198000000002", Type("/admin Bob"));
		Assert.Contains("[TNet] RequestCreateAdmin 76561198000000099", Type("/admin 76561198000000099"));
		Assert.Contains("All> Zed was not found. Did you mean /ad?", Type("/admin Zed"));
		Assert.Contains("[TNet] RequestKick 2\nAll> Kicking Bob (10.0.0.2)", Type("/kick Bob"));
		// A ban is sent twice: once by key and once by player id.
		Assert.Contains("[TNet] RequestBan 0 76561198000000002\n[TNet] RequestBan 2\n", Type("/ban Bob"));
		Assert.Contains("[TNet] RequestUnban Zed", Type("/unban Zed"));
		Assert.Contains("All> Bob (10.0.0.2), Steam: Bob (https://steamcommunity.com/profiles/76561198000000002)", Type("/info Bob"));
		// /info also writes the player's details to Log.txt.
		Assert.Contains("(G) 0, (W) 0", File.ReadAllText("Log.txt"));
		Assert.Contains("[TNet] RequestLogPlayers", Type("/log"));
	}

	[Fact]
	public void ServerOptions ()
	{
		Build("Bob");
		Admin();
		// Server options change behaviour: with pirateSpeak set, PMs are translated.
		Type("/set pirateSpeak = true");
		Assert.Equal("All> [pirateSpeak] = [ True ]\n", Type("/get pirateSpeak"));
		Assert.Contains("To Bob: Aye", Type("/pm Bob: Yes"));
		Type("/remove pirateSpeak");
		Assert.Equal("All> No such option\n", Type("/get pirateSpeak"));
		// The typed backslash-n becomes a real line break, and the link is wrapped in url markup.
		Type("/motd a\\nb http://x.y");
		Assert.Equal("a\nb [url=http://x.y][u]http://x.y[/u][/url]", GlobalManager.messageOfTheDay);
		Assert.Contains("All> [motd] = [ a", Type("/get"));
		Assert.Contains("[TNet] RequestReloadServerData", Type("/reloadServerData"));
	}

	[Fact]
	public void RegionCommands ()
	{
		Build("Bob");
		Admin();
		Type("/goto 5");
		Assert.Equal(5, TNManager.channelID);
		Assert.Contains("All> Invalid command", Type("/goto x"));
		Assert.Contains("[TNet] Bob <- Summon(5)", Type("/summon Bob"));
		Assert.Contains("[TNet] DeleteChannel 7", Type("/deleteRegion 7"));
		Assert.Contains("All> Safe: True", Type("/safe"));
		Type("/rename Sea Dog");
		Assert.Equal("Sea Dog", MyPlayer.ship.name);
		// With no ship, /rename sends a rename request to the named player instead.
		MyPlayer.ship = null;
		Assert.Contains("[TNet] Bob <- RenameSelf(WSS ", Type("/rename Bob"));
	}

	[Fact]
	public void ReportsReachAdminsAndTheLog ()
	{
		Build("Bob");
		string o = Type("/report Bob");
		Assert.Contains("[TNet] Admin <- Report(Me, [Region 1]: Bob (76561198000000002))", o);
		Assert.Contains("REPORT: [Region 1]: Bob", o);
		Admin();
		Assert.Contains("All> Bug from Me: [Region 1]: crash", Type("/bug crash"));
		Assert.Contains("All> [Region 1]: note", Type("/log note"));
		// /log with text appends it, tagged with the region, to the log file.
		Assert.Contains("[Region 1]: note", File.ReadAllText("log.txt"));
	}

	[Fact]
	public void WhoAndStats ()
	{
		Build("Bob");
		Assert.Contains("All> Me [Region 1]\nAll> Bob [Region 1]\nAll> Players found: 2", Type("/who"));
		Assert.Contains("Players found: 2", Type("/who all"));
		// A number filters by region; no one is in region 2.
		Assert.Contains("Players found: 0", Type("/who 2"));
		// Any other text matches names case-insensitively by part, so "bo" finds only Bob.
		Assert.Equal("All> Bob [Region 1]\nAll> Players found: 1\n", Type("/who bo"));
		Assert.Contains("[TNet] Bob <- SendStats(1)", Type("/stats Bob"));
		Assert.Contains("All> Me: contribution 0, kills 0", Type("/stats Me"));
		Assert.Contains("All> Me, https://steamcommunity.com/profiles/76561198000000001\nAll> Contribution: 0", Type("/info"));
		Assert.Contains("All> Navy: 0", Type("/rep"));
	}

	[Fact]
	public void Invites ()
	{
		Build("Bob", "Cat");
		// Invites are refused outside instance regions.
		Assert.Contains("All> Invites are only for instances", Type("/invite Bob"));
		GameZone.regionType = GameZone.RegionType.Questing;
		GameZone.challengeLevel = 2;
		string o = Type("/invite Bob");
		Assert.Contains("[TNet] Bob <- OnChat(PM, Me, 1, 1, Me invites you to (TP) 6 Questing / Trading.", o);
		Assert.Contains("All> Invited Bob", o);
		// Inviting yourself prints a clickable join line. The channel is moved to 9 so the click
		// has to bring it back to 1.
		Type("/invite Me");
		TNManager.channelID = 9;
		Click("Click to join", -1);
		Assert.Equal(1, TNManager.channelID);
		Assert.Equal(2, GameZone.initialLevel);
		MyPlayer.isObserver = true;
		Assert.Contains("All> Observers can't invite players", Type("/invite Bob"));
		MyPlayer.isObserver = false;
		// Twelve more players fill the instance, so the next invite is refused.
		for (int i = 0; i < 12; ++i) new GameObject("P").AddComponent<GamePlayer>().netPlayer = new Player();
		Assert.Contains("All> Instance full", Type("/invite Bob"));
	}

	[Fact]
	public void PlayerState ()
	{
		Build("Bob");
		Type("/obs");
		Assert.True(MyPlayer.isObserver);
		// "/obs 0" clears observer mode; "/obs" alone sets it; other arguments are rejected.
		Type("/obs 0");
		Assert.False(MyPlayer.isObserver);
		Assert.Contains("All> Invalid command", Type("/obs x"));
		Assert.Contains("All> Anonymous: ON", Type("/anon"));
		Assert.True(TNManager.player.dataNode.GetChild<bool>("anon"));
		Type("/die");
		Assert.Null(MyPlayer.ship);
		Assert.Contains("[TNet] Bob <- Duel(Me, False)", Type("/duel Bob"));
	}

	[Fact]
	public void AwardsAndAIShips ()
	{
		Build("Bob");
		Assert.Contains("All> You received award 15", Type("/award5"));
		Assert.Equal(1, PlayerPrefs.GetInt("Award 15"));
		Assert.Contains("[TNet] Bob <- GiveAward(12)", Type("/award2 Bob"));
		// "/summon2 3" prints one "Summoned " line per ship asked for.
		Assert.Equal(3, Regex.Matches(Type("/summon2 3"), "Summoned ").Count);
	}

	[Fact]
	public void Symbols ()
	{
		Build("Bob");
		Admin();
		Assert.Contains("All> Unable to find Symbols/Flag.png", Type("/uploadSymbol Flag"));
		Directory.CreateDirectory("Symbols");
		File.WriteAllText("Symbols/Flag.png", "png");
		Assert.Contains("All> Uploaded Symbols/Flag.png", Type("/uploadSymbol Flag"));
		// Uploading copies the file under Server/Symbols with its content unchanged.
		Assert.Equal("png", File.ReadAllText("Server/Symbols/Flag.png"));
		Type("/createSymbol Jolly");
		Assert.Equal("Jolly", MyPlayer.items[0].info);
	}

	[Fact]
	public void IgnoreAPlayerGlobalChatOrNotices ()
	{
		Build("Bob");
		Assert.Contains("All> Ignoring Bob", Type("/ignore Bob"));
		Assert.Equal("Bob\n", File.ReadAllText("ClientConfig/ignore.txt"));
		// An ignored player's message prints nothing, and the name is stored in
		// ClientConfig/ignore.txt.
		Assert.Equal("", Receive(GameChat.Channel.Local, "hi"));
		Assert.Contains("All> No longer ignoring Bob", Type("/ignore Bob"));
		// "global" and "join" are keywords, not names: they mute Global chat or join notices while
		// local chat still shows.
		Type("/ignore global");
		Assert.Equal("", Receive(GameChat.Channel.Global, "hi"));
		Assert.Equal("All> [Bob]: hi\n", Receive(GameChat.Channel.Local, "hi"));
		Type("/ignore join");
		Assert.Equal("", Run(() => TNManager.AddPlayer(new Player { id = 3, name = "Cat" })));
	}

	[Fact]
	public void ClientSettings ()
	{
		Build("Bob");
		Assert.Contains("All> Beta opt-in: True", Type("/beta"));
		Type("/pirateSpeak");
		Assert.Contains("To Bob: ye", Type("/pm Bob: you"));
		UIGameChat.Resize(300, 100);
		// /resetChat brings the window back to 500 by 212 after the earlier resize.
		Type("/resetChat");
		Assert.Equal(500, chat.window.width);
		Assert.Equal(212, chat.window.height);
		Type("/fps");
		Assert.NotNull(GlobalManager.instance.GetComponent<ShowFPS>());
		// /fps and /noui each toggle, so the second use undoes the first.
		Type("/fps");
		Assert.Null(GlobalManager.instance.GetComponent<ShowFPS>());
		Type("/noui");
		Assert.False(UIRoot.list[0].gameObject.activeSelf);
		Type("/noui");
		Assert.True(UIRoot.list[0].gameObject.activeSelf);
		Assert.Contains("[Steam] https://help.example/guide/edit?usp=sharing", Type("/help"));
	}

	[Fact]
	public void IncomingMessagesReachTheTabsThatTakeThem ()
	{
		Build("Bob");
		Assert.Equal("All> [Global][Bob]: x\n", Receive(GameChat.Channel.Global, "x"));
		Assert.Equal("All> [Bob]: x\n", Receive(GameChat.Channel.Local, "x"));
		Assert.EndsWith("\nAll> [Team][Bob]: x\n", Receive(GameChat.Channel.Team, "x"));
		// Team and Global Team messages from faction 2 are dropped.
		Assert.Equal("", Receive(GameChat.Channel.Team, "x", 2));
		Assert.EndsWith("\nAll> [Global Team][Bob]: x\n", Receive(GameChat.Channel.GlobalTeam, "x"));
		Assert.Equal("", Receive(GameChat.Channel.GlobalTeam, "x", 2));
		// Private and admin messages show on both the All and Private tabs.
		Assert.EndsWith("\nAll> [Private][Bob]: x\nPrivate> [Private][Bob]: x\n", Receive(GameChat.Channel.PM, "x"));
		Assert.EndsWith("\nAll> [Admin][Bob]: x\nPrivate> [Admin][Bob]: x\n", Receive(GameChat.Channel.AdminPublic, "x"));
		Assert.EndsWith("\nAll> [Bob]: x\nPrivate> [Bob]: x\n", Receive(GameChat.Channel.AdminPrivate, "x"));
		Assert.Equal("All> oops\n", Run(() => GameChat.onError("oops")));
		Admin();
		// Once admin, the same error is printed twice.
		Assert.Equal("All> oops\nAll> oops\n", Run(() => GameChat.onError("oops")));
	}

	[Fact]
	public void ClickingChat ()
	{
		Build("Bob", "Cat");
		Receive(GameChat.Channel.Local, "see [url=http://x.y]site[/url]");
		// Left-clicking a sender's name starts a PM to them.
		Click("Bob]", -1);
		Assert.Equal("/pm Bob: ", chat.input.value);
		Assert.Equal("[Steam] http://x.y\n", Click("site", -1));
		// Right-clicking opens a popup. Its entries depend on ignore state and region type: Invite
		// appears only in Questing.
		Assert.Equal("[NGUI] PM / Ignore\n", Click("Bob]", -2));
		Assert.Contains("All> Ignoring Bob", Run(() => UIGameWindow.popupList.value = "Ignore"));
		GameZone.regionType = GameZone.RegionType.Questing;
		Assert.Equal("[NGUI] PM / Un-ignore / Invite\n", Click("Bob]", -2));
		Assert.Contains("All> No longer ignoring Bob", Run(() => UIGameWindow.popupList.value = "Un-ignore"));
		Assert.Contains("All> Invited Bob", Run(() => UIGameWindow.popupList.value = "Invite"));
		chat.input.value = "";
		UIGameWindow.popupList.value = "PM";
		Assert.Equal("/pm Bob: ", chat.input.value);
	}

	[Fact]
	public void KeysOpenTheChat ()
	{
		Build("Bob");
		PlayerPrefs.SetInt("Start Chat", 1);
		Press(KeyCode.Slash);
		Assert.True(chat.window.gameObject.activeSelf);
		Assert.Equal("/", chat.input.value);
		// While the input is selected, R is not a shortcut and the value stays "/".
		Press(KeyCode.R);
		Assert.Equal("/", chat.input.value);
		chat.input.isSelected = false;
		// With a last PM sender set and the input unselected, R starts a reply to that sender.
		GameChat.lastPlayerPM = "Bob";
		Press(KeyCode.R);
		Assert.Equal("/pm Bob: ", chat.input.value);
		chat.input.isSelected = false;
		// With "Key Slash" set, Slash leaves the existing input unchanged.
		PlayerPrefs.SetInt("Key Slash", 1);
		Press(KeyCode.Slash);
		Assert.Equal("/pm Bob: ", chat.input.value);
		chat.window.gameObject.SetActive(false);
		// Return reopens a hidden chat window.
		Press(KeyCode.Return);
		Assert.True(chat.window.gameObject.activeSelf);
	}

	[Fact]
	public void JoinAndLeaveNotices ()
	{
		Build("Bob");
		Player cat = new Player { id = 3, name = "Cat" };
		Assert.Equal("All> Cat joined\n", Run(() => TNManager.AddPlayer(cat)));
		// The observer flag adds a tag to the leave notice; an anonymous player gets no notice at
		// all.
		cat.dataNode.SetChild("observer", true);
		Assert.Equal("All> Cat (observer) left\n", Run(() => TNManager.RemovePlayer(cat)));
		cat.dataNode.SetChild("anon", true);
		Assert.Equal("", Run(() => TNManager.AddPlayer(cat)));
	}

	[Fact]
	public void UnknownCommandsGoToOnCommand ()
	{
		Build("Bob");
		Assert.Equal("All> Invalid command\n", Type("/dance now"));
		string seen = null;
		// Unknown commands reach onCommand without the slash. Setting handled suppresses the
		// "Invalid command" line.
		UIGameChat.onCommand = (string msg, ref bool handled) => { seen = msg; handled = true; };
		Assert.Equal("", Type("/dance now"));
		Assert.Equal("dance now", seen);
	}

	[Fact]
	public void WindowShowToggleAndResize ()
	{
		Build("Bob");
		UIGameChat.Resize(300, 120);
		Assert.Equal(300, chat.window.width);
		PlayerPrefs.SetInt("Start Chat", 1);
		chat.ToggleVisibility();
		Assert.True(chat.window.gameObject.activeSelf);
		// The second toggle hides the window by alpha rather than deactivating it; the third
		// restores full alpha.
		chat.ToggleVisibility();
		Assert.Equal(0f, chat.window.alpha);
		chat.ToggleVisibility();
		Assert.Equal(1f, chat.window.alpha);
		chat.gameObject.SetActive(false);
		// Resizing while the panel is inactive still saves the size to PlayerPrefs.
		UIGameChat.Resize(320, 140);
		Assert.Equal(320, PlayerPrefs.GetInt("ChatWidth"));
	}

	[Fact]
	public void PirateSpeakSwapsWholeWordsKeepingACapital ()
	{
		// Only whole words are swapped, so "mystery" keeps its "my", and a leading capital carries
		// over.
		Assert.Equal("Ahoy me matey, mystery be yer Aye", PirateTranslator.Translate("Hello my friend, mystery is your Yes"));
	}

	[Fact]
	public void LinksAreWrapped ()
	{
		string text = "see https://a.b/c and http://d.e";
		GameTools.ReplaceLinks(ref text);
		// Both http and https links are wrapped, each keeping its address as the visible text.
		Assert.Equal("see [url=https://a.b/c][u]https://a.b/c[/u][/url] and [url=http://d.e][u]http://d.e[/u][/url]", text);
	}

	[Fact]
	public void PlayersAreFoundByNameOrSteamID ()
	{
		Build("Bob");
		// Lookup accepts a Steam ID or a case-insensitive name and returns null when nothing
		// matches.
		Assert.Equal("Bob", GamePlayer.Find("76561198000000002").name);
		Assert.Equal("Bob", GamePlayer.Find("bOB").name);
		Assert.Null(GamePlayer.Find("Zed"));
	}
}
