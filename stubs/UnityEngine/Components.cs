// Stand-in for the Unity engine's built-in components (Camera, Canvas, CanvasGroup, Renderer,
// SpriteRenderer, TrailRenderer, Animator, Animation, ParticleSystem, Light, AudioSource): they keep the
// values set on them and draw, animate or play nothing. The camera maps screen, viewport and world points
// linearly as an orthographic camera looking along +z. An Animator starts from its default parameters each
// time its object is enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;

        public Camera()
        {
            all.Add(this);
        }

        // The first active camera tagged MainCamera, else the first active camera.
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                return all.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")) ?? all.Find(c => c.isActiveAndEnabled);
            }
        }

        private float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * HalfWidth, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * HalfWidth) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), Vector3.forward);
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        private Material shared;
        [NonSerialized] private Material instance;

        public bool enabled { get; set; } = true;

        // Each renderer gets its own copy of its material on first use, as in Unity.
        public Material material
        {
            get => instance ?? (instance = new Material { name = (shared?.name ?? "Default-Material") + " (Instance)", color = shared?.color ?? Color.white });
            set => shared = instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
    }

    public sealed class Animation : Behaviour
    {
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
    }

    // Emits nothing. It plays when created or activated (Unity's play on awake) and on Play, and then
    // counts as alive for its duration (5 s) plus the particles' lifetime.
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private double playedAt = Time.timeAsDouble;
        private float shapeRadius = 1f, shapeMeshScale = 1f;
        private Vector3 force;

        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startRotation { get; set; }
        public float emissionRate { get; set; } = 10f;

        public MainModule main => new MainModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule { system = this };

        public void Play() => playedAt = Time.timeAsDouble;

        public bool IsAlive() => Time.timeAsDouble < playedAt + 5f + startLifetime;

        // The modules write straight through to their system, as in Unity.
        public struct MainModule
        {
            internal ParticleSystem system;

            public float startSize
            {
                get => system.startSize;
                set => system.startSize = value;
            }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;

            public float radius
            {
                get => system.shapeRadius;
                set => system.shapeRadius = value;
            }

            public float meshScale
            {
                get => system.shapeMeshScale;
                set => system.shapeMeshScale = value;
            }
        }

        public struct ForceOverLifetimeModule
        {
            internal ParticleSystem system;

            public float x
            {
                get => system.force.x;
                set => system.force.x = value;
            }

            public float y
            {
                get => system.force.y;
                set => system.force.y = value;
            }
        }
    }
}
