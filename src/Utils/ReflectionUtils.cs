using System;
using System.Linq;
using System.Reflection;

namespace Ixvira.SmartRevit.Utils
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// Returns only the first concrete type assignable to T in the assembly's declaration
        /// order, so T itself and abstract types are passed over; null if none. GetTypes throws if
        /// any type fails to load.
        /// </summary>
        public static Type GetInterfaceImplementations<T>(Assembly assembly)
        {
            return assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract).FirstOrDefault();
        }

        public static Type FindType(Assembly assembly, string typeName)
        {
            // Matches the simple name only, so types with the same name in different namespaces
            // are ambiguous and the first one wins.
            return assembly.GetTypes().Where(type => type.Name == typeName).FirstOrDefault();
        }

        public static MethodInfo GetMethod<T>(string name)
        {
            var type = typeof (T);
            // Finds only non-public instance methods; public or static methods with this name
            // return null.
            return type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }
    }
}
