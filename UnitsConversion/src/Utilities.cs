/*
 * Helpers that convert lengths between units and create an object from a type name, scanning
 * loaded assemblies when a direct lookup fails.
 */
using System;

namespace UnitsConversion
{
    public static class Utilities
    {
        /// <summary>A value in one length unit as a Unit in another, in the form value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter).</summary>
        public static Unit ConvertTo(this double value, Unit.Length src, Unit.Length dest) => new Unit((int)src, value, UnitTable.LengthTable).Convert((int)dest);

        public static object CreateInstance(string typeName)
        {
            // allocate instance
            Type type = Type.GetType(typeName);
            // Without an assembly-qualified name, Type.GetType only searches the calling assembly
            // and the core library.
            if (type == null)
                type = FindType(typeName);

            return Activator.CreateInstance(type);
        }

        private static Type FindType(string name)
        {
            Type type = null; foreach (var one in AppDomain.CurrentDomain.GetAssemblies()) {
                // The first loaded assembly defining the name wins; null means no match.
                if ((type = one.GetType(name)) != null)
                {
                    break;
                }
            }
            return type;
        }
    }
}
