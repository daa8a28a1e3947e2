// Stand-in for the Unity engine's Input, KeyCode, Touch and TouchPhase: keys and touches filled in by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        private static Touch[] currentTouches = new Touch[0];

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        /// <summary>True only on the first frame the key is held.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !heldLastFrame.Contains(key);
        }

        public static Touch[] touches
        {
            get { return (Touch[])currentTouches.Clone(); }
        }

        public static int touchCount
        {
            get { return currentTouches.Length; }
        }

        /// <summary>Host-facing: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        /// <summary>Host-facing: the touches the next frames see (until changed).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
        }

        /// <summary>Host-facing: releases every key and touch.</summary>
        public static void Clear()
        {
            held.Clear();
            heldLastFrame.Clear();
            currentTouches = new Touch[0];
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }
    }
}
