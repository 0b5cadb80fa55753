// Stand-in for Unity's UNet NetworkDiscovery (UnityEngine.Networking), written from
// SWNetworkDiscovery/UNetManager in src/. The "broadcast" stays on this machine: the server sends a
// UDP datagram each second to a well-known loopback port where a searching client listens.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkDiscovery : MonoBehaviour
	{
		const int BroadcastPort = 47777;
		string broadcastData = "HELLO";
		UdpClient udp;
		Timer timer;

		public bool running { get; private set; }

		/// <summary>
		/// Always gives true in this stub, without the check Unity makes that broadcastData fits
		/// the largest broadcast message.
		/// </summary>
		public bool Initialize()
		{
			NetLoop.Ensure();
			if (running) StopBroadcast();
			return true;
		}

		public bool StartAsServer()
		{
			if (running) return false;
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			UdpClient u = udp;
			byte[] data = Encoding.UTF8.GetBytes(broadcastData);
			timer = new Timer(_ =>
			{
				try { u.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, BroadcastPort)); } catch (Exception) { }
			}, null, 0, 1000);
			running = true;
			return true;
		}

		public bool StartAsClient()
		{
			if (running) return false;
			try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, BroadcastPort)); }
			catch (SocketException e) { Debug.LogError("NetworkDiscovery: cannot listen: " + e.SocketErrorCode); return false; }
			UdpClient u = udp;
			Thread t = new Thread(() =>
			{
				try
				{
					while (true)
					{
						IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
						string data = Encoding.UTF8.GetString(u.Receive(ref from));
						string address = from.Address.ToString();
						NetLoop.Post(() => { if (udp == u && this) OnReceivedBroadcast(address, data); });
					}
				}
				catch (Exception) { }
			});
			t.IsBackground = true;
			t.Start();
			running = true;
			return true;
		}

		public void StopBroadcast()
		{
			if (timer != null) timer.Dispose();
			if (udp != null) udp.Close();
			timer = null;
			udp = null;
			running = false;
		}

		void OnDestroy() { StopBroadcast(); }

		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
	}
}
