// Stand-in for the NGUI toolkit, written from this project's calls alone: widgets hold their text and
// size with no renderer; a label lays its text out one unit a character and a line a row.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public class AnchorPoint { public int absolute; }

	public int width, height;
	public float alpha = 1f;
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	/// <summary>
	/// Anchored to the screen's bottom-left corner, the anchors give the size.
	/// </summary>

	public void UpdateAnchors () { width = rightAnchor.absolute; height = topAnchor.absolute; }
}

public class UILabel : UIWidget
{
	public string text = "";

	/// <summary>
	/// The target of the [url=...] under the character at that column (x) and line (y), else null.
	/// </summary>

	public string GetUrlAtPosition (Vector3 pos)
	{
		string url = null;
		int x = 0, y = 0;

		for (int i = 0; i < text.Length; ++i)
		{
			Match m = NGUIText.mSymbolAt.Match(text, i);

			if (m.Success)
			{
				if (m.Value.StartsWith("[url=")) url = m.Value.Substring(5, m.Length - 6);
				else if (m.Value == "[/url]") url = null;
				i += m.Length - 1;
			}
			else if (text[i] == '\n') { x = 0; ++y; }
			else if (x++ == (int)pos.x && y == (int)pos.y) return url;
		}
		return null;
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;

	/// <summary>
	/// Appends to the label without limit, unlike NGUI's UITextList, which keeps a bounded
	/// paragraph history.
	/// </summary>
	public void Add (string text) { textLabel.text += (textLabel.text.Length == 0 ? "" : "\n") + text; }
}

public class UIInput : MonoBehaviour
{
	static public UIInput current;

	/// <summary>
	/// A plain field here: setting it updates no label and fires no change event, unlike NGUI's
	/// value property.
	/// </summary>
	public string value = "";
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set { if (value) UICamera.selectedObject = gameObject; else if (isSelected) UICamera.selectedObject = null; }
	}

	public void Submit ()
	{
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void BoolDelegate (GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onSelect;

	void OnClick () { if (onClick != null) onClick(gameObject); }
	void OnSelect (bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	static public UIEventListener Get (GameObject go) { return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>(); }
}

static public class UICamera
{
	static GameObject mSelected;

	/// <summary>
	/// Set by the host; no key is down by default.
	/// </summary>

	static public Func<KeyCode, bool> GetKeyDown = key => false;
	static public Func<KeyCode, bool> GetKeyUp = key => false;
	static public Vector3 lastWorldPosition;
	static public int currentTouchID = -1;

	static public GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) old.SendMessage("OnSelect", false);
			if (value != null) value.SendMessage("OnSelect", true);
		}
	}

	static public bool inputHasFocus { get { return mSelected != null && mSelected.GetComponent<UIInput>() != null; } }
}

public class UIPopupList : UIWidget
{
	static public UIPopupList current;

	public object data;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	Dictionary<string, object> mItems = new Dictionary<string, object>();
	string mValue;

	public void Clear () { mItems.Clear(); }
	public void AddItem (string text, object data) { mItems.Add(text, data); }
	/// <summary>
	/// Logs the item names instead of opening a popup as NGUI does.
	/// </summary>
	public void Show () { Debug.Log("[NGUI] " + string.Join(" / ", mItems.Keys)); }

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			data = mItems[value];
			current = this;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIRoot : MonoBehaviour
{
	static public List<UIRoot> list = new List<UIRoot>();

	/// <summary>
	/// Joins the list once on Awake and never leaves it, unlike NGUI's UIRoot, which is added on
	/// enable and removed on disable.
	/// </summary>
	void Awake () { list.Add(this); }
}

public class EventDelegate
{
	public delegate void Callback ();

	Callback mCallback;

	static public void Set (List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate { mCallback = callback });
	}

	static public void Execute (List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray()) del.mCallback();
	}
}

static public class NGUIText
{
	const string mSymbol = @"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?(?:b|i|u|s|c|sub|sup|url)|url=[^\]]*)\]";
	static internal Regex mSymbolAt = new Regex(@"\G" + mSymbol);

	static public string StripSymbols (string text) { return text == null ? null : Regex.Replace(text, mSymbol, ""); }

	static public string EncodeColor (Color c)
	{
		return string.Format("{0:x2}{1:x2}{2:x2}", (int)(c.r * 255f), (int)(c.g * 255f), (int)(c.b * 255f));
	}

	static public string EncodeColor (string text, Color c) { return "[" + EncodeColor(c) + "]" + text + "[-]"; }
}

static public class NGUITools
{
	/// <summary>
	/// No sound device here: the clip's name is logged.
	/// </summary>

	static public void PlaySound (AudioClip clip) { if (clip != null) Debug.Log("[Sound] " + clip.name); }
}

static public class Localization
{
	static Dictionary<string, string> mText;

	/// <summary>
	/// The English text from Localization.txt beside the binary, or the key itself.
	/// </summary>

	static public string Get (string key)
	{
		if (mText == null)
		{
			mText = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.txt")))
			{
				int comma = line.IndexOf(',');
				if (comma > 0) mText[line.Substring(0, comma)] = line.Substring(comma + 1);
			}
		}
		string val;
		return mText.TryGetValue(key, out val) ? val : key;
	}

	static public string Format (string key, params object[] args) { return string.Format(Get(key), args); }
}
