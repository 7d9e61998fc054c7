// Stand-in for Unity's engine (reading Resources assets), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Builds assets from JSON. A data asset is an object whose keys are its serialized fields (public
    /// fields and [SerializeField] ones, inherited ones too, not [NonSerialized], static or readonly),
    /// matched by exact name; engine classes also take their public settable properties (enabled,
    /// localPosition, sizeDelta, ...). Values: numbers, strings, enums by name or number, vectors as
    /// {x,y,z}, colours as {r,g,b,a}, arrays and lists as arrays, nested serializable classes and structs
    /// as objects; a class with exactly one serialized array or list field may be given as that array.
    /// A field holding an engine object (GameObject, a component, Sprite, a ScriptableObject...) holds
    /// the Resources path of the asset, or inside a prefab "@" followed by the path of names from the
    /// prefab's root to an object of the prefab ("@" alone is the root).
    /// A prefab is {"name", "active", "layer", "tag", "components": [{"type": class name, fields...}],
    /// "children": [same shape]} ("$type" may name the class when the component has a field called type).
    /// </summary>
    internal static class AssetReader
    {
        private sealed class Context
        {
            internal GameObject prefabRoot;
            internal string asset;
        }

        private static readonly Dictionary<(string, Type), Type> typesByName = new Dictionary<(string, Type), Type>();
        private static readonly Dictionary<Type, Dictionary<string, FieldInfo>> fieldsByType = new Dictionary<Type, Dictionary<string, FieldInfo>>();

        internal static GameObject Placeholder(string name)
        {
            EngineScene.assetDepth++;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                EngineScene.assetDepth--;
            }
        }

        internal static bool IsPrefab(JsonElement root)
        {
            return root.ValueKind == JsonValueKind.Object
                && (root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _));
        }

        /// <summary>The objects an asset is made of (a prefab's objects and components).</summary>
        internal static IEnumerable<Object> ObjectsOf(Object asset)
        {
            if (asset is GameObject go)
            {
                foreach (GameObject part in EngineScene.Subtree(go))
                {
                    yield return part;
                    foreach (Component c in part.components)
                    {
                        yield return c;
                    }
                }
            }
            else
            {
                yield return asset;
            }
        }

        // ---- prefabs ----

        internal static GameObject ReadPrefab(JsonElement root, string defaultName)
        {
            EngineScene.assetDepth++;
            try
            {
                List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
                GameObject prefab = BuildObject(root, defaultName, pending);
                Context context = new Context { prefabRoot = prefab, asset = defaultName };
                foreach ((Component component, JsonElement json) in pending)
                {
                    Populate(component, json, context);
                }
                return prefab;
            }
            finally
            {
                EngineScene.assetDepth--;
            }
        }

        private static GameObject BuildObject(JsonElement json, string defaultName, List<(Component, JsonElement)> pending)
        {
            GameObject go = new GameObject(GetString(json, "name") ?? defaultName);
            if (json.TryGetProperty("active", out JsonElement active) && active.ValueKind == JsonValueKind.False)
            {
                go.activeSelfFlag = false;
            }
            if (json.TryGetProperty("layer", out JsonElement layer))
            {
                go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
            }
            go.tag = GetString(json, "tag") ?? go.tag;
            List<Component> claimed = new List<Component>();
            if (json.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement entry in components.EnumerateArray())
                {
                    string typeName = GetString(entry, "$type") ?? GetString(entry, "type");
                    Type type = FindType(typeName, typeof(Component));
                    if (type == null)
                    {
                        // A component whose class is not found is dropped from the prefab with
                        // only this warning, and the prefab loads without it. Unity instead keeps
                        // a missing-script entry in that place on the object.
                        Debug.LogWarning("Prefab " + defaultName + ": no component class named " + typeName);
                        continue;
                    }
                    Component component = null;
                    foreach (Component existing in go.components)
                    {
                        if (existing.GetType() == type && !claimed.Contains(existing))
                        {
                            component = existing;
                            break;
                        }
                    }
                    if (component == null)
                    {
                        component = go.AddComponent(type);
                    }
                    if (component is Transform)
                    {
                        component = go.transformComponent;
                    }
                    claimed.Add(component);
                    pending.Add((component, entry));
                }
            }
            if (json.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement childJson in children.EnumerateArray())
                {
                    GameObject child = BuildObject(childJson, "GameObject", pending);
                    child.transformComponent.parentTransform = go.transformComponent;
                    go.transformComponent.children.Add(child.transformComponent);
                }
            }
            return go;
        }

        // ---- data assets ----

        internal static Object ReadAsset(JsonElement root, Type type, string defaultName)
        {
            if (type.IsAbstract || type == typeof(Object))
            {
                string typeName = root.ValueKind == JsonValueKind.Object ? (GetString(root, "$type") ?? GetString(root, "type")) : null;
                type = typeName == null ? null : FindType(typeName, type);
                if (type == null)
                {
                    return null;
                }
            }
            Object asset;
            // A texture here is only a blank image of the given size, 32 by 32 when width or
            // height is left out. No pixels are read from the asset, unlike Unity, which loads a
            // texture from its imported image.
            if (type == typeof(Texture2D))
            {
                asset = new Texture2D(GetInt(root, "width", 32), GetInt(root, "height", 32));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = defaultName;
            if (asset is Texture2D)
            {
                asset.name = GetString(root, "name") ?? defaultName;
            }
            else
            {
                Populate(asset, root, new Context { asset = defaultName });
            }
            if (asset is ScriptableObject)
            {
                EngineMessages.Send(asset, "Awake");
                EngineMessages.Send(asset, "OnEnable");
            }
            return asset;
        }

        // ---- fields ----

        /// <summary>Sets the serialized fields (and, on engine classes, properties) named by the keys of the JSON object.</summary>
        private static void Populate(object target, JsonElement json, Context context)
        {
            FillDefaults(target, 0);
            if (json.ValueKind == JsonValueKind.Array)
            {
                FieldInfo only = OnlyListField(target.GetType());
                if (only == null)
                {
                    Debug.LogWarning(context.asset + ": an array was given for " + target.GetType().Name + ", which has not exactly one list field");
                    return;
                }
                only.SetValue(target, ReadValue(json, only.FieldType, context));
                return;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            bool typeKeyIsClass = target is Component && !json.TryGetProperty("$type", out _);
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name == "$type" || (typeKeyIsClass && property.Name == "type"))
                {
                    continue;
                }
                FieldInfo field;
                if (SerializedFields(target.GetType()).TryGetValue(property.Name, out field))
                {
                    field.SetValue(target, ReadValue(property.Value, field.FieldType, context));
                    continue;
                }
                PropertyInfo setter = EngineProperty(target.GetType(), property.Name);
                if (setter != null)
                {
                    setter.SetValue(target, ReadValue(property.Value, setter.PropertyType, context));
                    continue;
                }
                Debug.LogWarning(context.asset + ": " + target.GetType().Name + " has no serialized field " + property.Name);
            }
        }

        /// <summary>
        /// As Unity does, a serialized field the asset leaves out that holds an array, a list or a
        /// [Serializable] class is an empty one, not null (to the depth Unity serializes).
        /// </summary>
        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()).Values)
            {
                Type t = f.FieldType;
                // An omitted string field is skipped here, so it keeps its initializer or stays
                // null. Unity instead gives a serialized string that the asset leaves out an empty
                // string, never null.
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t == typeof(string) || t.IsValueType)
                {
                    continue;
                }
                object value = null;
                if (t.IsArray)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (IsList(t))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (depth < 7 && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        internal static Dictionary<string, FieldInfo> SerializedFields(Type type)
        {
            Dictionary<string, FieldInfo> fields;
            if (fieldsByType.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new Dictionary<string, FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(EngineStateAttribute));
                    if (serialized && !fields.ContainsKey(f.Name))
                    {
                        fields.Add(f.Name, f);
                    }
                }
            }
            fieldsByType[type] = fields;
            return fields;
        }

        /// <summary>The one serialized array or list field of a class that has exactly one.</summary>
        private static FieldInfo OnlyListField(Type type)
        {
            FieldInfo only = null;
            foreach (FieldInfo f in SerializedFields(type).Values)
            {
                if (f.FieldType.IsArray || IsList(f.FieldType))
                {
                    if (only != null)
                    {
                        return null;
                    }
                    only = f;
                }
            }
            return only;
        }

        private static PropertyInfo EngineProperty(Type type, string name)
        {
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p == null || !p.CanWrite || p.GetSetMethod() == null || p.GetIndexParameters().Length > 0)
            {
                return null;
            }
            string ns = p.DeclaringType.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") ? p : null;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // ---- values ----

        private static object ReadValue(JsonElement v, Type type, Context context)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return ReadValue(v, underlying, context);
            }
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (type == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.Number)
                {
                    return v.GetDouble() != 0;
                }
                return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            }
            if (type.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number)
                {
                    return Enum.ToObject(type, v.GetInt64());
                }
                return Enum.Parse(type, v.GetString(), true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string text = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                if (type == typeof(char))
                {
                    return text.Length > 0 ? text[0] : '\0';
                }
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ReadReference(v, type, context);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> items = ReadItems(v, element, context);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadItems(v, type.GetGenericArguments()[0], context))
                {
                    list.Add(item);
                }
                return list;
            }
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Quaternion))
            {
                return ReadVector(v, type);
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(object))
            {
                Debug.LogWarning(context.asset + ": cannot make a value of " + type.Name);
                return null;
            }
            object value = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            Populate(value, v, context);
            return value;
        }

        private static List<object> ReadItems(JsonElement v, Type element, Context context)
        {
            List<object> items = new List<object>();
            if (v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in v.EnumerateArray())
                {
                    items.Add(ReadValue(item, element, context));
                }
            }
            else
            {
                items.Add(ReadValue(v, element, context));
            }
            return items;
        }

        /// <summary>{x,y,z,w} or {r,g,b,a} (alpha 1 when left out), or an array of the numbers.</summary>
        private static object ReadVector(JsonElement v, Type type)
        {
            float[] n = new float[4];
            string[] names = type == typeof(Color) ? new[] { "r", "g", "b", "a" } : new[] { "x", "y", "z", "w" };
            n[3] = type == typeof(Color) || type == typeof(Quaternion) ? 1f : 0f;
            if (v.ValueKind == JsonValueKind.Array)
            {
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    if (i < 4)
                    {
                        n[i++] = item.GetSingle();
                    }
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (v.TryGetProperty(names[i], out JsonElement part))
                    {
                        n[i] = part.GetSingle();
                    }
                }
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(n[0], n[1]);
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(n[0], n[1], n[2]);
            }
            if (type == typeof(Quaternion))
            {
                return new Quaternion(n[0], n[1], n[2], n[3]);
            }
            return new Color(n[0], n[1], n[2], n[3]);
        }

        /// <summary>An engine object named by its Resources path, or by "@path" inside the prefab being read.</summary>
        private static object ReadReference(JsonElement v, Type type, Context context)
        {
            string path = v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!path.StartsWith("@"))
            {
                return Resources.Load(path, type);
            }
            if (context.prefabRoot == null)
            {
                Debug.LogWarning(context.asset + ": " + path + " refers inside a prefab, but this asset is not one");
                return null;
            }
            string inner = path.Substring(1).Trim('/');
            Transform t = inner.Length == 0 ? context.prefabRoot.transformComponent : context.prefabRoot.transformComponent.FindChild(inner);
            if (t == null)
            {
                Debug.LogWarning(context.asset + ": no object at " + path);
                return null;
            }
            if (type == typeof(GameObject))
            {
                return t.gameObject;
            }
            if (type == typeof(Object))
            {
                return t.gameObject;
            }
            return t.gameObject.GetComponent(type);
        }

        // ---- helpers ----

        /// <summary>A class of the loaded assemblies by full or short name, deriving from the given one.</summary>
        internal static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Type found;
            if (typesByName.TryGetValue((name, baseType), out found))
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || !baseType.IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    if (t.FullName == name)
                    {
                        typesByName[(name, baseType)] = t;
                        return t;
                    }
                    if (t.Name == name && found == null)
                    {
                        found = t;
                    }
                }
            }
            typesByName[(name, baseType)] = found;
            return found;
        }

        private static string GetString(JsonElement json, string key)
        {
            return json.ValueKind == JsonValueKind.Object && json.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String
                ? v.GetString()
                : null;
        }

        private static int GetInt(JsonElement json, string key, int fallback)
        {
            return json.ValueKind == JsonValueKind.Object && json.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number
                ? v.GetInt32()
                : fallback;
        }
    }
}
