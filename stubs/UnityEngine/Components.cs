// Stand-in for the Unity engine: colliders, physics, rendering, UI and scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius;
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        // Every enabled collider that overlaps the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // Only enabled sphere colliders are checked in this stub, unlike Unity, which checks
            // every collider type.
            return Engine.Colliders().FindAll(collider => Engine.Overlap(collider, position, radius)).ToArray();
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Material
    {
        public Color color;
        public Texture2D mainTexture;

        internal Material Copy() => (Material)MemberwiseClone();
    }

    public enum FilterMode
    {
        Point
    }

    public class Texture2D
    {
        public int width;
        public int height;
        public FilterMode filterMode;
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Row by row, bottom row first.
        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        // Nothing to upload without a graphics card.
        public void Apply()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

            // The click: calls every listener.
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes every object out of the scene and builds the named scene anew.
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}
