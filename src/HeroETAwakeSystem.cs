/*
 * Awake system that passes the parent Transform given at creation on to HeroET.Awake.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    [ObjectSystem]
    public class HeroETAwakeSystem : AwakeSystem<HeroET,Transform>
    {
        public override void Awake(HeroET self, Transform parent)
        {
            self.Awake(parent);
        }
    }
}
