using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// TCP client. A packet is a 4-byte length of what follows, a 2-byte opcode and the message
    /// bytes, both numbers little-endian. Socket work runs on other threads; what it yields is
    /// queued and handed out on the main thread by Game.Update.
    /// </summary>
    public sealed class Session
    {
        private const int MaxPacketSize = 16 * 1024 * 1024;

        private readonly Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
        private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
        private ETTaskCompletionSource<Session> connectTcs;

        /// <summary>
        /// The socket error that ended the session (SocketError value), 0 while it lives.
        /// </summary>
        public int Error { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The hotfix session that wraps this one.
        /// </summary>
        public object Hotfix { get; set; }

        /// <summary>
        /// Called on the main thread with each received packet: opcode and message bytes.
        /// </summary>
        public Action<Session, ushort, byte[]> OnPacket;

        public event Action<Session> Disposed;

        private Session()
        {
        }

        /// <summary>
        /// Completes with the connected session, or with a disposed one whose Error says why.
        /// </summary>
        public static ETTask<Session> Connect(string host, int port)
        {
            Session session = new Session();
            session.connectTcs = new ETTaskCompletionSource<Session>();
            ETTask<Session> task = session.connectTcs.Task;
            Game.AddSession(session);
            session.ConnectAsync(host, port);
            return task;
        }

        private async void ConnectAsync(string host, int port)
        {
            try
            {
                await socket.ConnectAsync(host, port).ConfigureAwait(false);
                received.Enqueue(() =>
                {
                    ETTaskCompletionSource<Session> tcs = connectTcs;
                    connectTcs = null;
                    _ = Task.Run(ReceiveLoop);
                    tcs?.SetResult(this);
                });
            }
            catch (Exception e)
            {
                QueueDisposal(ErrorOf(e));
            }
        }

        private async Task ReceiveLoop()
        {
            byte[] header = new byte[4];
            try
            {
                while (true)
                {
                    if (!await Read(header))
                    {
                        QueueDisposal((int)SocketError.ConnectionReset);
                        return;
                    }
                    int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                    if (length < 2 || length > MaxPacketSize)
                    {
                        QueueDisposal((int)SocketError.MessageSize);
                        return;
                    }
                    byte[] body = new byte[length];
                    if (!await Read(body))
                    {
                        QueueDisposal((int)SocketError.ConnectionReset);
                        return;
                    }
                    ushort opcode = BinaryPrimitives.ReadUInt16LittleEndian(body);
                    byte[] bytes = body.AsSpan(2).ToArray();
                    received.Enqueue(() => OnPacket?.Invoke(this, opcode, bytes));
                }
            }
            catch (Exception e)
            {
                QueueDisposal(ErrorOf(e));
            }
        }

        /// <summary>
        /// Fills the buffer; false when the remote side closed first.
        /// </summary>
        private async Task<bool> Read(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int n = await socket.ReceiveAsync(buffer.AsMemory(offset), SocketFlags.None).ConfigureAwait(false);
                if (n == 0)
                {
                    return false;
                }
                offset += n;
            }
            return true;
        }

        private static int ErrorOf(Exception e)
        {
            return e is SocketException se ? (int)se.SocketErrorCode : (int)SocketError.SocketError;
        }

        private void QueueDisposal(int error)
        {
            received.Enqueue(() =>
            {
                if (IsDisposed)
                {
                    return;
                }
                Error = error;
                Dispose();
            });
        }

        public void Send(ushort opcode, byte[] bytes)
        {
            if (IsDisposed)
            {
                return;
            }
            byte[] packet = new byte[6 + bytes.Length];
            BinaryPrimitives.WriteInt32LittleEndian(packet, 2 + bytes.Length);
            BinaryPrimitives.WriteUInt16LittleEndian(packet.AsSpan(4), opcode);
            bytes.CopyTo(packet, 6);
            try
            {
                socket.Send(packet);
            }
            catch (Exception e)
            {
                QueueDisposal(ErrorOf(e));
            }
        }

        /// <summary>
        /// Drains what the socket threads queued; called by Game.Update on the main thread.
        /// </summary>
        internal void Update()
        {
            while (!IsDisposed && received.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                }
            }
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            try
            {
                if (socket.Connected)
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (SocketException)
            {
            }
            socket.Close();
            Game.RemoveSession(this);
            ETTaskCompletionSource<Session> tcs = connectTcs;
            connectTcs = null;
            tcs?.SetResult(this);
            Disposed?.Invoke(this);
        }
    }
}
