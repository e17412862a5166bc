/*
 * Moves straight on to scene index 1 when it starts.
 */
using UnityEngine;

[System.Serializable]
public class Splash : MonoBehaviour
{
	public void Start()
	{
		Application.LoadLevel(1);
	}
}
