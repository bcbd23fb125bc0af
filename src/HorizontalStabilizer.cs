/*
 * Measures how far the rigidbody orbits a target: each physics step compares its current offset
 * from the target with the offset at the last recorded position, and once the turn exceeds a
 * threshold it stores that rotation and the elapsed time, logs them, and starts a new interval.
 */
using UnityEngine;

public class HorizontalStabilizer : MonoBehaviour {
    public GameObject gravityTarget;
    private Vector3 lastPosition;
    private float lastPositionTime;
    private float counter;
    private Quaternion unitRotation;
    private float unitTime;
	
	void Start () {
        lastPosition = transform.position;
        lastPositionTime = Time.time;
        unitTime = 0f;
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void FixedUpdate () {
		if ( gravityTarget == null) {
			return;
		}
		Vector3 lastOffset = lastPosition - gravityTarget.transform.position;
		Vector3 offset = rigidbody.position - gravityTarget.transform.position;
		Quaternion rot = Quaternion.FromToRotation(lastOffset, offset);
		float ang;
		Vector3 axis;
		rot.ToAngleAxis(out ang, out axis );

		// ToAngleAxis gives degrees; below 5 the reference position and time stay fixed, so small
		// turns add up until the threshold is crossed.
		if( ang > 5.0f ) {
			unitRotation = rot;
			unitTime = Time.time - lastPositionTime;
			Debug.Log("HorizontalStabilizer:" + lastOffset + offset + rot + "deg" + ang + "time" + unitTime);
			lastPosition = rigidbody.position;
			lastPositionTime = Time.time;
		}
	}
}
