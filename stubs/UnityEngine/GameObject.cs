// Stand-in for UnityEngine.GameObject (Unity is not on this machine): components, active state through the
// hierarchy with the lifecycle calls that go with it, tags, and the scene-wide Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;

        /// <summary>
        /// Any string can be stored as a tag here, unlike Unity, which throws when the tag being
        /// set is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Only the first listed type can make this a RectTransform, and the loop below skips
            // every Transform type, so a RectTransform listed later is dropped unless some
            // component's RequireComponent asks for it; Unity gives the object a RectTransform
            // wherever it is listed.
            Add(typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault() ?? typeof(object)) ? new RectTransform() : new Transform());
            Engine.Register(this);
            foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>Stand-in only: marks this hierarchy as an asset (a prefab), outside the scene: no lifecycle,
        /// not found by FindObjectOfType; Instantiate puts a copy into the scene.</summary>
        public GameObject AsPrefab()
        {
            foreach (var t in transform.SelfAndDescendants()) t.gameObject.isAsset = true;
            return this;
        }

        internal bool InScene { get { return !isAsset && !destroyed; } }

        void Add(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in req.types)
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(c);
            Add(c);
            if (c is Behaviour b) Engine.AddBehaviour(b);
            if (activeInHierarchy && InScene) Engine.Awaken(c);
            return c;
        }

        internal void SwapTransform(Transform next)
        {
            next.gameObjectRef = this;
            components[0] = next;
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // The walk also climbs through inactive objects, unlike Unity, whose
            // GetComponentInParent without includeInactive passes over objects that are not
            // active.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (value == active || destroyed) return;
            bool was = activeInHierarchy;
            if (!value && was && InScene) Engine.Deactivate(this);
            active = value;
            if (value && activeInHierarchy && InScene) Engine.Activate(this);
        }

        internal void Activate() { if (activeInHierarchy && InScene) Engine.Activate(this); }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            if (transform is RectTransform) copy.transform.ReplaceWith(new RectTransform());
            map[transform] = copy.transform;
            foreach (var c in components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Add(cc);
                if (cc is Behaviour b) { b.enabledState = ((Behaviour)c).enabledState; Engine.AddBehaviour(b); }
                map[c] = cc;
            }
            foreach (Transform child in transform.Children.ToList())
            {
                var cc = child.gameObject.CloneHierarchy(map);
                cc.transform.SetParent(copy.transform, false);
            }
            if (transform is RectTransform rt) Serializer.CopySerializedFields(rt, copy.transform, map);
            return copy;
        }
    }
}
