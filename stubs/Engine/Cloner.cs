// Stand-in for the engine's Instantiate: copies an object tree with its components and their
// serialized fields; references inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        public static T Clone<T>(T original, Transform parent, bool placed, (Vector3 position, Quaternion rotation)? pose) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Only game objects and components are accepted here, and anything else throws;
            // Unity's Instantiate also copies other objects, such as a ScriptableObject.
            if (source == null) throw new ArgumentException("Only game objects and components can be instantiated");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed)
            {
                copy.transform.position = pose.Value.position;
                copy.transform.rotation = pose.Value.rotation;
            }
            Engine.AwakenTree(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelfFlag = source.activeSelf, layer = source.layer, tag = source.tag };
            map[source] = copy;
            foreach (Component component in source.components.Where(c => !c.destroyed))
            {
                if (component is Transform t)
                {
                    if (t is RectTransform rect)
                    {
                        copy.transform.ReplaceWithRect();
                        ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
                    }
                    copy.transform.localPositionValue = t.localPositionValue;
                    copy.transform.localRotationValue = t.localRotationValue;
                    copy.transform.localScaleValue = t.localScaleValue;
                    map[t] = copy.transform;
                    continue;
                }
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                added.gameObject = copy;
                if (added is Behaviour b) b.enabledFlag = ((Behaviour)component).enabledFlag;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static bool IsEngineType(Type type) => type.Assembly == typeof(Object).Assembly;

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly && !IsEngineType(t)) continue;
                    if (IsEngineType(t) || field.IsPublic || field.IsDefined(typeof(SerializeField)) || t.IsValueType) yield return field;
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is Delegate) return value;
            // An object of a class that is not marked Serializable is shared with the original
            // here, whereas Unity does not copy such a field at all, so in Unity the copy keeps
            // the value its own field initializer gave it.
            if (!type.IsValueType && !type.IsDefined(typeof(SerializableAttribute)) && !IsEngineType(type)) return value;
            object copy = type.IsValueType ? value
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            if (type.IsValueType)
            {
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, map);
                return boxed;
            }
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
