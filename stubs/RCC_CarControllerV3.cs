// Stand-in for RCC_CarControllerV3, a bought car-physics asset that can't be had here: it does not
// drive (the host moves the car's Rigidbody); it works out the car's speed in km/h each frame.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour {

	public float maxspeed = 180;
	public bool canControl;
	public float speed;

	void Update () {
		speed = GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
	}
}
