/*
 * Awake system that forwards NoviceComponent's awake event to its Awake method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class NoviceComponentSystem : AwakeSystem<NoviceComponent>
    {
        public override void Awake(NoviceComponent self)
        {
            self.Awake();
        }
    }
}
