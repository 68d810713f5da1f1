// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityEvent<T0> keep the listeners added
// to them (the scene's wiring, added by the builder with AddListener) and call them in order on
// Invoke; UnityAction is the listener delegate.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        private List<System.Delegate> calls = new List<System.Delegate>();

        internal void Add(System.Delegate call) => calls.Add(call);
        internal void Remove(System.Delegate call) => calls.Remove(call);
        /// <summary>A copy, so a listener may add or remove listeners while the event runs.</summary>
        internal System.Delegate[] Calls => calls.ToArray();
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls) call();
        }
    }

    [System.Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls) call(arg0);
        }
    }
}
