/*
 * Hands a button press to the scene's CrossNet, passing this object's SqlData and itself to
 * ConnectToMatch.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EventHandler : MonoBehaviour {
	public SqlData data;
	CrossNet crossNet;

	// Use this for initialization
	void Start () {
		crossNet = FindObjectOfType(typeof(CrossNet)) as CrossNet;
	}

	public void ButtonPress(){
		crossNet.ConnectToMatch (data, this.gameObject);
	}
}
