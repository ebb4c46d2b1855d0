/*
 * Publishes the Monsters list of an Actor_NewMonster message under Msg.AutoRefreshMonster. It uses
 * the named "AutoRefreshMonster" service from DataListenerServer rather than the proto listener
 * service.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    [MessageHandler]
    public class Actor_NewMonster_Handler : AMHandler<Actor_NewMonster>
    {
        protected override async ETTask Run(Session session, Actor_NewMonster message)
        {
            DataListenerService dataListenerService = DataListenerServer.GetService("AutoRefreshMonster");
            DataListenerTools.AddData(dataListenerService, Msg.AutoRefreshMonster);
            DataListenerTools.SetData(dataListenerService, Msg.AutoRefreshMonster, message.Monsters);
            await ETTask.CompletedTask;
        }


    }
}
