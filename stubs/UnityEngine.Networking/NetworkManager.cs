// Stand-in for Unity's UNet NetworkManager (UnityEngine.Networking), written from UNetManager in
// src/: starts the host (server plus local client) or a client on networkAddress:networkPort and
// calls the overridable hooks on the main thread.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public int networkPort = 7777;
		public string networkAddress = "localhost";
		public NetworkClient client;

		public NetworkClient StartHost()
		{
			if (!NetworkServer.Listen(networkPort)) return null;
			DontDestroyOnLoad(gameObject);
			NetworkServer.manager = this;
			OnStartHost();
			OnStartServer();
			client = new NetworkClient { manager = this };
			client.ConnectLocal();
			OnStartClient(client);
			return client;
		}

		public NetworkClient StartClient()
		{
			DontDestroyOnLoad(gameObject);
			client = new NetworkClient { manager = this };
			client.Connect(networkAddress, networkPort);
			OnStartClient(client);
			return client;
		}

		public void StopHost()
		{
			if (NetworkServer.active)
			{
				NetworkServer.Shutdown();
				OnStopServer();
			}
			StopClient();
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null) client.Disconnect();
			client = null;
		}

		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnServerReady(NetworkConnection conn) { }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
		// A connected client tells the server it is ready.
		public virtual void OnClientConnect(NetworkConnection conn) { conn.Send(MsgType.Ready, new byte[0]); }
		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
		public virtual void OnClientNotReady(NetworkConnection conn) { }
		public virtual void OnStartHost() { }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopServer() { }
		public virtual void OnStopClient() { }
	}
}
