// The start: it does the engine's part, building the scene as the game's prefab would, and the other
// players' part. Args: your player name, then the names of other players already in the region.
// Each line of standard input is typed into the chat and submitted; each tab's new lines are printed.
using System;
using System.Linq;
using UnityEngine;
using TNet;

public class Program
{
	static UIGameChat mChat;
	static UIChatFilterTab[] mTabs;
	static int[] mPrinted;

	static void Main (string[] args)
	{
		Build(args.Length > 0 ? args[0] : "Me", args.Skip(1).ToArray());
		Print();
		for (string line = Console.ReadLine(); line != null; line = Console.ReadLine()) Enter(line);
	}

	/// <summary>
	/// Build the scene, join channel 1 and add the other players.
	/// </summary>

	static public UIGameChat Build (string playerName, params string[] others)
	{
		GameObject net = new GameObject("Game");
		net.AddComponent<TNObject>();
		net.AddComponent<GameConfig>();
		net.AddComponent<GameChat>();
		net.AddComponent<GlobalManager>();
		net.AddComponent<GameAudio>().error = new AudioClip { name = "error" };

		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		UIWidget window = Child(root, "Chat Window").AddComponent<UIWidget>();
		window.width = 500;
		window.height = 212;
		window.gameObject.SetActive(false);
		UIInput input = Child(window.gameObject, "Input").AddComponent<UIInput>();
		AddTab(root, "All", true);
		AddTab(root, "Private", false);
		GameObject gw = Child(root, "Game Window");
		gw.AddComponent<UIPopupList>();
		gw.AddComponent<UIGameWindow>();

		TNManager.playerName = playerName;
		MyPlayer.factionID = 1;
		AddPlayer(TNManager.player);
		MyPlayer.ship = new GameObject("Ship").AddComponent<GameShip>();
		MyPlayer.ship.Rename(GameConfig.GenerateRandomName(null));

		mChat = root.AddComponent<UIGameChat>();
		mChat.input = input;
		mChat.window = window;
		mChat.messageSound = new AudioClip { name = "message" };
		root.SetActive(true);
		EventDelegate.Set(input.onSubmit, mChat.OnSubmit);
		mTabs = UIChatFilterTab.list.ToArray();
		mPrinted = new int[mTabs.Length];

		TNManager.JoinChannel(1);

		for (int i = 0; i < others.Length; ++i)
		{
			Player p = new Player { id = i + 2, name = others[i] };
			AddPlayer(p);
			TNManager.AddPlayer(p);
		}
		return mChat;
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void AddTab (GameObject root, string name, bool all)
	{
		GameObject go = Child(root, name);
		UIChatFilterTab tab = go.AddComponent<UIChatFilterTab>();
		tab.globalChat = tab.localChat = tab.teamChat = tab.miscInfo = tab.isActive = all;
		tab.privateChat = true;
		tab.textList = go.AddComponent<UITextList>();
		tab.textList.textLabel = go.AddComponent<UILabel>();
	}

	static void AddPlayer (Player p)
	{
		GameObject go = new GameObject(p.name);
		go.AddComponent<TNObject>();
		GamePlayer gp = go.AddComponent<GamePlayer>();
		gp.netPlayer = p;
		gp.steamID = (76561198000000000 + p.id).ToString();
		gp.steamUser = p.name;
		gp.ipAddress = "10.0.0." + p.id;
	}

	/// <summary>
	/// Select the input as a click would, type the line, submit it and run a frame.
	/// </summary>

	static public void Enter (string line)
	{
		mChat.input.isSelected = true;
		mChat.input.value += line;
		mChat.input.Submit();
		GameObject.RunFrame();
		Print();
	}

	/// <summary>
	/// Each tab's new lines, symbols stripped.
	/// </summary>

	static public void Print ()
	{
		for (int i = 0; i < mTabs.Length; ++i)
		{
			string text = mTabs[i].textList.textLabel.text;
			string[] lines = text.Length == 0 ? new string[0] : text.Split('\n');
			for (; mPrinted[i] < lines.Length; ++mPrinted[i]) Console.WriteLine(mTabs[i].gameObject.name + "> " + NGUIText.StripSymbols(lines[mPrinted[i]]));
		}
	}
}
