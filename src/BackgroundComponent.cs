/*
 * Shows the scene's background sprite and swaps it between a normal and a boss image when
 * automatic or manual monster-refresh data arrives. The awake system forwards to Awake. Awake
 * records the static instance, sets up a SpriteRenderer on the component's GameObject and
 * registers both listeners. Dispose clears the instance. Both listeners run the same logic over
 * the received monster list.
 */
using BDFramework.DataListener;
using BDFramework.ResourceMgr;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    [ObjectSystemAttribute]
    public class BackgroundComponentSystem : AwakeSystem<BackgroundComponent>
    {
        public override void Awake(BackgroundComponent self)
        {
            self.Awake();
        }
        
    }

    public class BackgroundComponent : Component
    {
        public static BackgroundComponent Instance { get; set; }

        private SpriteRenderer spriteRenderer;
        
        public void Awake()
        {
            Instance = this;
            GameObject.layer = LayerNames.GetLayerInt("Background");
            // The sprite is taken from the SpriteRenderer on the loaded prefab, not from an
            // instantiated copy of it.
            var sprite = BResources.Load<GameObject>("Prefabs/BackGround/background").GetComponent<SpriteRenderer>().sprite;

            spriteRenderer = GameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            // A sorting order of -10 draws the background behind sprites in the same sorting layer
            // that have a higher order.
            spriteRenderer.sortingOrder = -10;
            GameObject.transform.position = new Vector3(0, 1.76f, 0);

            DataListenerTools.AddListener(DataListenerServer.GetService("AutoRefreshMonster"),
                Msg.AutoRefreshMonster, o =>
                {
                    // The loop rewrites the sprite and position for every monster, so the last
                    // entry in the list decides the final background; an empty list leaves it
                    // unchanged.
                    foreach (var m in o as Google.Protobuf.Collections.RepeatedField<Monster>)
                    {
                    
                        if (m.IsBoos)
                        {
                            spriteRenderer.sprite = BResources.Load<GameObject>("Prefabs/BackGround/bossbg").GetComponent<SpriteRenderer>().sprite;
                            // The boss image is placed at the origin, while the normal one is
                            // raised by 1.76 on y, matching the position set in Awake.
                            GameObject.transform.position = new Vector3(0, 0);
                        }
                        else
                        {
                            spriteRenderer.sprite = BResources.Load<GameObject>("Prefabs/BackGround/background").GetComponent<SpriteRenderer>().sprite;
                            GameObject.transform.position = new Vector3(0, 1.76f, 0);
                        }
                    }
                });
            
            DataListenerTools.AddListener(DataListenerServer.GetService("ManualRefreshMonster"),
                Msg.ManualRefreshMonster, o =>
                {
                    foreach (var m in o as Google.Protobuf.Collections.RepeatedField<Monster>)
                    {
                    
                        if (m.IsBoos)
                        {
                            spriteRenderer.sprite =  BResources.Load<GameObject>("Prefabs/BackGround/bossbg").GetComponent<SpriteRenderer>().sprite;
                            GameObject.transform.position = new Vector3(0, 0);
                        }
                        else
                        {
                            spriteRenderer.sprite = BResources.Load<GameObject>("Prefabs/BackGround/background").GetComponent<SpriteRenderer>().sprite;
                            GameObject.transform.position = new Vector3(0, 1.76f, 0);
                        }
                    }
                });
        }
        
        public override void Dispose()
        {
            base.Dispose();
            Instance = null;
        }
    }
}
