// Stand-in for Unity's events and UI, not the real thing: listeners called in order, a Text and a
// Dropdown that only hold their values (nothing is drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Dropdown : Component
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        /// <summary>
        /// Setting this only stores the index, unlike Unity's Dropdown.value, which clamps it to
        /// the options and raises onValueChanged.
        /// </summary>
        public int value;
        public List<OptionData> options = new List<OptionData>();

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
    }
}
