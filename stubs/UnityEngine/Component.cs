// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, Transform): the parts of an
// object and its place in the hierarchy (parent, children in order, sibling index, Find by name).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// A plain flag here: Unity sends OnEnable or OnDisable when it changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        internal List<Transform> Siblings
        {
            get { return parentTransform == null ? Engine.roots : parentTransform.children; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept; Unity recalculates the local
        /// position when it is true.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Siblings.Remove(this);
            parentTransform = newParent;
            Siblings.Add(this);
            if (gameObject.activeInHierarchy)
            {
                Engine.Wake(gameObject);
            }
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            Siblings.Remove(this);
            Siblings.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(Siblings.Count - 1);
        }

        /// <summary>
        /// A direct child by name, or a path of names separated by '/'.
        /// </summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current?.children.FirstOrDefault(c => c.name == part);
            }
            return current;
        }

        public void Translate(float x, float y, float z)
        {
            var p = localPosition;
            localPosition = new Vector3(p.x + x, p.y + y, p.z + z);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
