// Stand-in for the Unity engine's events (UnityEngine.Events): listeners added at run time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        /// <summary>
        /// Only runtime listeners are held; Unity's UnityEvent also calls persistent listeners set
        /// in the Inspector.
        /// </summary>
        public void Invoke()
        {
            listeners.ToArray().ToList().ForEach(l => l());
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            listeners.ToArray().ToList().ForEach(l => l(arg0));
        }
    }
}
