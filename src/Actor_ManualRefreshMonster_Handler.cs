/*
 * Publishes the Monsters list of an Actor_ManualRefreshMonster message under
 * Msg.ManualRefreshMonster. It uses the separate service named "ManualRefreshMonster" fetched from
 * DataListenerServer, not the component's proto service.
 */
using System;
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    [MessageHandler]
    public class Actor_ManualRefreshMonster_Handler : AMHandler<Actor_ManualRefreshMonster>
    {
        protected override async ETTask Run(Session session, Actor_ManualRefreshMonster message)
        {
            DataListenerService dataListenerService = DataListenerServer.GetService("ManualRefreshMonster");
            DataListenerTools.AddData(dataListenerService, Msg.ManualRefreshMonster);
            DataListenerTools.SetData(dataListenerService, Msg.ManualRefreshMonster, message.Monsters);
            await ETTask.CompletedTask;
        }
    }
}
