// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, Transform, RectTransform), not Unity itself.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }

        public Vector3 right { get; set; }

        /// <summary>
        /// worldPositionStays is ignored here, whereas Unity keeps the world position when it is
        /// true; this stub only relinks the parent.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Detach();
            Attach(parent);
        }

        internal void Detach()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = null;
        }

        internal void Attach(Transform parent)
        {
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
            else Engine.roots.Add(gameObject);
        }

        public Transform Find(string name) => children.Find(t => t.gameObject.name == name);

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
