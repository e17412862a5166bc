/*
 * Vehicle selection screen: the camera slides along x one unit per frame toward newPos. Swipes and
 * arrow keys move newPos in 30-unit steps between -5, 25 and 55, while curAuto tracks the matching
 * index. Each frame the select button is enabled only when the saved High Coin total covers
 * selectCoin[curAuto]. OnClickSelect stores the vehicle shown and loads the game scene.
 */
using UnityEngine;

[System.Serializable]
public class SelectAuto : MonoBehaviour
{
	private RaycastHit hit;

	private int joystickId;
	private Touch previousTouch;
	private bool endedTouch;
	private float velocity;
	private float time;
	private float acceleration;
	private bool loadGame;

	private float newPos = -5;
	public int maxCoin;
	public int[] selectCoin = new int[3];
	public int curAuto;
	public UILabel chooseText;
	public UILabel coinText;
	public UILabel coinsRequired;
	public UIButton selectButton;

	public void Awake()
	{
		Resources.UnloadUnusedAssets();
	}

	public void Start()
	{
		maxCoin = PlayerPrefs.GetInt("High Coin", 0);
		coinText.text = "Total Boxes: " + maxCoin;
	}

	public void Update()
	{

		if (maxCoin < selectCoin[curAuto])
		{
			coinsRequired.text = selectCoin[curAuto] + " Boxes required to unlock";
			selectButton.isEnabled = false;
		}
		else
		{
			coinsRequired.text = " ";
			selectButton.isEnabled = true;
		}

		if (Input.GetKeyUp(KeyCode.Escape))
			Application.LoadLevel(1);
		// Starting at whole numbers and stepping by 1, the camera lands exactly on newPos, for
		// example in 30 frames from -5 to 25. The equality checks in Swipe, SwipebyArrow and
		// OnClickSelect rely on this.
		if (Camera.main.transform.position.x < newPos)
		{
			Vector3 cameraPos = Camera.main.transform.position;
			cameraPos.x = Camera.main.transform.position.x + 1;
			Camera.main.transform.position = cameraPos;
		}
		if (Camera.main.transform.position.x > newPos)
		{
			Vector3 cameraPos = Camera.main.transform.position;
			cameraPos.x = Camera.main.transform.position.x - 1;
			Camera.main.transform.position = cameraPos;
		}

		foreach (Touch touch in Input.touches)
		{
			//For Auto Swipe
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{

				// After a lift, the first moving frame compares the touch with itself, so it
				// produces no swipe.
				if (endedTouch)
					previousTouch = touch;


				Swipe(touch);
				previousTouch = touch;
				endedTouch = false;
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				endedTouch = true;
				velocity = 0;
				time = 0;
			}
		}
		if (Input.touchCount == 0)
		{
			if (Input.GetKeyUp(KeyCode.RightArrow))
				SwipebyArrow(false);
			else if (Input.GetKeyUp(KeyCode.LeftArrow))
				SwipebyArrow(true);
		}
	}

	public void Swipe(Touch touch)
	{
		// A finger moving right steps back toward -5 and one moving left steps toward 55. A new
		// step is taken only once the camera has reached newPos, and at either end curAuto is
		// pinned instead.
		float deltaX = touch.position.x - previousTouch.position.x;
		if (deltaX > 0)
		{
			if (newPos <= -5)
				curAuto = 0;
			else if (newPos == Camera.main.transform.position.x)
			{
				newPos = newPos - 30;
				curAuto--;
			}
		}
		else if (deltaX < 0)
		{
			if (newPos >= 55)
				curAuto = 2;
			else if (newPos == Camera.main.transform.position.x)
			{
				newPos = newPos + 30;
				curAuto++;
			}
		}
	}

	/// <summary>
	/// Same stepping as Swipe; left means a step toward -5.
	/// </summary>
	public void SwipebyArrow(bool left)
	{
		if (left)
		{
			if (newPos <= -5)
				curAuto = 0;
			else if (newPos == Camera.main.transform.position.x)
			{
				newPos = newPos - 30;
				curAuto--;
			}
		}
		else
		{
			if (newPos >= 55)
				curAuto = 2;
			else if (newPos == Camera.main.transform.position.x)
			{
				newPos = newPos + 30;
				curAuto++;
			}
		}
	}
	public void OnClickSelect()
	{

		// Read from the camera's position, so a press mid-slide stores Auto1.
		if (Camera.main.transform.position.x == 55)
			PlayerPrefs.SetString("Auto", "Auto3");
		else if (Camera.main.transform.position.x == 25)
			PlayerPrefs.SetString("Auto", "Auto2");
		else
			PlayerPrefs.SetString("Auto", "Auto1");
		loadGame = true;
		Application.LoadLevel(3);
	}
}
