// Stand-in for the game's server: a loopback TCP server speaking the client's packet format
// (4-byte little-endian length, 2-byte little-endian opcode, protobuf bytes).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using ETHotfix;
using Google.Protobuf;

namespace Server
{
    /// <summary>
    /// The server's settings, read from server.json; unset values keep these defaults.
    /// </summary>
    public class ServerSettings
    {
        public int Port { get; set; } = 10002;
        public int Seed { get; set; } = 20240601;
        public long StartGold { get; set; } = 10000;
        public long StartRedDiamond { get; set; } = 500;
        // Chances in percent per attack (crit) and per kill (item drop).
        public int CritPercent { get; set; } = 10;
        public int DropPercent { get; set; } = 30;
        // Relief: the gold given when an attack is refused for lack of gold, and how often a day.
        public long ReliefGold { get; set; } = 2000;
        public int ReliefMaxCount { get; set; } = 3;
        // The pay platform stand-in: its loopback HTTP port (0 = any free port), game id and sign key.
        public int PayPort { get; set; }
        public string PayGameId { get; set; } = "2019";
        public string PaySignKey { get; set; } = "SIGN_KEY_PLACEHOLDER";
        // Seconds between two global messages pushed to every logged-in user.
        public int GlobalMessageSeconds { get; set; } = 60;

        public static ServerSettings Load(string path)
        {
            if (!File.Exists(path))
            {
                return new ServerSettings();
            }
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
            };
            return JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(path), options) ?? new ServerSettings();
        }
    }

    /// <summary>
    /// Opcode to message type and back, from the [Message] classes of the hotfix assembly.
    /// </summary>
    public static class MessageTypes
    {
        private static readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();
        private static readonly Dictionary<Type, ushort> opcodes = new Dictionary<Type, ushort>();

        static MessageTypes()
        {
            foreach (Type type in typeof(C2G_Login).Assembly.GetTypes())
            {
                MessageAttribute attribute = type.GetCustomAttribute<MessageAttribute>(false);
                if (attribute == null || !typeof(Google.Protobuf.IMessage).IsAssignableFrom(type) || types.ContainsKey(attribute.Opcode))
                {
                    continue;
                }
                types.Add(attribute.Opcode, type);
                opcodes.Add(type, attribute.Opcode);
            }
        }

        public static Type GetType(ushort opcode)
        {
            types.TryGetValue(opcode, out Type type);
            return type;
        }

        public static ushort GetOpcode(Type type)
        {
            return opcodes[type];
        }
    }

    public class GameServer
    {
        private const int MaxPacket = 1 << 20;

        private readonly ServerSettings settings;
        private readonly List<Connection> connections = new List<Connection>();
        private TcpListener listener;
        private Timer globalTimer;
        private int nextConnectionId;

        public GameLogic Logic { get; }

        /// <summary>
        /// Where each request and connection event is written; null for silence.
        /// </summary>
        public Action<string> Log { get; set; } = Console.WriteLine;

        public GameServer(ServerSettings settings)
        {
            this.settings = settings;
            Logic = new GameLogic(settings);
        }

        /// <summary>
        /// Starts listening on loopback and returns the bound port (settings Port 0 = any free port).
        /// </summary>
        public int Start()
        {
            listener = new TcpListener(IPAddress.Loopback, settings.Port);
            listener.Start();
            TcpListener current = listener;
            new Thread(() => AcceptLoop(current)) { IsBackground = true, Name = "server accept" }.Start();
            Logic.Pay.Start();
            Write("pay platform stand-in at " + Logic.Pay.ListAddress);
            int period = settings.GlobalMessageSeconds * 1000;
            globalTimer = new Timer(_ => PushGlobalMessage(), null, period, period);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            Logic.Pay.Stop();
            globalTimer?.Dispose();
            Connection[] all;
            lock (connections)
            {
                all = connections.ToArray();
            }
            foreach (Connection connection in all)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Pushes the logic's next global message to every logged-in user.
        /// </summary>
        public void PushGlobalMessage()
        {
            Actor_GlobalMessage message = new Actor_GlobalMessage { Info = Logic.NextGlobalMessage() };
            Connection[] all;
            lock (connections)
            {
                all = connections.ToArray();
            }
            foreach (Connection connection in all)
            {
                if (connection.Client.User != null)
                {
                    connection.Send(message);
                }
            }
        }

        private void AcceptLoop(TcpListener current)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = current.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                tcp.NoDelay = true;
                Connection connection = new Connection(this, tcp, Interlocked.Increment(ref nextConnectionId));
                lock (connections)
                {
                    connections.Add(connection);
                }
                Write($"conn {connection.Client.Id} open");
                new Thread(connection.ReadLoop) { IsBackground = true, Name = "server conn " + connection.Client.Id }.Start();
            }
        }

        private void Write(string line)
        {
            Log?.Invoke($"{DateTime.Now:HH:mm:ss.fff} {line}");
        }

        /// <summary>
        /// One client socket: its read loop, its writes and the logic's view of it.
        /// </summary>
        private class Connection
        {
            private readonly GameServer server;
            private readonly TcpClient tcp;
            private readonly NetworkStream stream;
            private readonly object writeLock = new object();
            private bool closed;

            public readonly GameLogic.Client Client;

            public Connection(GameServer server, TcpClient tcp, int id)
            {
                this.server = server;
                this.tcp = tcp;
                stream = tcp.GetStream();
                Client = new GameLogic.Client(id);
            }

            public void ReadLoop()
            {
                byte[] header = new byte[4];
                try
                {
                    while (true)
                    {
                        stream.ReadExactly(header, 0, 4);
                        int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                        if (length < 2 || length > MaxPacket)
                        {
                            server.Write($"conn {Client.Id} bad packet length {length}");
                            break;
                        }
                        byte[] packet = new byte[length];
                        stream.ReadExactly(packet, 0, length);
                        Receive((ushort)(packet[0] | packet[1] << 8), packet, 2, length - 2);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is EndOfStreamException)
                {
                }
                finally
                {
                    Close();
                }
            }

            private void Receive(ushort opcode, byte[] bytes, int offset, int count)
            {
                Type type = MessageTypes.GetType(opcode);
                if (type == null)
                {
                    server.Write($"conn {Client.Id} unknown opcode {opcode}");
                    return;
                }
                Google.Protobuf.IMessage message = (Google.Protobuf.IMessage)Activator.CreateInstance(type);
                message.MergeFrom(bytes, offset, count);
                string who = Client.User == null ? "" : $" [{Client.User.NickName}]";
                server.Write($"conn {Client.Id}{who} <- {type.Name} {message}");
                List<ETHotfix.IMessage> answers = server.Logic.Handle(Client, (ETHotfix.IMessage)message);
                foreach (ETHotfix.IMessage answer in answers)
                {
                    Send(answer);
                }
            }

            public void Send(ETHotfix.IMessage message)
            {
                byte[] body = ((Google.Protobuf.IMessage)message).ToByteArray();
                ushort opcode = MessageTypes.GetOpcode(message.GetType());
                byte[] packet = new byte[6 + body.Length];
                BinaryPrimitives.WriteInt32LittleEndian(packet, body.Length + 2);
                packet[4] = (byte)opcode;
                packet[5] = (byte)(opcode >> 8);
                Buffer.BlockCopy(body, 0, packet, 6, body.Length);
                lock (writeLock)
                {
                    if (closed)
                    {
                        return;
                    }
                    try
                    {
                        stream.Write(packet, 0, packet.Length);
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                    {
                    }
                }
            }

            public void Close()
            {
                lock (writeLock)
                {
                    if (closed)
                    {
                        return;
                    }
                    closed = true;
                }
                tcp.Close();
                lock (server.connections)
                {
                    server.connections.Remove(this);
                }
                server.Write($"conn {Client.Id} closed");
            }
        }
    }
}
