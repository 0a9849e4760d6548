/*
 * Edits the [DesignForms] table of code and component pairs. The constructor reads every row,
 * sorted by code and then component, into an observable collection that the grid edits in place.
 * Save replaces the whole table with that collection's rows in one transaction. GetControlsByType
 * is a static helper that walks an element's logical tree and returns the elements of the given
 * types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Редактор таблицы [DesignForms]: какие поля редакторов графы 44 (по имени элемента) недоступны для кода документа
    /// ("-" - для всех кодов). Редакторы читают её в LoadConfig.
    /// </summary>
    public partial class DesignEditorWindow : Window
    {
        /// <summary>
        /// Строка [DesignForms].
        /// </summary>
        public class DesignFormRow
        {
            public string Code { get; set; }

            public string Component { get; set; }
        }

        /// <summary>
        /// Shared by the constructor's load, the grid's editing and the save; rows added or removed
        /// in the grid show up here.
        /// </summary>
        private readonly ObservableCollection<DesignFormRow> fRows = new ObservableCollection<DesignFormRow>();

        public DesignEditorWindow()
        {
            InitializeComponent();
            // Runs on the shared AppData.Connection, which must already be open for ExecuteReader.
            using (SqlCommand cmd = new SqlCommand("select [code],[component] from [DesignForms] order by [code],[component]", AppData.Connection))
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The as-cast turns a database null into null; such rows appear in the grid
                    // but are dropped on save.
                    fRows.Add(new DesignFormRow { Code = reader["code"] as string, Component = reader["component"] as string });
                }
            }
            grid.ItemsSource = fRows;
        }

        /// <summary>
        /// Элементы заданных типов в логическом дереве (поля редактора), в порядке обхода.
        /// </summary>
        public static List<object> GetControlsByType(DependencyObject root, params Type[] types)
        {
            List<object> result = new List<object>();
            Collect(root, types, result);
            return result;
        }

        private static void Collect(DependencyObject element, Type[] types, List<object> result)
        {
            // Each element is added before its children, so the result is in pre-order. An element
            // matching several types is added once, and an empty types array gives an empty list.
            if (types.Any(t => t.IsInstanceOfType(element)))
            {
                result.Add(element);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                // Logical children can include non-visual content such as plain strings; those are
                // skipped.
                if (child is DependencyObject dependencyChild)
                {
                    Collect(dependencyChild, types, result);
                }
            }
        }

        /// <summary>
        /// Таблица переписывается строками редактора (строки без кода или поля не сохраняются).
        /// </summary>
        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            // Pushes a cell edit still in progress into its row, so the save below sees it.
            grid.CommitEdit();
            // The delete and all inserts share one transaction; if any command throws before
            // Commit, disposing the transaction rolls it back and the old table stays.
            using (SqlTransaction transaction = AppData.Connection.BeginTransaction())
            {
                using (SqlCommand delete = new SqlCommand("delete from [DesignForms]", AppData.Connection, transaction))
                {
                    delete.ExecuteNonQuery();
                }
                // Rows with a blank code or component are skipped. Values are trimmed, so " A " is
                // saved as "A", and duplicate pairs are inserted as they are.
                foreach (DesignFormRow row in fRows.Where(r => !string.IsNullOrWhiteSpace(r.Code) && !string.IsNullOrWhiteSpace(r.Component)))
                {
                    using (SqlCommand insert = new SqlCommand("insert into [DesignForms] ([code],[component]) values (@code,@component)", AppData.Connection, transaction))
                    {
                        insert.Parameters.AddWithValue("@code", row.Code.Trim());
                        insert.Parameters.AddWithValue("@component", row.Component.Trim());
                        insert.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing without Save discards every edit made in the grid.
            Close();
        }
    }
}
