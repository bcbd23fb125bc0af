// Stand-in for the Leap Motion hand controller (a device, not here): two palm objects, its children
// (0 the right hand, 1 the left), and the fingers seen on each; the start sets what the device sees.
using UnityEngine;

public class LeapUnityHandController : MonoBehaviour {
    public GameObject[] palms = new GameObject[2];
    public int[] fingers = new int[2];

    public GameObject getPalm(int hand) {
        return palms[hand];
    }

    public int fingersCount(int hand) {
        return fingers[hand];
    }
}

// The Leap library's namespace, which RotationDriver names.
namespace Leap { }
