/// <summary>
/// Hides the UI for screenshots.
/// </summary>

static public class UIScreenshotTools
{
	static bool mHidden = false;

	static public void ToggleUI ()
	{
		mHidden = !mHidden;
		for (int i = 0; i < UIRoot.list.Count; ++i) UIRoot.list[i].gameObject.SetActive(!mHidden);
	}
}
