/*
 * Converts Unity's reachability state into the 0/1/2 code. GameSdkMgr is only a settable
 * reference, with no logic here.
 */
using UnityEngine;

namespace ETModel
{
    public class SdkMgr
    {
        public GameSdkMgr GameSdkMgr { get; set; }

        /// <summary>
        /// 0 no network, 1 carrier data, 2 local area network.
        /// </summary>
        public int GetNetworkInfo()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return 1;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return 2;
                // NotReachable, and any value not matched above, gives 0.
                default:
                    return 0;
            }
        }
    }
}
