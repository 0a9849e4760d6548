/*
 * Lets the user edit two database tables, ELTemplates and ELFunctions, in grids and write the
 * edits back, and lists functions found in assembly files the user picks. The constructor fills
 * each DataTable through its own SqlDataAdapter on the shared Sector.Core.MSSQLUtils.Connection.
 * The add and delete buttons only change the in-memory tables, and nothing reaches the database
 * until Save calls Update on both adapters. The assembly list feeds
 * elFLK.GetFunctionsFromAssemblies, and a function picked from that result is copied into
 * tblFunctions by ID, either overwriting an existing row or adding a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using BrokerDataClasses;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for FLKEditDBWindow.xaml
    /// </summary>
    public partial class FLKEditDBWindow : Window
    {
        /// <summary>
        /// Passed in by the caller and used here only to read functions out of the chosen assembly
        /// files.
        /// </summary>
        ELFLK elFLK;

        /// <summary>
        /// Таблица со всеми шаблонами.
        /// </summary>
        DataTable tblTemplates;
        /// <summary>
        /// Its builder-generated commands turn the rows added, edited or deleted in tblTemplates
        /// into database writes when bSave_Click runs.
        /// </summary>
        SqlDataAdapter adTemplates;
        /// <summary>
        /// Full paths of the chosen assemblies, kept free of exact duplicates by bAddAssembly_Click
        /// and bound to lbAssemblies so additions and removals show at once.
        /// </summary>
        BindingList<string> assemblyFiles;

        /// <summary>
        /// Functions read from the assemblies, rebuilt from scratch by UpdateFunctions after every
        /// change to assemblyFiles.
        /// </summary>
        BindingList<ELFunction> functionList;
        SqlDataAdapter adFunctions;
        DataTable tblFunctions;

        public FLKEditDBWindow(ELFLK elflk)
        {
            elFLK = elflk;
            InitializeComponent();

            assemblyFiles = new BindingList<string>();
            lbAssemblies.ItemsSource = assemblyFiles;

            // Инициализация шаблонов.
            tblTemplates = new DataTable();
            adTemplates = new SqlDataAdapter();
            adTemplates.SelectCommand = new SqlCommand();
            adTemplates.SelectCommand.Connection = Sector.Core.MSSQLUtils.Connection;
            adTemplates.SelectCommand.CommandText = "select * from ELTemplates order by [ID]";

            // The builder attaches itself to the adapter and derives INSERT, UPDATE and DELETE
            // commands from the select, which the later Update call needs.
            SqlCommandBuilder scb = new SqlCommandBuilder(adTemplates);

            // Fill runs the query at once, so opening the window needs a live connection, and any
            // error here propagates out of the constructor.
            adTemplates.Fill(tblTemplates);
            gridTemplates.ItemsSource = tblTemplates;


            // Инициализация функций из базы.
            tblFunctions = new DataTable();
            adFunctions = new SqlDataAdapter();
            adFunctions.SelectCommand = new SqlCommand();
            adFunctions.SelectCommand.Connection = Sector.Core.MSSQLUtils.Connection;
            adFunctions.SelectCommand.CommandText = "select * from ELFunctions order by [ID]";

            SqlCommandBuilder scbf = new SqlCommandBuilder(adFunctions);

            adFunctions.Fill(tblFunctions);
            gridFunctions.ItemsSource = tblFunctions;
        }

        private void bAddTemplate_Click(object sender, RoutedEventArgs e)
        {
            DataRow dr = tblTemplates.NewRow();
            
            tblTemplates.Rows.Add(dr);
        }

        private void bDeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            DataRowView dr = gridTemplates.GetFocusedRow() as DataRowView;
            if(dr != null)
            {
                if(MessageBox.Show("Удалить?", "Внимание?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // An added, unsaved row is removed outright; a loaded row is only marked
                    // Deleted and stays in the table until Update issues the DELETE.
                    dr.Delete();
                }
            }
        }

        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Templates are written first; if that throws, the functions update is skipped and
                // the message box shows the error.
                adTemplates.Update(tblTemplates);
                adFunctions.Update(tblFunctions);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Невозможно сохранить данные в базу!\r\n" + exc.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void bAddAssembly_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

            // ShowDialog returns bool?, so comparing with true also treats a null result as
            // cancel.
            if (dialog.ShowDialog() == true)
            {
                // The comparison is exact and case-sensitive; a duplicate returns without touching
                // the list or the function grid.
                foreach (string file in assemblyFiles)
                {
                    if (file == dialog.FileName)
                        return; // Такая сборка уже есть.
                }

                assemblyFiles.Add(dialog.FileName);
                UpdateFunctions();
            }
        }

        private void bDeleteAssembly_Click(object sender, RoutedEventArgs e)
        {
            if (lbAssemblies.SelectedItem != null)
            {
                assemblyFiles.Remove((string)lbAssemblies.SelectedItem);
                UpdateFunctions();
            }
        }

        /// <summary>
        /// Rereads every listed assembly, not just the changed one, and rebinds the grid to the new
        /// list.
        /// </summary>
        private void UpdateFunctions()
        {
            functionList = elFLK.GetFunctionsFromAssemblies(assemblyFiles);
            gridAssemblyFunctions.ItemsSource = functionList;
        }

        private void bAddFunction_Click(object sender, RoutedEventArgs e)
        {
            // The new row starts with DBNull in its columns, which is why the ID search below
            // tests for int before casting.
            DataRow dr = tblFunctions.NewRow();
            tblFunctions.Rows.Add(dr);
            viewFunctions.FocusedRow = dr;
        }

        private void bDeleteFunction_Click(object sender, RoutedEventArgs e)
        {
            DataRowView dr = gridFunctions.GetFocusedRow() as DataRowView;
            if (dr != null)
            {
                if (MessageBox.Show("Удалить?", "Внимание?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    dr.Delete();
                }
            }
        }

        private void bAddFunctionFromAssembly_Click(object sender, RoutedEventArgs e)
        {
            // Only a row from the assembly grid qualifies; the cast yields null when nothing is
            // focused there.
            ELFunction func = gridAssemblyFunctions.GetFocusedRow() as ELFunction;
            if (func == null)
            {
                MessageBox.Show("Выберите фун-ю находящуюся в сборках.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }


            DataRow dr = null;
            // Сначало ищем такую функцию, удалять функции из таблицы нельзя,
            // т.к. в базе она осталась
            for (int i = 0; i < tblFunctions.Rows.Count; i++)
            {
                // The state is checked before ID is read because a Deleted row throws on field
                // access; the is int test skips new rows whose ID is still DBNull.
                if (tblFunctions.Rows[i].RowState != DataRowState.Deleted &&
                    tblFunctions.Rows[i].RowState != DataRowState.Detached &&
                    tblFunctions.Rows[i]["ID"] is int &&
                    (int)tblFunctions.Rows[i]["ID"] == func.ID)
                {
                    dr = tblFunctions.Rows[i];
                    break;
                }
            }

            // Example: func.ID 7 with a live row whose ID is 7 updates that row's TypeName and
            // FileName in place; with no such row a new one is added with ID 7. Either way it
            // reaches the database only through bSave_Click.
            if (dr == null)
            {
                dr = tblFunctions.NewRow();
                dr["ID"] = func.ID;
                dr["TypeName"] = func.TypeName;
                dr["FileName"] = func.FileName;
                tblFunctions.Rows.Add(dr);
            }
            else
            {
                dr["TypeName"] = func.TypeName;
                dr["FileName"] = func.FileName;
            }

            viewFunctions.FocusedRow = dr;
        }
    }
}
