// Stand-in for the Progress Bars asset (Assets.ProgressBars.Scripts): a bar holding a 0..1 value.
using UnityEngine;

namespace Assets.ProgressBars.Scripts
{
    public class GuiProgressBar : MonoBehaviour
    {
        private float value;

        public float Value
        {
            get { return value; }
            set { this.value = Mathf.Clamp01(value); }
        }
    }
}
