// Stand-in for the uLink networking plug-in: its settings, and one peer-to-peer connection over
// loopback TCP that carries RPCs as lines of text. No master server, proxy or NAT.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace uLink
{
	/// <summary>
	/// Neither side is told a connection was made, since neither uLink_OnConnectedToServer nor
	/// uLink_OnPlayerConnected is sent, unlike uLink.
	/// </summary>
	public enum NetworkPeerType
	{
		Disconnected,
		Server,
		Client
	}

	public enum NetworkStatus
	{
		Disconnected,
		Connecting,
		Connected
	}

	public enum NetworkDisconnection
	{
		Disconnected,
		LostConnection
	}

	public enum RPCMode
	{
		Server,
		Others
	}

	public enum RPCTypeSafe
	{
		Off,
		OnlyByName
	}

	public enum NetworkLogLevel
	{
		Off,
		Error,
		Warning,
		Info,
		Debug
	}

	[Flags]
	public enum NetworkLogFlags
	{
		None = 0
	}

	public struct NetworkPlayer
	{
		public int id;

		public override string ToString()
		{
			return "Player " + id;
		}
	}

	public class NetworkEmulation
	{
		public float maxBandwidth;
		public float chanceOfLoss;
		public float chanceOfDuplicates;
		public float minLatency;
		public float maxLatency;
	}

	public static class MasterServer
	{
		public static string comment;
		public static bool dedicatedServer;
		public static string gameLevel;
		public static string gameMode;
		public static string gameName;
		public static string gameType;
		public static string ipAddress;
		public static string password;
		public static int port;
		public static float updateRate;
	}

	public static class NetworkLog
	{
		public static NetworkLogLevel minLevel;
		public static NetworkLogFlags errorFlags;
		public static NetworkLogFlags warningFlags;
		public static NetworkLogFlags infoFlags;
		public static NetworkLogFlags debugFlags;
	}

	public static class Network
	{
		public static int symmetricKeySize;
		public static string incomingPassword;
		public static int maxManualViewIDs;
		public static float sendRate;
		public static float trackRate;
		public static float trackMaxDelta;
		public static bool isAuthoritativeServer;
		public static int minimumAllocatableViewIDs;
		public static int minimumUsedViewIDs;
		public static bool useRedirect;
		public static string redirectIP;
		public static int redirectPort;
		public static bool useDifferentStateForOwner;
		public static RPCTypeSafe rpcTypeSafe;
		public static bool useProxy;
		public static bool requireSecurityForConnecting;
		public static NetworkEmulation emulation = new NetworkEmulation();

		public static NetworkPeerType peerType;
		public static NetworkStatus status;
		public static NetworkPlayer[] connections = new NetworkPlayer[0];

		private static TcpListener ms_Listener;
		private static TcpClient ms_Peer;
		private static StreamWriter ms_Writer;
		// Lines from the peer; a null line from the current peer means it has gone.
		private static readonly ConcurrentQueue<Tuple<TcpClient, string>> ms_Inbox = new ConcurrentQueue<Tuple<TcpClient, string>>();

		// The settings the game's uLinkNetworkPrefs class holds are applied on first use, as the
		// plug-in loads them.
		static Network()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type prefs = assembly.GetType("uLinkNetworkPrefs");
				if (prefs != null)
				{
					RuntimeHelpers.RunClassConstructor(prefs.TypeHandle);
				}
			}
			PlayerLoop.BeforeFrame += Poll;
		}

		public static bool isServer
		{
			get { return peerType == NetworkPeerType.Server; }
		}

		public static bool isClient
		{
			get { return peerType == NetworkPeerType.Client; }
		}

		// Listens on loopback; the client that joins is the one other peer.
		public static void InitializeServer(int maxConnections, int port)
		{
			// maxConnections is ignored.
			ms_Listener = new TcpListener(IPAddress.Loopback, port);
			ms_Listener.Start();
			peerType = NetworkPeerType.Server;
			status = NetworkStatus.Connected;
			ms_Listener.AcceptTcpClientAsync().ContinueWith(t =>
			{
				if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					ms_Inbox.Enqueue(Tuple.Create(t.Result, "+"));
				}
			});
		}

		public static void Connect(string host, int port)
		{
			TcpClient peer = new TcpClient();
			// Connects synchronously, so a refused connection throws here instead of reaching the
			// scripts as a failure message.
			peer.Connect(host, port);
			peerType = NetworkPeerType.Client;
			status = NetworkStatus.Connected;
			Attach(peer);
		}

		private static void Attach(TcpClient peer)
		{
			ms_Peer = peer;
			ms_Writer = new StreamWriter(peer.GetStream());
			Thread reader = new Thread(() =>
			{
				try
				{
					StreamReader lines = new StreamReader(peer.GetStream());
					string line;
					while ((line = lines.ReadLine()) != null)
					{
						ms_Inbox.Enqueue(Tuple.Create(peer, line));
					}
				}
				catch (Exception)
				{
				}
				ms_Inbox.Enqueue(Tuple.Create(peer, (string)null));
			});
			reader.IsBackground = true;
			reader.Start();
		}

		public static void Disconnect(int timeout)
		{
			// The timeout is ignored.
			if (peerType == NetworkPeerType.Disconnected)
			{
				return;
			}
			Shut(isServer ? "uLink_OnServerUninitialized" : "uLink_OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		// Ends this peer's part and tells the scripts how.
		private static void Shut(string message, NetworkDisconnection how)
		{
			Close();
			if (ms_Listener != null)
			{
				ms_Listener.Stop();
				ms_Listener = null;
			}
			peerType = NetworkPeerType.Disconnected;
			status = NetworkStatus.Disconnected;
			PlayerLoop.Broadcast(message, how);
		}

		private static void Close()
		{
			if (ms_Peer != null)
			{
				ms_Peer.Close();
				ms_Peer = null;
			}
			connections = new NetworkPlayer[0];
		}

		public static void RemoveRPCs(NetworkPlayer player)
		{
		}

		internal static void Send(string name, object[] args)
		{
			if (ms_Writer == null || ms_Peer == null)
			{
				return;
			}
			string line = name;
			foreach (object arg in args)
			{
				line += "\t" + Convert.ToString(arg, CultureInfo.InvariantCulture);
			}
			try
			{
				ms_Writer.WriteLine(line);
				ms_Writer.Flush();
			}
			catch (IOException)
			{
			}
		}

		// Runs on the main thread before each frame.
		private static void Poll()
		{
			Tuple<TcpClient, string> item;
			while (ms_Inbox.TryDequeue(out item))
			{
				if (item.Item2 == "+")
				{
					Attach(item.Item1);
					connections = new NetworkPlayer[] { new NetworkPlayer { id = 1 } };
				}
				else if (item.Item1 != ms_Peer)
				{
					continue;
				}
				else if (item.Item2 != null)
				{
					NetworkView.Receive(item.Item2.Split('\t'));
				}
				else if (isServer)
				{
					NetworkPlayer player = connections[0];
					Close();
					PlayerLoop.Broadcast("uLink_OnPlayerDisconnected", player);
				}
				else
				{
					Shut("uLink_OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
				}
			}
		}
	}

	public class NetworkView : MonoBehaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			// The mode is ignored, and the call goes only to the other peer.
			Network.Send(name, args);
		}

		// Runs the call on the [RPC] methods of that name on the objects that hold a NetworkView.
		internal static void Receive(string[] call)
		{
			// Every view with a matching method runs it, unlike uLink, which targets the view the
			// RPC came from.
			foreach (NetworkView view in FindObjectsOfType<NetworkView>())
			{
				foreach (Component script in view.gameObject.m_Components.ToArray())
				{
					foreach (MethodInfo method in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						ParameterInfo[] parameters = method.GetParameters();
						if (method.Name == call[0] && method.IsDefined(typeof(RPCAttribute)) && parameters.Length == call.Length - 1)
						{
							object[] args = new object[parameters.Length];
							for (int i = 0; i < args.Length; i++)
							{
								// Arguments travel as invariant-culture text rebuilt by
								// Convert.ChangeType, so only types it can parse arrive, where
								// uLink serializes them.
								args[i] = Convert.ChangeType(call[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture);
							}
							try
							{
								method.Invoke(script, args);
							}
							catch (TargetInvocationException e)
							{
								UnityEngine.Debug.LogError(e.InnerException);
							}
						}
					}
				}
			}
		}
	}
}
