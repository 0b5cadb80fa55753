/*
 * Runs a two-player LAN match on Unity's NetworkManager: one device hosts with StartLANServer,
 * which starts a host and, through OnStartHost, discovery in server mode; the other calls
 * StartLANClient to search, and OnReceivedBroadcast connects it to the first usable address it
 * hears. Game events go out through the RPC_Send methods and come back through the OnRPC handlers,
 * which RegisterRPCHandlers attaches to the server or to the client depending on isServer, and
 * each handler passes the decoded values to SWNetworkManager. networkState follows the connection
 * phase and gates both the broadcast handling and the disconnect reports. opponentDisconnected
 * stops a disconnect from being reported twice and is cleared each time a new session starts.
 */
using UnityEngine;
using UnityEngine.Networking;

public class UNetManager : NetworkManager
{
		/// <summary>
		/// Searches the scene with FindObjectOfType on every read and does not cache the result.
		/// </summary>
		public static UNetManager current {
			get {
					return UNetManager.FindObjectOfType<UNetManager> ();
			}
		}

		private static SWNetworkManager _swNetworkManager = null;

		/// <summary>
		/// Caches SWNetworkManager.current the first time it is non-null; while it is null, each
		/// read asks again.
		/// </summary>
		public static SWNetworkManager swNetworkManager {
			get {
					if (_swNetworkManager == null) {
							_swNetworkManager = SWNetworkManager.current;
					}

					return _swNetworkManager;
			}
		}

		/// <summary>
		/// Comes only from the isServer flag set by StartLANServer and StartLANClient, not from the
		/// base manager's own state.
		/// </summary>
		private bool isClient{ get { return !isServer; } }

		public SWNetworkState networkState;
		public bool isServer;
		public bool isCrossNetConnection;
		public bool opponentDisconnected;
		private int startNetworkPort;
		private string startNetworkAddress;

		/// <summary>
		/// Stays -1 until OnServerReady records a ready connection, so it is only ever set on the
		/// hosting side.
		/// </summary>
		private int opponentConnectionId = -1;

		void Awake ()
		{
				// Keeps the port and address as configured, so StartLANServer can restore them
				// after OnReceivedBroadcast has overwritten networkAddress during an earlier
				// search.
				startNetworkPort = networkPort;
				startNetworkAddress = networkAddress;
			// The component removes itself when the game is not set to use UNet.
			if (!SWNetworkManager.useUNetNetworking) {
				Destroy (gameObject);
			}
		}
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		public void StartLANServer (bool resetPort = true)
		{
				// With resetPort false, the current port, address, state and disconnect flag are
				// kept, and only the role flags are set again.
				if (resetPort) {
						opponentDisconnected = false;
						networkPort = startNetworkPort;
						networkAddress = startNetworkAddress;
						networkState = SWNetworkState.startingServer;
				}
				isCrossNetConnection = false;
				// Must be set before RegisterRPCHandlers runs, because that method picks
				// NetworkServer or client registration from this flag.
				isServer = true;
				NetworkClient client = StartHost ();
				// StartHost returns null when the host cannot start, for example when the port is
				// taken; the progress window is closed and SWNetworkManager is told the server
				// stopped.
				if (client != null) {
						RegisterRPCHandlers (client);
						SWDebug.Log ("Starting Server");
				} else {
						SWDebug.LogError ("Already server on port or something");
						SWGM.shared.DestroyProgWindow ();
						swNetworkManager.UNet_OnLanServerStop ();
				}
		}

		public void StartLANClient ()
		{
				isServer = false;
				isCrossNetConnection = false;
				SWDebug.Log ("StartLANCLient");
				opponentDisconnected = false;
				// OnReceivedBroadcast ignores every broadcast unless the state is searchingServer,
				// so this must be set before discovery starts listening.
				networkState = SWNetworkState.searchingServer;
				swNetworkManager.startSceneController.FSM_sendEvent ("Connect Game");
				swNetworkManager.ShowConnectToServerDialog (string.Empty);
				SWNetworkDiscovery.Instance.Initialize ();
				SWNetworkDiscovery.Instance.StartAsClient ();
		}

		public void ForceDisconnect ()
		{
				// On the host, StopHost shuts down both the server and its local client.
				if (isServer) {
						StopHost ();
				} else {
						StopClient ();
				}
		}

		public void RegisterRPCHandlers ()
		{
				if (client == null) {
						SWDebug.LogError ("Client is null!");
				} else {
						RegisterRPCHandlers (client);
				}
		}

		/// <summary>
		/// Both roles map the same six message types to the same handlers; when isServer is true
		/// the client argument is not used.
		/// </summary>
		public void RegisterRPCHandlers (NetworkClient client)
		{
				SWDebug.Log ("Register RPC handlers");
				if (isServer) {
						NetworkServer.RegisterHandler (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS, OnRPC_Player1PlacedShips);
						NetworkServer.RegisterHandler (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS, OnRPC_Player2PlacedShips);
						NetworkServer.RegisterHandler (SWMsgType.MSG_SEND_PLAYERDATA, OnRPC_PlayerDataReceived);
						NetworkServer.RegisterHandler (SWMsgType.MSG_SET_SHIPPOSITION, OnRPC_ShipPositionDataReceived);
						NetworkServer.RegisterHandler (SWMsgType.MSG_SHOOT_AT_TILE, OnRPC_ShotReceived);
						NetworkServer.RegisterHandler (SWMsgType.MSG_OPPONENT_FINISHED_GAME, OnRPC_OpponentFinishedGame);

				} else {
						client.RegisterHandler (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS, OnRPC_Player1PlacedShips);
						client.RegisterHandler (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS, OnRPC_Player2PlacedShips);
						client.RegisterHandler (SWMsgType.MSG_SEND_PLAYERDATA, OnRPC_PlayerDataReceived);
						client.RegisterHandler (SWMsgType.MSG_SET_SHIPPOSITION, OnRPC_ShipPositionDataReceived);
						client.RegisterHandler (SWMsgType.MSG_SHOOT_AT_TILE, OnRPC_ShotReceived);
						client.RegisterHandler (SWMsgType.MSG_OPPONENT_FINISHED_GAME, OnRPC_OpponentFinishedGame);
				}
		}

		public void UnregisterRPCHandlers ()
		{
				// If no client exists, nothing is unregistered, not even the server handlers, and
				// only a warning is logged.
				if (client != null) {
						if (isServer) {
								NetworkServer.UnregisterHandler (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS);
								NetworkServer.UnregisterHandler (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS);
								NetworkServer.UnregisterHandler (SWMsgType.MSG_SEND_PLAYERDATA);
								NetworkServer.UnregisterHandler (SWMsgType.MSG_SET_SHIPPOSITION);
								NetworkServer.UnregisterHandler (SWMsgType.MSG_SHOOT_AT_TILE);
								NetworkServer.UnregisterHandler (SWMsgType.MSG_OPPONENT_FINISHED_GAME);
						} else {
								client.UnregisterHandler (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS);
								client.UnregisterHandler (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS);
								client.UnregisterHandler (SWMsgType.MSG_SEND_PLAYERDATA);
								client.UnregisterHandler (SWMsgType.MSG_SET_SHIPPOSITION);
								client.UnregisterHandler (SWMsgType.MSG_SHOOT_AT_TILE);
								client.UnregisterHandler (SWMsgType.MSG_OPPONENT_FINISHED_GAME);
						}
				} else {
						Debug.LogWarning ("Client is null!");
				}
		}

		public void OnReceivedBroadcast (string fromAddress, string data)
		{
				// The first broadcast that leads to a connection attempt moves the state to
				// connectingToServer, so later broadcasts in the same search are dropped here.
				if (networkState != SWNetworkState.searchingServer) {
						SWDebug.Log ("OnReceiveBroadcast: not searching!");
						return;
				}
				string[] split = fromAddress.Split (':');
				string foundIpAddress = null;
				foreach (string s in split) {

						if (s.Contains (".")) {
								foundIpAddress = s;
								break;
						}
				}
				if (foundIpAddress != null) {
						SWDebug.Log ("Trying to connect to:" + foundIpAddress);
						networkAddress = foundIpAddress;
						networkState = SWNetworkState.connectingToServer;
						NetworkClient newClient = StartClient ();
						if (newClient != null) {
								// The error handler is added only on a client started from a
								// broadcast, and OnStartLANClient_ClientError uses networkState to
								// tell how far the connection got.
								newClient.RegisterHandler (MsgType.Error, OnStartLANClient_ClientError);
								RegisterRPCHandlers (newClient);
						} else {
								SWDebug.LogError ("client is null!");
						}
				} else {
						SWDebug.LogError ("ipAddress not found in data:" + fromAddress + "Data:" + data);
				}
		}

		void OnStartLANClient_ClientError (NetworkMessage netMsg)
		{
				SWDebug.Log ("OnStartLANCLient_ClientError:" + netMsg.msgType);
				// An error while still connecting counts as a failed search; at any other time it
				// counts as a lost connection.
				if (networkState == SWNetworkState.connectingToServer) {
						swNetworkManager.UNet_OnClientSearchingServerTimeout ();
				} else {
						swNetworkManager.UNet_HandleDisconnectFromServer (NetworkDisconnection.LostConnection);
				}
		}

		/// <summary>
		/// Called on the server when a client disconnects.
		/// </summary>
		/// <param name="conn">Connection that disconnects from the server.</param>
		public override void OnServerDisconnect (NetworkConnection conn)
		{
				// The base handler only runs when there is a connection object, but the state is
				// reset in either case.
				if (conn != null) {
						base.OnServerDisconnect (conn);
				}

				if (conn != null) {
						SWDebug.Log ("Server disconnected: " + conn.connectionId);
				} else {
						SWDebug.Log ("Server disconnected: -");
				}
				// The game is told about the opponent leaving only if a match was running and no
				// earlier disconnect was reported; networkState is set to none in every case.
				if (!opponentDisconnected && networkState == SWNetworkState.connectionRunning) {
						opponentDisconnected = true;
						swNetworkManager.UNet_HandleDisconnectFromServer (NetworkDisconnection.Disconnected);
				}
				networkState = SWNetworkState.none;
		}

		public override void OnClientConnect (NetworkConnection conn)
		{
				base.OnClientConnect (conn);
				SWDebug.Log ("Client connected:" + conn.connectionId);
				if (client != null) {
						SWDebug.Log ("Client:" + client.connection.connectionId);	
				}
				// Only a pure client reports itself as player 2 here; the host's player-1 report
				// comes from OnServerReady.
				if (isClient) {
						swNetworkManager.UNet_OnPlayerConnectedToServer (2);
						networkState = SWNetworkState.connectionRunning;
						if (SWNetworkDiscovery.Instance.running) {
								SWDebug.Log ("OnClientConnect: Stop Broadcasting!");
								SWNetworkDiscovery.Instance.StopBroadcast ();	
						}
				}
		}

		public override void OnClientDisconnect (NetworkConnection conn)
		{
				if (conn != null) {
						SWDebug.Log ("Client disconnected: " + conn.connectionId);
				} else {
						SWDebug.Log ("Client disconnected: -");
				}

				// Handlers are removed before the base disconnect logic runs, and this needs the
				// client to still be non-null.
				UnregisterRPCHandlers ();
				if (conn != null) {
						base.OnClientDisconnect (conn);
				}

				// Follows the same report-once rule as OnServerDisconnect.
				if (!opponentDisconnected && networkState == SWNetworkState.connectionRunning) {
						opponentDisconnected = true;
						swNetworkManager.UNet_HandleDisconnectFromServer (NetworkDisconnection.Disconnected);
				} else {
						SWDebug.Log ("OpponentDisco: " + opponentDisconnected + " networkState:" + networkState);
				}
				networkState = SWNetworkState.none;
		}

		public override void OnStopClient ()
		{
				base.OnStopClient ();
				// Stops the discovery broadcast whenever the client stops, including when a search
				// ends without a connection.
				if (SWNetworkDiscovery.Instance.running) {
						SWDebug.Log ("OnStopClient: Stop Broadcasting!");
						SWNetworkDiscovery.Instance.StopBroadcast ();
				}
				SWDebug.Log ("Client stopped!");
		}

		public override void OnStartClient (NetworkClient client)
		{
				base.OnStartClient (client);
				SWDebug.Log ("Client started on server:" + client.serverIp);
		}

		public override void OnClientNotReady (NetworkConnection conn)
		{
				base.OnClientNotReady (conn);
				SWDebug.Log ("On client not ready:" + conn.connectionId);
		}

		public override void OnServerConnect (NetworkConnection conn)
		{
				base.OnServerConnect (conn);
				// This runs on the server: the opponent's connection (not the host's own local one)
				// ends the broadcast.
				if (!isCrossNetConnection && conn.connectionId >= 0 && SWNetworkDiscovery.Instance.running) {
						SWNetworkDiscovery.Instance.StopBroadcast ();	
				}
				SWDebug.Log ("On Server connect:" + conn.connectionId);

		}

		public override void OnServerReady (NetworkConnection conn)
		{
				base.OnServerReady (conn);
				SWDebug.Log ("On Server ready:" + conn.connectionId);

				// Only connections with a non-negative id are recorded as the opponent, reported
				// as player 1, and mark the match as running.
				if (conn.connectionId >= 0) {
						opponentConnectionId = conn.connectionId;
						swNetworkManager.UNet_OnPlayerConnectedToServer (1);
						networkState = SWNetworkState.connectionRunning;
				}
		}

		public override void OnServerError (NetworkConnection conn, int errorCode)
		{
				base.OnServerError (conn, errorCode);
				SWDebug.Log ("OnServerError:" + errorCode);
		}

		/// <summary>
		/// Discovery starts in server mode only after the base host setup has run.
		/// </summary>
		public override void OnStartHost ()
		{
				base.OnStartHost ();
				SWDebug.Log ("Starting as server - broadcasting!");
				SWNetworkDiscovery.Instance.Initialize ();
				SWNetworkDiscovery.Instance.StartAsServer ();
		}


		public override void OnStartServer ()
		{
				base.OnStartServer ();
				SWDebug.Log ("Server started!");			
		}

		public override void OnStopServer ()
		{
				base.OnStopServer ();
				SWDebug.Log ("Server stopped!");
		}

		public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
		{
				base.OnServerAddPlayer (conn, playerControllerId);
				SWDebug.Log ("Player connected:" + playerControllerId);
		}

		#region  RPCs
		/// <summary>
		/// Each RPC_Send method follows one pattern: the server sends to all of its connections and
		/// a client sends to its server, using the message type the receiving handler is registered
		/// for.
		/// </summary>
		public void RPC_SendPlayer_1_PlacedShips ()
		{
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS, 
							NullMessage.nullMessage);
				} else {
						client.Send (SWMsgType.MSG_PLAYER_1_PLACED_SHIPS, 
							NullMessage.nullMessage);
				}
		}

		public void RPC_SendPlayer_2_PlacedShips ()
		{
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS, 
							NullMessage.nullMessage);
				} else {
						client.Send (SWMsgType.MSG_PLAYER_2_PLACED_SHIPS, 
							NullMessage.nullMessage);
				}
		}

		public void RPC_SendPlayerData (string country, string profileName, int gamesWon, int gamesLost, int level, int gamePoints)
		{
				// Lists the server's connection ids in the log and skips empty slots; this has no
				// effect on what is sent.
				foreach (var c in NetworkServer.connections) {
						if (c != null) {
								SWDebug.Log ("Connection: " + c.connectionId);
						}
				}
				SWDebug.Log ("RPC_SendPlayerData to connection id:" + opponentConnectionId);
				PlayerDataMessage data = new PlayerDataMessage ();
				data.country = country;
				data.profileName = profileName;
				data.gamesWon = gamesWon;
				data.gamesLost = gamesLost;
				data.level = level;
				data.gamePoints = gamePoints;
				// Carries -1 when sent from a client, because only the host ever sets
				// opponentConnectionId.
				data.receiverConnectionId = opponentConnectionId;
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_SEND_PLAYERDATA, 
							data);
				} else {
						client.Send (SWMsgType.MSG_SEND_PLAYERDATA, 
							data);
				}
		}

		public void RPC_SendSetShipPosition (Vector3 shipPosition, Quaternion shipRotation, int shipId)
		{
				ShipPositionDataMessage data = new ShipPositionDataMessage ();
				data.shipPosition = shipPosition;
				data.shipRotation = shipRotation;
				data.shipId = shipId;
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_SET_SHIPPOSITION, 
							data);
				} else {
						client.Send (SWMsgType.MSG_SET_SHIPPOSITION, 
							data);
				}
		}

		public void RPC_SendShootAtTile (int xPos, int yPos, int index)
		{
				ShootMessage data = new ShootMessage ();
				data.xPos = xPos;
				data.yPos = yPos;
				data.index = index;
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_SHOOT_AT_TILE, 
							data);
				} else {
						client.Send (SWMsgType.MSG_SHOOT_AT_TILE, 
							data);
				}
		}

		public void RPC_SendOpponentFinishedGame ()
		{
				// Nothing is sent once the opponent has been marked as disconnected.
				if (opponentDisconnected) {
						return;
				}
				if (isServer) {
						NetworkServer.SendToAll (SWMsgType.MSG_OPPONENT_FINISHED_GAME, 
							NullMessage.nullMessage);
				} else {
						client.Send (SWMsgType.MSG_OPPONENT_FINISHED_GAME, 
							NullMessage.nullMessage);
				}
		}


		public void OnRPC_Player1PlacedShips (NetworkMessage netMsg)
		{
				SWDebug.Log ("Player 1 placed ships!");
				swNetworkManager.RPC_Player1PlacedShips ();
		}

		public void OnRPC_Player2PlacedShips (NetworkMessage netMsg)
		{
				SWDebug.Log ("Player 2 placed ships!");
				swNetworkManager.RPC_Player2PlacedShips ();
		}

		public void OnRPC_PlayerDataReceived (NetworkMessage netMsg)
		{
				// Each handler must read the same message class the sender wrote for that message
				// type, or the payload will be decoded wrongly.
				PlayerDataMessage msg = netMsg.ReadMessage<PlayerDataMessage> ();
				SWDebug.Log ("Received PlayerData! Receiver Id " + msg.receiverConnectionId);
				swNetworkManager.RPC_receivedOpponentsData (msg.country, msg.profileName, msg.gamesWon, msg.gamesLost, msg.level, msg.gamePoints);
		}

		public void OnRPC_ShipPositionDataReceived (NetworkMessage netMsg)
		{
				ShipPositionDataMessage msg = netMsg.ReadMessage<ShipPositionDataMessage> ();
				SWDebug.Log ("Shop Pos Data received:" + msg.shipPosition);
				swNetworkManager.RPC_SetShipPosition (msg.shipPosition, msg.shipRotation, msg.shipId);
		}

		public void OnRPC_ShotReceived (NetworkMessage netMsg)
		{
				ShootMessage msg = netMsg.ReadMessage<ShootMessage> ();
				SWDebug.Log ("Opponent shot at:" + msg.xPos + " / " + msg.yPos);
				swNetworkManager.RPC_networkPlayerShotAtTile (msg.xPos, msg.yPos, msg.index);
		}

		public void OnRPC_OpponentFinishedGame (NetworkMessage netMsg)
		{
				SWDebug.Log ("Opponent finished game");
				swNetworkManager.RPC_OpponentFinishedGame ();
		}

		#endregion

}
