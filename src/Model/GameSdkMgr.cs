/*
 * Relays native callbacks to managed listeners. Each public method takes the message string and
 * raises the matching delegate or event; if nothing is subscribed, nothing happens.
 */
using System;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Sits on "Global"; the native side calls its methods by message name.
    /// </summary>
    public class GameSdkMgr : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field, not an event, so any holder can replace or clear the listener
        /// outright.
        /// </summary>
        public Action<string> OnWxLoginCallback;

        public event Action OnEnterBackGround;
        public event Action OnExitBackGround;
        public event Action<string> OnAliPayCallback;

        public void WxLoginCallback(string result)
        {
            OnWxLoginCallback?.Invoke(result);
        }

        public void EnterBackGround(string msg)
        {
            OnEnterBackGround?.Invoke();
        }

        public void ExitBackGround(string msg)
        {
            OnExitBackGround?.Invoke();
        }

        public void AliPayCallback(string result)
        {
            OnAliPayCallback?.Invoke(result);
        }

        /// <summary>
        /// Unity's own pause notice raises the same events, so a listener may receive both this and
        /// the native message.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                OnEnterBackGround?.Invoke();
            }
            else
            {
                OnExitBackGround?.Invoke();
            }
        }
    }
}
