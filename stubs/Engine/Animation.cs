// Stand-in for the engine's Animator: runs a small state machine given as its controller (states
// with a length and the state that follows, triggers that lead to states, state machine
// behaviours on states), with bools and floats kept as set. Audio is recorded, not played.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class StateData
        {
            public string Name;
            public float Length;
            public string Next;
            public StateMachineBehaviour[] Behaviours;
        }

        internal readonly List<StateData> states = new List<StateData>();
        internal readonly List<(string trigger, string from, string to)> transitions = new List<(string, string, string)>();

        /// <summary>Adds a state; the first one added is the default. A state with a next one moves on after its length.</summary>
        public RuntimeAnimatorController State(string name, float length = 1, string next = null, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new StateData { Name = name, Length = length, Next = next, Behaviours = behaviours });
            return this;
        }

        /// <summary>A trigger that leads from a state (any state when null) to another.</summary>
        public RuntimeAnimatorController Trigger(string trigger, string from, string to)
        {
            transitions.Add((trigger, from, to));
            return this;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private RuntimeAnimatorController.StateData current;
        [NonSerialized] private float stateTime;
        [NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out float v) && v != 0;
        public void SetFloat(string name, float value) => parameters[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored, as the stub runs a single state machine; the engine reports
            // the state of the layer asked for.
            if (current == null) Enter(runtimeAnimatorController?.states.FirstOrDefault());
            return Info();
        }

        private AnimatorStateInfo Info() => new AnimatorStateInfo
        {
            stateName = current?.Name,
            length = current?.Length ?? 0,
            normalizedTime = current == null || current.Length <= 0 ? 1 : stateTime / current.Length
        };

        internal override void EngineEnabled()
        {
            current = null;
            triggers.Clear();
        }

        private void Enter(RuntimeAnimatorController.StateData state)
        {
            if (current != null) foreach (StateMachineBehaviour b in current.Behaviours) b.OnStateExit(this, Info(), 0);
            current = state;
            stateTime = 0;
            if (current != null) foreach (StateMachineBehaviour b in current.Behaviours) b.OnStateEnter(this, Info(), 0);
        }

        internal void Tick(float deltaTime)
        {
            if (runtimeAnimatorController == null) return;
            if (current == null) Enter(runtimeAnimatorController.states.FirstOrDefault());
            if (current == null) return;
            var transition = runtimeAnimatorController.transitions.FirstOrDefault(t => triggers.Contains(t.trigger) && (t.from == null || t.from == current.Name));
            if (transition.trigger != null)
            {
                triggers.Remove(transition.trigger);
                Enter(runtimeAnimatorController.states.First(s => s.Name == transition.to));
                return;
            }
            stateTime += deltaTime;
            foreach (StateMachineBehaviour b in current.Behaviours) b.OnStateUpdate(this, Info(), 0);
            if (current.Next != null && stateTime >= current.Length)
                Enter(runtimeAnimatorController.states.First(s => s.Name == current.Next));
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// channels and stream are ignored and no samples are kept, unlike the engine's clip; only
        /// the name and the length in seconds, samples over frequency, are set, so 44100 samples at
        /// 22050 Hz give 2.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() => Engine.Log("sound", (loop ? "loop " : "play ") + (clip != null ? clip.name : "nothing") + " on " + name);
        public void PlayOneShot(AudioClip sound) => Engine.Log("sound", "play " + (sound != null ? sound.name : "nothing") + " on " + name);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>
        /// timeToReach is ignored and nothing blends; the engine moves the mixer to this snapshot
        /// over that many seconds, while here only the snapshot's name is logged.
        /// </summary>
        public void TransitionTo(float timeToReach) => Engine.Log("sound", "snapshot " + name);
    }
}
