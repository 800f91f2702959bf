using UnityEngine;

/// <summary>
/// A tab of the chat window, showing the kinds of messages that its filters take.
/// </summary>

public class UIChatFilterTab : MonoBehaviour
{
	static public TNet.List<UIChatFilterTab> list = new TNet.List<UIChatFilterTab>();

	public bool globalChat, localChat, teamChat, privateChat, miscInfo, isActive;
	public UITextList textList;

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	public void Add (string text, Color color) { textList.Add(NGUIText.EncodeColor(text, color)); }
}
