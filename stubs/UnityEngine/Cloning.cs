// Stand-in for Unity's scene deserialization (engine not on this machine): Instantiate's deep copy, and blank
// placeholders for serialized references that no scene file fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloning
    {
        const int MaxPlaceholderDepth = 2;
        static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();
        static readonly HashSet<Type> blankAssetTypes = new HashSet<Type> { typeof(Sprite), typeof(Font), typeof(Texture2D), typeof(TextAsset), typeof(AudioClip) };

        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            FillPlaceholders(c, depth);
            if (c is MonoBehaviour mb)
                Engine.SyncBehaviour(mb);
            return c;
        }

        static void FillPlaceholders(Component target, int depth)
        {
            foreach (FieldInfo f in SerializationRules.Fields(target.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (ft.IsArray || ft.IsGenericType)
                {
                    Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    if (value == null)
                        f.SetValue(target, ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
                    else if (typeof(Object).IsAssignableFrom(et))
                    {
                        var list = (IList)value;
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] == null)
                                list[i] = Blank(et, target, f.Name + "[" + i + "]", depth);
                    }
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (value == null)
                        f.SetValue(target, Blank(ft, target, f.Name, depth));
                }
            }
        }

        static Object Blank(Type type, Component owner, string name, int depth)
        {
            // An unset reference of one of these asset types gets an empty asset named after the
            // field, such as "icons[2]" for an array element, where Unity leaves the reference
            // null.
            if (blankAssetTypes.Contains(type))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            if (depth >= MaxPlaceholderDepth || (type != typeof(GameObject) && !isComponent) || type.IsAbstract)
                return null;
            // An unset GameObject or component field gets a new child object of the owner, named
            // after the field and carrying that component, whose own unset fields are filled one
            // level deeper; Unity leaves such a field null.
            var child = new GameObject(name);
            child.transform.Move(owner.transform);
            if (type == typeof(GameObject))
                return child;
            if (typeof(Transform).IsAssignableFrom(type))
                return child.transform;
            return AddComponent(child, type, depth + 1);
        }

        // The game copies GameObjects (prefabs and scene objects) or a component's GameObject; the copy of original is returned.
        internal static Object Instantiate(Object original, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
                t.Move(parent);
            else
                t.localPosition = source.transform.position;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
            copy.activeSelfFlag = source.activeSelfFlag;
            Engine.Sync(copy);
            return map[original];
        }

        // Builds the copied objects inactive, so that no Awake runs before every field is copied.
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelfFlag = false };
            map[source] = copy;
            Transform s = source.transform, d = copy.transform;
            map[s] = d;
            d.localPosition = s.localPosition;
            d.localScale = s.localScale;
            d.localEulerAngles = s.localEulerAngles;
            ((RectTransform)d).sizeDelta = ((RectTransform)s).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                    ((Behaviour)nc).enabledFlag = b.enabledFlag;
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in s.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.Move(d);
                cc.activeSelfFlag = child.gameObject.activeSelfFlag;
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsToCopy(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        // The engine's own components (UI and the like) here keep their state in plain private fields or properties,
        // where Unity serializes it: for them every field of a serializable type is copied.
        static List<FieldInfo> FieldsToCopy(Type type)
        {
            if (copiedFields.TryGetValue(type, out List<FieldInfo> fields))
                return fields;
            fields = new List<FieldInfo>(SerializationRules.Fields(type));
            if (type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(flags))
                        if (!f.IsInitOnly && !fields.Contains(f) && SerializationRules.IsSerializableType(f.FieldType))
                            fields.Add(f);
            }
            copiedFields[type] = fields;
            return fields;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= 10)
                return null;
            object nested = Activator.CreateInstance(t, true);
            CopyFields(value, nested, map, depth + 1);
            return nested;
        }
    }
}
