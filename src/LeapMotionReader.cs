/*
 * Each physics step, poses a display plane from the palms reported by a child hand controller and,
 * when enableControll is set, turns the plane's tilt and offset into speeds on the Player object's
 * driver. Start must find both components before FixedUpdate runs.
 */
using UnityEngine;

public class LeapMotionReader : MonoBehaviour {
    public GameObject displayPlane;
    public bool enableControll;

    LeapUnityHandController hands;
    PlayerControlDriver player;

	// Use this for initialization
	void Start () {
        hands = this.GetComponentInChildren<LeapUnityHandController>();
        Debug.Log(hands);
        player = GameObject.Find("Player").GetComponent<PlayerControlDriver>();
        Debug.Log(player);
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    void FixedUpdate()
    {
        GameObject rightHand = hands.getPalm(0);
        GameObject leftHand = hands.getPalm(1);

        // A palm with fewer than one counted finger is treated as untracked.
        if (hands.fingersCount(0) < 1) {
            rightHand = null;
        }

        if (hands.fingersCount(1) < 1) {
            leftHand = null;
        }

        if (rightHand == null && leftHand == null)
        {
            displayPlane.transform.localRotation = Quaternion.identity;
            displayPlane.transform.localPosition = Vector3.zero;
            return;
        }

        // With one hand tracked, it stands in for both, so the averages below use that hand alone.
        if (rightHand == null)
        {
            rightHand = leftHand;
        }

        if (leftHand == null)
        {
            leftHand = rightHand;
        }

        Vector3 direction = (rightHand.transform.forward + leftHand.transform.forward) / 2;
        Vector3 down = -(rightHand.transform.up + leftHand.transform.up) / 2;
        displayPlane.transform.rotation = Quaternion.LookRotation(direction, down);

        Vector3 middle = (rightHand.transform.localPosition + leftHand.transform.localPosition) / 2;
        displayPlane.transform.localPosition = middle;

        if (this.enableControll)
        {
            Vector3 ang = displayPlane.transform.localRotation.eulerAngles;
            // Euler angles arrive as 0 to 360; folding makes 350 become -10, so small tilts give
            // small signed speeds.
            if (ang.x > 180) ang.x -= 360;
            if (ang.y > 180) ang.y -= 360;
            if (ang.z > 180) ang.z -= 360;

            player.RollSpeed = ang.z * 3;
            // The 30 offset makes a pitch of -30 degrees give zero pitch speed.
            player.PitchSpeed = (ang.x + 30) * 3;
            player.YawSpeed = ang.y * 3;

            player.ForwardSpeed = middle.z * 20;
            player.RightSpeed = middle.x * 20;
        }
    }
}
