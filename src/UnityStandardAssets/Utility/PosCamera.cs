/*
 * Turns this object each frame toward the object tagged Player, keeping only the yaw so it never
 * tilts.
 */
using UnityEngine;
namespace UnityStandardAssets.Utility
{
public class PosCamera : MonoBehaviour {
	public Transform target;
	public Vector3 offset = new Vector3(0,7.5f,0);
	// Use this for initialization
	void Start ()
	{
		target = GameObject.FindWithTag("Player").transform;

	}
	void LateUpdate()
	{
		transform.LookAt(target);
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);

	}
}
}
