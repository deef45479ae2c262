/*
 * Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events, EventSystems, Video, Audio,
 * InputSystem, UIElements and TextMeshPro (TMPro): plain state. As in Unity, setting a Slider,
 * Toggle or dropdown to a new value calls its onValueChanged listeners; a Slider keeps 0..1.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    // The value of a Slider, Toggle or Dropdown, with the listeners told when it changes.
    public class ValueControl<T> : Behaviour
    {
        [SerializeField] private T m_Value;

        public UnityEvent<T> onValueChanged { get; } = new UnityEvent<T>();

        protected T current
        {
            get { return m_Value; }
        }

        protected void Set(T value)
        {
            if (!EqualityComparer<T>.Default.Equals(value, m_Value))
            {
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : ValueControl<float>
    {
        public float value
        {
            get { return current; }
            // Always clamped to 0..1, because this stub has no minValue or maxValue, while Unity
            // clamps to a range that can be set.
            set { Set(Mathf.Clamp01(value)); }
        }
    }

    public class Toggle : ValueControl<bool>
    {
        public bool isOn
        {
            get { return current; }
            set { Set(value); }
        }
    }

    public class Dropdown : ValueControl<int>
    {
        public List<OptionData> options = new List<OptionData>();

        public int value
        {
            get { return current; }
            // Not clamped to the options list, unlike Unity's Dropdown, which keeps the value
            // within its options.
            set { Set(value); }
        }

        [Serializable]
        public class OptionData
        {
            public string text;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public void Stop() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.InputSystem
{
    public class InputActionReference : Object
    {
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // A TextMeshPro dropdown behaves as the UI one here.
    public class TMP_Dropdown : UnityEngine.UI.Dropdown
    {
    }
}
