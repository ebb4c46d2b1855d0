using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Links a GameObject back to the hotfix entity it shows.
    /// </summary>
    public class ComponentView : MonoBehaviour
    {
        public object Component { get; set; }
    }
}
