using UnityEngine;

public class DistanceDisplay : MonoBehaviour {
    public GameObject targetA;
    public GameObject targetB;
    public float bias;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (targetA != null && targetB != null) {
            // bias is added after measuring: a gap of 2.5 with bias 0.5 shows Distance:3.000km.
            this.GetComponent<TextMesh>().text = string.Format("Distance:{0:F3}km", (targetB.transform.position - targetA.transform.position).magnitude +bias);
        }

	}
}
