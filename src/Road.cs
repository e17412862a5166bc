/*
 * Runs the player's endless road run. Awake builds fixed pools of road segments, railing pieces
 * and box pickups plus one shield. FixedUpdate lays these pieces one unit at a time ahead of the
 * camera, using startPositionValue as the z of the next free slot, and sets speed from touches and
 * keys. Update steers by tilt or swipe, moves the object forward and counts down the shield. Once
 * stopGame is set, Update plays a one-time crash sequence before GameOver saves the results.
 * TrafficController sets stopGame on a collision and TrafficManager reads speed and orientMode, so
 * those fields are shared.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Road : MonoBehaviour
{
	public Transform roadPath;
	public Transform surrouding1;
	public Transform rotatingCoin;
	public Transform shieldCoin;
	public MeshRenderer shieldEffect;
	/// <summary>
	/// Used as a z cursor: Awake steps it while spacing the pools and then resets it to 0, after
	/// which FixedUpdate fills the slot at this z and adds 1.
	/// </summary>
	public int startPositionValue;
	public float speed = 120f;
	public float maxSpeed = 500f;
	/// <summary>
	/// Base speed: the score per tick, the accelerate cap and the coast floor in FixedUpdate are
	/// all measured from it.
	/// </summary>
	[HideInInspector] private float min_speed = 120f;
	/// <summary>
	/// Sideways input; Update translates the car by orientation * 2 * speed * deltaTime / 100 along
	/// x each frame.
	/// </summary>
	[HideInInspector] public float orientation;
	public ORIENTMODE orientMode = ORIENTMODE.TILT;

	public Touch touch;
	/// <summary>
	/// Each pool is reused round-robin through its index field (currentRoad, coinPos, railingPos),
	/// so its length limits how many pieces exist at once.
	/// </summary>
	[HideInInspector] public Transform[] roadPaths = new Transform[40];
	[HideInInspector] public Transform[] rotatingCoins = new Transform[50];
	[HideInInspector] public Transform shieldObj;
	[HideInInspector] public Transform[] railingPaths = new Transform[38];
	[HideInInspector] public Transform[] roadSurrounding = new Transform[2];
	[HideInInspector] public int currentRoad;
	[HideInInspector] public int railingPos;
	[HideInInspector] public int roadSurroundingPos;
	[HideInInspector] public int coinPos;
	/// <summary>
	/// Set to 1 while a touch is held; FixedUpdate accelerates on 1 and coasts on 0.
	/// </summary>
	[HideInInspector] public int touchStart;
	/// <summary>
	/// Slots left before the next box run may start: counted down by one per laid slot, then set to
	/// the run length plus a gap of 25 to 29 slots.
	/// </summary>
	[HideInInspector] public int showCoins;
	/// <summary>
	/// Seconds of shield left; while above zero the car is held inside the lanes and traffic
	/// colliders act as triggers.
	/// </summary>
	public float shieldTime;
	public int score;
	public int coins;
	public int maxScore = 200000000;
	public AudioClip lowSpeedAudioClip;
	public AudioClip acceleratingSoundClip;
	public AudioClip gamestopSoundClip;
	[HideInInspector] public GameObject loading;

	[HideInInspector] public bool stopGame;
	[HideInInspector] public bool startGame;
	[HideInInspector] public bool pauseGame;

	[System.NonSerialized]
	public static int sleepTimeout;

	private AudioSource[] allAudioSources;

	public void Awake()
	{
		// Captured once here; the crash sequence in Update stops each of these sources.
		allAudioSources = FindObjectsOfType<AudioSource>();
		int i;
		for (i = 0; i < roadPaths.Length; i++)
		{
			// Segments start at z 0 to 39, one unit apart.
			roadPaths[i] = Instantiate(roadPath, new Vector3(0, 0, startPositionValue), Quaternion.identity);
			startPositionValue += 1;
		}
		startPositionValue = 0;
		for (i = 0; i < rotatingCoins.Length; i++)
		{
			// Boxes wait at the origin until FixedUpdate lays them.
			rotatingCoins[i] = Instantiate(rotatingCoin, Vector3.zero, Quaternion.identity);
			startPositionValue += 1;
		}

		shieldObj = Instantiate(shieldCoin, Vector3.zero, Quaternion.identity);

		startPositionValue = 0;
		for (i = 0; i < roadSurrounding.Length; i++)
			startPositionValue += 1;

		startPositionValue = 0;
		for (i = 0; i < railingPaths.Length; i++)
		{
			railingPaths[i] = Instantiate(surrouding1, new Vector3(1.146718f, 0.8252627f, startPositionValue), Quaternion.identity);
			startPositionValue += 1;
		}

		// Reset so FixedUpdate starts laying at z 0, where the first pooled segment already sits.
		startPositionValue = 0;

		Resources.UnloadUnusedAssets();

		GetComponent<AudioSource>().clip = lowSpeedAudioClip;
	}


	public GameObject sceneSurroudings;

	public GameObject Rickshaw2;
	public GameObject Rickshaw3;

	public void Start()
	{
		Rickshaw2.transform.localPosition = new Vector3(-0.001505996f, -0.4986f, 0.6491542f);
		Rickshaw3.transform.localPosition = new Vector3(-0.001351827f, -0.5973099f, 0.7913083f);

		Destroy(sceneSurroudings);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// If both Rain and Snow are On, only rain is shown.
		if (PlayerPrefs.GetString("Rain") == "On")
		{
			Camera.main.GetComponent<Skybox>().material = rainMaterial;
			rain.SetActive(true);
		}
		else if (PlayerPrefs.GetString("Snow") == "On")
		{
			Camera.main.GetComponent<Skybox>().material = snowMaterial;
			snow.SetActive(true);
		}

		AudioSource[] audios = GetComponentsInChildren<AudioSource>();
		for (int i = 0; i < audios.Length; i++)
		{
			// A stored value other than On or Off leaves the source's mute setting as it is.
			if (PlayerPrefs.GetString("Sound", "On") == "On")
				audios[i].mute = false;
			else if (PlayerPrefs.GetString("Sound", "On") == "Off")
				audios[i].mute = true;
		}

		// A missing key means tilt. The second lookup returns the stored value, so only an exact
		// Swipe switches mode, and any other value keeps the inspector setting.
		if (PlayerPrefs.GetString("Control", "Tilt") == "Tilt")
			orientMode = ORIENTMODE.TILT;
		else if (PlayerPrefs.GetString("Control", "Swipe") == "Swipe")
			orientMode = ORIENTMODE.SWIPE;

		// FixedUpdate and Update do nothing until this is true.
		startGame = true;
	}

	public UILabel scoreLabel;
	public UILabel coinsLabel;
	public GameObject rain;
	public GameObject snow;

	public Material rainMaterial;
	public Material snowMaterial;

	public float swipeSpeed = 1;
	public bool swiping;
	public Vector3 touchPosStart;
	public Vector3 touchPosEnd;

	/// <summary>
	/// Toggles between frozen time with paused audio and normal time; resuming always sets
	/// timeScale to 1.
	/// </summary>
	public void onClickPause()
	{
		if (Time.timeScale > 0)
		{
			Time.timeScale = 0;
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.pause = false;
			Time.timeScale = 1;
		}
	}


	/// <summary>
	/// Adds speed / min_speed, truncated, three seconds after it starts, using the speed at that
	/// moment; at speed 300 that is 2.5, so the score rises by 2.
	/// </summary>
	public IEnumerator startGameCount()
	{
		yield return new WaitForSeconds(3);
		score = (int)(score + (speed / min_speed));
	}

	public void FixedUpdate()
	{
		// Started on every physics step while not paused, so each step schedules one increment
		// that lands three seconds later.
		if (!pauseGame)
			StartCoroutine(startGameCount());
		// Passing maxScore ends the run the same way a crash does.
		if (score > maxScore && !stopGame)
			stopGame = true;

		if (!stopGame && startGame)
		{
			// A slot is laid only while the next one is under 30 units ahead of the camera, at
			// most one per step. For example, camera z 100 and cursor 125 lays slot 125 and moves
			// the cursor to 126.
			if (startPositionValue - Camera.main.transform.position.z < 30)
			{
				if (showCoins > 0)
					showCoins--;
				else if (showCoins == 0 && Random.value > 0.1f)
				{
					// Integer Random.Range excludes its maximum, giving 10 to 14 boxes and a lane
					// factor of -1, 0 or 1, so x is -0.3, 0 or 0.3.
					showCoins = Random.Range(10, 15);
					float coinX = Random.Range(-1, 2) * 3;
					Debug.Log(coinX);
					for (int i = 0; i < showCoins; i++)
					{
						// Boxes sit on consecutive slots; once the 50-box pool wraps, the oldest
						// boxes are moved forward.
						rotatingCoins[coinPos].transform.position = new Vector3(coinX / 10, 0, startPositionValue + i);

						if (coinPos >= rotatingCoins.Length - 1)
							coinPos = 0;
						else
							coinPos++;
					}
					// About one run in five also places the shield in a random lane, between the
					// run length and the run length plus 9 units behind the cursor.
					if (Random.value > 0.80)
					{
						coinX = Random.Range(-1, 2) * 3;
						shieldObj.transform.position = new Vector3(coinX / 10, 0, startPositionValue - Random.Range(showCoins, showCoins + 10));
						Debug.Log("Shield appeared");
					}

					// Example: a 12-box run plus 27 makes 39 slots before another run may be
					// rolled.
					showCoins += Random.Range(25, 30);
				}

				// The oldest segment in the pool is moved to the new slot.
				roadPaths[currentRoad].transform.position = new Vector3(0, 0, startPositionValue);
				if (currentRoad >= roadPaths.Length - 1)
					currentRoad = 0;
				else
					currentRoad += 1;

				railingPaths[railingPos].transform.position = new Vector3(1.146718f, 0.8252627f, startPositionValue);
				if (railingPos >= railingPaths.Length - 1)
					railingPos = 0;
				else
					railingPos += 1;

				startPositionValue += 1;
			}

			if (Input.touchCount > 0)
			{
				if (Input.touches[0].phase == TouchPhase.Began)
				{
					// A press switches to the looping acceleration sound; a lift switches back to
					// the low-speed loop.
					GetComponent<AudioSource>().clip = acceleratingSoundClip;
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
					touchStart = 1;
				}


				if (Input.touches[0].phase == TouchPhase.Ended)
				{

					GetComponent<AudioSource>().clip = lowSpeedAudioClip;
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
					touchStart = 0;
				}
			}
			else
				touchStart = 0;

			if (touchStart == 1)
			{
				// Speed rises 10 per step up to min_speed + 90 + score / 1500 (integer division),
				// staying under 500, and falls 10 per step down to min_speed + score / 1500. With
				// score 30000 the cap is 230 and the floor 140, and a speed of 225 still steps up
				// to 235.
				if (speed < min_speed + 90 + score / 1500 && speed < 500)
					speed += 10;
			}
			else
			{
				if (speed > min_speed + score / 1500)
					speed -= 10;
			}

			// Escape leaves for scene index 1.
			if (Input.GetKeyUp(KeyCode.Escape))
				Application.LoadLevel(1);

			// Keyboard controls: UpArrow accelerates up to maxSpeed while held, and each Space
			// press lowers speed by 1.
			if (Input.GetKey(KeyCode.UpArrow))
			{
				if (speed < maxSpeed)
					speed += 10;
			}
			else if (Input.GetKeyDown(KeyCode.Space))
			{
				if (speed > 0)
					speed -= 1;
			}

		}

	}


	/// <summary>
	/// Checks the three lane centres for one lying in the direction of orientation. Returns false
	/// only after snapping onto such a lane, and true when no lane is near or none lies that way.
	/// </summary>
	public bool onSwiping()
	{
		float[] swipePos = new float[3];
		swipePos[0] = -0.3f;
		swipePos[1] = 0f;
		swipePos[2] = 0.3f;

		float posDist;
		bool moveRes = true;

		foreach (float pos in swipePos)
		{
			// Positive only for a lane on the side the car is moving toward. For example, x 0.1
			// moving right (orientation 1) leaves just the 0.3 lane at 0.2; with speed 120 and
			// deltaTime 0.02 that exceeds the 0.048 threshold, so the car keeps moving.
			posDist = (pos - this.gameObject.transform.position.x) * orientation;
			if (posDist <= 0)
				continue;

			// Within 0.03 of the next lane in that direction, or within this frame's sideways step
			// (the Translate in Update), the car snaps onto it and returns false, which makes Update
			// clear orientation so a swipe moves one lane.
			if (posDist < Mathf.Max(0.03f, orientation * orientation * 2 * speed * Time.deltaTime / 100))
			{
				Vector3 snapPos = this.gameObject.transform.position;
				snapPos.x = pos;
				this.gameObject.transform.position = snapPos;
				moveRes = false;
				break;
			}

		}

		return moveRes;
	}
	/// <summary>
	/// Called through Invoke from the crash sequence. Stores the last score, raises the high score
	/// when it is beaten, adds this run's boxes to the High Coin total that SelectAuto checks
	/// against, then loads scene index 4.
	/// </summary>
	public void GameOver()
	{

		PlayerPrefs.SetInt("Last Score", score);
		if (PlayerPrefs.GetInt("High Score") < score)
			PlayerPrefs.SetInt("High Score", score);

		int highCoin = PlayerPrefs.GetInt("High Coin", 0);
		highCoin += coins;
		PlayerPrefs.SetInt("High Coin", highCoin);
		Application.LoadLevel(4);
	}

	public void Update()
	{

		// Labels are refreshed every frame, including during the crash.
		scoreLabel.text = "Score: " + score;
		coinsLabel.text = "Boxes: " + coins;
		if (!stopGame && startGame)
		{

			if (orientMode == ORIENTMODE.TILT)
				orientation = Input.acceleration.x / 2;
			else if (orientMode == ORIENTMODE.SWIPE)
			{
				if (Input.touchCount == 0)
				{
					//for TEST Cmd key
					if (Input.GetKeyUp(KeyCode.LeftArrow))
						orientation = -swipeSpeed;
					else if (Input.GetKeyUp(KeyCode.RightArrow))
						orientation = swipeSpeed;
				}
				else if (Input.touchCount == 1)
				{
					touch = Input.touches[0];
					if (touch.phase == TouchPhase.Began)
						touchPosStart = touch.position;
					if (touch.phase == TouchPhase.Ended)
					{
						// A single touch counts as a swipe when it ends more than 10 pixels left
						// or right of where it began.
						if (touch.position.x > touchPosStart.x + 10)
							orientation = swipeSpeed;
						else if (touch.position.x < touchPosStart.x - 10)
							orientation = -swipeSpeed;

					}
				}
				if (orientation != 0 && !onSwiping()) orientation = 0;
			}

			// Forward motion is 3 * speed / 100 units per second, which is 3.6 at the base speed
			// of 120.
			this.gameObject.transform.Translate(new Vector3(orientation * 2, 0, 3) * speed * Time.deltaTime / 100);

			if (shieldTime > 0)
			{
				shieldTime -= Time.deltaTime;
				// While shielded, the car is held between the outer lanes at -0.3 and 0.3.
				float clampedX = Mathf.Clamp(this.gameObject.transform.position.x, -0.3f, 0.3f);
				Vector3 shieldPos = this.gameObject.transform.position;
				shieldPos.x = clampedX;
				this.gameObject.transform.position = shieldPos;
			}
			else if (shieldTime < 0)
			{
				// The shield ends once the timer passes below zero; a timer sitting at exactly 0
				// triggers nothing.
				shieldTime = 0;
				earnedShield(false);
			}
		}
		else if (stopGame)
		{

			if (startGame)
			{
				// Runs once per crash, since startGame is cleared at the end: every source found
				// in Awake is stopped, the crash sound plays once without looping, and the camera
				// moves 0.5 forward.
				foreach (AudioSource ua in allAudioSources)
				{
					ua.Stop();
				}
				Debug.Log(startGame);
				GetComponent<AudioSource>().Stop();
				GetComponent<AudioSource>().clip = gamestopSoundClip;
				GetComponent<AudioSource>().loop = false;
				GetComponent<AudioSource>().Play();

				Vector3 cameraPos = Camera.main.transform.position;
				cameraPos.z += 0.5f;
				Camera.main.transform.position = cameraPos;
				startGame = false;
			}
			Debug.Log(transform.rotation.z);
			// rotation.z is a quaternion component, not an angle: 0.52 is about 63 degrees of
			// roll. The car turns at 30 degrees per second until then, while it sinks and is
			// centred at x 0.
			if (transform.rotation.z <= 0.52f)
			{
				transform.Rotate(new Vector3(0, 0, Time.deltaTime * 30));
				Vector3 fallPos = transform.position;
				fallPos.y = fallPos.y - (Time.deltaTime * .15f);
				transform.position = fallPos;
				fallPos = transform.position;
				fallPos.x = 0;
				transform.position = fallPos;
			}
			// Speed drops 10 per frame; once it is under 10, GameOver is scheduled two seconds
			// later, and the IsInvoking check stops it being queued again each frame.
			if (speed >= 10)
				speed -= 10;
			else if (!IsInvoking("GameOver"))
				Invoke("GameOver", 2);
			this.gameObject.transform.Translate(new Vector3(0, 0, 3) * speed * Time.deltaTime / 100);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		// A box taken is counted and parked at the origin, as Awake keeps them, until FixedUpdate
		// lays it again; the shield is parked the same way.
		if (System.Array.IndexOf(rotatingCoins, other.transform) >= 0)
			coins++;
		else if (other.transform == shieldObj)
		{
			// Five seconds of shield, counted down in Update.
			shieldTime = 5;
			earnedShield(true);
		}
		else
			return;
		other.transform.position = Vector3.zero;
	}

	/// <summary>
	/// Toggles the shield for every object tagged TrafficMotor. Their colliders become triggers
	/// while status is true, so they raise no TrafficController.OnCollisionEnter, and the shield
	/// effect renderer follows the same flag.
	/// </summary>
	public void earnedShield(bool status)
	{

		GameObject[] gameObjs;

		gameObjs = GameObject.FindGameObjectsWithTag("TrafficMotor");

		Debug.Log("earned: " + gameObjs.Length + ":" + status);
		foreach (GameObject gameObj in gameObjs)
		{
			gameObj.GetComponent<Collider>().isTrigger = status;
		}
		shieldEffect.enabled = status;

	}
}
