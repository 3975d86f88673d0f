/*
 * Wraps one IPv4 UDP socket that can be bound, send to endpoints and drain pending datagrams.
 * Receive reads each waiting datagram into a shared 2048-byte scratch buffer. It copies the bytes
 * into a pooled MTU sized to that datagram and pushes it, tagged with its sender, into a
 * caller-owned double buffer. Higher layers take ownership of each MTU from there.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Util;
using System.Net.Sockets;

namespace Net
{
    /// <summary>
    /// One received datagram: the endpoint it came from and a pooled MTU holding its bytes, which
    /// the consumer must dispose.
    /// </summary>
    struct DagramPackage
    {
        public EndPoint sender;
        public MTU mtu;
        /// <summary>
        /// count becomes the MTU's byte count; a count of zero or less falls back to the default
        /// MTU size.
        /// </summary>
        public DagramPackage(EndPoint sender, int count)
        { this.sender = sender;  mtu = new MTU(count); }
    }

    /// <summary>
    /// Owns the socket; Dispose closes it, so no other member may be used afterwards.
    /// </summary>
    class Udp : IDisposable
    {
        /// <summary>
        /// Size of the scratch buffer every ReceiveFrom writes into, reused for all datagrams.
        /// </summary>
        const int MAX_BUFFER_LENGTH = 2048;
        Socket m_client;
        readonly List<Socket> readset = new List<Socket>();
        readonly byte[] m_readBuffer = new byte[MAX_BUFFER_LENGTH];

        AddressFamily m_family;
        public Udp()
        {
            // The family is always InterNetwork here, so the bound address below resolves to
            // IPAddress.Any.
            m_family = AddressFamily.InterNetwork;
            m_client = new Socket(m_family, SocketType.Dgram, ProtocolType.Udp);
        }

        /// <summary>
        /// Binds to every local address on localPort; a port of 0 lets the system choose one.
        /// </summary>
        public Udp(int localPort) : this()
        {
            IPEndPoint endpoint = new IPEndPoint(m_family == AddressFamily.InterNetwork ? IPAddress.Any : IPAddress.IPv6Any, localPort);
            m_client.Bind(endpoint);
        }

        public void Dispose()
        {
            m_client.Close();
        }
        public void WindowsShutImcp()
        {
            // The IOControl call runs only on Windows, passing the given control code and a
            // four-byte zero input. The receive buffer is raised to 10 MiB on every platform.
            if (OperatingSystem.IsWindows())
                m_client.IOControl(unchecked((int)0x9800000C), new byte[] { 0, 0, 0, 0 }, null);
            m_client.ReceiveBufferSize = 10 * 1024 * 1024; // 接收缓冲区设置为10m
        }

        public void Send(EndPoint user, byte[] data, int bytes)
        {
            // A short send is logged rather than retried.
            if (bytes != m_client.SendTo(data, bytes, SocketFlags.None, user))
            {
                Logger.Instance.Error("socket send error");
            }
        }

        public void Receive(DoubleBuffer<DagramPackage> recvs)
        {
            try
            {
                // Drains only what is already queued, so the call never waits for new traffic.
                while (m_client.Available > 0)
                {
                    // Placeholder endpoint that ReceiveFrom replaces with the real sender.
                    EndPoint ep = new IPEndPoint(0, 0);
                    int sz = m_client.ReceiveFrom(m_readBuffer, ref ep);
                    if (sz > 0)
                    {
                        // The package's MTU is sized to sz, so its count equals the datagram
                        // length.
                        DagramPackage mtu = new DagramPackage(ep, sz);
                        Helper.Copy(m_readBuffer, 0, mtu.mtu.buffer, 0, sz);
                        recvs.Add(mtu);
                    }
                    else break;
                }
            }
            catch (Exception e)
            {
                // Any exception ends the drain; packages added before it stay in recvs.
                Logger.Instance.Error(e.Message, e);
            }
        }
    }
}
