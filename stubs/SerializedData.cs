// Stand-in for Unity's serialization: which fields are serialized, their defaults after loading
// (no null strings, lists, arrays or serializable classes) and their deep copy for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedData
    {
        /// <summary>
        /// Fill stops at depth 9, counting the loaded object as depth 0, while Unity's
        /// serialization depth limit is 10.
        /// </summary>
        private const int MaxDepth = 8;

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type current = type; current != null && current.Assembly != typeof(Object).Assembly; current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly &&
                        IsSerializable(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static Type ElementType(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];

        private static bool IsSerializableClass(Type type) =>
            type.IsClass && type.IsSerializable && !type.IsAbstract && !type.IsGenericType && !type.IsArray &&
            !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type) && type != typeof(string);

        /// <summary>
        /// Any value type counts as serializable here, and arrays or lists of arrays or lists pass
        /// too, while Unity serializes custom structs only when marked [Serializable] and does not
        /// serialize nested arrays or lists.
        /// </summary>
        private static bool IsSerializable(Type type) =>
            type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
            IsSerializableClass(type) || ((type.IsArray || IsList(type)) && IsSerializable(ElementType(type)));

        private static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        /// <summary>Gives null strings, lists, arrays and serializable classes their loaded defaults, deeply.</summary>
        internal static void Fill(object target, int depth = 0)
        {
            if (target == null || depth > MaxDepth)
            {
                return;
            }

            if (target is IList list && !(target is Object))
            {
                foreach (object item in list)
                {
                    if (item != null && IsSerializableClass(item.GetType()))
                    {
                        Fill(item, depth + 1);
                    }
                }

                return;
            }

            if (!(target is Object) && !IsSerializableClass(target.GetType()))
            {
                return;
            }

            foreach (FieldInfo field in Fields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (IsList(type) || IsSerializableClass(type))
                    {
                        value = Create(type);
                    }

                    field.SetValue(target, value);
                }

                if (value != null && !(value is Object) && !type.IsValueType)
                {
                    Fill(value, depth + 1);
                }
            }
        }

        /// <summary>Copies the serialized fields of one object into another; references into the copied hierarchy point at the copy.</summary>
        internal static void Copy(object source, object target, Dictionary<Object, Object> copies)
        {
            foreach (FieldInfo field in Fields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), copies));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return copies.TryGetValue(obj, out Object copy) ? copy : obj;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                    }

                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, copies));
                    }

                    return listCopy;
            }

            if (value.GetType().IsValueType)
            {
                return value;
            }

            object classCopy = Create(value.GetType());
            Copy(value, classCopy, copies);
            return classCopy;
        }
    }
}
