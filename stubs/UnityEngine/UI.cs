// Stand-in for the Unity engine (UnityEngine.UI): Button, Slider, Image.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A click is onClick.Invoke().
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float _value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        // Kept within 0..1 (the default slider range); a change raises onValueChanged.
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v != _value)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class Image : MonoBehaviour
    {
    }
}
