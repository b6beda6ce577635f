using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

public static class ObjectExtensions
{
    static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// A copy of the object and of everything it refers to (shared references stay shared within the copy); strings,
    /// types and delegates are kept as they are.
    /// </summary>
    public static T DeepCopy<T>(this T original) => (T)Copy(original, new Dictionary<object, object>(new ByReference()));

    /// <summary>
    /// Each object is copied once: the copy is stored before its fields are filled, so cycles end
    /// and shared references stay shared.
    /// </summary>
    static object Copy(object o, Dictionary<object, object> copies)
    {
        // Null, strings, reflection objects, delegates, primitives and enums come back as the same
        // instance.
        if (o == null || o is string || o is Type || o is Delegate || o is MemberInfo || o.GetType().IsPrimitive || o.GetType().IsEnum) return o;
        if (copies.TryGetValue(o, out object done)) return done;
        object copy = memberwiseClone.Invoke(o, null);
        copies[o] = copy;
        if (copy is Array array)
        {
            // Arrays of primitives keep the values the memberwise clone already copied.
            if (array.Rank == 1 && !array.GetType().GetElementType().IsPrimitive)
                for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), copies), i);
            return copy;
        }
        // Base types are walked one by one because DeclaredOnly with NonPublic leaves out private
        // fields of base classes.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(copy, Copy(f.GetValue(o), copies));
        return copy;
    }

    class ByReference : IEqualityComparer<object>
    {
        public new bool Equals(object a, object b) => ReferenceEquals(a, b);
        /// <summary>
        /// Identity hash and reference equality, so objects that override Equals still get separate
        /// copies.
        /// </summary>
        public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
    }
}
