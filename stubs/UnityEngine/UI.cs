// Stand-in for Unity's UI (UnityEngine.UI): buttons, toggles, sliders, dropdowns and images. The
// events are runtime listeners, so a clone starts with none.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>
        /// Raises onValueChanged only when the value changes.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// This is a plain field, with no clamping to a range and no onValueChanged, though Unity's
        /// Slider.value gives both.
        /// </summary>
        public float value;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        [SerializeField] int m_Value;

        public List<OptionData> options = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get { return m_Value; }
            set
            {
                // Unity clamps the value to the option indices, but any int is stored here.
                if (m_Value != value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> labels)
        {
            options.AddRange(labels.Select(label => new OptionData { text = label }));
        }
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
    }
}
