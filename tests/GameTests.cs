/*
 * Drives the whole game without a screen through xUnit. The constructor restarts Engine with
 * Levels.Build for each test, so every test begins at the splash with empty preferences and the
 * same random draws. Each test then feeds command lines to Program.Run and checks the scripts'
 * fields, the label texts, the preferences and the loaded level. Race sets preferences, leaves the
 * splash and loads level 3, then returns its Road. SteerTo and WaitFor repeat one-frame commands
 * until a condition holds. Every test shares the static Engine, Input and PlayerPrefs, so parallel
 * runs are turned off.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the game from the start's levels, as a user would, through Program.Run.
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts from a fresh engine at level
	/// 0.
	/// </summary>
	public GameTests()
	{
		Engine.Start(Levels.Build);
	}

	static void Run(params string[] lines)
	{
		foreach (string line in lines)
			Program.Run(line);
	}

	static Road Race(params string[] prefs)
	{
		Run(prefs);
		// The first "wait 1" passes the splash to level 1. "load 3" builds the race at the end of
		// its frame, and the last "wait 1" runs the race scripts' Start, with the preferences
		// already in place.
		Run("wait 1", "load 3", "wait 1");
		return Object.FindObjectsOfType<Road>()[0];
	}

	// With Control neither Tilt nor Swipe, the arrow keys move the auto a lane.
	static void SteerTo(Road road, float x)
	{
		// Each "key" command is one frame. The loops stop within 0.01 of x on either side.
		while (road.transform.position.x < x - 0.01f)
			Run("key RightArrow");
		while (road.transform.position.x > x + 0.01f)
			Run("key LeftArrow");
	}

	static void WaitFor(System.Func<bool> done)
	{
		// At most 3000 frames, which is 60 seconds at 0.02 a frame, pass before the assertion
		// decides.
		for (int i = 0; i < 3000 && !done(); i++)
			Run("wait 1");
		Assert.True(done());
	}

	[Fact]
	public void SplashMovesOnToTheMenu()
	{
		Run("wait 1");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void SelectSavesTheAutoInViewAndStartsTheRace()
	{
		// The second price is 50, so 60 boxes pay for it. The test expects RightArrow and 30
		// frames to bring the second auto into view.
		Run("pref High Coin 60", "wait 1", "load 2", "key RightArrow", "wait 30");
		Assert.Equal("Total Boxes: 60", Object.FindObjectsOfType<SelectAuto>()[0].coinText.text);
		Run("click");
		Assert.Equal("Auto2", PlayerPrefs.GetString("Auto"));
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void AutoListHoldsItsEndsAndLocksWhatTheBoxesDoNotPay()
	{
		// Neither LeftArrow nor a rightward swipe of 200 is expected to move the view past the
		// first auto at x -5.
		Run("pref High Coin 10", "wait 1", "load 2", "key LeftArrow", "swipe 200", "wait 30");
		Assert.Equal(-5, Camera.main.transform.position.x);
		// The second auto needs 50 boxes but there are only 10, so the click leaves the level at
		// 2.
		Run("key RightArrow", "wait 30", "click");
		SelectAuto select = Object.FindObjectsOfType<SelectAuto>()[0];
		Assert.Equal("50 Boxes required to unlock", select.coinsRequired.text);
		Assert.False(select.selectButton.isEnabled);
		Assert.Equal(2, Application.loadedLevel);
		// After two more moves, the view is expected to hold at x 55 at the far end.
		Run("swipe -200", "wait 30", "key RightArrow", "wait 30");
		Assert.Equal(55, Camera.main.transform.position.x);
		Run("key Escape");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void OnlyTheSavedAutoStays()
	{
		Race("pref Auto Auto3");
		Assert.Null(GameObject.Find("Auto1"));
		Assert.Null(GameObject.Find("Auto2"));
		Assert.NotNull(GameObject.Find("Auto3"));
	}

	[Fact]
	public void RaceLaysTheRoadAndSteersByTiltByDefault()
	{
		Run("wait 1", "load 3");
		Road road = Object.FindObjectsOfType<Road>()[0];
		// The expected road pieces sit at z 0 to 39, one apart, and the railings at z 0 to 37.
		// Fifty distinct boxes are laid.
		Assert.Equal(Enumerable.Range(0, 40).Select(z => (float)z), road.roadPaths.Select(piece => piece.position.z));
		Assert.Equal(Enumerable.Range(0, 38).Select(z => (float)z), road.railingPaths.Select(piece => piece.position.z));
		Assert.Equal(50, road.rotatingCoins.Distinct().Count(box => box != null));
		Assert.NotNull(road.shieldObj);
		Run("wait 1");
		// With no Control preference, steering becomes TILT once Start has run.
		Assert.Equal(ORIENTMODE.TILT, road.orientMode);
	}

	[Fact]
	public void SettingsPickWeatherSoundAndSteering()
	{
		// Rain and Snow are both set on, and the test expects rain to win: the rain material goes
		// on the skybox and snow stays off.
		Road road = Race("pref Rain On", "pref Snow On", "pref Sound Off", "pref Control Keys");
		Assert.Same(road.rainMaterial, Camera.main.GetComponent<Skybox>().material);
		Assert.True(road.rain.activeSelf);
		Assert.False(road.snow.activeSelf);
		Assert.True(road.GetComponent<AudioSource>().mute);
		Assert.Equal(ORIENTMODE.NULL, road.orientMode);
	}

	[Fact]
	public void AutoDrivesSpeedsUpSteersAndScores()
	{
		// The tilt lasts across all 200 frames, because Program.Run never resets acceleration.
		Road road = Race("tilt 0.5");
		Run("wait 200");
		Assert.True(road.transform.position.x > 0.5f);
		Assert.True(road.roadPaths.Max(piece => piece.position.z) > Camera.main.transform.position.z + 28);
		Assert.Matches("^Score: [1-9]", road.scoreLabel.text);
		Assert.Equal("Boxes: " + road.coins, road.coinsLabel.text);
		Run("hold UpArrow 1");
		// One frame holding UpArrow is expected to give 130. A further frame and then Space are
		// expected to give 119.
		Assert.Equal(130, road.speed);
		Run("wait 1", "key Space");
		Assert.Equal(119, road.speed);
		Run("key Escape");
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void SwipeModeMovesOneLaneAndSnaps()
	{
		Road road = Race("pref Control Swipe");
		// A 5-pixel swipe is expected to leave the lane unchanged, while a 50-pixel swipe moves
		// one lane of 0.3.
		Run("swipe 5", "wait 20");
		Assert.Equal(0, road.transform.position.x);
		Run("swipe 50", "wait 20");
		Assert.Equal(0.3f, road.transform.position.x);
		Run("key LeftArrow", "wait 20");
		Assert.Equal(0, road.transform.position.x);
		// At speed 130 a frame's step passes the 0.03 window short of the lane.
		Run("key RightArrow", "hold UpArrow 10", "wait 20");
		Assert.Equal(0.3f, road.transform.position.x);
	}

	[Fact]
	public void BoxesDrivenIntoAreCountedAndTakenOff()
	{
		Road road = Race("pref Control Keys");
		// The x of the first laid box picks the lane to drive in.
		float lane = road.rotatingCoins[0].position.x;
		SteerTo(road, lane);
		Run("wait 150");
		Assert.True(road.coins > 5);
		Assert.Equal("Boxes: " + road.coins, road.coinsLabel.text);
		// No box should be left in that lane between z 2.5 and the player.
		Assert.DoesNotContain(road.rotatingCoins, box => box.position.x == lane && box.position.z > 2.5f && box.position.z < road.transform.position.z);
	}

	[Fact]
	public void ShieldLetsTrafficThroughAndKeepsTheLanesUntilItEnds()
	{
		Road road = Race("pref Control Keys");
		// The test waits until the shield pickup lies ahead of z 0 before steering into its lane.
		WaitFor(() => road.shieldObj.position.z > 0);
		SteerTo(road, road.shieldObj.position.x);
		WaitFor(() => road.shieldTime > 0);
		Collider[] cars = Object.FindObjectsOfType<TrafficController>().Select(car => car.GetComponent<Collider>()).ToArray();
		// While the shield lasts, the cars' colliders are expected to be triggers, so Collide
		// sends OnTriggerEnter instead of OnCollisionEnter.
		Assert.All(cars, car => Assert.True(car.isTrigger));
		Assert.True(road.shieldEffect.enabled);
		// Two presses of LeftArrow from the shield's lane are expected to end at the leftmost
		// lane, x -0.3.
		Run("key LeftArrow", "key LeftArrow", "wait 1");
		Assert.Equal(-0.3f, road.transform.position.x);
		// After 250 more frames, or 5 seconds of scaled time, the shield is expected to be over.
		Run("wait 250");
		Assert.All(cars, car => Assert.False(car.isTrigger));
		Assert.False(road.shieldEffect.enabled);
	}

	[Fact]
	public void TrafficStartsAheadInTheLanesAndDrives()
	{
		Race();
		TrafficController[] cars = Object.FindObjectsOfType<TrafficController>();
		foreach (TrafficController car in cars)
		{
			Assert.Contains(car.transform.position.x, new[] { -0.3f, 0, 0.3f });
			// Every car is expected to start in one of the three lanes, 5 to 10 ahead of the
			// player's z of 2.
			Assert.InRange(car.transform.position.z - 2, 5, 10);
		}
		// This is the expected z after one frame. For example, at speed 60 a car moves 60 * 3 *
		// 0.02 / 100 = 0.036.
		float[] ahead = cars.Select(car => car.transform.position.z + car.speed * 3 * Time.deltaTime / 100).ToArray();
		Run("wait 1");
		for (int i = 0; i < cars.Length; i++)
			Assert.Equal(ahead[i], cars[i].transform.position.z, 4);
	}

	[Fact]
	public void TrafficIsMovedAroundThePlayer()
	{
		Road road = Race();
		TrafficController[] cars = Object.FindObjectsOfType<TrafficController>();
		float player = road.transform.position.z;
		// The first car is put 31 ahead of the camera and the second 16 behind it. The third is
		// put 2 behind the player, in its lane, at speed 200.
		cars[0].tr.position = new Vector3(0.3f, 0, Camera.main.transform.position.z + 31);
		cars[1].tr.position = new Vector3(0.3f, 0, Camera.main.transform.position.z - 16);
		cars[2].tr.position = new Vector3(0, 0, player - 2);
		cars[2].speed = 200;
		Run("wait 1");
		Assert.InRange(player - cars[0].tr.position.z, 5, 15);
		Assert.Equal(cars[0].oldSpeed, cars[0].speed);
		Assert.InRange(cars[1].tr.position.z - player, 17, 23);
		Assert.NotEqual(0, cars[2].tr.position.x);
		Assert.Equal(cars[2].oldSpeed, cars[2].speed);
	}

	[Fact]
	public void TrafficSpeedAndDirectionRules()
	{
		Race();
		TrafficManager manager = Object.FindObjectsOfType<TrafficManager>()[0];
		TrafficController back = manager.motors[0], front = manager.motors[1];
		// A speed of 301 is expected to be refused and 110 accepted.
		back.setSpeed(301);
		Assert.NotEqual(301, back.speed);
		back.setSpeed(110);
		// Two cars share the left lane one unit apart, and the third is level with them in the
		// right lane.
		back.tr.position = new Vector3(-0.3f, 0, 20);
		front.tr.position = new Vector3(-0.3f, 0, 21);
		manager.motors[2].tr.position = new Vector3(0.3f, 0, 20);
		Run("wait 1");
		Assert.Equal(115, front.speed);
		Assert.Equal(PSDirect.FORWARD, manager.getDirection(back.tr, front.tr));
		Assert.Equal(PSDirect.RIGHT, manager.getDirection(back.tr, manager.motors[2].tr));
		Assert.Equal(0.3f, manager.getBackXpos(0.3f));
		manager.playerObject.transform.position = new Vector3(0.3f, 0, 0);
		Assert.Equal(0, manager.getBackXpos(0));
	}

	[Fact]
	public void CrashEndsTheRaceAndSavesTheRun()
	{
		Road road = Race("pref Control Keys");
		// The car picked is the nearest one ahead of z 3.
		TrafficController car = Object.FindObjectsOfType<TrafficController>().OrderBy(c => c.tr.position.z).First(c => c.tr.position.z > 3);
		SteerTo(road, car.tr.position.x);
		WaitFor(() => road.stopGame);
		Run("wait 1");
		AudioSource audio = road.GetComponent<AudioSource>();
		Assert.Same(road.gamestopSoundClip, audio.clip);
		Assert.True(audio.isPlaying && !audio.loop);
		// Levels set the camera's local z to -1, and the crash is expected to bring it to -0.5.
		Assert.Equal(-0.5f, Camera.main.transform.localPosition.z);
		Run("wait 100");
		// A z component above 0.45 means a roll of more than about 53.5 degrees, since 2 *
		// asin(0.45) is about 53.5.
		Assert.True(road.transform.rotation.z > 0.45f);
		Assert.Equal(0, road.speed);
		Assert.Equal(3, Application.loadedLevel);
		Run("wait 20");
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal(road.score, PlayerPrefs.GetInt("Last Score"));
		Assert.Equal(road.score, PlayerPrefs.GetInt("High Score"));
		Assert.Equal(road.coins, PlayerPrefs.GetInt("High Coin"));
	}

	[Fact]
	public void WorseRunKeepsTheHighScoreAndMaxScoreStopsTheRace()
	{
		// The saved High Score is 500 and High Coin is 7. GameOver is called directly once the low
		// maxScore has stopped the race.
		Road road = Race("pref High Score 500", "pref High Coin 7");
		road.maxScore = 10;
		Run("wait 170");
		Assert.True(road.stopGame);
		road.GameOver();
		Assert.Equal(500, PlayerPrefs.GetInt("High Score"));
		Assert.Equal(road.score, PlayerPrefs.GetInt("Last Score"));
		Assert.Equal(7 + road.coins, PlayerPrefs.GetInt("High Coin"));
	}

	[Fact]
	public void PauseFreezesTheRace()
	{
		Road road = Race();
		// After 160 frames, the click presses the only button in level 3, the pause. With
		// timeScale 0, deltaTime is 0 and FixedUpdate is skipped.
		Run("wait 160", "click");
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		float z = road.transform.position.z;
		int score = road.score;
		Run("wait 50");
		Assert.Equal(z, road.transform.position.z);
		Assert.Equal(score, road.score);
		// A second click is expected to resume time, sound and movement.
		Run("click", "wait 1");
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(road.transform.position.z > z);
	}
}
