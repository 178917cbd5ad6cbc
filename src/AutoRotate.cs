/*
 * Spins its object around the Y axis by RotateSpeed degrees per second, every frame.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour {

	public enum direction {Left, Right};
	public direction Left;
	public float RotateSpeed;

    void Start () {
	
	}
	
	void Update () {
		transform.Rotate (new Vector3(0,RotateSpeed*Time.deltaTime,0));

	}
}
