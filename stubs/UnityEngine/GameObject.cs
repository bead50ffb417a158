// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation that wakes them,
// lookups over the hierarchy and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
            Engine.roots.Add(transform);
        }

        public Transform transform { get; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelfField = value;
            // Setting false calls nothing here, whereas Unity calls OnDisable on the object's
            // enabled behaviours.
            if (activeInHierarchy)
            {
                Engine.Wake(this);
            }
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds what [RequireComponent] names first; wakes the component at once when the object is
        /// active, as Unity does.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }
            var component = Attach(type);
            if (activeInHierarchy)
            {
                Engine.Wake(this);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault(c => !(c as Component).destroyed);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// This object first, then its children depth-first in order, inactive ones included.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            // Unity's GetComponentInChildren without includeInactive skips inactive objects, but
            // this walk never checks activation.
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            var own = GetComponent<T>();
            return own != null || transform.parent == null ? own : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public static GameObject Find(string name)
        {
            // Only the plain name is compared here, while Unity's Find also takes a
            // slash-separated hierarchy path.
            return Engine.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public void SendMessage(string methodName)
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
            {
                Engine.Send(behaviour, methodName);
            }
        }
    }
}
