/*
 * Holds one traffic car's speed and transform. Start places it in a random lane 5 to 9 units ahead
 * and records oldSpeed; TrafficManager does all the movement.
 */
using UnityEngine;

[System.Serializable]
public class TrafficController : MonoBehaviour
{
	public int speed;

	public Vector3 trafficPosition;
	public GameObject playerObject;
	public Transform tr;
	public Rigidbody body;

	public int oldSpeed;

	public void Start()
	{

		float trafficPs = Random.Range(-1, 2) * 3;
		float trafficDist = Random.Range(5, 10);
		this.gameObject.transform.localPosition = new Vector3(trafficPs / 10, 0, trafficDist);
		if (tr == null)
			tr = transform;

		if (body == null)
			body = GetComponent<Rigidbody>();

		oldSpeed = speed;
	}

	public void OnCollisionEnter(Collision collisionInfo)
	{

		Road road = collisionInfo.gameObject.GetComponent<Road>();
		try
		{
			road.stopGame = true;
		}
		catch (System.Exception)
		{
		}
		Debug.Log("colwith: " + gameObject.name);
	}

	public void controlSpeed(int spd)
	{
		speed += spd;
	}
	public void setSpeed(int spd)
	{
		// Requests above 300 are ignored, leaving the current speed.
		if (spd > 300) return;
		speed = spd;
	}
}
