// The engine host's part: each level's objects as the level would hold them, with their
// inspector values. The scripts do the rest.
using UnityEngine;

public static class Levels
{
	/// <summary>
	/// Level 1, level 4 and any other number add nothing. Engine.Load has already cleared the old
	/// objects, so those levels stand empty. The tests reach level 1 from the splash and level 4
	/// after a crash.
	/// </summary>
	public static void Build(int level)
	{
		if (level == 0)
			new GameObject("Splash").AddComponent<Splash>();
		else if (level == 2)
			BuildSelect();
		else if (level == 3)
			BuildRace();
	}

	static void BuildSelect()
	{
		// The menu camera has no parent and starts at x -5, where the tests expect the view of the
		// first auto.
		MainCamera(new Vector3(-5, 0, 0), null);
		SelectAuto select = new GameObject("SelectAuto").AddComponent<SelectAuto>();
		select.chooseText = Label("ChooseText");
		select.coinText = Label("CoinText");
		select.coinsRequired = Label("CoinsRequired");
		// The method group binds OnClickSelect to this select, so pressing the button calls it on
		// this instance.
		select.selectButton = Button("Select", select.OnClickSelect);
		// There is one price per auto. With High Coin 10, the tests expect the second auto to ask
		// for 50 boxes and the button to be off.
		select.selectCoin = new int[] { 0, 50, 100 };
	}

	static void BuildRace()
	{
		GameObject player = Make("Player", new Vector3(0, 0, 2), null);
		player.tag = "Player";
		Road road = player.AddComponent<Road>();
		player.AddComponent<AudioSource>();
		// This box is solid, so cars meet the player through OnCollisionEnter. The trigger boxes
		// on the pickups below come through OnTriggerEnter instead.
		Box(player, new Vector3(0.2f, 1, 0.5f), false);
		// Prefabs stay out of the level and get no Awake, Update or collisions until a script
		// copies them with Instantiate. Each copy carries the collider that Box gives the prefab.
		road.roadPath = Prefab("Road");
		road.surrouding1 = Prefab("Railing");
		road.rotatingCoin = Prefab("Box");
		Box(road.rotatingCoin.gameObject, new Vector3(0.1f, 0.1f, 0.1f), true);
		road.shieldCoin = Prefab("Shield");
		Box(road.shieldCoin.gameObject, new Vector3(0.2f, 0.2f, 0.2f), true);
		// These are three separate clip objects, so a test can tell by reference which one the
		// AudioSource holds.
		road.lowSpeedAudioClip = new AudioClip();
		road.acceleratingSoundClip = new AudioClip();
		road.gamestopSoundClip = new AudioClip();
		road.scoreLabel = Label("ScoreLabel");
		road.coinsLabel = Label("CoinsLabel");
		road.rain = Make("Rain", Vector3.zero, null);
		// Both weather objects start inactive, which keeps them out of Find, frames and collisions
		// until a script turns one on.
		road.rain.SetActive(false);
		road.snow = Make("Snow", Vector3.zero, null);
		road.snow.SetActive(false);
		road.rainMaterial = new Material();
		road.snowMaterial = new Material();
		road.sceneSurroudings = Make("SceneSurroundings", Vector3.zero, null);
		road.shieldEffect = Make("ShieldEffect", new Vector3(0, 0, 2), player.transform).AddComponent<MeshRenderer>();
		road.shieldEffect.enabled = false;
		road.orientMode = ORIENTMODE.NULL;
		Button("Pause", road.onClickPause);
		// The camera is set at a world point under the player at z 2, so it keeps the local
		// position (0, 0.5, -1). The crash test later expects -0.5 there.
		MainCamera(new Vector3(0, 0.5f, 1), player.transform).AddComponent<Skybox>();
		GameObject[] autos = new GameObject[3];
		for (int i = 0; i < autos.Length; i++)
		{
			// Each auto's world point equals the player's, so its local position is zero and it
			// rides with the player. Rickshaw2 and Rickshaw3 take the second and third autos; the
			// first has no field.
			autos[i] = Make("Auto" + (i + 1), new Vector3(0, 0, 2), player.transform);
			autos[i].AddComponent<DestroyotherRickshaws>();
		}
		road.Rickshaw2 = autos[1];
		road.Rickshaw3 = autos[2];

		GameObject traffic = Make("Traffic", new Vector3(0, 0, 2), null);
		// The manager starts with an empty motors array. The tests later read three cars from it,
		// so its script must fill it.
		traffic.AddComponent<TrafficManager>().motors = new TrafficController[0];
		foreach (int speed in new int[] { 60, 80, 100 })
		{
			// The cars are parented to Traffic, not to the player, so they keep their own
			// positions as the player moves.
			GameObject car = Make("Car", new Vector3(0, 0, 2), traffic.transform);
			car.tag = "TrafficMotor";
			car.AddComponent<TrafficController>().speed = speed;
			Box(car, new Vector3(0.2f, 1, 0.5f), false);
		}
	}

	static GameObject Make(string name, Vector3 position, Transform parent)
	{
		GameObject made = new GameObject(name);
		made.transform.parent = parent;
		made.transform.position = position;
		return made;
	}

	// A prefab is handed to a script but is not itself an object of the level.
	static Transform Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		Engine.objects.Remove(prefab);
		return prefab.transform;
	}

	static void Box(GameObject owner, Vector3 size, bool isTrigger)
	{
		// Collide reads size as full widths centred on the position. For example, two boxes 0.2
		// wide touch while their x gap is under 0.2.
		Collider collider = owner.AddComponent<Collider>();
		collider.size = size;
		collider.isTrigger = isTrigger;
	}

	static GameObject MainCamera(Vector3 position, Transform parent)
	{
		GameObject camera = Make("Main Camera", position, parent);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		return camera;
	}

	static UILabel Label(string name)
	{
		return new GameObject(name).AddComponent<UILabel>();
	}

	static UIButton Button(string name, System.Action onClick)
	{
		UIButton button = new GameObject(name).AddComponent<UIButton>();
		button.onClick = onClick;
		return button;
	}
}
