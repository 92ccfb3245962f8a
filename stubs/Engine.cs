// Stand-in for the Unity player's frame loop, which the example and the tests drive: the scripts'
// messages, 2D physics contacts, mouse events, Invoke, tweens and the main thread's
// SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<(float due, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static readonly bool[] buttonsDown = new bool[3];
        internal static Vector3 mouse;
        static int frames;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static BoxCollider2D underMouse;
        static FrameContext context;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static float time => frames * Time.deltaTime;

        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>
        /// Empties the world and makes the engine's context the thread's current one, so awaits
        /// resume inside the frame loop.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            invokes.Clear();
            contacts.Clear();
            LeanTween.tweens.Clear();
            Array.Clear(buttonsDown);
            mouse = default;
            underMouse = null;
            frames = 0;
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Puts the cursor at screen pixels, (0, 0) at the bottom left of 1000 x 1000.
        /// </summary>
        public static void MoveMouse(float x, float y) => mouse = new Vector3(x, y, 0);

        /// <summary>
        /// The button reads as gone down during the next frame.
        /// </summary>
        public static void Press(int button) => buttonsDown[button] = true;

        public static void Frame()
        {
            foreach (var script in Scripts().Where(script => !script.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            // Exactly one FixedUpdate per frame here; Unity runs FixedUpdate zero or more times
            // per rendered frame as fixed steps fall due.
            foreach (var script in Scripts().Where(script => script.started))
            {
                Send(script, "FixedUpdate");
            }
            // Contacts here need no Rigidbody2D, and only Enter messages and trigger Exit messages
            // are sent; Unity needs a Rigidbody2D on at least one side and also sends
            // OnCollisionExit2D and the Stay messages.
            Physics();
            Mouse();
            foreach (var script in Scripts().Where(script => script.started))
            {
                Send(script, "Update");
            }
            LeanTween.Update();
            foreach (var invoke in invokes.Where(invoke => invoke.due <= time + 0.001f).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.target.gameObject.destroyed)
                {
                    Send(invoke.target, invoke.method);
                }
            }
            context.Run();
            // Removed objects get no OnDisable or OnDestroy here, unlike Unity, which sends them
            // before the object goes.
            foreach (var gameObject in destroyed)
            {
                gameObject.transform.parent = null;
                Remove(gameObject);
            }
            destroyed.Clear();
            Array.Clear(buttonsDown);
            frames++;
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (var child in gameObject.transform.children)
            {
                Remove(child.gameObject);
            }
        }

        static List<MonoBehaviour> Scripts() => objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(script => script.enabled).ToList();

        /// <summary>
        /// Awake for each script that has just become part of an active object.
        /// </summary>
        internal static void Awaken(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // Only Awake is sent, unlike Unity, which follows it with OnEnable on an enabled
            // script.
            foreach (var script in gameObject.components.OfType<MonoBehaviour>().Where(script => !script.awoken).ToList())
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            foreach (var child in gameObject.transform.children.ToList())
            {
                Awaken(child.gameObject);
            }
        }

        // Engine messages are found by name, private methods too.
        static void Send(Component target, string message, object argument = null)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }

        static void SendAll(GameObject target, string message, object argument = null)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(script, message, argument);
            }
        }

        /// <summary>
        /// Each enabled collider of an active object against each box of another object: a new
        /// overlap enters, a trigger contact that ends exits.
        /// </summary>
        static void Physics()
        {
            var colliders = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider2D>()).Where(collider => collider.enabled).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = 0; j < colliders.Count; j++)
                {
                    if (colliders[j] is BoxCollider2D box && (colliders[i] is EdgeCollider2D || i < j)
                        && colliders[i].gameObject != box.gameObject && Overlap(colliders[i], box))
                    {
                        touching.Add((colliders[i], box));
                    }
                }
            }
            foreach (var (a, b) in touching.Except(contacts).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter2D", b);
                    SendAll(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            foreach (var (a, b) in contacts.Except(touching).Where(pair => pair.Item1.isTrigger || pair.Item2.isTrigger).ToList())
            {
                if (!a.gameObject.destroyed)
                {
                    SendAll(a.gameObject, "OnTriggerExit2D", b);
                }
                if (!b.gameObject.destroyed)
                {
                    SendAll(b.gameObject, "OnTriggerExit2D", a);
                }
            }
            contacts = touching;
        }

        static bool Overlap(Collider2D collider, BoxCollider2D box)
        {
            var (min, max) = box.bounds;
            if (collider is BoxCollider2D other)
            {
                var (otherMin, otherMax) = other.bounds;
                return otherMin.x <= max.x && min.x <= otherMax.x && otherMin.y <= max.y && min.y <= otherMax.y;
            }
            var points = ((EdgeCollider2D)collider).worldPoints.ToList();
            return Enumerable.Range(1, Math.Max(points.Count - 1, 0)).Any(i => SegmentHitsBox(points[i - 1], points[i], min, max));
        }

        // Liang-Barsky clipping of the segment against the box's four sides; a point is a segment too.
        static bool SegmentHitsBox(Vector3 from, Vector3 to, Vector3 min, Vector3 max)
        {
            float enter = 0, leave = 1;
            return Clip(from.x - to.x, from.x - min.x, ref enter, ref leave) && Clip(to.x - from.x, max.x - from.x, ref enter, ref leave)
                && Clip(from.y - to.y, from.y - min.y, ref enter, ref leave) && Clip(to.y - from.y, max.y - from.y, ref enter, ref leave);
        }

        static bool Clip(float direction, float distance, ref float enter, ref float leave)
        {
            if (direction == 0)
            {
                return distance >= 0;
            }
            if (direction < 0)
            {
                enter = Math.Max(enter, distance / direction);
            }
            else
            {
                leave = Math.Min(leave, distance / direction);
            }
            return enter <= leave;
        }

        /// <summary>
        /// The box under the cursor gets OnMouseEnter and OnMouseExit as that changes, and
        /// OnMouseDown when button 0 goes down.
        /// </summary>
        static void Mouse()
        {
            var point = Camera.main.ScreenToWorldPoint(mouse);
            // The first enabled box in object order that holds the point wins, with no depth test,
            // and only Enter, Exit and Down are sent; Unity raycasts from the camera and also
            // sends OnMouseOver, OnMouseUp and OnMouseDrag.
            var box = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider2D>())
                .FirstOrDefault(candidate => candidate.enabled && SegmentHitsBox(point, point, candidate.bounds.min, candidate.bounds.max));
            if (box != underMouse)
            {
                if (underMouse != null)
                {
                    SendAll(underMouse.gameObject, "OnMouseExit");
                }
                underMouse = box;
                if (box != null)
                {
                    SendAll(box.gameObject, "OnMouseEnter");
                }
            }
            if (box != null && buttonsDown[0])
            {
                SendAll(box.gameObject, "OnMouseDown");
            }
        }

        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

            internal void Run()
            {
                for (var count = queue.Count; count > 0; count--)
                {
                    var (callback, state) = queue.Dequeue();
                    callback(state);
                }
            }
        }
    }
}
