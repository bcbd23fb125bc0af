using UnityEngine;

public class ControllerDisplay : MonoBehaviour {
    public GameObject playerObject;
    private PlayerControlDriver player;

	// Use this for initialization
	void Start () {
        // player stays null if playerObject lacks PlayerControlDriver, so the text never updates.
        player = playerObject.GetComponent<PlayerControlDriver>();
	}
	
	// Update is called once per frame
	void Update () {
        if (player != null) {
            this.GetComponent<TextMesh>().text = player.LastInput;
        }
	}
}
