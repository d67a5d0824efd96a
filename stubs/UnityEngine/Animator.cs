// Stand-in for the Unity engine (not rebuilt): Animator with parameters that read back, states, and animation events
// that the host sets up (a method sent by name some seconds of scaled time after a state starts).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string defaultState = "";
        string state;
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, float> weights = new Dictionary<int, float>();
        List<(string state, float seconds, string method)> events = new List<(string, float, string)>();
        List<(float at, string method)> pending = new List<(float, string)>();

        public void AddEvent(string state, float seconds, string methodName) => events.Add((state, seconds, methodName));
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out var v) ? v : layer == 0 ? 1 : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(state ?? defaultState);
        public void Play(string stateName) { state = stateName; Begin(stateName); }
        void Begin(string s)
        {
            pending.Clear();
            foreach (var e in events) if (e.state == s) pending.Add((Time.time + e.seconds, e.method));
        }

        // First activation: the default state starts.
        internal override void HostAwake() { if (state == null) Begin(defaultState); }
        internal override void Cloned()
        {
            ints = new Dictionary<string, int>(ints); bools = new Dictionary<string, bool>(bools);
            weights = new Dictionary<int, float>(weights); events = new List<(string, float, string)>(events);
            pending = new List<(float, string)>(); state = null;
        }
        // Each frame: sends the events that are due while the object is active.
        internal void Tick()
        {
            if (!go.activeInHierarchy) return;
            foreach (var p in pending.FindAll(p => p.at <= Time.time)) if (pending.Remove(p)) EngineHost.SendMessage(go, p.method);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name) { this.name = name; }
        public bool IsName(string stateName) => name == stateName || (name != null && name.EndsWith("." + stateName));
    }
}
