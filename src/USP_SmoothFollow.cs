using UnityEngine;
using System.Collections;

public class USP_SmoothFollow : MonoBehaviour
{

    [SerializeField]
    public Transform target;
    [SerializeField]
    public float rotationDamping;
	[SerializeField]
    public float heightDamping;

	[SerializeField]
    public float distance = 10.0f;
	[SerializeField]
    public float height = 5.0f;

    // Use this for initialization
    IEnumerator Start()
    {
        // CurrentPlayer is spawned in RaceManager.Start, which may run after this one, so the
        // target is taken after the yield, once every Start of the frame has run.
        yield return null;
        target = RaceManager.instance.CurrentPlayer.transform;
      
    }
    // Update is called once per frame
    void LateUpdate()
	{

		// Early out if we don't have a target
		if (!target)
			return;

		// Calculate the current rotation angles
		var wantedRotationAngle = target.eulerAngles.y;
		// Damping values are rates per second: a rotationDamping of 3 at 60 fps closes 5% of the
		// gap each frame.
		var wantedHeight = target.position.y + height;
		
		var currentRotationAngle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Only the target's yaw is followed, so its pitch and roll never tilt the camera. The
		// height is applied separately below.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}
}
