// Stand-in for the Unity engine (not on this machine): Animator records its parameters; animation
// events that the host gives it are sent by SendMessage that long after it was enabled.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;
        /// <summary>Animation events (seconds after enabling, method): the host's part of a clip.</summary>
        public List<(float seconds, string method)> events = new List<(float, string)>();
        float enabledAt;
        int fired;
        public List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }

        internal override void OnEnabledInternal() { enabledAt = Time.time; fired = 0; }
        internal void FireEvents()
        {
            while (enabled && fired < events.Count && Time.time - enabledAt >= events[fired].seconds - 1e-5f)
                gameObject.SendMessage(events[fired++].method);
        }
    }
}
