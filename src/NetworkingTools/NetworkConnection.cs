/*
 * Frames packets over TCP: each packet goes out as a 4-byte length, in BitConverter's machine byte
 * order, followed by its payload bytes, and is rebuilt on the receiving side by polling Update,
 * which hands finished packets to the subscribed receive callbacks. The abstract base holds the
 * status, the callbacks and the disconnect event, while the TCP subclass owns the TcpClient. An
 * outgoing connection stays Connecting until ConnectionCallback sets Connected or Disconnected.
 * Update and Send do nothing unless the status is Connected, and Close marks the connection
 * Disconnected and raises OnDisconnect before the socket is closed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NetworkingTools
{
    public abstract class NetworkConnection
    {
        /// <summary>
        /// Set by the constructors, by ConnectionCallback and by Close; Update and Send check it
        /// before touching the socket.
        /// </summary>
        public ConnectionStatus Status { get; protected set; }
        public delegate void DisconnectCallback(NetworkConnection connection);
        /// <summary>
        /// Raised from Close, which Send and Update also call on failure, so handlers can run in
        /// the middle of those calls.
        /// </summary>
        public event DisconnectCallback OnDisconnect;

        public delegate void PacketReceiveCallback(NetworkPacket packet, NetworkConnection connection);
        /// <summary>
        /// Multicast delegate that is null while nobody is subscribed, so every call site checks
        /// for null before invoking it.
        /// </summary>
        protected PacketReceiveCallback OnPacketReceive;

        public NetworkConnection(PacketReceiveCallback callback)
        {
            OnPacketReceive += callback;
            // The base constructor runs first, so the TCP constructors overwrite this value
            // straight afterwards.
            Status = ConnectionStatus.Connected;
        }

        public void SubscribePacketReceiveCallback(PacketReceiveCallback callback)
        {
            OnPacketReceive += callback;
        }

        public void UnSubscribePacketReceiveCallback(PacketReceiveCallback callback)
        {
            OnPacketReceive -= callback;
        }

        /// <summary>
        /// With OnePacket set, the loop does one step (a length header or a payload) and returns
        /// whether more bytes are waiting; otherwise it returns false.
        /// </summary>
        public abstract bool Update(bool OnePacket = false);
        public abstract void Send(NetworkPacket packet);

        public virtual void Close()
        {
            Status = ConnectionStatus.Disconnected;
            if (OnDisconnect != null)
            {
                OnDisconnect(this);
            }
        }

    }

    /// <summary>
    /// Implements the TCP protocol for network connections. Guaranteed packet delivery with zero modification.
    /// </summary>
    public class TcpNetworkConnection : NetworkConnection
    {
        TcpClient socket;
        /// <summary>
        /// Parser state kept between calls: once a header is read but its payload isn't fully
        /// buffered yet, the next Update resumes with the payload.
        /// </summary>
        bool _isReadingPacket;
        int _nextPacketLength;
        /// <summary>
        /// The remote address is added to the name the first time Update runs while connected,
        /// because the endpoint only exists after connecting.
        /// </summary>
        bool fullName;
        string name = "TcpNetworkConnection";
        public int LocalPort
        {
            get { return ((IPEndPoint)socket.Client.LocalEndPoint).Port; }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return (IPEndPoint)socket.Client.RemoteEndPoint; }
        }

        public TcpNetworkConnection(string remoteIPstring, int remotePort, PacketReceiveCallback callback, bool asynchronous = false, bool fast = true) : base(callback)
        {
            Status = ConnectionStatus.Connecting;
            socket = new TcpClient();
            socket.NoDelay = fast;
            // ConnectionCallback runs later on another thread, so Status changes from Connecting
            // outside the caller's control.
            socket.BeginConnect(remoteIPstring, remotePort, ConnectionCallback, this);
        }

        public TcpNetworkConnection(TcpClient client, PacketReceiveCallback callback, bool asynchronous = false) : base(callback)
        {
            // Wraps an already accepted client and takes the status from its current state.
            if (client.Connected)
                Status = ConnectionStatus.Connected;
            else
                Status = ConnectionStatus.Disconnected;
            socket = client;
        }

        void ConnectionCallback(IAsyncResult result)
        {
            Console.WriteLine("Got a call back! Result: " + result);
            try
            {
                // EndConnect throws when the connect failed; the catch below then sets
                // Disconnected.
                socket.EndConnect(result);
                if (socket.Connected)
                {
                    Console.WriteLine("Connection successful");
                    Status = ConnectionStatus.Connected;
                }
                else
                {
                    Console.WriteLine("Failed to connect somehow...");
                    Status = ConnectionStatus.Disconnected;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception during connection callback: " + e.Message);
                Status = ConnectionStatus.Disconnected;
            }
        }

        public override bool Update(bool OnePacket = false)
        {
            if (Status != ConnectionStatus.Connected)
            {
                Console.WriteLine("NetworkConnection.Update: skip, since status = " + Status);

                return false;
            }
            if(!fullName)
            {
                name = "TcpNetworkConnection, remote: " + RemoteEndPoint;
                fullName = true;
            }
            // Status is checked again on each pass because a receive callback or Close can change
            // it.
            while (Status == ConnectionStatus.Connected && socket.Available > 0)
            {
                NetworkStream stream = socket.GetStream();
                if (_isReadingPacket)
                {
                    // Nothing is read until the whole payload is buffered, for example a length of
                    // 10 with 6 bytes available returns false and keeps the state for the next
                    // call.
                    if (socket.Available >= _nextPacketLength)
                    {
                        byte[] arr = new byte[_nextPacketLength];
                        stream.Read(arr, 0, _nextPacketLength);
                        _isReadingPacket = false;
                        NetworkPacket packet = new NetworkPacket(arr);
                        if (OnPacketReceive != null)
                        {
                            OnPacketReceive(packet, this);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Same rule for the 4-byte length header.
                    if (socket.Available >= 4)
                    {
                        byte[] temp = new byte[4];
                        stream.Read(temp, 0, 4);
                        // Decoded with the same BitConverter byte order that Send uses, so both
                        // ends must share endianness.
                        _nextPacketLength = BitConverter.ToInt32(temp, 0);
                        if (_nextPacketLength < 0)
                        {
                            Console.WriteLine("NetworkConnection.Update: invalid packet length " + _nextPacketLength);
                            Close();
                            return false;
                        }
                        _isReadingPacket = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (OnePacket)
                {
                    return socket.Available > 0;
                }

            }
            return false;

        }

        public override void Send(NetworkPacket packet)
        {
            SerialPacket serial = (packet as SerialPacket);
            // A SerialPacket still being written is serialized here, before the status check, so
            // it is frozen even if the send is skipped.
            if (serial!=null && serial.writing)
            {
                serial.Serialize();
            }

            if (Status != ConnectionStatus.Connected)
            {
                Console.WriteLine("NetworkConnection.Send: skip, since status = " + Status);
                return;
            }
            try
            {
                NetworkStream stream = socket.GetStream();
                // A write blocking longer than 1000 ms throws, which is caught below and closes
                // the connection.
                stream.WriteTimeout = 1000;

                if (stream.CanWrite)
                {
                    // Length prefix first, then the payload, the exact layout Update parses.
                    stream.Write(BitConverter.GetBytes(packet.Data.Length), 0, 4);
                    stream.Write(packet.Data, 0, packet.Data.Length);
                }
                else
                {
                    Console.WriteLine("Error: cannot send, because cannot write to network stream");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("NetworkConnection.Send: " + e.Message);
                // Any send failure ends the connection and fires OnDisconnect.
                Close();
            }

        }

        public override void Close()
        {
            // Runs the base first so disconnect handlers run before the socket is closed.
            base.Close();
            socket.Close();
        }

        public override string ToString()
        {
            // Includes the remote endpoint only once Update has run while connected.
            return name + " (" + Status + ")";
        }
    }
}
