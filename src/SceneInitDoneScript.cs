using UnityEngine;

public class SceneInitDoneScript : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Sent once, from Start, after Awake has run on every object loaded with the scene.
		PlayMakerFSM.BroadcastEvent( "SCENE_INIT_DONE" );

	}
	
	// Update is called once per frame
	void Update () {
	}
}
