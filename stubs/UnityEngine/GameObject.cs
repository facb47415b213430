// Stand-in for the Unity engine (UnityEngine.GameObject), not Unity itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool sceneRoot)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            if (sceneRoot) Engine.roots.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value) => _active = value;

        /// <summary>
        /// Unity calls Awake and OnEnable on a new MonoBehaviour of an active object right away;
        /// this stub only attaches the component.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;

        public static GameObject Find(string name)
        {
            foreach (var gameObject in Engine.Hierarchy())
                if (gameObject.activeInHierarchy && gameObject.name == name)
                    return gameObject;
            return null;
        }
    }
}
