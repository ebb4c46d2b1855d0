/*
 * Holds the current user and keeps its gold and red diamond totals in step with server pushes,
 * through two listeners that Awake registers on newly created listener services. The handlers
 * assign the totals carried by each message rather than adding to them. They write to User, which
 * must already be set when a message arrives.
 */
using BDFramework.DataListener;
using ETModel;

namespace ETHotfix
{
    [ObjectSystemAttribute]
    public class UserComponentSystem : AwakeSystem<UserComponent>
    {
        public override void Awake(UserComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// 用户组建
    /// </summary>
    public class UserComponent : Component
    {
        public static UserComponent Instance;

        public User User { get; set; }

        public void Awake()
        {
            Instance = this;
            DataListenerTools.AddListener(DataListenerServer.Create("UpdateGold"),
                Msg.UpdateGold, (o) =>
                {
                    var updateGold = o as Actor_UpdateUserGold;
                    User.Gold = updateGold.AllGold;
                });
            
            DataListenerTools.AddListener(DataListenerServer.Create("UpdateRedDiamond"),
                Msg.UpdateRedDiamond, (o) =>
                {
                    var updateRedDiamond = o as Actor_UpdateUserRedDiamond;
                    User.RedDiamond = updateRedDiamond.AllRedDiamond;
                });
        }
    }
}
