// Stand-in for the Unity engine: UnityEngine.Events. A persistent call (what the inspector wires:
// a target object, a method name and an optional fixed argument; a method without parameters may
// also take an event that has one) is copied with its event by Instantiate and pointed at the
// copy; runtime listeners are not copied, as in the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            object[] args = hasArgument ? new[] { argument } : eventArgs;
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length != args.Length)
                .First(m => m.GetParameters().Length == args.Length || m.GetParameters().Length == 0);
            method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>Wires a call as the inspector would: target.methodName(), or with a fixed argument.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }
        public void RemoveAllListeners() { listeners.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
            foreach (var d in listeners.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
