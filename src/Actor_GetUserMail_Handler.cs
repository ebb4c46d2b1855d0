/*
 * Publishes the mail list of an Actor_GetUserMail message under Msg.Emails in the proto data
 * listener service. It stores message.Mails, not the whole message.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{

    [MessageHandler]
    public class Actor_GetUserMail_Handler : AMHandler<Actor_GetUserMail>
    {
        protected override async ETTask Run(Session session,Actor_GetUserMail message)
        {
            DataListenerTools.AddData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.Emails);
            DataListenerTools.SetData(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.Emails,message.Mails);
            await ETTask.CompletedTask;
        }
    }
}
