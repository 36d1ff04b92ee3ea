// Stand-in for Unity's animator (not Unity): parameters, speed and the current state's time. Clips are art, so the start
// gives a trigger or a bool its clip (length, events sent by name) and the state machine behaviours told when it ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // One layer. A trigger with a clip starts it at once; a bool with a clip starts it at the next step while no other
    // clip plays, and loops it (events again each loop) until the bool is false. A clip ends (or is cut by another):
    // its behaviours' OnStateExit run, and a finished trigger clip stays the current state, its normalizedTime past 1.
    // With no clip the state counts as a 1-second one. Triggers without a clip are dropped at the next step.
    public class Animator : Behaviour
    {
        class Clip
        {
            public string parameter;
            public float length;
            public (float time, string method)[] events = new (float, string)[0];
            public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        List<string> pendingTriggers = new List<string>();
        string lastTrigger;
        Clip clip;
        float time;
        int loops;
        bool ended;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            if (clips.TryGetValue(name, out Clip c)) Enter(c);
            else if (!pendingTriggers.Contains(name)) pendingTriggers.Add(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            normalizedTime = clip == null ? time : clip.length > 0 ? loops + time / clip.length : loops + 1
        };

        // Stand-in only: gives a trigger or bool parameter the clip it starts: length in seconds and the methods its
        // events call (by SendMessage on this object) at their times.
        public void StandInClip(string parameter, float length, params (float time, string method)[] events)
        {
            Clip c = ClipOf(parameter);
            c.length = length;
            c.events = events;
        }

        // Stand-in only: a state machine behaviour told when that parameter's clip ends.
        public void StandInBehaviour(string parameter, StateMachineBehaviour behaviour) => ClipOf(parameter).behaviours.Add(behaviour);

        Clip ClipOf(string parameter)
        {
            if (!clips.TryGetValue(parameter, out Clip c)) clips[parameter] = c = new Clip { parameter = parameter };
            return c;
        }

        bool Looping => clip != null && bools.ContainsKey(clip.parameter);

        void Enter(Clip c)
        {
            Leave();
            clip = c;
            time = 0;
            loops = 0;
            ended = false;
        }

        void Leave()
        {
            if (clip == null || ended) return;
            ended = true;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in clip.behaviours.ToList())
            {
                try { b.OnStateExit(this, info, 0); }
                catch (Exception e) { StandIn.PrintException(e); }
            }
        }

        // Once a frame, after coroutines and before LateUpdate.
        internal static void StandInStep()
        {
            foreach (Animator a in StandIn.Live<Animator>())
                if (a.enabled) a.Advance(Time.deltaTime * a.speed);
        }

        void Advance(float dt)
        {
            pendingTriggers.Clear();
            if (Looping && !GetBool(clip.parameter))
            {
                Leave();
                clip = null;
                time = 0;
            }
            if (clip == null || ended)
            {
                Clip next = clips.Values.FirstOrDefault(c => GetBool(c.parameter));
                if (next != null) Enter(next);
            }
            float from = time;
            time += dt;
            if (clip == null || ended) return;
            Clip current = clip;
            bool end = time >= current.length;
            Fire(current, from, end ? current.length : time, end);
            if (clip != current || !end) return;
            if (Looping)
            {
                time -= current.length;
                loops++;
                Fire(current, 0, time, false);
            }
            else Leave();
        }

        // Events in [from, to), or [from, to] at the clip's end.
        void Fire(Clip c, float from, float to, bool toIncluded)
        {
            foreach (var e in c.events)
            {
                if (e.time < from || e.time > to || (e.time == to && !toIncluded)) continue;
                gameObject.SendMessage(e.method);
                if (clip != c) return;
            }
        }

        internal override void OnStandInCloned(Component original)
        {
            clips = new Dictionary<string, Clip>(clips);
            bools = new Dictionary<string, bool>(bools);
            floats = new Dictionary<string, float>(floats);
        }

        // Stand-in only: for the console's `objects`.
        public override string StandInState()
        {
            var triggers = pendingTriggers.ToList();
            if (lastTrigger != null && !triggers.Contains(lastTrigger)) triggers.Add(lastTrigger);
            return "bools[" + string.Join(",", bools.Where(b => b.Value).Select(b => b.Key)) + "] triggers[" +
                   string.Join(",", triggers) + "] speed=" + speed.ToString(CultureInfo.InvariantCulture);
        }
    }
}
