using System;

namespace UnitsConversion
{
    public static class Utilities
    {
        public static object CreateInstance(string typeName)
        {
            // allocate instance
            Type type = Type.GetType(typeName);
            // Type.GetType only searches the calling assembly and mscorlib unless the name is
            // assembly-qualified, so every loaded assembly is searched next.
            if (type == null)
                type = FindType(typeName);

            // A name found nowhere leaves type null, and Activator.CreateInstance then throws.
            return Activator.CreateInstance(type);
        }

        private static Type FindType(string name)
        {
            Type type = null; foreach (var one in AppDomain.CurrentDomain.GetAssemblies()) {
                if ((type = one.GetType(name)) != null)
                {
                    break;
                }
            }
            return type;
        }
    }
}
