/*
 * Order matters. The main-thread context is installed before any async code, then the model
 * components, then the hotfix start. Each frame updates the model before the hotfix.
 */
using System.Threading;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// The program's start, on the scene object "Global".
    /// </summary>
    public class Init : MonoBehaviour
    {
        private void Start()
        {
            SynchronizationContext.SetSynchronizationContext(MainThreadSynchronizationContext.Instance);
            Game.Scene.AddComponent<TimerComponent>();
            Game.Scene.AddComponent<SoundComponent>();
            ETHotfix.Init.Start();
        }

        private void Update()
        {
            Game.Update();
            ETHotfix.Init.Update();
        }
    }
}
