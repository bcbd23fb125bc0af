using UnityEngine;
using Leap;

public class RotationDriver : MonoBehaviour {
	public float angularVelocity;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate() {
		// Turns angularVelocity degrees per second about the local up axis.
		var rot = Quaternion.AngleAxis(angularVelocity * Time.deltaTime, Vector3.up);
		transform.localRotation = transform.localRotation * rot;
	}
	
}
