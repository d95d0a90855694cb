// Stand-in for the Unity engine: objects, GameObjects and components, written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        // Copies the template and all below it into the scene: references inside it point at the copies,
        // each copy gets lists and a material of its own.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            List<GameObject> originals = new List<GameObject>();
            original.Collect(originals);
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            foreach (GameObject obj in originals)
            {
                copies[obj] = (Object)obj.MemberwiseClone();
                foreach (Component component in obj.components)
                {
                    copies[component] = (Object)component.MemberwiseClone();
                }
            }
            foreach (Object copy in copies.Values)
            {
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = field.GetValue(copy);
                    if (value is Object reference && copies.TryGetValue(reference, out Object pointed))
                    {
                        field.SetValue(copy, pointed);
                    }
                    else if (value is Material material)
                    {
                        field.SetValue(copy, material.Copy());
                    }
                    else if (value is IList list && value is not Array)
                    {
                        IList own = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                        {
                            own.Add(item is Object inner && copies.TryGetValue(inner, out Object innerCopy) ? innerCopy : item);
                        }
                        field.SetValue(copy, own);
                    }
                }
            }
            foreach (Object copy in copies.Values)
            {
                if (copy is GameObject obj)
                {
                    Engine.Add(obj);
                }
                else if (copy is MonoBehaviour script)
                {
                    // No Awake is sent: Unity runs Awake on each copied script during Instantiate,
                    // while this stub only queues Start.
                    Engine.starting.Enqueue(script);
                }
            }
            // The root copy keeps the template's name; Unity adds "(Clone)" to it.
            GameObject root = (GameObject)copies[original];
            root.transform.position = position;
            return root;
        }

        // Takes the object out of the scene at the end of the step.
        public static void Destroy(Object obj)
        {
            // Only GameObjects are taken here; Unity's Destroy also removes a single component.
            Engine.destroying.Add((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject obj in Engine.objects)
            {
                found.AddRange(obj.GetComponents<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool inScene;

        // A new GameObject is in the scene.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour script)
            {
                Engine.starting.Enqueue(script);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            T[] found = GetComponents<T>();
            return found.Length > 0 ? found[0] : default;
        }

        internal T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        // Looks at the object itself, then below it.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            List<T> found = new List<T>();
            foreach (GameObject obj in all)
            {
                found.AddRange(obj.GetComponents<T>());
            }
            return found.ToArray();
        }

        // The object and every object below it.
        internal void Collect(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(all);
            }
        }

        public static GameObject Find(string name)
        {
            // Matches whole names only; Unity's Find also follows a path with slashes.
            return Engine.objects.Find(obj => obj.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here; Unity throws for a tag that is not in
            // its tag list.
            return Engine.objects.FindAll(obj => obj.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Transform : Component
    {
        private Vector3 place;
        private Transform up;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Zero here at first; a new Unity Transform has a localScale of one.
        /// </summary>
        public Vector3 localScale;

        // Children follow their parent.
        public Vector3 position
        {
            get => place;
            set
            {
                Vector3 move = value - place;
                place = value;
                foreach (Transform child in children)
                {
                    child.position = child.position + move;
                }
            }
        }

        public Transform parent
        {
            get => up;
            set
            {
                // The old parent keeps this transform in its children, and null throws here; Unity
                // moves the child and takes null to detach it.
                up = value;
                value.children.Add(this);
            }
        }
    }
}
