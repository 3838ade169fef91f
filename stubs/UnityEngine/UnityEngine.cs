// A plain stand-in for the Unity engine: only what the weapon scripts and PlayerWeapons call,
// and Engine.Frame, which plays one frame as Unity's player loop would. No rendering, no collision response.
using System.Collections;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new(x, y, z);

        public static Vector3 zero => default;
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public Vector3 normalized => new(N.Vector3.Normalize(n));

        public static float Distance(Vector3 a, Vector3 b) => (a - b).n.Length();

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) / distance * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.n - b.n);
        public static Vector3 operator *(Vector3 a, float d) => new(a.n * d);
        public static Vector3 operator /(Vector3 a, float d) => new(a.n / d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public enum ForceMode { Impulse }

    public class Object
    {
        public string name;
        internal float destroyAt = float.PositiveInfinity;
        internal bool destroyed;

        // as in Unity, a destroyed object equals null
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original)
        {
            // The copy keeps the original's name here, unlike Unity, which adds "(Clone)" to it.
            var copy = (GameObject)original.MemberwiseClone();
            copy.components = new();
            original.components.ForEach(c => ((Component)c.MemberwiseClone()).AttachTo(copy));
            Engine.Scene.Add(copy);
            return copy;
        }

        /// <summary>
        /// Engine.Frame removes only GameObjects, so destroying a component here just sets its time
        /// and the component stays, unlike Unity, which removes it.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
    }

    public class GameObject : Object
    {
        public int layer;
        public bool activeSelf = true;
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Scene.Add(this);
        }

        public Transform transform => GetComponent<Transform>();
        public T AddComponent<T>() where T : Component, new() => (T)new T().AttachTo(this);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Only the flag changes: Engine.Frame still updates an inactive object and Physics still
        /// hits it, unlike Unity, which stops its behaviours and colliders.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component AttachTo(GameObject owner)
        {
            gameObject = owner;
            owner.components.Add(this);
            return this;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new() { q = N.Quaternion.Identity };
        // no parents here, so the local rotation is the rotation
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 forward => new(N.Vector3.Transform(Vector3.forward.n, rotation.q));

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => (this.position, this.rotation) = (position, rotation);

        public void Rotate(Vector3 axis, float angle) => rotation.q *= N.Quaternion.CreateFromAxisAngle(axis.normalized.n, angle * MathF.PI / 180f);
    }

    public class Camera : Component { }

    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing here reads useGravity or angularVelocity, so bodies never fall or spin, and
        /// useGravity starts false, unlike Unity, where it starts true.
        /// </summary>
        public bool useGravity, isKinematic;
        public Vector3 velocity, angularVelocity;

        // an impulse on a body of unit mass
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        private Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Every running coroutine is resumed once per frame whatever it yielded, unlike
                // Unity, which waits for what was yielded, such as WaitForSeconds.
                Engine.coroutines.Add(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.Remove(routine);

        internal void Call(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public static class Physics
    {
        static IEnumerable<Collider> On(LayerMask layerMask) =>
            Engine.Scene.Where(g => (layerMask.value >> g.layer & 1) != 0).SelectMany(g => g.components.OfType<Collider>());

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask)
        {
            hitInfo = default;
            bool found = false;
            N.Vector3 d = direction.normalized.n;
            foreach (var c in On(layerMask))
            {
                N.Vector3 toCentre = (c.transform.position - origin).n;
                float along = N.Vector3.Dot(toCentre, d), miss = toCentre.LengthSquared() - along * along;
                float t = along - MathF.Sqrt(c.radius * c.radius - miss);
                if (t >= 0 && t <= maxDistance)
                {
                    maxDistance = t;
                    found = true;
                    hitInfo.point = origin + new Vector3(d) * t;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, LayerMask layerMask) =>
            On(layerMask).Where(c => Vector3.Distance(position, c.transform.position) <= radius + c.radius).ToArray();
    }

    public static class Input
    {
        internal static HashSet<string> held = new(), last = new();
        public static bool GetKeyDown(string name) => held.Contains(name) && !last.Contains(name);
        public static bool GetMouseButton(int button) => held.Contains("mouse " + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static bool GetMouseButtonUp(int button) => last.Contains("mouse " + button) && !GetMouseButton(button);
    }

    public static class Time
    {
        public static float time, deltaTime;
    }

    // The engine's own part: the scene and the frame loop.
    public static class Engine
    {
        public static readonly List<GameObject> Scene = new();
        internal static readonly List<IEnumerator> coroutines = new();
        internal static readonly List<(MonoBehaviour behaviour, string method, float at)> invokes = new();

        public static void Reset()
        {
            Scene.Clear();
            coroutines.Clear();
            invokes.Clear();
            Input.held.Clear();
            Time.time = 0f;
        }

        // Plays one frame of deltaTime seconds with these keys and buttons ("mouse 0") held.
        public static void Frame(float deltaTime, params string[] held)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.last = Input.held;
            Input.held = new(held);
            var behaviours = Scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            // coroutines started in this frame resume from the next one
            var resumed = coroutines.ToList();
            behaviours.ForEach(b => b.Call("Update"));
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                i.behaviour.Call(i.method);
            }
            coroutines.RemoveAll(c => resumed.Contains(c) && !c.MoveNext());
            behaviours.ForEach(b => b.Call("LateUpdate"));
            foreach (var r in Scene.Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null && !r.isKinematic))
            {
                r.transform.position += r.velocity * deltaTime;
            }
            foreach (var g in Scene.Where(g => g.destroyAt <= Time.time).ToList())
            {
                g.destroyed = true;
                Scene.Remove(g);
            }
        }
    }
}
