// The start: runs the game from level 0, a command a line from standard input, and prints what
// the screen shows after each.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Engine.Start(Levels.Build);
		string line;
		// Reading stops at the end of input.
		while ((line = System.Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # step no frame and print nothing.
			if (line == "" || line.StartsWith("#"))
				continue;
			Run(line);
			System.Console.WriteLine(Show());
		}
	}

	public static void Run(string line)
	{
		string[] words = line.Split(' ');
		string last = words[words.Length - 1];
		switch (words[0])
		{
			case "pref":
				// The command word and the last word are dropped to leave the key. "pref High Coin
				// 60" stores the int 60 under "High Coin", and "pref Auto Auto3" stores the string
				// "Auto3" under "Auto".
				string key = string.Join(" ", words.Skip(1).Take(words.Length - 2));
				if (int.TryParse(last, out int number))
					PlayerPrefs.SetInt(key, number);
				else
					PlayerPrefs.SetString(key, last);
				break;
			case "load":
				// LoadLevel only marks the level. This one frame builds it at the frame's end, and
				// the new level's Start calls come on the next frame.
				Application.LoadLevel(int.Parse(last));
				Engine.Step();
				break;
			case "key":
				KeyCode pressed = System.Enum.Parse<KeyCode>(last);
				// The key is held, pressed and released within the same single frame.
				Input.held.Add(pressed);
				Input.down.Add(pressed);
				Input.up.Add(pressed);
				Engine.Step();
				break;
			case "hold":
				// The key stays held, without a press, for every one of the frames.
				Input.held.Add(System.Enum.Parse<KeyCode>(words[1]));
				Frames(int.Parse(last));
				break;
			case "tilt":
				// Tilt steps no frame. Unlike keys and touches, it is not cleared below, so it
				// lasts until it is changed.
				Input.acceleration = new Vector3(float.Parse(last), 0, 0);
				break;
			case "swipe":
				float dx = float.Parse(last);
				// A swipe takes four frames, each with one touch at y 100. For example, "swipe 50"
				// gives x 100, 125, 150 and 150.
				Touch(TouchPhase.Began, 100);
				Touch(TouchPhase.Moved, 100 + dx / 2);
				Touch(TouchPhase.Moved, 100 + dx);
				Touch(TouchPhase.Ended, 100 + dx);
				break;
			case "click":
				// This presses the first active button. A disabled button ignores the press, but a
				// frame still passes.
				Object.FindObjectsOfType<UIButton>()[0].OnClick();
				Engine.Step();
				break;
			case "wait":
				Frames(int.Parse(last));
				break;
		}
		// Keys and touches last only for the command that set them.
		Input.held.Clear();
		Input.down.Clear();
		Input.up.Clear();
		Input.touches = new Touch[0];
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step();
	}

	static void Touch(TouchPhase phase, float x)
	{
		Input.touches = new Touch[] { new Touch { phase = phase, position = new Vector2(x, 100) } };
		Engine.Step();
	}

	static string Show()
	{
		List<string> shown = new List<string> { "level " + Application.loadedLevel };
		shown.AddRange(Object.FindObjectsOfType<UILabel>().Select(l => l.text).Where(t => !string.IsNullOrWhiteSpace(t)));
		if (Application.loadedLevel == 2)
			shown.Add("select " + (Object.FindObjectsOfType<UIButton>()[0].isEnabled ? "on" : "off"));
		if (Camera.main != null)
			shown.Add($"camera x {Camera.main.transform.position.x:0.##}");
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			Vector3 at = player.transform.position;
			shown.Add($"player x {at.x:0.##} z {at.z:0.##} speed {player.GetComponent<Road>().speed}");
			shown.Add("autos" + string.Concat(new[] { "Auto1", "Auto2", "Auto3" }.Where(a => GameObject.Find(a) != null).Select(a => " " + a)));
		}
		shown.Add($"Auto {PlayerPrefs.GetString("Auto")}, Last Score {PlayerPrefs.GetInt("Last Score")}, High Score {PlayerPrefs.GetInt("High Score")}, High Coin {PlayerPrefs.GetInt("High Coin")}");
		return string.Join(" | ", shown);
	}
}
