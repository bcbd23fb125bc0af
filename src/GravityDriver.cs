/*
 * Each physics step pulls the attached rigidbody toward a target object, or, when noAcceleration
 * is set, turns its velocity perpendicular to the target direction while keeping its speed.
 */
using UnityEngine;

public class GravityDriver : MonoBehaviour {

    public GameObject gravityTarget;
    public float acceleration;
    public bool  noAcceleration;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate() {
		if( gravityTarget != null ) {
            if (! noAcceleration)
            {
                Vector3 direction = (gravityTarget.transform.position - transform.position).normalized;
                this.rigidbody.AddForce(direction * acceleration, ForceMode.Acceleration);
            }
            else {
                Vector3 d = (transform.position - gravityTarget.transform.position).normalized;
                Vector3 v = rigidbody.velocity.normalized;
                // Removes the radial part of the velocity; moving straight away from the target
                // leaves a zero vector, so the speed becomes zero.
                Vector3 w = (v - d * Vector3.Dot(v, d)).normalized;
                rigidbody.velocity = w * rigidbody.velocity.magnitude;
            }
		}
	}
}
