/*
 * Finds FLK check sets by ID. On first use it loads them by reflection from a named assembly and
 * caches one instance per class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrokerDataClasses
{
    /// <summary>
    /// Функции ФЛК программы (наследники BaseFLK из сборки FLK), по номеру ID.
    /// </summary>
    public class FLKFunctions
    {
        private readonly string assemblyName;

        private Dictionary<int, BaseFLK> functions;

        public FLKFunctions(string assemblyName = "FLK")
        {
            this.assemblyName = assemblyName;
        }

        /// <summary>
        /// Returns the same cached instance on every call, so that function's Result list is shared
        /// between callers.
        /// </summary>
        public BaseFLK GetFunction(int id)
        {
            if (functions == null)
            {
                // Each non-abstract BaseFLK subclass is created through its parameterless
                // constructor. If two share an ID, ToDictionary throws and the cache stays null,
                // so the next call tries again.
                functions = Assembly.Load(assemblyName).GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(BaseFLK)) && !t.IsAbstract)
                    .Select(t => (BaseFLK)Activator.CreateInstance(t))
                    .ToDictionary(f => f.ID);
            }
            // An unknown ID throws instead of returning null.
            if (!functions.TryGetValue(id, out BaseFLK function))
            {
                throw new Exception(string.Format("Функция ФЛК с номером {0} не найдена.", id));
            }
            return function;
        }
    }
}
