// Stand-in for Unity's UnityEngine.UI.Slider: holds a value kept within [minValue, maxValue]
// (rounded when wholeNumbers), re-clamped when the range changes; every change of the value raises
// onValueChanged with the new value, and setting the value it already has raises nothing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min, max = 1f, current;
        private bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value { get => current; set => Set(value); }
        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }

        private void Set(float input)
        {
            var clamped = Mathf.Clamp(input, min, max);
            if (whole) clamped = (float)System.Math.Round(clamped);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }
}
