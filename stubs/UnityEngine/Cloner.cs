// Stand-in for the engine's Instantiate: a deep clone of a whole hierarchy whose serialized fields are
// copied and whose references into the cloned hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly StubsAssembly = typeof(Object).Assembly;

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var sourceRoot = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var cloneRoot = CloneObjects(sourceRoot, null, map);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform))
                    CopyFields(source, pair.Value, map);
            }

            var t = cloneRoot.transform;
            if (position.HasValue)
            {
                t.SetParentWithoutNotify(parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else
            {
                // With no position, parent is not applied in this stub, so the clone stays a root
                // object, whereas Unity's Instantiate(original, parent) makes the clone a child of
                // parent.
                t.localPosition = sourceRoot.transform.position;
                t.localRotation = sourceRoot.transform.rotation;
            }

            if (cloneRoot.activeInHierarchy)
                Engine.HierarchyActivityChanged(cloneRoot, false);
            return original is GameObject ? (T)(object)cloneRoot : (T)map[original];
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType());
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.SetActiveWithoutNotify(source.activeSelf);
            clone.tag = source.tag;
            clone.layer = source.layer;
            var t = clone.transform;
            t.SetParentWithoutNotify(parent);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (t is RectTransform rect && source.transform is RectTransform sourceRect)
            {
                rect.sizeDelta = sourceRect.sizeDelta;
                rect.pivot = sourceRect.pivot;
                rect.anchoredPosition3D = sourceRect.anchoredPosition3D;
            }
            foreach (var component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                Engine.RegisterComponent(copy);
                map[component] = copy;
                if (component is Behaviour behaviour)
                    ((Behaviour)copy).SetEnabledWithoutNotify(behaviour.enabled);
            }

            foreach (var child in source.transform.children.ToList())
                CloneObjects(child.gameObject, t, map);
            return clone;
        }

        internal static void CreateSerializedDefaults(object target)
        {
            foreach (var field in SerializedFields(target.GetType()).Where(f => f.GetValue(target) == null && !f.FieldType.IsArray))
            {
                var type = field.FieldType;
                bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                if (list || !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) &&
                    (type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly)
                {
                    var value = Activator.CreateInstance(type, true);
                    if (!list)
                        CreateSerializedDefaults(value);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// The engine's serialization rule for script fields (public or [SerializeField], not readonly);
        /// a stand-in component's own fields are all kept unless [NonSerialized].
        /// </summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) &&
                              t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool stubType = t.Assembly == StubsAssembly;
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsNotSerialized && (stubType || !field.IsInitOnly && (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)))
                        yield return field;
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                if (TryCopy(field.GetValue(source), field.FieldType, map, out var value))
                    field.SetValue(target, value);
            }
        }

        private static bool TryCopy(object value, Type type, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (value == null || type.IsValueType || value is string)
                return true;
            if (value is Object unityObject)
            {
                if (map.TryGetValue(unityObject, out var mapped))
                    copy = mapped;
                return true;
            }

            if (value is AnimationCurve curve)
            {
                copy = new AnimationCurve(curve.keys);
                return true;
            }

            if (value is Array array)
            {
                var elementType = type.GetElementType();
                var newArray = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCopy(array.GetValue(i), elementType, map, out var element);
                    newArray.SetValue(element, i);
                }

                copy = newArray;
                return true;
            }

            var valueType = value.GetType();
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = valueType.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(valueType);
                foreach (var item in (IList)value)
                {
                    TryCopy(item, elementType, map, out var element);
                    list.Add(element);
                }

                copy = list;
                return true;
            }

            if ((valueType.Attributes & TypeAttributes.Serializable) != 0 && valueType.Assembly != typeof(object).Assembly)
            {
                var instance = valueType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(valueType, true)
                    : RuntimeHelpers.GetUninitializedObject(valueType);
                CopyFields(value, instance, map);
                copy = instance;
                return true;
            }

            return false;
        }
    }
}
