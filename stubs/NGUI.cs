// Stand-in for the engine's UI toolkit (NGUI): a label that keeps its text and a button that
// passes a press on to its onClick only while it is enabled.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public System.Action onClick;

	public void OnClick()
	{
		if (isEnabled)
			onClick();
	}
}
