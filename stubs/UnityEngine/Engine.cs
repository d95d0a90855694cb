// Stand-in for the Unity player, which the example and the tests call in its place: the scene,
// prefabs, the frame loop, sphere triggers and scene loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Builders of the scenes that SceneManager.LoadScene can load, by name.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static Queue<MonoBehaviour> starting = new Queue<MonoBehaviour>();
        internal static List<GameObject> destroying = new List<GameObject>();
        private static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static float steps;

        // Takes a template out of the scene: it is not found and gets no messages.
        public static GameObject Prefab(GameObject template)
        {
            List<GameObject> all = new List<GameObject>();
            template.Collect(all);
            foreach (GameObject obj in all)
            {
                obj.inScene = false;
                objects.Remove(obj);
            }
            return template;
        }

        // One frame: as many fixed steps as Time.timeScale asks (a frame and a step are both 0.02 s), then Update.
        public static void Frame()
        {
            steps += Time.timeScale;
            while (steps >= 1)
            {
                steps -= 1;
                Broadcast("FixedUpdate");
                Triggers();
                // Objects passed to Destroy leave only here, after a fixed step, so with timeScale
                // below 1 they can outlast the frame; Unity removes them after the current Update
                // loop.
                foreach (GameObject obj in destroying)
                {
                    Remove(obj);
                }
                destroying.Clear();
            }
            Broadcast("Update");
        }

        /// <summary>
        /// Loading is done before this returns; Unity's SceneManager.LoadScene finishes loading
        /// only in the next frame.
        /// </summary>
        internal static void Load(string sceneName)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                Remove(obj);
            }
            starting.Clear();
            destroying.Clear();
            touching.Clear();
            scenes[sceneName]();
        }

        internal static void Add(GameObject obj)
        {
            obj.inScene = true;
            objects.Add(obj);
        }

        private static void Remove(GameObject obj)
        {
            List<GameObject> all = new List<GameObject>();
            obj.Collect(all);
            foreach (GameObject gone in all)
            {
                gone.destroyed = true;
                gone.inScene = false;
                gone.components.ForEach(component => component.destroyed = true);
                objects.Remove(gone);
            }
        }

        // Start runs once, before any other message reaches a script.
        private static void Start()
        {
            while (starting.Count > 0)
            {
                MonoBehaviour script = starting.Dequeue();
                if (script.gameObject.inScene)
                {
                    Send(script, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            Start();
            foreach (GameObject obj in objects.ToArray())
            {
                SendAll(obj, message);
            }
        }

        // Each enabled collider on an object with a Rigidbody against every other enabled collider.
        private static void Triggers()
        {
            Start();
            // No isTrigger flag is checked: Unity sends trigger messages only when one of the two
            // colliders is a trigger, while here any enabled overlapping pair with a Rigidbody on
            // at least one side gets them.
            List<SphereCollider> all = Colliders();
            HashSet<(SphereCollider, SphereCollider)> now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i].GetComponent<Rigidbody>() == null)
                {
                    continue;
                }
                for (int j = 0; j < all.Count; j++)
                {
                    bool counted = j < i && all[j].GetComponent<Rigidbody>() != null;
                    if (j != i && !counted && Overlap(all[j], all[i].transform.position, all[i].radius))
                    {
                        now.Add((all[i], all[j]));
                    }
                }
            }
            foreach ((SphereCollider a, SphereCollider b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                SendAll(a.gameObject, message, b);
                SendAll(b.gameObject, message, a);
            }
            foreach ((SphereCollider a, SphereCollider b) in touching)
            {
                if (!now.Contains((a, b)))
                {
                    SendAll(a.gameObject, "OnTriggerExit", b);
                    SendAll(b.gameObject, "OnTriggerExit", a);
                }
            }
            touching = now;
        }

        internal static List<SphereCollider> Colliders()
        {
            List<SphereCollider> all = new List<SphereCollider>();
            foreach (GameObject obj in objects)
            {
                all.AddRange(Array.FindAll(obj.GetComponents<SphereCollider>(), collider => collider.enabled));
            }
            return all;
        }

        // Spheres overlap when their centres are nearer than the sum of the radii.
        internal static bool Overlap(SphereCollider collider, Vector3 centre, float radius)
        {
            float reach = collider.radius + radius;
            return (collider.transform.position - centre).sqrMagnitude < reach * reach;
        }

        private static void SendAll(GameObject obj, string message, params object[] arguments)
        {
            foreach (MonoBehaviour script in obj.GetComponents<MonoBehaviour>())
            {
                Send(script, message, arguments);
            }
        }

        // Messages are the scripts' own methods, found by name.
        private static void Send(MonoBehaviour script, string message, params object[] arguments)
        {
            (Type, string) key = (script.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[key] = method;
            }
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
