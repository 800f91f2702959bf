// Stand-in for the TNet networking library and its server, written from this project's calls alone.
// There is one client, this one, with the server in the same process: a message that this client takes
// in runs here, one for other players is logged, and so is each packet sent to the server.
using System.IO;
using UnityEngine;

namespace TNet
{
	public class List<T> : System.Collections.Generic.List<T>
	{
		public int size { get { return Count; } }
	}

	public class DataNode
	{
		public string name;
		public object value;
		public List<DataNode> children = new List<DataNode>();

		public DataNode (string name, object value = null) { this.name = name; this.value = value; }

		public DataNode GetChild (string name) { return children.Find(c => c.name == name); }

		public T GetChild<T> (string name)
		{
			DataNode node = GetChild(name);
			return (node != null && node.value is T) ? (T)node.value : default(T);
		}

		public void SetChild (string name, object value)
		{
			DataNode node = GetChild(name);
			if (node == null) children.Add(new DataNode(name, value));
			else node.value = value;
		}

		public void RemoveChild (string name) { children.RemoveAll(c => c.name == name); }

		/// <summary>
		/// Parses "name = value": true/false a bool, a whole number an int, a decimal a float, "quoted" a string.
		/// </summary>

		static public DataNode Read (TextReader reader)
		{
			// Reads a single line into a node with no children; TNet's text format also reads
			// tab-indented child lines.
			string line = reader.ReadLine();
			if (string.IsNullOrWhiteSpace(line)) return null;
			int eq = line.IndexOf('=');
			if (eq < 0) return new DataNode(line.Trim());

			string text = line.Substring(eq + 1).Trim();
			int i;
			float f;
			bool b;
			object val = text;
			if (bool.TryParse(text, out b)) val = b;
			else if (int.TryParse(text, out i)) val = i;
			else if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) val = f;
			else if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"') val = text.Substring(1, text.Length - 2);
			return new DataNode(line.Substring(0, eq).Trim(), val);
		}
	}

	public class Player
	{
		public int id;
		public string name;
		public DataNode dataNode = new DataNode("Data");
	}

	public enum Packet { RequestCreateAdmin, RequestKick, RequestBan, RequestUnban, RequestLogPlayers, RequestReloadServerData }

	public enum Target { All, Broadcast, Admin }

	public class RFC : System.Attribute { }

	public class TNObject : MonoBehaviour
	{
		public void Send (string rfc, Target target, params object[] args)
		{
			Deliver(rfc, target != Target.Admin || TNManager.isAdmin, target.ToString(), args);
		}

		public void Send (string rfc, int playerID, params object[] args)
		{
			Player p = TNManager.players.Find(pl => pl.id == playerID);
			Deliver(rfc, playerID == TNManager.playerID, p != null ? p.name : playerID.ToString(), args);
		}

		public void Send (string rfc, string playerName, params object[] args)
		{
			Deliver(rfc, playerName == TNManager.playerName, playerName, args);
		}

		void Deliver (string rfc, bool here, string to, object[] args)
		{
			if (here) gameObject.SendMessage(rfc, args);
			else Debug.Log("[TNet] " + to + " <- " + rfc + "(" + string.Join(", ", args) + ")");
		}
	}

	static public class Tools
	{
		static public void LoadList (string path, List<string> list)
		{
			if (File.Exists(path)) list.AddRange(File.ReadAllLines(path));
		}

		static public void SaveList (string path, List<string> list)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, list);
		}

		static public void LogFile (string text) { File.AppendAllText("Log.txt", text + "\n"); }

		static public byte[] ReadFile (string path, bool allowAnyPath) { return File.Exists(path) ? File.ReadAllBytes(path) : null; }
	}

	public class GameClient
	{
		public DataNode serverOptions = new DataNode("Server Options");
	}

	static public class TNManager
	{
		/// <summary>
		/// Records what a packet holds, so that EndSend can log it.
		/// </summary>

		class PacketWriter : BinaryWriter
		{
			public string text;
			public override void Write (int value) { text += " " + value; }
			public override void Write (string value) { text += " " + value; }
		}

		static PacketWriter mWriter;

		static public Player player = new Player { id = 1, name = "Guest" };
		static public List<Player> players = new List<Player>();
		static public GameClient client = new GameClient();
		static public int channelID;
		static public bool isAdmin;

		static public string playerName { get { return player.name; } set { player.name = value; } }
		static public int playerID { get { return player.id; } }

		/// <summary>
		/// The server makes this client an admin while the key is listed in its ServerConfig/admin.txt.
		/// </summary>

		static public void SetAdmin (string key)
		{
			List<string> keys = new List<string>();
			Tools.LoadList("ServerConfig/admin.txt", keys);
			isAdmin = !string.IsNullOrEmpty(key) && keys.Contains(key);
		}

		static public BinaryWriter BeginSend (Packet packet)
		{
			mWriter = new PacketWriter { text = packet.ToString() };
			return mWriter;
		}

		static public void EndSend () { Log("[TNet] " + mWriter.text); }

		static public void Log (string text) { Debug.Log(text); }

		static public void SaveFile (string path, byte[] data)
		{
			path = Path.Combine("Server", path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
		}

		static public T GetServerOption<T> (string name) { return client.serverOptions.GetChild<T>(name); }
		/// <summary>
		/// Stored locally at once; TNet sends the change to the server, which then updates the
		/// option.
		/// </summary>
		static public void SetServerOption (string name, object value) { client.serverOptions.SetChild(name, value); }
		static public void RemoveServerOption (string name) { client.serverOptions.RemoveChild(name); }

		/// <summary>
		/// Only logs; no channel is removed.
		/// </summary>
		static public void DeleteChannel (int id, bool disconnect) { Debug.Log("[TNet] DeleteChannel " + id); }

		static public void JoinChannel (int id)
		{
			// The join takes effect and notifies listeners within this call; in TNet it completes
			// later, when the server replies.
			channelID = id;
			GameObject.Broadcast("OnNetworkJoinChannel", true, null);
		}

		static public void SetPlayerData (string name, object value) { player.dataNode.SetChild(name, value); }

		/// <summary>
		/// The server's part: another player enters or leaves this channel.
		/// </summary>

		static public void AddPlayer (Player p)
		{
			players.Add(p);
			GameObject.Broadcast("OnNetworkPlayerJoin", p);
		}

		static public void RemovePlayer (Player p)
		{
			players.Remove(p);
			GameObject.Broadcast("OnNetworkPlayerLeave", p);
		}
	}

	static public class TNServerInstance
	{
		static public bool isActive;
		static public int playerCount;
	}
}
