// Stand-in for Unity's serialization attributes and its rule for which fields are serialized (engine not on this machine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // Inspector decorations: nothing is shown here.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// Unity keeps this text in a public header field, as Tooltip and Space keep theirs; these
        /// stubs discard the argument.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    // Not enforced here: the host adds what a component requires.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    // Unity's rule: instance fields, public or [SerializeField], not [NonSerialized], not readonly,
    // of a type Unity can serialize; base class fields first.
    public static class SerializationRules
    {
        public static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType)
                chain.Insert(0, b);
            foreach (Type b in chain)
            {
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    if (IsSerializableType(f.FieldType))
                        yield return f;
                }
            }
        }

        public static bool IsSerializableType(Type ft)
        {
            if (ft.IsArray)
                return ft.GetArrayRank() == 1 && IsElementType(ft.GetElementType());
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementType(ft.GetGenericArguments()[0]);
            return IsElementType(ft);
        }

        static bool IsElementType(Type ft)
        {
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
                return true;
            if (ft.IsArray || ft.IsGenericType || ft.IsInterface || ft.IsAbstract || typeof(Delegate).IsAssignableFrom(ft))
                return false;
            return ft.IsSerializable || (ft.IsValueType && ft.Namespace == "UnityEngine");
        }
    }
}
