/*
 * Shows every function stored in the database and uses an IsChecked flag to mark those linked to
 * the template chosen in cbTemplates. Reload pulls functions and templates through the ELFLK
 * instance and wraps each function in a FunctionInfo. It then reapplies the current template's
 * links via SetFunctionsByTemplate, which queries ELTemplateFunctions directly. Choosing a
 * template in the combo box goes through the ELTemplate property, whose setter recomputes the
 * checks. The add and remove buttons write a link to or from the database at once and flip the
 * flag locally.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using BrokerDataClasses;

namespace Configurator
{
    /// <summary>
    /// Интерфейс редактирования флк.
    /// </summary>
    public partial class FLKWindow : Window
    {
        /// <summary>
        /// One instance serves all database reads here and is handed on to FLKEditDBWindow.
        /// </summary>
        ELFLK elFLK = new ELFLK();

        BindingList<ELTemplate> templateList; // Список всех шаблонов.
        BindingList<FunctionInfo> functionList; // Список всех функций. Вместо просто ELFunction -
                                                // еще нужна галка isChecked

        public FLKWindow()
        {
            InitializeComponent();

            viewAllFunctions.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            viewFunctionsTemplate.ShowFilterPanelMode = ShowFilterPanelMode.Never;

            // Binds the combo box EditValue to the ELTemplate property of this window; Reload
            // still sets cbTemplates.SelectedItem itself after assigning the property.
            Binding b = new Binding("ELTemplate");
            b.Source = this;
            cbTemplates.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);

            // Created before Reload, which clears and refills this same list; both grids share it,
            // so a changed IsChecked shows in each.
            functionList = new BindingList<FunctionInfo>();

            gridAllFunctions.ItemsSource = functionList;
            gridFunctionsTemplate.ItemsSource = functionList;

            Reload();
        }

        ELTemplate fELTemplate;
        public ELTemplate ELTemplate
        {
            get
            {
                return fELTemplate;
            }
            set
            {
                // Reassigning the same template does nothing, and assigning null leaves the
                // current checkmarks unchanged.
                if (fELTemplate == value)
                    return;

                fELTemplate = value;

                if (fELTemplate != null)
                    SetFunctionsByTemplate(fELTemplate.ID);
            }
        }

        /// <summary>
        /// Sets IsChecked for exactly the functions linked to templateID: all flags are cleared,
        /// then each FunctionID returned by the query is matched by a linear search. IDs with no
        /// matching function in the list are ignored, and the reader on the shared connection is
        /// closed by the using block.
        /// </summary>
        private void SetFunctionsByTemplate(int templateID)
        {
            // Сначала выключаем все функции.
            for (int i = 0; i < functionList.Count; i++)
            {
                functionList[i].IsChecked = false;
            }

            // Включаем те, которые есть в шаблоне.
            SqlCommand command = new SqlCommand();
            command.Connection = Sector.Core.MSSQLUtils.Connection;
            command.CommandText = "select [FunctionID] from ELTemplateFunctions where [TemplateID]=@TemplateID";
            command.Parameters.AddWithValue("TemplateID", templateID);

            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int functionID = (int)reader["FunctionID"];
                    for (int i = 0; i < functionList.Count; i++)
                    {
                        if (functionList[i].Function.ID == functionID)
                        {
                            functionList[i].IsChecked = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обновляет все что связано с БД ФЛК т.е. функции и шаблоны.
        /// </summary>
        private void Reload()
        {
            // Список функций.
            BindingList<ELFunction> functions = elFLK.GetFunctions();               
            // The list is rebuilt with new FunctionInfo objects, so earlier checkmarks are gone
            // until the final SetFunctionsByTemplate call, which runs even when the template is
            // unchanged and the setter returned early.
            functionList.Clear();
            for (int i = 0; i < functions.Count; i++)
            {
                FunctionInfo fi = new FunctionInfo();
                fi.Function = functions[i];
                functionList.Add(fi);
            }

            // Список шаблонов.
            templateList = elFLK.GetTemplates();
            cbTemplates.ItemsSource = templateList;

            // Keeps the selected template when the new list contains it and otherwise picks the
            // first one; with no templates the old selection stays.
            if (ELTemplate == null || !templateList.Contains(ELTemplate))
            {
                if (templateList.Count > 0)
                {
                    // When this changes the template, the setter already applies the links, and
                    // the call at the end of Reload applies them a second time.
                    ELTemplate = templateList[0];
                    cbTemplates.SelectedItem = ELTemplate;
                }
            }

            // Функции в шаблоне.
            if (fELTemplate != null)
                SetFunctionsByTemplate(fELTemplate.ID);

        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            if(ELTemplate == null)
            {
                MessageBox.Show("Выберите шаблон!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The function to link is the focused row of the all-functions grid.
            FunctionInfo fi = gridAllFunctions.GetFocusedRow() as FunctionInfo;
            if(fi == null)
            {
                MessageBox.Show("Выберите функцию которую хотите подключить к шаблону.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Example: template 3 and focused function 12 store the link (3, 12) through elFLK
            // right away, with no separate save step.
            elFLK.SetTemplateFunction(ELTemplate.ID, fi.Function.ID);
            fi.IsChecked = true;
            // Следующие две строчки нужны для того, чтобы галочка в гриде появилась.
            viewFunctionsTemplate.FocusedRow = null;
            viewFunctionsTemplate.FocusedRow = fi;
        }

        private void bRemove_Click(object sender, RoutedEventArgs e)
        {
            if (ELTemplate == null)
            {
                MessageBox.Show("Выберите шаблон!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Removal takes the focused row of the template grid, not the all-functions grid.
            FunctionInfo fi = gridFunctionsTemplate.GetFocusedRow() as FunctionInfo;
            if(fi == null)
            {
                MessageBox.Show("Выберите функцию которую хотите отключить от шаблона.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The link is deleted in the database immediately, and then the flag is cleared to
            // match.
            elFLK.UnSetTemplateFunction(ELTemplate.ID, fi.Function.ID);
            fi.IsChecked = false;
            // Следующие две строчки нужны для того, чтобы галочка в гриде исчезла.
            viewFunctionsTemplate.FocusedRow = null;
            viewFunctionsTemplate.FocusedRow = fi;
        }

        /// <summary>
        /// Подгружает все функции из базы.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            Reload();
        }

        private void cbTemplates_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            gridAllFunctions.Focus(); // Сбрасываем всплывающее окно.
            cbTemplates.Focus();
        }

        private void bEditDB_Click(object sender, RoutedEventArgs e)
        {
            // Non-modal, so this window stays usable; table edits saved there appear here only
            // after Refresh runs Reload.
            FLKEditDBWindow w = new FLKEditDBWindow(elFLK);
            w.Show();
        }
    }
}
