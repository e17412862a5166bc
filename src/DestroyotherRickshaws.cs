/*
 * Removes this object at startup unless its name equals the stored "Auto" preference.
 */
using UnityEngine;

[System.Serializable]
public class DestroyotherRickshaws : MonoBehaviour
{
	public void Start()
	{
		if (PlayerPrefs.GetString("Auto") != this.gameObject.name) Destroy(this.gameObject);
	}
}
