// Stand-in for the Oculus Rift camera rig's controller (a device, not here): it keeps the IPD that the rig
// renders with, and nothing else.
using UnityEngine;

public class OVRCameraController : MonoBehaviour {
    private float ipd = 0.064f;

    public void GetIPD(ref float ipd) {
        ipd = this.ipd;
    }

    public void SetIPD(float ipd) {
        this.ipd = ipd;
    }
}
