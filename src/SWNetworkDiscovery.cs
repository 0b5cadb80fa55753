/*
 * Network discovery that hands every received LAN broadcast to UNetManager.current.
 */
using UnityEngine;

using UnityEngine.Networking;

public class SWNetworkDiscovery : NetworkDiscovery
{
	private static SWNetworkDiscovery _instance = null;
	public static SWNetworkDiscovery Instance {
		get {
			// Each access searches the scene again, and gives null when no instance exists.
			_instance = FindObjectOfType<SWNetworkDiscovery>();
			return _instance;
		}
	}

	public override void OnReceivedBroadcast(string fromAddress, string data)
	{
		UNetManager.current.OnReceivedBroadcast (fromAddress, data);
	}
}
