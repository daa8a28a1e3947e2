// Stand-in for the Unity engine's Animator: a small state machine driven by host-given controller data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateLength;
        internal float timeInState;

        public float normalizedTime
        {
            get { return stateLength > 0f ? timeInState / stateLength : timeInState; }
        }

        public bool IsName(string name)
        {
            string current = stateName ?? "";
            return name == current || name == "Base Layer." + current;
        }
    }

    /// <summary>Host-facing controller data (the stand-in for a controller asset): states and transitions.</summary>
    public class AnimatorController
    {
        internal enum Kind
        {
            Trigger,
            Bool,
            Exit
        }

        internal class State
        {
            public string name;
            public float length;
        }

        internal class Transition
        {
            public string from;
            public Kind kind;
            public int parameter;
            public bool value;
            public string to;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        internal string defaultState;

        public void AddState(string name, float lengthSeconds, bool isDefault = false)
        {
            states.Add(new State { name = name, length = lengthSeconds });
            if (isDefault || defaultState == null)
            {
                defaultState = name;
            }
        }

        public void AddTriggerTransition(string fromOrNullForAny, string trigger, string to)
        {
            transitions.Add(new Transition { from = fromOrNullForAny, kind = Kind.Trigger, parameter = Animator.StringToHash(trigger), to = to });
        }

        public void AddBoolTransition(string fromOrNullForAny, string boolName, bool value, string to)
        {
            transitions.Add(new Transition { from = fromOrNullForAny, kind = Kind.Bool, parameter = Animator.StringToHash(boolName), value = value, to = to });
        }

        public void AddExitTransition(string from, string to)
        {
            transitions.Add(new Transition { from = from, kind = Kind.Exit, to = to });
        }

        internal float LengthOf(string name)
        {
            foreach (State s in states)
            {
                if (s.name == name)
                {
                    return s.length;
                }
            }
            return 0f;
        }
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
        public float speed = 1f;

        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] private string state;
        [NonSerialized] private float timeInState;

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char ch in name ?? "")
                {
                    h = (h ^ ch) * 16777619;
                }
                return (int)h;
            }
        }

        public void SetTrigger(string name)
        {
            triggers.Add(StringToHash(name));
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        public void Play(string stateName)
        {
            state = stateName;
            timeInState = 0f;
        }

        /// <summary>
        /// The layerIndex is ignored because this stub has a single layer, whereas Unity answers
        /// for the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo
            {
                stateName = state,
                stateLength = controller != null ? controller.LengthOf(state) : 0f,
                timeInState = timeInState
            };
        }

        public bool IsInTransition(int layerIndex)
        {
            // This is always false because states switch at once, whereas Unity's Animator returns
            // true while a transition is blending.
            return false;
        }

        private void EnsureState()
        {
            if (state == null)
            {
                state = controller != null && controller.defaultState != null ? controller.defaultState : "";
            }
        }

        /// <summary>Called by EngineLoop once a frame: moves time on and takes at most one transition.</summary>
        internal void Advance()
        {
            EnsureState();
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            timeInState += dt * speed;
            if (controller == null)
            {
                return;
            }
            foreach (AnimatorController.Transition t in controller.transitions)
            {
                if (t.from != null && t.from != state)
                {
                    continue;
                }
                bool take = false;
                switch (t.kind)
                {
                    case AnimatorController.Kind.Trigger:
                        take = triggers.Remove(t.parameter);
                        break;
                    case AnimatorController.Kind.Bool:
                        take = GetBool(t.parameter) == t.value && !(t.from == null && t.to == state);
                        break;
                    case AnimatorController.Kind.Exit:
                        // An exit here waits for the full state length and then switches
                        // instantly, whereas in Unity the exit time is set per transition and the
                        // switch blends over its duration.
                        take = t.from != null && timeInState >= controller.LengthOf(state);
                        break;
                }
                if (take)
                {
                    state = t.to;
                    timeInState = 0f;
                    return;
                }
            }
        }
    }
}
