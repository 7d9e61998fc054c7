// Stand-in for Unity's engine (Object.Instantiate), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Makes copies for Instantiate. A GameObject is copied with its children and components; each
    /// component gets the field values of its original: values, strings, enums and structs as they are,
    /// arrays and lists as new arrays and lists, instances of [Serializable] classes as new instances,
    /// references to engine objects as they are, except that a reference to an object or component
    /// inside the copied hierarchy points at the copy's counterpart. Fields of other kinds (dictionaries,
    /// events, plain helper objects) are not serialized and keep the value the new component starts with.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.owner;
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    EngineMessages.Send(copy, "Awake");
                    EngineMessages.Send(copy, "OnEnable");
                }
                return copy;
            }

            List<(object source, object copy)> pairs = new List<(object, object)>();
            GameObject cloneRoot;
            EngineScene.assetDepth++;
            try
            {
                cloneRoot = CloneObject(sourceRoot, map, pairs);
                foreach ((object source, object copy) in pairs)
                {
                    CopyFields(source, copy, map);
                }
            }
            finally
            {
                EngineScene.assetDepth--;
            }
            cloneRoot.name = sourceRoot.name + "(Clone)";
            Place(cloneRoot.transformComponent, sourceRoot.transformComponent, parent, worldSpace, position, rotation);
            EngineScene.Adopt(cloneRoot);
            return (Object)map[original];
        }

        private static void Place(Transform clone, Transform source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (position.HasValue)
            {
                clone.SetParent(parent, false);
                clone.position = position.Value;
                clone.rotation = rotation.Value;
            }
            else if (parent != null && !worldSpace)
            {
                clone.SetParent(parent, false);
            }
            else
            {
                clone.localPosition = source.position;
                clone.localRotation = source.rotation;
                clone.localScale = source.lossyScale;
                if (parent != null)
                {
                    clone.SetParent(parent, true);
                }
            }
        }

        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<(object, object)> pairs)
        {
            GameObject clone = new GameObject(source.name);
            clone.activeSelfFlag = source.activeSelfFlag;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                if (c.isDestroyed)
                {
                    continue;
                }
                if (c is Transform t)
                {
                    if (t is RectTransform)
                    {
                        clone.ReplaceTransform(new RectTransform());
                    }
                    clone.transformComponent.CopyValues(t);
                    map[t] = clone.transformComponent;
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transformComponent.children)
            {
                if (child.gameObject.isDestroyed)
                {
                    continue;
                }
                GameObject childClone = CloneObject(child.gameObject, map, pairs);
                childClone.transformComponent.parentTransform = clone.transformComponent;
                clone.transformComponent.children.Add(childClone.transformComponent);
            }
            return clone;
        }

        /// <summary>Copies the instance fields (inherited ones too) that are copied at all.</summary>
        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                // Every instance field is copied whatever its access, so private fields without
                // SerializeField, readonly and NonSerialized fields and auto-property backing
                // fields carry over too; Unity's Instantiate copies only serialized fields and
                // leaves the rest at their initial values.
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    if (field.IsDefined(typeof(EngineStateAttribute)) || field.IsLiteral)
                    {
                        continue;
                    }
                    object value = field.GetValue(source);
                    if (IsCopied(value))
                    {
                        field.SetValue(target, CloneValue(value, map));
                    }
                }
            }
        }

        /// <summary>Whether a field holding this value is copied (the others are not serialized).</summary>
        private static bool IsCopied(object value)
        {
            if (value == null || value is Object || value is string || value is Array || value.GetType().IsValueType)
            {
                return true;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return true;
            }
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly
                && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                // A null field stays null here, whereas Unity's serializer fills a null field of a
                // serializable class type with a new instance.
                return value;
            }
            object mapped;
            // The map lets fields that share one list, array or serializable instance share its
            // copy, and keeps cycles intact; Unity serializes such plain objects inline, so its
            // copies get separate instances.
            if (!value.GetType().IsValueType && map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map));
                }
                return list;
            }
            // Delegates are reached only inside copied values and are kept, bound to the copy
            // where their target was copied; Unity does not serialize delegates.
            if (value is Delegate d)
            {
                return Retarget(d, map);
            }
            if (type.IsValueType)
            {
                if (type.Namespace == "UnityEngine" || type.Assembly == typeof(object).Assembly)
                {
                    return value;
                }
                // Any other struct is copied field by field whether or not it is marked
                // Serializable; Unity copies only serializable structs.
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                CopyAllFields(value, boxed, map);
                return boxed;
            }
            if (IsSerializableClass(type))
            {
                // The copy takes the value's runtime type rather than the field's declared type,
                // and no constructor runs; Unity's default serializer stores such a field by its
                // declared type.
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyAllFields(value, copy, map);
                return copy;
            }
            return value;
        }

        private static void CopyAllFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    field.SetValue(target, CloneValue(field.GetValue(source), map));
                }
            }
        }

        /// <summary>A listener list element bound to an object of the original is bound to its copy.</summary>
        private static Delegate Retarget(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                object target;
                Delegate part = single;
                if (single.Target != null && map.TryGetValue(single.Target, out target))
                {
                    part = Delegate.CreateDelegate(single.GetType(), target, single.Method);
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
