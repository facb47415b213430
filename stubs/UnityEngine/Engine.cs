// Stand-in for the Unity engine's player loop, not Unity itself: the scene's roots and the frames
// (Start once before the first Update, then Update and OnGUI each frame, Destroy at the end of the frame).
// The host program (the example, the tests) calls it, as Unity's player would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<string> drawn = new List<string>();
        internal static string pressed;

        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>What OnGUI drew in the last frame: labels, and buttons in brackets.</summary>
        public static IReadOnlyList<string> Drawn => drawn;

        /// <summary>Every object of the scene, roots first, each followed by its children.</summary>
        public static IEnumerable<GameObject> Hierarchy()
        {
            foreach (var root in roots.ToArray())
                foreach (var gameObject in Walk(root))
                    yield return gameObject;
        }

        private static IEnumerable<GameObject> Walk(GameObject gameObject)
        {
            yield return gameObject;
            foreach (var child in gameObject.transform.children.ToArray())
                foreach (var descendant in Walk(child.gameObject))
                    yield return descendant;
        }

        /// <summary>The input presses the OnGUI button of this text; GUI.Button returns true for it once.</summary>
        public static void PressGuiButton(string text) => pressed = text;

        public static void Reset()
        {
            roots.Clear();
            doomed.Clear();
            drawn.Clear();
            pressed = null;
        }

        public static void RunFrame()
        {
            foreach (var behaviour in ActiveBehaviours())
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.started) Call(behaviour, "Update");
            drawn.Clear();
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.started) Call(behaviour, "OnGUI");
            foreach (var obj in doomed.ToArray())
                if (obj is GameObject gameObject && !gameObject.destroyed)
                {
                    gameObject.transform.Detach();
                    foreach (var each in Walk(gameObject)) each.destroyed = true;
                }
            doomed.Clear();
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (var gameObject in Hierarchy())
                if (gameObject.activeInHierarchy)
                    foreach (var component in gameObject.components)
                        if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
            return behaviours;
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            if (!behaviour.gameObject.activeInHierarchy) return;
            var key = (behaviour.GetType(), message);
            if (!Methods.TryGetValue(key, out var method))
                Methods[key] = method = behaviour.GetType().GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
