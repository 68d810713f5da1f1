// Stand-in for Unity's UnityEngine.Animator: holds its parameters by hash (names go through
// StringToHash) and plays no animation. Its animation events come from clips that the scene builder
// declares (AddClip), as an animation clip holds them: a clip starts when the trigger it waits for
// is set or its bool turns true (a trigger set again restarts it; the bool turning false stops it),
// and after its delay in the animator's scaled time it sends its message to the animator's object.
// A clip may also need a bool to hold when it starts, as a state's transition condition does.
// A trigger that no clip waits for is dropped at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class Clip
        {
            internal int parameter;
            internal float delay;
            internal string message;
            internal object argument;
            internal string condition;
        }

        readonly List<Clip> clips = new List<Clip>();
        [NonSerialized] readonly List<KeyValuePair<Clip, float>> playing = new List<KeyValuePair<Clip, float>>();
        [NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> ints = new Dictionary<int, int>();

        /// <summary>A stable 32-bit FNV-1a hash of the name.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        /// <summary>
        /// Host API: declares a clip that waits for the trigger or bool named parameter and, delay
        /// seconds after it starts, sends message (with argument, if any) to the animator's object.
        /// With a condition, the clip starts only while that bool is true ("!Name": while false).
        /// </summary>
        public void AddClip(string parameter, float delay, string message, object argument = null, string condition = null)
        {
            clips.Add(new Clip { parameter = StringToHash(parameter), delay = delay, message = message, argument = argument, condition = condition });
        }

        public bool GetBool(int id) { return bools.TryGetValue(id, out var v) && v; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public float GetFloat(int id) { return floats.TryGetValue(id, out var v) ? v : 0f; }
        public int GetInteger(int id) { return ints.TryGetValue(id, out var v) ? v : 0; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetBool(int id, bool value)
        {
            bool was = GetBool(id);
            bools[id] = value;
            if (value && !was) SetTrigger(id);
            if (!value) playing.RemoveAll(p => p.Key.parameter == id);
        }

        public void SetTrigger(int id)
        {
            foreach (var clip in clips)
            {
                if (clip.parameter != id) continue;
                if (clip.condition != null && GetBool(clip.condition.TrimStart('!')) == clip.condition.StartsWith("!")) continue;
                playing.RemoveAll(p => p.Key == clip);
                playing.Add(new KeyValuePair<Clip, float>(clip, clip.delay));
            }
        }

        /// <summary>Advances the playing clips by deltaTime seconds, sending the events that come due.</summary>
        public void Update(float deltaTime)
        {
            var due = new List<Clip>();
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                float left = playing[i].Value - deltaTime;
                if (left <= 0f)
                {
                    due.Insert(0, playing[i].Key);
                    playing.RemoveAt(i);
                }
                else playing[i] = new KeyValuePair<Clip, float>(playing[i].Key, left);
            }
            foreach (var clip in due) gameObject.SendMessage(clip.message, clip.argument);
        }

        /// <summary>The engine's per-frame message.</summary>
        void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>The engine's message: the state machine starts in its default state, whose clip
        /// (declared for the parameter "") plays from its start.</summary>
        void OnEnable()
        {
            SetTrigger(StringToHash(""));
        }
    }
}
