/*
 * Flies a rigidbody around a gravity target, driven by input axes plus values set through the
 * public speed properties. Update latches button presses and scales the camera controller's IPD
 * while R or F is held. FixedUpdate uses the latched presses, pushes and turns the body, and bends
 * its velocity toward a constant-distance path around the target. It also spawns projectiles,
 * toggles a display object and halves the external values. LateUpdate lifts the object back out to
 * surfaceHeight if it is too close to the target.
 */
using System;
using UnityEngine;

// PlayerControlDriverは、入力を受け取ってオブジェクトの操作を可能にします。
// 入力軸に加えて、プロパティから渡された値も操作量として加算します。
public class PlayerControlDriver : MonoBehaviour {
	// 重力計算の対象
	public GameObject gravityTarget;
	// 弾丸のプレハブ
	public GameObject fireItem;
	// 地表面
	public float surfaceHeight = 0.0f;
	// 操作入力を代入するフィールド
	private float fwdSpeed;
	private float rightSpeed;
	private float upSpeed;
	private float yawSpeed;
	private float rollSpeed;
	private float pitchSpeed;
	private string lastInput;
	private OVRCameraController occ;
	private GameObject display;
	private bool firePressed;
	private bool displayPressed;
	
	public float linerAcceleration = 9.8f;
	
	public float rotationAcceleration = 90.0f;

	// Use this for initialization
	private void Start () {
		occ = GameObject.Find("OVRCameraController").GetComponent<OVRCameraController>();
		display = GameObject.Find("Plane");
	}

	/// <summary>
	/// GetButtonDown is true only in the frame of the press, and that frame may pass with no
	/// physics step, so the flags stay set until FixedUpdate clears them.
	/// </summary>
	private void Update() {
		// Presses are kept for the next physics step.
		firePressed |= Input.GetButtonDown("Fire1");
		displayPressed |= Input.GetButtonDown("Display");
		// Rで視差広がる、Fで狭まる
		var ipd = 0.0f;
		if (Input.GetKey(KeyCode.R)) {
			occ.GetIPD(ref ipd);
			// Each frame with R held grows the IPD by one fifteenth, so the rate follows frame
			// rate; holding both keys cancels out, since 16/15 times 15/16 is 1.
			ipd *= 16.0f/15.0f;
			occ.SetIPD(ipd);
		}
		if (Input.GetKey(KeyCode.F)) {
			occ.GetIPD(ref ipd);
			ipd *= 15.0f/16.0f;
			occ.SetIPD(ipd);
		}
	}

	// 外部から操作入力を渡すためのプロパティ
	public float ForwardSpeed {
		get { return fwdSpeed; }
		set { fwdSpeed = value; }
	}

	public float RightSpeed {
		get { return rightSpeed; }
		set { rightSpeed = value; }
	}

	public float RollSpeed {
		get { return rollSpeed; }
		set { rollSpeed = value; }
	}
	

	public float PitchSpeed {
		get { return pitchSpeed; }
		set { pitchSpeed = value; }
	}

	public float YawSpeed {
		get { return yawSpeed; }
		set { yawSpeed = value; }
	}
	
	public string LastInput { get { return lastInput; } }

	// FixedUpdate is called once per physics cycle
	private void FixedUpdate () {
		lastInput = string.Empty;
		
		// 前方、右、上方向のスラスター操作を受けて加速します。
		// 操作に対して直線的に飛行が安定しない感じを出すため
		// 実際の速度と入力から求められる加速方向の角度を測り、その半角の正弦値の4倍を1.0に足した倍率をかけて加速量とします。
		var fAcc = fwdSpeed + Input.GetAxis("Vertical") * 30.0f;
		var rAcc = rightSpeed + Input.GetAxis("Horizontal") * 30.0f;
		var uAcc = upSpeed + Input.GetAxis("Up") * 30.0f;
		var acc = this.transform.forward * fAcc
			+ this.transform.right * rAcc
			+ this.transform.up * uAcc;
		var angle = Vector3.Angle(rigidbody.velocity, acc);
		// Vector3.Angle gives 0 to 180 degrees, turned here into the half angle in radians: thrust
		// along the velocity keeps factor 1, at 90 degrees the factor is about 3.83, and straight
		// against the velocity it is 5.
		acc *= 1.0f + Mathf.Sin(angle / 180.0f * (float)Math.PI / 2.0f) * 4.0f;
		this.rigidbody.velocity += acc * Time.deltaTime;
		lastInput += string.Format("F{0:F2},R{1:F2},U{2:F2}", fAcc, rAcc, uAcc);

		// ブレーキ操作を受けて、速度を落とします。
		if (Input.GetAxis("Brake") > 0.0f) {
			// With the brake held, each physics step keeps 80 percent of the speed, so five steps
			// leave about a third.
			rigidbody.velocity *= 0.8f;
		}

		// 重力源からの距離を保つ軌道に沿うよう速度を補正します。
		if (rigidbody.velocity.magnitude > 0.1f) {
			var r = this.transform.position - gravityTarget.transform.position;
			var v = rigidbody.velocity * Time.deltaTime;
			var dr = r.magnitude;
			var dv = v.magnitude;
			var dr2 = r.sqrMagnitude;
			var dv2 = v.sqrMagnitude;
			// In a frame with z along r and y along the step, this is a chord of length dv that
			// ends at distance dr from the target, e.g. dr 10 and dv 2 give y about 1.99 and z
			// -0.2; it needs dv below 2dr.
			var posNew = new Vector3(0.0f, dv * Mathf.Sqrt(4 * dr2 - dv2) / (2.0f * dr), (2 * dr2 - dv2) / (2.0f * dr) - dr);
			var rot = Quaternion.LookRotation(r, v);
			posNew = rot * posNew;
			var velNew = posNew / Time.deltaTime;
			// Blending halfway applies only part of the orbit correction in each step.
			rigidbody.velocity = Vector3.Slerp(rigidbody.velocity, velNew, 0.5f);
		}

		// ヨー、ロール、ピッチ操作を受けて回頭します。
		var yAcc = yawSpeed + Input.GetAxis("Yaw") * 90.0f;
		var rollAcc = rollSpeed + Input.GetAxis("Roll") * 90.0f;
		var pAcc = pitchSpeed + Input.GetAxis("Pitch") * 90.0f;
		var yAxis = Quaternion.AngleAxis(yAcc * Time.deltaTime, this.transform.up);
		this.transform.rotation = yAxis * this.transform.rotation;
		// Each rotation uses the axes left by the one before, so roll turns about the yawed
		// forward and pitch about the yawed and rolled right.
		var rAxis = Quaternion.AngleAxis(rollAcc * Time.deltaTime, this.transform.forward);
		this.transform.rotation = rAxis * this.transform.rotation;
		var pAxis = Quaternion.AngleAxis(pAcc * Time.deltaTime, this.transform.right);
		this.transform.rotation = pAxis * this.transform.rotation;
		lastInput += string.Format(",y{0:F2},r{1:F2},p{2:F2}", yAcc, rollAcc, pAcc);
		
		// 射撃を受けて、前方に弾丸を発射します。
		if (firePressed) {
			firePressed = false;
			var shootPoint = GameObject.Find("CameraRight");
			var fireInstance = Instantiate(
				fireItem,
				this.transform.position + shootPoint.transform.forward * 300.0f,
				shootPoint.transform.rotation) as GameObject;
			fireInstance.rigidbody.velocity += this.rigidbody.velocity * 2.0f;
			fireInstance.GetComponent<GravityDriver>().gravityTarget = gravityTarget;
		}

		// Display入力を受けて、ディスプレイ表示を切り替えます。
		if (displayPressed) {
			displayPressed = false;
			display.SetActive(!display.activeSelf);
		}

		// 外部から渡された操作入力はここで減衰させます。
		fwdSpeed /= 2.0f;
		rightSpeed /= 2.0f;
		upSpeed /= 2.0f;
		yawSpeed /= 2.0f;
		rollSpeed /= 2.0f;
		pitchSpeed /= 2.0f;
	}
	
	// LateUpdate is called once per rendering cycle
	void LateUpdate() {
		// 高度を確認して地表面より低かった場合座標を補正します。
		Vector3 v = this.transform.position - gravityTarget.transform.position;
		if (v.magnitude < surfaceHeight) {
			Vector3 vh = v.normalized;
			// d is the distance minus surfaceHeight, negative here, so at distance 95 with
			// surfaceHeight 100 the object moves 5 outward; the velocity is left unchanged.
			float d = Vector3.Dot(vh, v - vh * surfaceHeight);
			this.transform.position -= vh * d;
		}
	}
}
