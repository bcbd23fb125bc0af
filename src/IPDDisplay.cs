/*
 * Each physics step reads the interpupillary distance from the scene's OVRCameraController and
 * writes it, to three decimals, into this object's TextMesh.
 */
using UnityEngine;

public class IPDDisplay : MonoBehaviour {

    private OVRCameraController occ;
	// Use this for initialization
	void Start () {
        occ = GameObject.Find("OVRCameraController").GetComponent<OVRCameraController>();
	}
	
	void FixedUpdate () {
        float ipd = 0.0f;
        occ.GetIPD(ref ipd);
        this.GetComponent<TextMesh>().text = string.Format("IPD:{0:F3}km", ipd);
	}
}
