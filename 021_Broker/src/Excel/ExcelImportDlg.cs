using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Broker.Excel.Models;
using Broker.Excel.Services;

namespace Broker
{
    /// <summary>
    /// Импорт строк списка из книги Excel: свойства элемента списка предлагаются как параметры
    /// окна импорта (ImportFromExcelProvider), каждая прочитанная строка становится новым элементом.
    /// </summary>
    public static class ExcelImportDlg
    {
        /// <summary>
        /// Отмечено «Очистить список перед импортом» при последнем импорте с выбором.
        /// </summary>
        public static bool IsClear { get; private set; }

        /// <summary>
        /// Отмечено «Добавить во все товары» при последнем импорте с выбором.
        /// </summary>
        public static bool IsAllGoodys { get; private set; }

        /// <summary>
        /// Adds the imported rows to list. A new row is built with the constructor taking owner, or
        /// without arguments. properties limits the offered properties (null: all that
        /// ExcelImport.GetPropertyToLoad offers). With showOptions the clear / all-goods choice is left to the caller
        /// (IsClear, IsAllGoodys); without it a checked "clear" empties the list here.
        /// </summary>
        public static bool? ShowExcelImportDialog<T>(IList<T> list, object owner, IEnumerable<string> properties = null, bool showOptions = false)
        {
            IsClear = false;
            IsAllGoodys = false;

            var props = BrokerDataClasses.Excel.ExcelImport.GetPropertyToLoad(typeof(T))
                .Where(p => properties == null || properties.Contains(p.Property))
                .ToList();

            var parameters = ExcelImportParametersBuilder.Init().AvaliableNotSelectedParamEmptyReturn();
            var addParameter = typeof(ExcelImportParametersBuilder).GetMethods()
                .Single(m => m.Name == nameof(ExcelImportParametersBuilder.AddParameter) && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(string));
            foreach (var p in props)
            {
                addParameter.MakeGenericMethod(typeof(T).GetProperty(p.Property).PropertyType).Invoke(parameters, new object[] { p.Property, p.Name });
            }

            if (!ImportFromExcelProvider.TryImportFromExcel(parameters, out var data))
            {
                return false;
            }

            if (showOptions)
            {
                IsClear = data.IsClearOriginalList;
                IsAllGoodys = data.IsAddImportedToAllGoods;
            }
            else if (data.IsClearOriginalList)
            {
                list.Clear();
            }

            var columns = data.GetAllRerturnData()
                .Where(c => c.Value.Count > 0)
                .Select(c => (Property: typeof(T).GetProperty(c.Key), Rows: (IList) c.Value.GetType().GetProperty("RowsList").GetValue(c.Value)))
                .ToList();
            for (var i = 0; i < data.RowsCount; i++)
            {
                var item = CreateItem<T>(owner);
                foreach (var column in columns)
                {
                    column.Property.SetValue(item, column.Rows[i]);
                }

                list.Add(item);
            }

            return true;
        }

        private static T CreateItem<T>(object owner)
        {
            var ctor = owner == null ? null : typeof(T).GetConstructors()
                .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(owner));
            return ctor != null ? (T) ctor.Invoke(new[] { owner }) : Activator.CreateInstance<T>();
        }
    }
}
