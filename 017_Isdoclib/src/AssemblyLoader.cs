/*
 * Loads an assembly from a file path and creates an instance, through its public parameterless
 * constructor, of the first type in it that can be assigned to the requested type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Isdoc_lib
{
    public class AssemblyLoader
    {
        private string _path;
        public AssemblyLoader(string path)
        {
            _path = path;
        }

        public T GetExtension<T>(string fileName) where T : class
        {
            Type t = typeof(T);
            // Types are checked in GetTypes order, so with several matches the first one wins;
            // when none matches the method returns null.
            var c = Assembly.LoadFrom(fileName).GetTypes().FirstOrDefault(t.IsAssignableFrom);
            if (c == null)
                return null;
            return Activator.CreateInstance(c) as T;
        }
    }
}
