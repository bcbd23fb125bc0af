/*
 * Launches the rigidbody at start with a set speed toward another object, can destroy that object
 * afterwards, and draws a red gizmo line to it in the editor.
 */
using UnityEngine;

public class InitialVelocityDriver : MonoBehaviour {

    public GameObject toward;
    public float magnitude;
    public bool removeTowardObject;

    void OnDrawGizmos() {
		if( toward != null ) {
            Gizmos.color = Color.red;
			Gizmos.DrawLine( transform.position, toward.transform.position);
		}
	}


	// Use this for initialization
	void Start () {
		Vector3 unitVector = (toward.transform.position - transform.position).normalized;
		rigidbody.velocity = unitVector * magnitude;
		if( removeTowardObject ) {
			Destroy( toward );
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
