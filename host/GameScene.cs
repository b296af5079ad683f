using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.Host
{
    /// <summary>The game's one scene, as Unity would load it: its root objects, their wired references
    /// (blank placeholders where the scene holds art or child objects) and the inspector data
    /// (Resources/&lt;component type&gt;.json applied to that component), then Awake.
    /// The host and the tests boot the game through this class.</summary>
    public static class GameScene
    {
        public static readonly Assembly GameAssembly = typeof(InputFieldPersianFixer).Assembly;

        /// <summary>The scene's root objects: one per manager or page component the code reaches.</summary>
        static readonly List<KeyValuePair<string, Type[]>> roots = new List<KeyValuePair<string, Type[]>>
        {
            Root("DatabaseManager", typeof(DatabaseManager)),
            Root("AnalyticsManager", typeof(PolicePatrol2.Core.Managers.AnalyticsManager)),
            Root("TimeAnticheat", typeof(PolicePatrol2.Core.TimeAnticheat)),
            Root("AudioManager", typeof(AudioManager)),
            Root("CoroutineManager", typeof(PolicePatrol2.Core.Managers.CoroutineManager)),
            Root("BackEventManager", typeof(PolicePatrol2.UI.BackEventManager)),
            Root("Canvas", typeof(RectTransform), typeof(PolicePatrol2.UI.BaseController)),
            Root("UIHelper", typeof(PolicePatrol2.UI.UIHelper)),
            Root("PopUp", typeof(RectTransform), typeof(PolicePatrol2.UI.PopUpController)),
            Root("PopUpInfo", typeof(RectTransform), typeof(PolicePatrol2.UI.PopUpInfoController)),
            Root("PersianInput", typeof(InputField), typeof(InputFieldPersianFixer)),
        };

        static KeyValuePair<string, Type[]> Root(string name, params Type[] components) { return new KeyValuePair<string, Type[]>(name, components); }

        static readonly List<Component> sceneComponents = new List<Component>();

        /// <summary>Loads the scene: a fresh start of the game on the saved data.</summary>
        public static void Boot()
        {
            Engine.Reset();
            sceneComponents.Clear();
            var created = new List<GameObject>();
            foreach (var root in roots)
            {
                var go = new GameObject(root.Key);
                go.SetActive(false);
                foreach (var type in root.Value) sceneComponents.Add(go.AddComponent(type));
                foreach (var component in go.GetComponents<MonoBehaviour>())
                {
                    var data = Resources.Load<TextAsset>(component.GetType().Name);
                    if (data != null) JsonUtility.FromJsonOverwrite(data.text, component);
                }
                created.Add(go);
            }
            foreach (var go in created) Wire(go, 0);
            foreach (var go in created) go.SetActive(true);
            Engine.Step();
        }

        static void Wire(GameObject go, int depth)
        {
            foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
                WireFields(c, go, depth, 0);
        }

        static void WireFields(object target, GameObject owner, int depth, int nesting)
        {
            if (nesting > 3) return;
            foreach (FieldInfo field in Serializer.SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    if (value == null || !(UnityEngine.Object)value) field.SetValue(target, Placeholder(type, field.Name, owner, depth));
                }
                else if (value != null && !type.IsValueType && !(value is string) && !(value is System.Collections.IEnumerable) && type.IsSerializable)
                    WireFields(value, owner, depth, nesting + 1);
            }
        }

        /// <summary>The scene's instance of the type if there is one, else a child object named after the field
        /// with a component of that type, or a blank asset.</summary>
        static UnityEngine.Object Placeholder(Type type, string name, GameObject owner, int depth)
        {
            var existing = sceneComponents.FirstOrDefault(type.IsInstanceOfType);
            if (existing != null) return existing;
            if (type.IsAbstract || depth >= 2) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                if (owner.transform is RectTransform) child.AddComponent<RectTransform>();
                if (type == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(type)) return child.AddComponent(type);
                var component = child.AddComponent(type);
                Wire(child, depth + 1);
                return component;
            }
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
