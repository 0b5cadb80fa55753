/*
 * On start, asks the scene's CrossNet for a prefab under playerName, so SetPlayerName only affects
 * that request if called before Start. CreatePrefab takes a network message and prefab name,
 * records the message's channelId on a team and has CrossNet spawn the prefab at a random spawn
 * point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GamePlay : MonoBehaviour {
	public string playerName;
	public Transform[] spawns;
	CrossNet crossNet;
	List<int> red_team = new List<int>();
	List<int> blue_team = new List<int>();

	// Use this for initialization
	void Start () {
		crossNet = FindObjectOfType(typeof(CrossNet)) as CrossNet;
		crossNet.RequestPrefab (playerName);
	}

	public void CreatePrefab(object[] pI){
		NetworkMessage netmessage = (NetworkMessage) pI[0];
		string prefab = (string) pI [1];
		int rand = Random.Range (0, spawns.Length);
		Debug.Log (prefab);
		// Ties go to blue: starting at 0 and 0, the first player is blue, the second red, so teams
		// alternate.
		if (red_team.Count < blue_team.Count) {
			red_team.Add (netmessage.channelId);
			crossNet.ServerInstantiate (prefab, spawns [rand].position, "RedTeam", netmessage);
		} else {
			blue_team.Add (netmessage.channelId);
			crossNet.ServerInstantiate (prefab, spawns [rand].position, "BlueTeam", netmessage);
		}
	}

	public void SetPlayerName(string name){
		playerName = name;
	}
}
