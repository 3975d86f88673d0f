// Stand-in for Unity's object model (UnityEngine.dll): objects, game objects with their components,
// and the transform hierarchy, kept in memory; the Player class plays the engine's frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public string name { get; set; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        /// <summary>
        /// A destroyed object compares equal to null and tests false, as in Unity.
        /// </summary>
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// The type appears by its short name here, while Unity's ToString gives the
        /// namespace-qualified name, such as UnityEngine.Transform.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// Destroys at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj) { Player.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { Player.Destroy(obj, true); }
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool m_active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Enables or disables the behaviours of this object and its children as their activity in
        /// the hierarchy changes.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            var before = Player.Behaviours(this);
            var was = before.ConvertAll(it => it.isActiveAndEnabled);
            m_active = value;
            for (int i = 0; i < before.Count; ++i) Player.Toggle(before[i], was[i]);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components the type requires first, as the editor would have.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent attribute is added here; Unity also
                // adds the second and third types the attribute names.
                if (!components.Exists(it => need.m_Type0.IsInstanceOfType(it))) AddComponent(need.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            // The name is copied once, so renaming the game object later leaves its components'
            // names as they were; in Unity a component's name always reads and writes its game
            // object's name.
            c.name = name;
            components.Add(c);
            Player.Created(c);
            return c;
        }

        public T GetComponent<T>() { return transform.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> result) { transform.GetComponentsInChildren(false, result); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { transform.GetComponentsInChildren(includeInactive, result); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            foreach (var c in gameObject.components)
            {
                if (c is T && !c.m_destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.components.FindAll(c => c is T && !c.m_destroyed).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }

        /// <summary>
        /// This object's components, then its children's, depth first.
        /// </summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            result.AddRange(GetComponents<T>());
            foreach (var child in transform.children) child.GetComponentsInChildren(includeInactive, result);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                bool was = isActiveAndEnabled;
                m_enabled = value;
                Player.Toggle(this, was);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// The engine calls its messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
    /// OnDestroy) by name, whatever their visibility.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, System.Collections.IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_parent;
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                // World position and rotation are kept, but the local scale is not adjusted, so
                // the world scale follows the new parent's, whereas Unity keeps the world scale
                // too. Moving under a parent of other activity sends no OnEnable or OnDisable
                // here, while Unity sends them as activity in the hierarchy changes.
                var world = position;
                var rot = rotation;
                if (m_parent != null) m_parent.children.Remove(this);
                m_parent = value;
                if (value != null) value.children.Add(this);
                position = world;
                rotation = rot;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public System.Collections.IEnumerator GetEnumerator() { return children.GetEnumerator(); }

        /// <summary>
        /// The descendant at a slash-separated path of names, or null.
        /// </summary>
        public Transform Find(string path)
        {
            Transform at = this;
            foreach (var part in path.Split('/'))
            {
                at = at.children.Find(c => c.gameObject.name == part);
                if (at == null) return null;
            }
            return at;
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition); }
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                var local = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
                var s = m_parent.lossyScale;
                m_localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // Unity sets the rotation to FromToRotation(Vector3.right, value); here forward is
            // taken as value × up, so any vertical part of value is dropped and the transform
            // stays upright.
            set { rotation = Quaternion.LookRotation(Vector3.Cross(value, Vector3.up), Vector3.up); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The rectangle around the position, in screen pixels (the layout is not computed here).
        /// </summary>
        public Rect rect { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Whether the point lies in the rectangle placed at the transform's position; UI is taken as a
        /// screen overlay, so the camera is not used.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            float x = screenPoint.x - rect.position.x - rect.rect.x, y = screenPoint.y - rect.position.y - rect.rect.y;
            return x >= 0 && x <= rect.rect.width && y >= 0 && y <= rect.rect.height;
        }
    }
}
