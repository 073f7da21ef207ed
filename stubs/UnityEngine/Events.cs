// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists. Listeners
// added by code live with the object; persistent calls (what a scene or prefab wires in the
// inspector) are serialized, so Instantiate copies them with their targets remapped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Wires a public method of a component, as the inspector does; with no fixed
        /// argument the event's own value is passed.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public IEnumerable<PersistentCall> PersistentCalls { get { return m_PersistentCalls; } }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                var args = call.argument != null ? new[] { call.argument } : eventArgs;
                var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == call.methodName).ToList();
                var m = methods.FirstOrDefault(x => x.GetParameters().Length == args.Length);
                if (m == null) { m = methods.First(x => x.GetParameters().Length == 0); args = new object[0]; }
                Guard(() => m.Invoke(call.target, args.Length == 0 ? null : args));
            }
        }

        protected static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.LogException(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var l in listeners.ToArray()) Guard(() => l());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (var l in listeners.ToArray()) Guard(() => l(arg));
        }
    }
}
