/*
 * Handles the CannonMultipleUnLock event by passing the id and unlock flag to the scene's
 * CannonMultipleComponent.UnLock.
 */
using ETModel;

namespace ETHotfix
{
	[Event("CannonMultipleUnLock")]
	public class CannonMultipleUnLockEvent_NotifyWatcher : AEvent<int,bool>
	{
		public override void Run(int cannonMultipleId, bool isUnLock)
		{
			Game.Scene.GetComponent<CannonMultipleComponent>().UnLock(cannonMultipleId,isUnLock);
		}
	}
}
