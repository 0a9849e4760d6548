/*
 * Loads an assembly from a file path, picks its first type that can be assigned to T, and returns
 * a new instance of it, or null if it has none.
 */
using System;
using System.Linq;
using System.Reflection;

namespace CurrencyExtension
{
    internal class AssemblyLoader
    {
        private readonly String path;

        public AssemblyLoader(String path) => this.path = path;

        public T GetExtension<T>(String fileName) where T : class
        {
            var t = typeof(T);

            // The type is created through its public parameterless constructor, and CreateInstance
            // throws if that constructor is missing.
            var type = Assembly.LoadFrom(fileName).GetTypes().FirstOrDefault(t.IsAssignableFrom);
            
            if (type == null)
                return default;

            var args = new Object[0];

            var result = Activator.CreateInstance(type, args) as T;
            return result;
        }
    }
}
