using UnityEngine;
using UnityEngine.Networking;

public class Controller : NetworkBehaviour {

	/// <summary>
	/// Team material index, written on the server and copied to clients, so every copy of this
	/// player picks the same entry of teams. A copy that started before the value arrived takes it
	/// in OnMatChanged.
	/// </summary>
	[SyncVar(hook = "OnMatChanged")] int mat;
	public Material[] teams;
	public GameObject cam_place;
	public float speed;
	bool colorSync;

	// Use this for initialization
	void Start () {
		// Only the server decides the team, reading the tag given when the player was spawned.
		if (isServer) {
			if (this.gameObject.tag == "RedTeam") {
				mat = 0;
			} else {
				mat = 1;
			}
		}
		// Only the owning client's camera follows this player.
		if (isLocalPlayer) {
			Camera.main.transform.parent = cam_place.transform;
			Camera.main.transform.position = cam_place.transform.position;
		}

		// Runs on every instance; teams needs at least two entries.
		gameObject.GetComponent<MeshRenderer>().material = teams [mat];

	}

	void OnMatChanged (int value) {
		mat = value;
		gameObject.GetComponent<MeshRenderer>().material = teams [mat];
	}
	
	// Update is called once per frame
	void Update () {
		// Only the owning client reads keys; Translate moves in local space, scaled by frame time.
		if (isLocalPlayer) {

			if (Input.GetKey (KeyCode.W)) {
				transform.Translate (Vector3.forward * (speed * Time.deltaTime)); 
			}
			if (Input.GetKey (KeyCode.S)) {
				transform.Translate (Vector3.back * (speed * Time.deltaTime)); 
			}
			if (Input.GetKey (KeyCode.A)) {
				transform.Translate (Vector3.left * (speed * Time.deltaTime)); 
			}
			if (Input.GetKey (KeyCode.D)) {
				transform.Translate (Vector3.right * (speed * Time.deltaTime)); 
			}

		}

	}
}
