/*
 * Wraps one seat of the battery prefab as an entity and caches three of its child transforms by
 * name for positioning.
 */
using UnityEngine;

namespace ETHotfix
{
	[ObjectSystem]
	public class BatteryAwakeSystem : AwakeSystem<BatterySeat, GameObject>
	{
		public override void Awake(BatterySeat self, GameObject gameObject)
        {
            self.Awake(gameObject);
        }
	}

    /// <summary>
    /// 战车发射处
    /// </summary>
	public sealed class BatterySeat : Entity
	{
        #region 属性

        /// <summary>
        /// 战车填装坐标
        /// </summary>
        public Transform SeatTransf { get; set; }

		public Transform RoleTransf { get; set; }

        public Transform DamageTransf{get;set;}

        #endregion

        /// <summary>
        /// Reparents this entity's GameObject under the given seat object and looks up the children
        /// named Seat, Battery and Damage. Find returns null for a missing child, which leaves that
        /// property null; BatteryComponent places heroes at RoleTransf.
        /// </summary>
        public void Awake(GameObject gameObject)
        {
            //绑定ui和相关信息
            GameObject.transform.SetParent(gameObject.transform);
            // Stores this entity on an ETModel.ComponentView added to its GameObject.
            GameObject.AddComponent<ETModel.ComponentView>().Component = this;

            SeatTransf = gameObject.transform.Find("Seat");
            RoleTransf = gameObject.transform.Find("Battery");
            DamageTransf = gameObject.transform.Find("Damage");
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
        }
    }
}
