/*
 * Starts the hotfix side. It registers the assembly's marked systems and handlers with the
 * EventSystem, adds the scene components, sets up the UI and screen view managers from the same
 * assembly and then opens the Login screen. Update only forwards to EventSystem.Update.
 */
using System.Reflection;
using BDFramework.ScreenView;
using BDFramework.UFlux;

namespace ETHotfix
{
    /// <summary>
    /// The hotfix start, called by ETModel.Init. Components are added in the order their Awake
    /// needs: the listener services first, then the components whose services others fetch.
    /// </summary>
    public static class Init
    {
        public static void Start()
        {
            Assembly assembly = typeof(Init).Assembly;
            // Registration comes before the AddComponent calls below, so awake systems such as
            // SessionComponentAwakeSystem are already known when their components are created.
            Game.EventSystem.Add(assembly);
            Game.Scene.AddComponent<DataListenerComponent>();
            Game.Scene.AddComponent<SessionComponent>();
            Game.Scene.AddComponent<UserComponent>();
            Game.Scene.AddComponent<MonsterComponent>();
            Game.Scene.AddComponent<BackgroundComponent>();
            Game.Scene.AddComponent<BagComponent>();
            Game.Scene.AddComponent<ChargeComponent>();
            Game.Scene.AddComponent<ExchangeComponent>();
            Game.Scene.AddComponent<FlyingComponent>();
            Game.Scene.AddComponent<ItemGetComponent>();
            Game.Scene.AddComponent<NoviceComponent>();
            Game.Scene.AddComponent<ProgressBarComponent>();
            Game.Scene.AddComponent<RedPacketComponent>();
            Game.Scene.AddComponent<CannonMultipleComponent>();
            Game.Scene.AddComponent<BatteryComponent>();

            // Both managers scan the same assembly, and the Login screen opens only after both are
            // set up.
            UIManager.Inst.Init(assembly);
            ScreenViewManager.Inst.Init(assembly);
            ScreenViewManager.Inst.MainLayer.BeginNavTo(global::Game.ScreenViewEnum.Login);
        }

        public static void Update()
        {
            Game.EventSystem.Update();
        }
    }
}
