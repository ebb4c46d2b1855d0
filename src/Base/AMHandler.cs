/*
 * Base of the pushed-message handlers: EventSystem.Dispatch calls Handle with the model session,
 * and Handle checks the message type and the hotfix session before awaiting the subclass's Run.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Handles one pushed message type (registered by [MessageHandler]).
    /// </summary>
    public abstract class AMHandler<Message> : IMHandler where Message : class
    {
        protected abstract ETTask Run(Session session, Message message);

        public async ETVoid Handle(ETModel.Session session, object msg)
        {
            if (!(msg is Message message))
            {
                Log.Error($"{GetType().Name} got a {msg?.GetType().Name ?? "null"}, not a {typeof(Message).Name}");
                return;
            }
            // The message is dropped with a warning when the model session carries no hotfix
            // Session or that Session is already disposed.
            if (!(session.Hotfix is Session hotfixSession) || hotfixSession.IsDisposed)
            {
                Log.Warning($"{GetType().Name}: the session is gone, {typeof(Message).Name} dropped");
                return;
            }
            await Run(hotfixSession, message);
        }

        public Type GetMessageType()
        {
            return typeof(Message);
        }
    }
}
