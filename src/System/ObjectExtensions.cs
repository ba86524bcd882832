/*
 * Copy starts InternalCopy with a visited map keyed by reference, so an object met twice maps to
 * the same copy. InternalCopy shallow-clones each object through MemberwiseClone and records the
 * pair before going deeper. It then replaces each array element, or each non-primitive field along
 * the whole base-type chain, with its own copy.
 */
using System.ArrayExtensions;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// Deep copy by reflection. Every object reached from the original is copied once, so shared
    /// references and cycles keep their shape in the copy. Primitives, strings and delegates are
    /// kept as they are.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// MemberwiseClone is protected, so it is fetched once through reflection to be invoked on
        /// any object.
        /// </summary>
        private static readonly MethodInfo CloneMethod = typeof(Object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        public static T Copy<T>(this T original)
        {
            return (T)InternalCopy(original, new Dictionary<Object, Object>(new ReferenceComparer()));
        }

        private static Object InternalCopy(Object original, Dictionary<Object, Object> visited)
        {
            if (original == null) return null;
            Type type = original.GetType();
            if (type.IsPrimitive || type == typeof(String) || typeof(Delegate).IsAssignableFrom(type)) return original;
            Object copy;
            if (visited.TryGetValue(original, out copy)) return copy;

            copy = CloneMethod.Invoke(original, null);
            // Recording the pair before the fields are copied lets a cycle back to original return
            // this copy instead of recursing without end.
            visited.Add(original, copy);
            if (type.IsArray)
            {
                Array array = (Array)copy;
                Type elementType = type.GetElementType();
                // Primitive and string elements are already right after the shallow clone; the
                // length check matters because the do-while body runs at least once.
                if (array.Length > 0 && !elementType.IsPrimitive && elementType != typeof(String))
                {
                    ArrayTraverse walker = new ArrayTraverse(array);
                    do
                    {
                        array.SetValue(InternalCopy(array.GetValue(walker.Position), visited), walker.Position);
                    } while (walker.Step());
                }
                return copy;
            }

            // Private fields of base classes are only reached through the base type itself.
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Primitive fields were already copied by MemberwiseClone; strings are not
                    // primitive and come back unchanged from InternalCopy.
                    if (field.FieldType.IsPrimitive) continue;
                    field.SetValue(copy, InternalCopy(field.GetValue(original), visited));
                }
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<Object>
        {
            public new bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                // RuntimeHelpers.GetHashCode ignores any override, which matches the
                // reference-only Equals above.
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
