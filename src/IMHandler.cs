/*
 * Message handler contract: handles an untyped message on a session and reports its message type.
 */
using System;
using ETModel;
using Google.Protobuf;

namespace ETHotfix
{
    public interface IMHandler
    {
        ETVoid Handle(ETModel.Session session, object message);

        Type GetMessageType();
    }
}
