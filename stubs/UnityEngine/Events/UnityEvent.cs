// Stand-in of the engine's UnityEvent (UnityEngine.Events): not the engine. Holds the listeners
// added at run time and calls them in order on Invoke. Listeners are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }

        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray()) call();
        }
    }
}
