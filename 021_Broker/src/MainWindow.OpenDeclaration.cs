/*
 * Opens a stored declaration chosen in a modal document list and loads it into this window, or
 * copies it into a newly created declaration. The start page's grid state is saved before the
 * dialog and restored afterwards. The current document is offered for saving before the switch. A
 * static helper decides once whether the warehouse export button is shown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using Ionic.Zip;
using BrokerDataClasses;
using CommonLib;
using CommonLib.Notifications;
using Core;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using HtmlAgilityPack;
using System.Windows.Media.Animation;
using System.Printing;
namespace Broker
{
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        public void OpenGTD()
        {
            // Only the first start-page tab counts; the loop stops there even when its content is
            // not an IDocStart.
            foreach (DXTabItem item in Tabs.Items)
            {
                if ((item.Tag as PageInfo)?.Type == PageInfo.PageType.StartPage)
                {
                    if (!(item.Content is IDocStart start)) break;
                    start.SaveGridState();
                    break;
                }
            }
            OpenDocumentWindow wnd = new OpenDocumentWindow(false) { Owner = this };
            // Preselects the last opened document, unless the list is null or nothing has been
            // opened yet (an empty Guid).
            if (wnd.DocList != null && !LastOpenedDocument.Equals(Guid.Empty))
            {
                for (int i = 0; i < wnd.DocList.Count; i++)
                {
                    if (wnd.DocList[i].ID.Equals(LastOpenedDocument))
                    {
                        wnd.view.FocusedRow = wnd.DocList[i];
                        break;
                    }
                }
            }
            if (wnd.ShowDialog() == true)
            {
                if (wnd.SelectedDocument == null) return;

                // When opening rather than copying, a document that is already open ends the call
                // before any save prompt.
                if (!wnd.IsCreateCopy && GTDAlreadyOpened(wnd.SelectedDocument.ID)) return;

                // A Cancel result from the save prompt abandons both opening and copying.
                var saveResult = SaveGTD(true, true);
                if (saveResult != MessageBoxResult.Cancel)
                {
                    if (wnd.IsCreateCopy)
                    {
                        // A copy needs a new declaration first, and the resolution chosen in that
                        // workflow is passed on to the copy.
                        var docCreation = BrokerDataClasses.Service.DocumentCreationWorkflow.CreateDeclaration();
                        if (docCreation.Status != BrokerDataClasses.Service.DocumentCreationStatus.Success) return;

                        ExecuteCopyWithSelectedResolution(wnd.SelectedDocument.ID, docCreation.Resolution.Value);
                    }
                    else
                    {
                        // The synchronised id, not the selected one, is loaded and remembered;
                        // Guid.Empty stops here.
                        var syncResult = SyncGTDOnOpen(wnd.SelectedDocument.ID);
                        if (syncResult == Guid.Empty) return;
                        LoadGTD(syncResult);
                        LastOpenedDocument = syncResult;
                        // A status of 2 after loading triggers a warning that changes to this
                        // document cannot be saved.
                        if (fData.Status == 2)
                        {
                            MessageBox.Show("Документ имеет статус в реестре.\nСохранить изменения будет невозможно!"
                                , "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        }
                    }
                    RefreshStateButtons();
                }
            }
            // This restore runs only when none of the earlier returns was taken.
            foreach (DXTabItem item in Tabs.Items)
            {
                if ((item.Tag as PageInfo)?.Type == PageInfo.PageType.StartPage)
                {
                    if (!(item.Content is IDocStart start)) break;
                    start.ResetGridState();
                    break;
                }
            }
        }
        /// <summary>
        /// Checks VirtualWarehouseUrl only on the first call and caches the result in the static
        /// showButton, so later calls reuse it even if the URL changes.
        /// </summary>
        private static bool ShowExportWarehouseButton()
        {
            if (!showButton.HasValue)
            {
                showButton = !string.IsNullOrEmpty(AppData.VirtualWarehouseUrl());
            }

            return showButton ?? false;
        }
    }
}
