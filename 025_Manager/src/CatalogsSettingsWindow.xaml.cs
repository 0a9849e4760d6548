using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using CommonLib;

namespace Manager
{
	/// <summary>
	/// Offline catalogues (the SQLite image CatSyncService keeps): which image is in use, what the
	/// last synchronizations changed, per catalogue, and an update on demand.
	/// </summary>
	public partial class CatalogsSettingsWindow : Window
	{
		public CatalogsSettingsWindow()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			ShowState();
		}

		private void ShowState()
		{
			tImagePath.Text = string.IsNullOrEmpty(AppData.CatalogsImageFullPath) ? "не загружен" : AppData.CatalogsImageFullPath;
			tvHistory.Items.Clear();
			Dictionary<string, List<string>> history = CatSyncService.Ref().GetSyncHistory();
			if (history == null)
			{
				tvHistory.Items.Add(new TreeViewItem { Header = "Обновлений не было" });
				return;
			}
			foreach (KeyValuePair<string, List<string>> catalog in history.OrderBy(h => h.Key))
			{
				TreeViewItem item = new TreeViewItem { Header = catalog.Key };
				foreach (string change in catalog.Value)
				{
					item.Items.Add(change);
				}
				tvHistory.Items.Add(item);
			}
		}

		/// <summary>
		/// Synchronizes now, keeping the retention policy; the window stays usable meanwhile.
		/// </summary>
		private async void bUpdate_Click(object sender, RoutedEventArgs e)
		{
			if (AppData.IsCatalogsUpdating)
			{
				tState.Text = "Обновление уже идёт";
				return;
			}
			bUpdate.IsEnabled = false;
			tState.Text = "Идёт обновление...";
			try
			{
				var failure = await CatSyncService.Ref().Maintain(false);
				tState.Text = failure == null ? "Справочники обновлены" : "Не удалось обновить: " + failure;
			}
			catch (Exception ex)
			{
				tState.Text = "Не удалось обновить: " + ex.Message;
			}
			finally
			{
				bUpdate.IsEnabled = true;
			}
			ShowState();
		}

		private void bClearHistory_Click(object sender, RoutedEventArgs e)
		{
			CatSyncService.Ref().ClearSyncHistory();
			ShowState();
		}

		private void bClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
