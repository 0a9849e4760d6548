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
    /// <summary>
    /// The ribbon captions that follow the open documents (the ribbon's state refresh,
    /// MainWindowHandlerRibbon, calls them).
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Sets the goods-list ribbon captions for the selected tab's document type; tabs without
        /// PageInfo and KTS pages leave the buttons unchanged.
        /// </summary>
        private void ChangeButtonListGoodys()
        {
            // Nothing changes when no tab is selected or the selected item is not a DXTabItem.
            if (Tabs.SelectedItem is DXTabItem selectedTab)
            {
                if ((selectedTab.Tag as PageInfo) == null) return;
                switch ((selectedTab.Tag as PageInfo).Type)
                {
                    case PageInfo.PageType.KTS:
                    case PageInfo.PageType.KTSGoody:
                        break;
                    case PageInfo.PageType.GTDMain:
                    case PageInfo.PageType.GTDGoodys:
                    case PageInfo.PageType.ListGoodys:
                        // The declaration and KDT checks are independent, so one pass can update
                        // both buttons on these pages.
                        if (fData != null)
                        {
                            // IsListGoodys picks the action: create a list when the document has
                            // none, otherwise convert the existing lists.
                            if (!fData.IsListGoodys)
                            {
                                bListGoodys.Content = "Создать список";
                                bListGoodys.ToolTip = "Создать список";
                            }
                            else
                            {
                                bListGoodys.Content = "Преобразовать списки";
                                bListGoodys.ToolTip = "Преобразовать списки в доп. наименования";
                            }
                        }
                        // When the KDT already has a goods list, neither button is touched here,
                        // so both keep whatever caption and visibility they had before.
                        if (fKDT != null)
                        {
                            if (!fKDT.IsListGoodys)
                            {
                                bListGoodysKDT.Content = "Создать список";
                                bListGoodysKDT.ToolTip = "Создать список";
                                // The declaration button is shown here only when the KDT exists
                                // without a goods list, or when there is no KDT at all.
                                bListGoodys.IsVisible = true;
                            }
                        }
                        else
                        {
                            bListGoodys.IsVisible = true;
                        }
                        break;
                    case PageInfo.PageType.KDT:
                    case PageInfo.PageType.KDTGoodys:
                    case PageInfo.PageType.KDTListGoodys:
                        // With no KDT open, the KDT button keeps its previous caption and
                        // visibility on these pages.
                        if (fKDT != null)
                        {
                            if (!fKDT.IsListGoodys)
                            {
                                bListGoodysKDT.Content = "Создать список";
                                bListGoodysKDT.ToolTip = "Создать список";
                                bListGoodysKDT.IsVisible = true;
                            }
                            else
                            {
                                bListGoodysKDT.IsVisible = true;
                                bListGoodysKDT.Content = "Преобразовать списки в доп. наименования";
                                bListGoodysKDT.ToolTip = "Преобразовать списки в доп. наименования";
                            }
                        }
                        break;
                    case PageInfo.PageType.KDTKTS:
                    case PageInfo.PageType.KDTKTSGoodys:
                    case PageInfo.PageType.KDTKTSCorrection:
                        // Unlike the KDT pages, these pages set only captions, and the button's
                        // visibility stays as it was.
                        if (fKdtkts != null)
                        {
                            if (!fKdtkts.IsListGoodys)
                            {
                                bListGoodysKDT.Content = "Создать список";
                                bListGoodysKDT.ToolTip = "Создать список";
                            }
                            else
                            {
                                bListGoodysKDT.Content = "Преобразовать списки в доп. наименования";
                                bListGoodysKDT.ToolTip = "Преобразовать списки в доп. наименования";
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Content, ToolTip and Hint are set as a group in both branches, so the three never
        /// disagree after this call.
        /// </summary>
        void UpdateMainExportButton()
        {
            // Resolution 2 selects the KEDEN export caption; every other value, and no open
            // declaration, falls back to the ASTANA-1 caption.
            var isAstanaResolution = fData != null && fData.Resolution == 2;
            if (isAstanaResolution)
            {
                bExportEL_ASYCUDA.Content = "Выгрузка в НИП «КЕДЕН»";
                bExportEL_ASYCUDA.ToolTip = "Сохранить ДТ в XML НИП «КЕДЕН»";
                bExportEL_ASYCUDA.Hint = "Сохранить ДТ в XML НИП «КЕДЕН»";
            }
            else
            {
                bExportEL_ASYCUDA.Content = "Выгрузка в АСТАНА-1";
                bExportEL_ASYCUDA.ToolTip = "Экспорт электронной копии для ASYCUDA";
                bExportEL_ASYCUDA.Hint = "Экспорт электронной копии для ASYCUDA";
            }
        }
    }
}
