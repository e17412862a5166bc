/*
 * Moves every traffic car each frame by its own speed and keeps the cars near the player. Cars
 * over 30 units ahead of the camera respawn 5 to 14 behind the player, and cars over 15 behind the
 * camera respawn 17 to 22 ahead, each in lane -0.3, 0 or 0.3. A car behind the player is moved off
 * the player's lane and slowed. A car closing on one ahead in its lane speeds that car up.
 */
using UnityEngine;

[System.Serializable]
public class TrafficManager : MonoBehaviour
{
	public TrafficController[] motors;
	public GameObject playerObject;
	public Road playerInfo;

	private int i;
	public float overDist = 10;
	public float downDist = 2;
	private int speed;
	private float dist;
	private Vector3 dir;

	private PSDirect psDir = PSDirect.NULL;

	private TrafficController tempMotor;
	private TrafficController nearMotor;

	private Vector3 distToPlayer;
	private float trafficPs;
	private float trafficDist;

	public void Start()
	{

		// With no cars assigned, every TrafficController in the scene is collected.
		if (motors.Length == 0)
			motors = FindObjectsOfType<TrafficController>();

		for (i = 0; i < motors.Length; i++)
			motors[i].transform.parent = this.transform;

		if (playerObject == null)
		{
			playerObject = GameObject.FindGameObjectWithTag("Player");
			playerInfo = playerObject.GetComponent<Road>();
		}
	}

	public void Update()
	{

		if (motors.Length == 0)
			return;

		// With orient mode NULL, the arrow keys shift the player by one 0.3 lane width.
		if (playerInfo.orientMode == ORIENTMODE.NULL)
		{
			if (Input.GetKeyUp(KeyCode.RightArrow))
				playerObject.transform.Translate(new Vector3(0.3f, 0, 0));
			else if (Input.GetKeyUp(KeyCode.LeftArrow))
				playerObject.transform.Translate(new Vector3(-0.3f, 0, 0));
		}

		for (i = 0; i < motors.Length; i++)
		{
			tempMotor = motors[i];
			speed = tempMotor.speed;
			// Uses the same formula as Road, so a car at the player's speed keeps pace.
			tempMotor.tr.Translate(new Vector3(0, 0, 3) * speed * Time.deltaTime / 100);

			//check if motor is behind player
			distToPlayer = tempMotor.tr.position - playerObject.transform.position;
			if (distToPlayer.z < 0)
			{
				float xPos = getBackXpos(tempMotor.tr.position.x);
				Vector3 motorPos = tempMotor.tr.position;
				motorPos.x = xPos;
				tempMotor.tr.position = motorPos;
				if (tempMotor.speed > playerInfo.speed)
				{
					// Capped at the smaller of oldSpeed and the player's speed; continue skips the
					// respawn and following checks for this frame.
					tempMotor.setSpeed((int)Mathf.Min(tempMotor.oldSpeed, playerInfo.speed));
					continue;
				}
			}



			if (tempMotor.tr.position.z - Camera.main.transform.position.z > 30)
			{
				trafficPs = Random.Range(-1, 2) * 3;
				trafficDist = -Random.Range(5, 15);
				tempMotor.tr.position = new Vector3(trafficPs / 10, 0, playerObject.transform.position.z + trafficDist);
				tempMotor.setSpeed(tempMotor.oldSpeed);
			}
			else if (tempMotor.tr.position.z - Camera.main.transform.position.z < -15)
			{
				trafficPs = Random.Range(-1, 2) * 3;
				trafficDist = Random.Range(17, 23);
				tempMotor.tr.position = new Vector3(trafficPs / 10, 0, playerObject.transform.position.z + trafficDist);
				// Example: player speed 200 and a random 5 give 195, which is used if above
				// oldSpeed; setSpeed drops any value over 300.
				tempMotor.setSpeed((int)Mathf.Max(playerInfo.speed - Random.Range(0, 20), tempMotor.oldSpeed));
			}
			else
			{
				nearMotor = getNearMotor(tempMotor);

				// When no other car shares its exact x, getNearMotor returns the car itself. That
				// gives distance 0, direction FORWARD and equal speeds, so nothing changes.
				if (getDist(tempMotor, nearMotor) < downDist)
				{
					psDir = getDirection(tempMotor.tr, nearMotor.tr);
					if (psDir == PSDirect.FORWARD)
					{
						Debug.DrawLine(tempMotor.tr.position, nearMotor.tr.position, Color.yellow);
						// A slower car ahead is pushed to 5 above the follower's speed.
						if (nearMotor.speed - tempMotor.speed < 0)
							nearMotor.setSpeed(tempMotor.speed + 5);
					}

				}
			}
		}

	}

	public float getDist(TrafficController from, TrafficController to)
	{
		return (from.tr.position - to.tr.position).magnitude;
	}


	/// <summary>
	/// Distance to the closest other car, or Infinity when there is none.
	/// </summary>
	public float getMinDist(TrafficController mot)
	{
		float min_dist = Mathf.Infinity;
		float _dist = 0;

		for (int i = 0; i < motors.Length; i++)
		{
			if (motors[i] == mot)
				continue;

			_dist = (motors[i].tr.position - mot.tr.position).magnitude;
			if (_dist < min_dist)
				min_dist = _dist;

		}
		return min_dist;
	}

	public TrafficController getNearMotor(TrafficController mot)
	{
		float min_dist = Mathf.Infinity;
		float _dist = 0;
		int index = System.Array.IndexOf(motors, mot);

		for (int i = 0; i < motors.Length; i++)
		{
			if (motors[i] == mot)
				continue;

			// Only a car with an exactly equal x counts as in lane; with none found, mot itself
			// is returned.
			if (motors[i].tr.position.x != mot.tr.position.x)
				continue;
			_dist = (motors[i].tr.position - mot.tr.position).magnitude;
			if (_dist < min_dist)
			{
				min_dist = _dist;
				index = i;
			}

		}
		return motors[index];
	}
	public PSDirect getDirection(Transform meTr, Transform otherTr)
	{
		Vector3 diff = meTr.position - otherTr.position;
		// The larger axis decides. A positive x difference means the other car is at a smaller x,
		// giving LEFT. Ties fall to the z test, where equal z gives FORWARD.
		return Mathf.Abs(diff.x) > Mathf.Abs(diff.z) ? (diff.x > 0 ? PSDirect.LEFT : PSDirect.RIGHT) : (diff.z > 0 ? PSDirect.BACK : PSDirect.FORWARD);
	}

	/// <summary>
	/// Gives the same result as getDirection, using per-axis absolute differences.
	/// </summary>
	public PSDirect getEachDirection(Transform meTr, Transform otherTr)
	{
		float xd = Mathf.Abs(meTr.position.x - otherTr.position.x);
		float zd = Mathf.Abs(meTr.position.z - otherTr.position.z);
		return xd > zd ? (meTr.position.x > otherTr.position.x ? PSDirect.LEFT : PSDirect.RIGHT)
						: meTr.position.z > otherTr.position.z ? PSDirect.BACK : PSDirect.FORWARD;
	}

	public float getBackXpos(float xPos)
	{
		// Examples: a car at 0.3 with the player at 0.1 moves to -0.3, and a car at -0.3 with the
		// player at -0.1 moves to 0.3. A car at 0 goes to either outer lane. A player beyond 0.3
		// or -0.3 sends the car to one of the two lanes on the other side.
		float playerXpos = playerObject.transform.position.x;
		// Cars 0.3 or more away from the player in x keep their lane; otherwise they go to a
		// lane the player is not heading for, chosen by the player's x range.
		return Mathf.Abs(xPos - playerXpos) >= 0.3f ? xPos : (xPos != 0 ? (playerXpos > -0.3f ? (playerXpos < 0.3f ? (playerXpos <= -0.3f || playerXpos >= 0 ? (playerXpos <= 0 || playerXpos >= 0.3f ? xPos : -0.3f) : 0.3f) : randomOfTwo(-0.3f, 0f)) : randomOfTwo(0f, 0.3f)) : randomOfTwo(-0.3f, 0.3f));
	}


	public float randomOfTwo(float num1, float num2)
	{
		// Each value is picked with about even chance.
		return Random.value > 0.5f ? num1 : num2;
	}
}
