/*
 * A single-threaded TCP server driven by Socket.Select. Start opens IPv4 and IPv6 listeners on one
 * port. Each Receive call polls them and all client sockets once, accepting connections and
 * delivering received bytes. Callers know clients only by integer ids, handed out from 1 after
 * each Start, and are told of connect, data, disconnect and shutdown through the action fields.
 * Start must run before Receive or Dispose, since both use the listener list it creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Util {
	public class TcpSelector : IDisposable {
		private class Session {
			public int uniqueId;
			public Socket socket;
		}


		private List<Session> m_sessions = new List<Session>();
		private List<Socket> m_listenSockets;
		/// <summary>
		/// One shared 64 KB read buffer; each read is copied into its own array before handlers see
		/// it.
		/// </summary>
		private byte[] m_readBuffer = new byte[MAX_BUFFER_LENGTH];
		private const int MAX_BUFFER_LENGTH = 65536;
		private int m_uniqueId = 0;

		public Param2Actions<int, byte[]> onDataReceive = new Param2Actions<int, byte[]>();
		public Param1Actions<int> onConnect = new Param1Actions<int>();
		public Param1Actions<int> onDisconnect = new Param1Actions<int>();
		public ParamActions onShutDown = new ParamActions();

		public void Start(int port) {
			this.m_listenSockets = new List<Socket>();
			Socket s0 = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			s0.Bind(new IPEndPoint(IPAddress.Any, port));
			s0.Listen(10);
			m_listenSockets.Add(s0);

			Socket s1 = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
			s1.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
			s1.Listen(10);
			m_listenSockets.Add(s1);
			m_uniqueId = 0;
		}

		public void Dispose() {
			for (int i = 0; i < m_sessions.Count; ++i) {
				m_sessions[i].socket.Close();
			}
			m_sessions.Clear();
			for (int i = 0; i < m_listenSockets.Count; ++i) {
				m_listenSockets[i].Close();
			}
			m_listenSockets.Clear();

			onShutDown.Fire();

			onDataReceive.Clear();
			onConnect.Clear();
			onDisconnect.Clear();
			onShutDown.Clear();
		}

		public void Receive() {
			if (m_listenSockets.Count <= 0)
				return;

			List<Socket> readset = new List<Socket>();
			readset.AddRange(m_listenSockets);
			m_sessions.ForEach(it => readset.Add(it.socket));

			// Select trims readset down to the readable sockets. The timeout is in microseconds,
			// so the call barely blocks.
			Socket.Select(readset, null, null, 30);
			for (int i = 0; i < readset.Count; ++i) {
				Socket readSocket = readset[i];
				// A readable listener means a pending connection. The new session gets the next id
				// before onConnect fires.
				if (m_listenSockets.Contains(readSocket)) {
					Session session = new Session() {
						socket = readSocket.Accept(),
						uniqueId = ++m_uniqueId,
					};
					m_sessions.Add(session);
					onConnect.Fire(session.uniqueId);
				} else {
					try {
						int bytesRead = readSocket.Receive(m_readBuffer);
						// Zero bytes means the peer closed the connection. That case and any
						// receive error both go through Disconnect.
						if (bytesRead > 0) {
							byte[] dataReceived = new byte[bytesRead];
							Array.Copy(m_readBuffer, dataReceived, bytesRead);
							Session session = m_sessions.Find(it=>it.socket == readSocket);
							if (session != null) {
								onDataReceive.Fire(session.uniqueId, dataReceived);
							}
						} else {
							Disconnect(readSocket);
						}
					} catch (Exception e) {
						Console.WriteLine(e.Message);
						Disconnect(readSocket);
					}
				}
			}
		}

		/// <summary>
		/// The session is removed before onDisconnect fires, so handlers can no longer reach it
		/// through Send or Broadcast. The socket is closed even if no session matched.
		/// </summary>
		private void Disconnect(Socket dataSocket) {
			int index = m_sessions.FindIndex(it => it.socket == dataSocket);
			if (index >= 0) {
				Session session = m_sessions[index];
				m_sessions.RemoveAt(index);
				onDisconnect.Fire(session.uniqueId);
			}
			dataSocket.Close();
		}

		/// <summary>
		/// Sends to every session whose id is not in exceptSessions. A send error is printed, and
		/// that client stays connected.
		/// </summary>
		public void Broadcast(byte[] data, params int[] exceptSessions) {
			for (int i = 0; i < m_sessions.Count; ++i) {
				if (Array.Exists(exceptSessions, it=>it==m_sessions[i].uniqueId))
					continue;
				try {
					m_sessions[i].socket.Send(data);
				} catch (SocketException e) {
					Console.WriteLine(e.Message);
				}
			}
		}

		/// <summary>
		/// Unknown ids are ignored, but unlike in Broadcast, socket errors here reach the caller.
		/// </summary>
		public void Send(int session, byte[] data) {
			int index = m_sessions.FindIndex(it => it.uniqueId == session);
			if (index >= 0) {
				m_sessions[index].socket.Send(data);
			}
		}
	}
}
