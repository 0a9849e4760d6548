/*
 * Window that lets the user export GTD documents from a date range, plus the users table, to a
 * .dta file, or import such a file. The date editors are bound two-way to StartDate and EndDate,
 * which become the query parameters. The check boxes pick which documents are exported, and the
 * radio buttons pick the completed filter on export and whether existing rows are replaced on
 * import. Errors from Export or Import are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Sector.Core;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace MergeDB
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();

			StartDate = DateTime.Today;
			EndDate = DateTime.Today;
			// The binding source is the window itself, so the editors write directly into the
			// properties that the export handler reads.
			eBeginDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("StartDate") { Mode = BindingMode.TwoWay, Source = this });
			eEndDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("EndDate") { Mode = BindingMode.TwoWay, Source = this });
		}

		public DateTime StartDate
		{
			get;
			set;
		}

		public DateTime EndDate
		{
			get;
			set;
		}

		private void bStartExport_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool; at least one document kind must be ticked before
			// exporting.
			if (cbDT.IsChecked == false && cbTD.IsChecked == false)
			{
				MessageBox.Show(this, "Выберите опции для выгрузки!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			try
			{
				SaveFileDialog openFile = new SaveFileDialog();
				openFile.Filter = "*.dta|*.dta";
				if (openFile.ShowDialog(this) != true)
				{
					return;
				}

				string selectSql = "";

				if (cbDT.IsChecked == true)
				{
					if (rbCompletedDT.IsChecked == true)
					{
						// DocTypeID 2 rows are filtered by GTDDate, and the completed option adds
						// Status = 2; DocTypeID 1 rows below are filtered by ExecutionDate
						// instead.
						selectSql = "select * from GTD where IsDeleted = 0 and DocTypeID = 2 and Status = 2 and GTDDate>=@StartDate and GTDDate<=@EndDate";
					}
					else
					{
						selectSql = "select * from GTD where IsDeleted = 0 and DocTypeID = 2 and GTDDate>=@StartDate and GTDDate<=@EndDate";
					}
				}

				if (cbTD.IsChecked == true)
				{
					if (cbDT.IsChecked == true)
					{
						// When both boxes are ticked, the two selects are joined by union all and
						// share @StartDate and @EndDate.
						selectSql += "\r\n union all \r\n";
					}
					

					selectSql += "select * from GTD where IsDeleted = 0 and DocTypeID = 1 and ExecutionDate>=@StartDate and ExecutionDate<=@EndDate";
				}

				Mouse.OverrideCursor = Cursors.Wait;

				try
				{
					Export export = new Export();
					List<TableInfo> tableList = new List<TableInfo>();

					TableInfo tableInfo = new TableInfo();
					tableInfo.Name = "GTD";
					tableInfo.SqlText = selectSql;
					tableInfo.KeyFields = new string[] { "ID" };

					SqlParameter parameter1 = new SqlParameter("@StartDate", StartDate);
					SqlParameter parameter2 = new SqlParameter("@EndDate", EndDate);
					tableInfo.Parameters.Add(parameter1);
					tableInfo.Parameters.Add(parameter2);

					tableList.Add(tableInfo);

					tableInfo = new TableInfo();
					tableInfo.Name = "users";
					// Every exported user gets blocked = 1, and Skip mode makes the import add
					// only users whose ID is not already present.
					tableInfo.SqlText = "SELECT [name],[password],[Parameters],[ID],[Login],1 as blocked FROM [users]";
					tableInfo.KeyFields = new string[] { "ID" };
					tableInfo.Overwrite = OverwriteMode.Skip;
					tableList.Add(tableInfo);
					
					export.StartExport(openFile.FileName, tableList);

				}
				finally
				{
					// The wait cursor is reset even when the export throws.
					Mouse.OverrideCursor = null;
				}

				MessageBox.Show(this, "Данные успешно выгружены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, "Произошла ошибка: " + exception.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		private void bStartImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				OpenFileDialog openFile = new OpenFileDialog();
				openFile.Filter = "*.dta|*.dta";
				if (openFile.ShowDialog() != true)
				{
					return;
				}


				Mouse.OverrideCursor = Cursors.Wait;

				try
				{
					// The rewrite radio button decides whether imported GTD rows replace existing
					// ones; the users table keeps the Skip mode stored in the file.
					Import import = new Import();
					import.StartImport(openFile.FileName, rbRewriteDocuments.IsChecked == true);
				}
				finally
				{
					Mouse.OverrideCursor = null;
				}


				MessageBox.Show(this, "Данные успешно загружены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, "Произошла ошибка: " + exception.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
	}
}
