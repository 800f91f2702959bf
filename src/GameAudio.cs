using UnityEngine;

/// <summary>
/// The game's sounds.
/// </summary>

public class GameAudio : MonoBehaviour
{
	static public GameAudio instance;

	public AudioClip error;

	void Awake () { instance = this; }
}
