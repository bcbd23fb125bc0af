/*
 * Each physics step takes the target's velocity, from its rigidbody or from its position change.
 * It turns the change in velocity into an acceleration magnitude and averages the last
 * accMovingAveragePeriod samples in a ring buffer. Both values are written to this object's
 * TextMesh.
 */
using UnityEngine;


// VelocityDisplayは対象の速度と、移動平均で求めた加速度をテキスト表示するドライバです。
public class VelocityDisplay : MonoBehaviour {
	public GameObject target;
	public bool measureByMotion = false;
	public int accMovingAveragePeriod = 1;
	private Vector3 lastPosition;
	private Vector3 velocity;
	private Vector3 lastVelocity;
	private float[] accHistory;
	private int accCounter;
	
	// Use this for initialization
	void Start () {
		accHistory = new float[accMovingAveragePeriod];
		accCounter = 0;
	}
	
	void FixedUpdate () {
		// 速度
		if (measureByMotion) {
			velocity = (target.transform.position - lastPosition) / Time.deltaTime;
			lastPosition = target.transform.position;
		} else {
			velocity = target.rigidbody.velocity;
		}
		
		// 加速度
		accHistory[accCounter++] = (velocity - lastVelocity).magnitude / Time.deltaTime;
		lastVelocity = velocity;
		if (accCounter >= accMovingAveragePeriod) {
			accCounter = 0;
		}
		var a = 0.0f;
		for (int i=0; i<accMovingAveragePeriod; ++i) {
			a += accHistory[i];
		}
		// Slots not yet written count as zero, so a period of 4 after one sample of 8 shows 2.
		a /= accMovingAveragePeriod;
		GetComponent<TextMesh>().text = string.Format("SPD:{0:F3}{1}km/s ACC:{2:F3}km/s2", velocity.magnitude, velocity.ToString(), a);
	}

	private Vector3 Velocity {
		get { return velocity; }
	}
}
