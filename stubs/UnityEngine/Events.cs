// Stand-in for Unity (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners and persistent calls (set in a prefab), the persistent ones run first on Invoke.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A call set in the editor: the public method so named on the target's first component having it, given the constant argument if set, else the event's.
    [Serializable]
    internal class PersistentCall
    {
        public GameObject target;
        public string method, argument;

        public void Invoke(object arg)
        {
            foreach (var c in target.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethod(method);
                if (m == null) continue;
                var ps = m.GetParameters();
                if (ps.Length == 1 && argument != null) arg = Convert.ChangeType(argument, ps[0].ParameterType, CultureInfo.InvariantCulture);
                Engine.Call(c, m, ps.Length == 1 ? new[] { arg } : null);
                return;
            }
            Debug.LogError($"Persistent call: {target.name} has no method '{method}'");
        }
    }

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var p in persistentCalls) p.Invoke(null); foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var p in persistentCalls) p.Invoke(arg0); foreach (var c in calls.ToArray()) c(arg0); }
    }
}
