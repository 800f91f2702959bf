using UnityEngine;

/// <summary>
/// Measures the frames per second.
/// </summary>

public class ShowFPS : MonoBehaviour
{
	public float fps;

	void Update () { if (Time.deltaTime > 0f) fps = 1f / Time.deltaTime; }
}
