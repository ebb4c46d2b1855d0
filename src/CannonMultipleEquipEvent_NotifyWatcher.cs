/*
 * Handles the CannonMultipleEquip event by passing the id and equip flag to the scene's
 * CannonMultipleComponent.Equip.
 */
using ETModel;

namespace ETHotfix
{
	[Event("CannonMultipleEquip")]
	public class CannonMultipleEquipEvent_NotifyWatcher : AEvent<int,bool>
	{
		public override void Run(int cannonMultipleId, bool isEquip)
		{
			Game.Scene.GetComponent<CannonMultipleComponent>().Equip(cannonMultipleId,isEquip);
		}
	}
}
