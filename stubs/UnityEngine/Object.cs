// Stand-in for Unity's UnityEngine object model (Object, GameObject, components): only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only the component types listed in prefabTypes are created anew, so field values and
        /// child objects are not copied, unlike Unity, which clones the whole object. Only a
        /// GameObject may be passed here.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)", false);
            foreach (Type type in ((GameObject)original).prefabTypes)
            {
                copy.Add((Component)Activator.CreateInstance(type));
            }
            Engine.objects.Add(copy);
            Engine.AwakeAll(copy);
            return copy;
        }

        /// <summary>
        /// The rotation is ignored here, unlike Unity, which applies it to the clone.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static void Destroy(Object obj) { Engine.destroyQueue.Add((GameObject)obj); }
        public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).keep = true; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal List<Type> prefabTypes;
        internal bool keep;
        bool active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            Add(new Transform());
            if (live) Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.AwakeAll(this);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = Add((Component)Activator.CreateInstance(type));
            if (Engine.objects.Contains(this)) Engine.AwakeAll(this);
            return component;
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A component without the method is skipped silently, unlike Unity, which by default logs
        /// an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = Engine.FindMethod(component.GetType(), methodName);
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;

        public Transform parent
        {
            get { return mParent; }
            set { mParent?.children.Remove(this); mParent = value; value?.children.Add(this); }
        }

        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.Resume(new Engine.Coroutine { owner = this, routine = routine });
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        /// <summary>
        /// Gives the first active camera of any kind, unlike Unity, which needs the MainCamera tag.
        /// </summary>
        public static Camera main { get { return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width * (0.5f + (p.x - c.x) / (2f * orthographicSize * aspect)), Screen.height * (0.5f + (p.y - c.y) / (2f * orthographicSize)), p.z - c.z);
        }
    }
}
