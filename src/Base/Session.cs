using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using Google.Protobuf;

namespace ETHotfix
{
    [ObjectSystem]
    public class SessionAwakeSystem : AwakeSystem<Session, ETModel.Session>
    {
        public override void Awake(Session self, ETModel.Session session)
        {
            self.Awake(session);
        }
    }

    /// <summary>
    /// The hotfix side of a connection: sends messages, matches replies to calls by RpcId, and
    /// hands every other message to its [MessageHandler]. It is disposed with its model session.
    /// </summary>
    [HideInHierarchy]
    public sealed class Session : Entity
    {
        public ETModel.Session session;

        private int rpcId;
        private readonly Dictionary<int, ETTaskCompletionSource<IResponse>> requestCallbacks = new Dictionary<int, ETTaskCompletionSource<IResponse>>();

        /// <summary>
        /// Completes with a live session, or with a disposed one when the connect failed
        /// (session.Error then holds the socket error).
        /// </summary>
        public static async ETTask<Session> Connect(string host, int port)
        {
            ETModel.Session session = await ETModel.Session.Connect(host, port);
            return ComponentFactory.Create<Session, ETModel.Session>(session);
        }

        public void Awake(ETModel.Session session)
        {
            this.session = session;
            session.Hotfix = this;
            session.OnPacket = OnPacket;
            session.Disposed += s => Dispose();
            if (session.IsDisposed)
            {
                Dispose();
            }
        }

        public void Send(IMessage message)
        {
            if (IsDisposed)
            {
                Log.Warning($"send {message.GetType().Name} on a disposed session");
                return;
            }
            ushort opcode = OpcodeTypes.GetOpcode(message.GetType());
            session.Send(opcode, ((Google.Protobuf.IMessage)message).ToByteArray());
        }

        /// <summary>
        /// Sends the request with a new RpcId and completes with the reply that carries it. If
        /// the session goes first, the call ends with an exception.
        /// </summary>
        public ETTask<IResponse> Call(IRequest request)
        {
            ETTaskCompletionSource<IResponse> tcs = new ETTaskCompletionSource<IResponse>();
            if (IsDisposed)
            {
                tcs.SetException(new Exception($"call {request.GetType().Name} on a disposed session"));
                return tcs.Task;
            }
            request.RpcId = ++rpcId;
            requestCallbacks.Add(request.RpcId, tcs);
            Send(request);
            return tcs.Task;
        }

        private void OnPacket(ETModel.Session s, ushort opcode, byte[] bytes)
        {
            Type type = OpcodeTypes.GetType(opcode);
            if (type == null)
            {
                Log.Error($"unknown opcode {opcode}");
                return;
            }
            Google.Protobuf.IMessage message = (Google.Protobuf.IMessage)Activator.CreateInstance(type);
            message.MergeFrom(bytes);
            if (message is IResponse response && requestCallbacks.Remove(response.RpcId, out ETTaskCompletionSource<IResponse> tcs))
            {
                tcs.SetResult(response);
                return;
            }
            Game.EventSystem.Dispatch(s, message);
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            base.Dispose();
            session.Dispose();
            ETTaskCompletionSource<IResponse>[] pending = requestCallbacks.Values.ToArray();
            requestCallbacks.Clear();
            foreach (ETTaskCompletionSource<IResponse> tcs in pending)
            {
                tcs.SetException(new Exception($"session disposed before the reply came (error {session.Error})"));
            }
        }
    }
}
