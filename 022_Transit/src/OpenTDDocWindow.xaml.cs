/*
 * Shows a dialog that lists transit declarations (gtd rows with DocTypeID 1 that are not deleted),
 * newest first, and lets the user open, copy or delete one. The constructor binds a BindingList to
 * the grid, fills it from SQL and then applies the owner filter chosen by the radio buttons. Open
 * and copy close the dialog with DialogResult true and leave SelectedDocument and IsCreateCopy set
 * for the code that showed it. Delete checks the lock, the owner and the status before it moves
 * the row to trash.
 */
using BrokerDataClasses;
using CommonLib.Services;
using Core;
using DevExpress.Xpf.Grid;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Transit
{
	/// <summary>
	/// Interaction logic for OpenTDDocWindow.xaml
	/// </summary>
	public partial class OpenTDDocWindow : Window
	{
		/// <summary>
		/// The grid's ItemsSource, so adding or removing items here adds or removes grid rows.
		/// </summary>
		public BindingList<DocData> DocList;

		public OpenTDDocWindow()
		{
			InitializeComponent();
            DocList = new BindingList<DocData>();
            GTDListGrid.ItemsSource = DocList;
            FillDocDataList();
			view.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			SetFilter();
		}

		private void FillDocDataList()
		{
			SqlCommand Com = new SqlCommand(
				"select gtd.ID,gtd.NumID,gtd.Comment,CreateDate,Direction,[Proc],forwarder,consignee,CountGoody,GTDDate,KeyNum,Num,DopInfo,UserID,u.Name as [User],[Status],Resolution, MovementFeature" +
				" from gtd left join users u on u.id=gtd.UserID where DocTypeID = 1 and IsDeleted = 0 order by CreateDate Desc"
				, Sector.Core.MSSQLUtils.Connection
				);
			// Each row becomes one DocData, and nullable columns that hold NULL leave that
			// property at its default.
			using (SqlDataReader dr = Com.ExecuteReader())
			{
				while (dr.Read())
				{
					DocData doc = new DocData();
					if (dr["Comment"] != DBNull.Value) doc.Comment = (string)dr["Comment"];
					if (dr["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
					if (dr["NumID"] != DBNull.Value) doc.NumID = (string)dr["NumID"];
					if (dr["Direction"] != DBNull.Value) doc.Direction = (string)dr["Direction"];
					if (dr["Proc"] != DBNull.Value) doc.Proc = (string)dr["Proc"];
					if (dr["forwarder"] != DBNull.Value) doc.forwarder = (string)dr["forwarder"];
					if (dr["consignee"] != DBNull.Value) doc.consignee = (string)dr["consignee"];
					if (dr["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(dr["CountGoody"]);
					if (dr["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(dr["GTDDate"]);
					if (dr["KeyNum"] != DBNull.Value) doc.KeyNum = (string)dr["KeyNum"];
					if (dr["Num"] != DBNull.Value) doc.Num = (string)dr["Num"];
					if (dr["User"] != DBNull.Value) doc.User = (string)dr["User"];
					if (dr["DopInfo"] != DBNull.Value) doc.DopInfo = (string)dr["DopInfo"];
					if (dr["UserID"] != DBNull.Value) doc.UserID = (Guid)dr["UserID"];
					// Status and ID are read without a DBNull check, so a NULL in either column
					// throws InvalidCastException.
					doc.Status = (int)dr["Status"];
					// Unboxing straight to the enum works only when the column's CLR type matches
					// the enum's underlying type.
					if (dr["Resolution"] != DBNull.Value) doc.TransitResolution = (TransitResolution)dr["Resolution"];
					if (dr["MovementFeature"] != DBNull.Value) doc.TransitMovementFeature = (string)dr["MovementFeature"];

					doc.ID = (Guid)dr["ID"];
					DocList.Add(doc);
				}
			}
		}

		public DocData SelectedDocument
		{
			get { return GTDListGrid.GetFocusedRow() as DocData; }
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			DocData item = GTDListGrid.GetFocusedRow() as DocData;
			if (item != null)
			{
				string username;
				string compname;
				// The lock check runs before the owner and status checks, and when it fails the
				// out values name the user and computer holding the document.
				if (DocLocker.Delete(SelectedDocument.ID, DocumentType.TD, out username, out compname) == false)
				{
					MessageBox.Show(string.Format("Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", username, compname), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				if (item.UserID.Equals(AppData.UserID) == false)
				{
					MessageBox.Show("Невозможно удалить декларацию созданную другим пользователем!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				// Going by the message, status 2 means a declaration number has been assigned.
				if (item.Status == 2)
				{
					MessageBox.Show("Невозможно удалить декларацию с присвоенным номером декларации!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				if (MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
				{
					// The row leaves DocList only after DeleteToTrash returns, so an exception
					// there keeps it in the grid.
					GTD.DeleteToTrash(item.ID);
					DocList.Remove(item);
				}
			}
		}

		private void bOpen_Click(object sender, RoutedEventArgs e)
		{
			if (SelectedDocument != null)
			{
				// Пробуем открыть документ
				string username = "";
				string compname = "";
				if (DocLocker.Open(SelectedDocument.ID, DocumentType.TD, out username, out compname))
				{
					// Clearing the flag lets the caller tell an open from a copy.
					IsCreateCopy = false;
					DialogResult = true;
				}
				else
				{
					MessageBox.Show(string.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", username, compname), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			else
				MessageBox.Show(this, "Выберите документ, который хотите открыть!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private void GTDListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The open handler uses neither argument, so passing nulls is harmless.
			bOpen_Click(null, null);
		}

		private void rbCurrentUser_Checked(object sender, RoutedEventArgs e)
		{
			SetFilter();
		}

		private void rbAllUsers_Checked(object sender, RoutedEventArgs e)
		{
			SetFilter();
		}

		private void SetFilter()
		{
			// IsChecked is bool?, so null and false both show every row, and the filter depends on
			// DocData having an IsOwner property.
			if (rbCurrentUser.IsChecked == true)
				GTDListGrid.FilterString = "IsOwner=true";
			else
				GTDListGrid.FilterString = "";
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		public bool IsCreateCopy { get; set; }

		private void bCreateCopy_Click(object sender, RoutedEventArgs e)
		{
			// Unlike open, copy takes no lock and does not check for a focused row.
			Metrics.Inc("TD_copy");
			IsCreateCopy = true;
			this.DialogResult = true;
		}
	}
}
