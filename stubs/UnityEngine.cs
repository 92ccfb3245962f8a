// Stand-in for the Unity engine's scripting API (UnityEngine): only the members the game's scripts,
// the example and the tests call. Nothing is rendered; Engine.cs runs the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Turns about z first, then x, then y, as Unity does.
        public static Quaternion Euler(Vector3 degrees) => Axis(0, 1, 0, degrees.y) * Axis(1, 0, 0, degrees.x) * Axis(0, 0, 1, degrees.z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            var sin = MathF.Sin(degrees * MathF.PI / 360);
            return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(degrees * MathF.PI / 360));
        }

        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            Degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        static float Degrees(float radians) => (radians * 180 / MathF.PI % 360 + 360) % 360;

        internal Quaternion inverse => new Quaternion(-x, -y, -z, w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var turned = q * new Quaternion(v.x, v.y, v.z, 0) * q.inverse;
            return new Vector3(turned.x, turned.y, turned.z);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        /// <summary>
        /// Equals uses the same dot-product tolerance as ==, unlike Unity, whose Equals compares
        /// the four components exactly.
        /// </summary>
        public override bool Equals(object other) => other is Quaternion q && this == q;
        /// <summary>
        /// Every quaternion hashes to 0, unlike Unity, which hashes its components.
        /// </summary>
        public override int GetHashCode() => 0;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
    }

    // Only named by RootManager's using alias.
    public static class Random
    {
    }

    public static class Time
    {
        // One frame is one physics step.
        public const float deltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mouse;
        public static bool GetMouseButtonDown(int button) => Engine.buttonsDown[button];
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class Object
    {
        string objectName;

        internal virtual Object owner => this;

        public string name
        {
            get => owner.objectName;
            set => owner.objectName = value;
        }

        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>
        /// Clones the object with its children and components. Public and [SerializeField] fields are
        /// copied, lists and arrays anew, and references inside the clone point at the clone.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clones = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = Copy(original, null, clones);
            clone.name = original.name + "(Clone)";
            // The clone is always made active, unlike Unity, where it keeps the active state of
            // the original; so a clone of an inactive prefab is active and awoken at once here.
            clone.activeSelf = true;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (var (from, to) in clones.Where(pair => pair.Key is Component && pair.Key is not Transform))
            {
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        {
                            field.SetValue(to, Remap(field.GetValue(from), clones));
                        }
                    }
                }
            }
            Engine.Awaken(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> clones)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.parent = parent;
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (var component in original.components)
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.holder = copy;
                copy.components.Add(clone);
                clones[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, clones);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> clones)
        {
            if (value != null && clones.TryGetValue(value, out var clone))
            {
                return clone;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), clones), i);
                }
                return copy;
            }
            if (value is System.Collections.IList list)
            {
                var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Remap(item, clones));
                }
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Takes the object and its children out of play at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { holder = this };
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Only Awake is sent on activation and nothing on deactivation, unlike Unity, which
            // sends OnEnable and OnDisable.
            Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { holder = this };
            components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject holder;
        internal bool awoken, started;

        internal override Object owner => holder;
        public GameObject gameObject => holder;
        public Transform transform => holder.transform;
        public string tag => holder.tag;
        public T GetComponent<T>() => holder.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Calls the named method once that many seconds have passed.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.time + time, this, methodName));
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Returns a plain new instance without sending Awake or OnEnable, unlike Unity's
        /// CreateInstance, which sends both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>
    /// Holds the world position and rotation; a child is moved with its parent.
    /// </summary>
    public class Transform : Component
    {
        Vector3 worldPosition;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                var moved = value - worldPosition;
                worldPosition = value;
                foreach (var child in children)
                {
                    // Only the world position is kept, so a child follows its parent's moves but
                    // not its rotation or scale, unlike Unity, where a parent's rotation and scale
                    // also turn and scale its children.
                    child.position += moved;
                }
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Uses this transform's own localScale only, unlike Unity, where the parents' scale
        /// applies too.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) =>
            worldPosition + rotation * new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = rotation.inverse * (point - worldPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    /// <summary>
    /// Orthographic, on a screen of 1000 x 1000 pixels.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects
            .Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(camera => camera != null && camera.enabled);

        /// <summary>
        /// The camera's rotation is ignored here, unlike Unity, which turns the result by it and
        /// uses the real screen size and aspect.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position
            + new Vector3((screen.x - 500) * orthographicSize / 500, (screen.y - 500) * orthographicSize / 500, screen.z);
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.GetValueOrDefault(property);
    }

    // Blank placeholder art.
    public class Sprite : Object
    {
    }

    public class AnimationCurve
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class LineRenderer : Component
    {
        [SerializeField] Vector3[] positions = new Vector3[0];

        public float startWidth, endWidth;
        public Color startColor = new Color(1, 1, 1), endColor = new Color(1, 1, 1);
        public AnimationCurve widthCurve;
        public Material material;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] points) => Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
        public Vector3 GetPosition(int index) => positions[index];

        public int GetPositions(Vector3[] points)
        {
            var count = Math.Min(points.Length, positions.Length);
            Array.Copy(positions, points, count);
            return count;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>
    /// Axis-aligned: the centre is the position plus the offset, the size is scaled.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1), offset;

        internal (Vector3 min, Vector3 max) bounds
        {
            get
            {
                // Rotation is ignored, unlike Unity, where a rotated transform turns the box.
                var centre = transform.position + offset;
                var half = new Vector3(size.x * transform.localScale.x / 2, size.y * transform.localScale.y / 2, 0);
                return (centre - half, centre + half);
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] List<Vector2> points = new List<Vector2>();

        public bool SetPoints(List<Vector2> localPoints)
        {
            points = new List<Vector2>(localPoints);
            return true;
        }

        internal IEnumerable<Vector3> worldPoints => points.Select(point => transform.TransformPoint(point));
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }
}
