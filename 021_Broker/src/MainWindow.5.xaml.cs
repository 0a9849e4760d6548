using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using TextBox = System.Windows.Controls.TextBox;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using CommonLib;
using CommonLib.Notifications;
using Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using STS.Info;
using Broker.Services;
using Sector.Core;
using ProgressWindow = CommonLib.ProgressWindow;

namespace Broker
{
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        private void UpdateVersionsHistoryOnboardingAnimation()
        {
            if (!ShouldAnimateVersionsHistoryOnboarding())
            {
                StopVersionsHistoryOnboardingAnimation();
                return;
            }

            StartVersionsHistoryOnboardingAnimation();
        }

        private bool ShouldAnimateVersionsHistoryOnboarding()
        {
            // The ripple runs only for an authorized user with a declaration that is open, already
            // saved and whose Status is not 2. The onboarding flag is checked last.
            if (!AppData.IsAuthorized ||
                fData == null ||
                fData.IsNew ||
                fData.Status == 2)
            {
                return false;
            }

            return !GetVersionsHistoryOnboardingPassed();
        }

        private bool ShouldShowVersionsHistoryOnboarding()
        {
            // Unlike the animation check, this ignores the user and document state and depends
            // only on the stored flag.
            return !GetVersionsHistoryOnboardingPassed();
        }

        private bool GetVersionsHistoryOnboardingPassed()
        {
            if (_versionsHistoryOnboardingPassed.HasValue)
            {
                return _versionsHistoryOnboardingPassed.Value;
            }

            try
            {
                string value = DbProperties.GetValue("VersionsHistoryOnboardingPassed_" + AppData.UserID.ToString());
                // A missing value or "0" means not passed. Any other stored value counts as
                // passed.
                _versionsHistoryOnboardingPassed = value != null && value != "0";
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().LogException(ex);
                // If the flag cannot be read, it is treated as passed, so a storage failure hides
                // the onboarding rather than animating forever. The result is cached either way,
                // so storage is read at most once until the cache is set again.
                _versionsHistoryOnboardingPassed = true;
            }

            return _versionsHistoryOnboardingPassed.Value;
        }

        private void MarkVersionsHistoryOnboardingPassed()
        {
            // The cache is set before writing, so the animation stops for this session even if the
            // write below fails.
            _versionsHistoryOnboardingPassed = true;
            StopVersionsHistoryOnboardingAnimation();

            try
            {
                DbProperties.SetValue("VersionsHistoryOnboardingPassed_" + AppData.UserID.ToString(), "1");
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().LogException(ex);
            }
        }

        private void StartVersionsHistoryOnboardingAnimation()
        {
            // This guard keeps a second start from resetting the timestamp or firing an extra
            // ripple.
            if (_isVersionsHistoryRippleAnimationActive)
            {
                return;
            }

            _isVersionsHistoryRippleAnimationActive = true;
            // Resetting to MinValue makes the first tick eligible to add a ripple at once if the
            // immediate call below finds no glyph.
            _lastVersionsHistoryRippleAt = DateTime.MinValue;

            if (_versionsHistoryRippleTimer == null)
            {
                _versionsHistoryRippleTimer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher);
                _versionsHistoryRippleTimer.Interval = TimeSpan.FromMilliseconds(120);
                _versionsHistoryRippleTimer.Tick += VersionsHistoryRippleTimer_Tick;
            }

            _versionsHistoryRippleTimer.Start();
            AddVersionsHistoryRipple();
        }

        private void StopVersionsHistoryOnboardingAnimation()
        {
            if (!_isVersionsHistoryRippleAnimationActive)
            {
                return;
            }

            _versionsHistoryRippleTimer?.Stop();
            _isVersionsHistoryRippleAnimationActive = false;
            // Removing all children drops ripples still in flight. Their later Completed handlers
            // then remove an ellipse that is no longer there.
            versionsHistoryOnboardingCanvas.Children.Clear();
        }

        private void VersionsHistoryRippleTimer_Tick(object sender, EventArgs e)
        {
            if (!ShouldAnimateVersionsHistoryOnboarding())
            {
                StopVersionsHistoryOnboardingAnimation();
                return;
            }

            // The timer ticks every 120 ms, but a new ripple starts only once
            // _versionsHistoryRippleInterval has passed since the last one. The tick mostly exists
            // to re-check the show conditions and retry when the glyph was not yet laid out.
            if (DateTime.UtcNow - _lastVersionsHistoryRippleAt >= _versionsHistoryRippleInterval)
            {
                AddVersionsHistoryRipple();
            }
        }

        private void AddVersionsHistoryRipple()
        {
            Point? center = GetVersionsHistoryRippleCenter();
            if (!center.HasValue)
            {
                // The timestamp is not updated when no center is found. That way the next tick,
                // 120 ms later, tries again instead of waiting a full interval.
                return;
            }

            _lastVersionsHistoryRippleAt = DateTime.UtcNow;
            var duration = TimeSpan.FromMilliseconds(1500);
            var ellipse = new Ellipse
            {
                Width = 18,
                Height = 18,
                Stroke = new SolidColorBrush(Color.FromArgb(170, 7, 106, 192)),
                StrokeThickness = 2,
                Opacity = 0.82,
                IsHitTestVisible = false
            };

            // The offset of 9 is half the initial 18 px size, so the ellipse is centered on the
            // glyph.
            Canvas.SetLeft(ellipse, center.Value.X - 9);
            Canvas.SetTop(ellipse, center.Value.Y - 9);
            versionsHistoryOnboardingCanvas.Children.Add(ellipse);

            var storyboard = new Storyboard();
            AddRippleAnimation(storyboard, ellipse, WidthProperty, 18, 52, duration);
            AddRippleAnimation(storyboard, ellipse, HeightProperty, 18, 52, duration);
            // Left and Top move by half the final 52 px size so the circle grows around a fixed
            // center. For a center at (100, 40), Left goes from 91 to 74 and Top from 31 to 14
            // while the width goes from 18 to 52.
            AddRippleAnimation(storyboard, ellipse, Canvas.LeftProperty, center.Value.X - 9, center.Value.X - 26, duration);
            AddRippleAnimation(storyboard, ellipse, Canvas.TopProperty, center.Value.Y - 9, center.Value.Y - 26, duration);
            AddRippleAnimation(storyboard, ellipse, OpacityProperty, 0.82, 0, duration);

            // Each ellipse removes itself when its fade ends, so the canvas does not collect
            // finished ripples.
            storyboard.Completed += (_, e) =>
            {
                versionsHistoryOnboardingCanvas.Children.Remove(ellipse);
            };
            storyboard.Begin();
        }

        private void AddRippleAnimation(Storyboard storyboard, DependencyObject target, DependencyProperty property,
            double from, double to, TimeSpan duration)
        {
            var animation = new DoubleAnimation(from, to, duration)
            {
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            storyboard.Children.Add(animation);
        }

        private Point? GetVersionsHistoryRippleCenter()
        {
            // The glyph is searched for only until one with a real size is found, and that one is
            // reused afterwards.
            Image glyph = _versionsHistoryGlyph ?? FindVersionsHistoryGlyphImage(ribbonControl1);
            if (glyph == null || glyph.ActualWidth <= 0 || glyph.ActualHeight <= 0)
            {
                return null;
            }

            _versionsHistoryGlyph = glyph;
            try
            {
                GeneralTransform transform = glyph.TransformToVisual(versionsHistoryOnboardingCanvas);
                return transform.Transform(new Point(glyph.ActualWidth / 2, glyph.ActualHeight / 2));
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private Image FindVersionsHistoryGlyphImage(DependencyObject parent)
        {
            if (parent == null)
            {
                return null;
            }

            // The search is depth-first and returns the first visible image that matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Image image && image.IsVisible && IsVersionsHistoryGlyphImage(image))
                {
                    return image;
                }

                Image descendant = FindVersionsHistoryGlyphImage(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        private bool IsVersionsHistoryGlyphImage(Image image)
        {
            ImageSource source = image.Source;
            if (source == null)
            {
                return false;
            }

            if (source == bVersionsHistory.Glyph ||
                source == bVersionsHistory.LargeGlyph)
            {
                return true;
            }

            // When the image holds a different instance than the button's glyph, it is matched by
            // the resource URI containing the icon name, ignoring case.
            if (source is System.Windows.Media.Imaging.BitmapImage bitmapImage)
            {
                string uri = bitmapImage.UriSource?.ToString() ?? source.ToString();
                return uri.IndexOf("declaration-versions-history", StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return source.ToString().IndexOf("declaration-versions-history", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void bRelatedDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_related_document");
            SaveFocusedElement();

            var wnd = new RelatedDocumentsTree(fData.ID);
            wnd.ShowDialog();
        }

        private void bAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            CommonLib.Services.Metrics.Inc("dt_tools_about");
            SaveFocusedElement();

            var wnd = new AboutWindow();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void bCheckElCpoy_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "*.xml|*.xml|Все файлы (*.*)|*.*";
            if (fileDialog.ShowDialog() == true)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_check_el_copy");
                string xmlTxt = File.ReadAllText(fileDialog.FileName);
                ELFLKWindow wnd = new ELFLKWindow { DataSource = AppData.ELFLK.Exec(1, xmlTxt) };
                wnd.ShowDialog();
            }

        }

        private void bSetNum_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // The declaration is saved without prompts before the registration dialogs are shown.
            SaveWithoutMessages();

            if (AppData.IsAuthorized)
            {
                var dlg = new RegistrationDT.RegistrationDTWindow(fData, GetDeclarationSyncContext())
                {
                    Owner = this
                };
                dlg.SyncBegan += (s, args) => BeginSync();
                dlg.SyncCompleted += (s, args) => EndSync(DeclarationSyncResultState.Success);
                dlg.SyncFailed += (s, args) =>
                {
                    Exception exception = args.GetException();
                    LoggerFactory.GetLogger().LogException(exception);
                    // The sync result shown is derived from the exception by the sync service
                    // rather than always marked as failed.
                    EndSync(_syncService.EvaluateSyncResult(exception));
                };
                dlg.ShowDialog();

                RefreshStateButtons();
            }
            else
            {
                var wnd = new SetNumDTAndShareWindow(fData);
                wnd.Owner = this;
                wnd.ShowDialog();
            }

            RefreshStateButtons();
        }

        private void bSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            CloseGraphs();

            // Only Yes continues. No and Cancel both leave the declaration as it is.
            if (MessageBox.Show(this, "Сохранить декларацию как?", @"Внимание!", MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_save_as");
                SaveAsGTDWithCloud(false, true);
            }

        }

        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            SaveStartPageState();

            if (!HasOpenDocuments)
            {
                try
                {
                    // Toolbar item names are stored with a ';' after each name, e.g.
                    // "bSave;bPrint;".
                    string toolbarItems = "";
                    foreach (var item in ribbonControl1.ToolbarItemLinks.Where(s => s is BarItemLink)
                        .Cast<BarItemLink>().Where(s => !string.IsNullOrEmpty(s.BarItemName)))
                    {
                        toolbarItems += item.BarItemName + ";";
                    }
                    AppData.Properties.InterfaceProperty.Toolbar_items = toolbarItems;
                    PropertiesData.Save();
                }
                catch (Exception)
                { }
                return;
            }

            CloseDocuments(false);
            e.Cancel = true;
        }

        public bool HasOpenDocuments => fData != null || fKDT != null || fKdtkts != null || fKTS != null;

        public bool CloseOpenDocuments()
        {
            SaveFocusedElement();
            CloseDocuments(true);
            // This is false when the user cancelled the save prompt, because the documents are
            // then left open.
            return !HasOpenDocuments;
        }

        public void ReloadStartPage()
        {
            var pages = Tabs.Items.Cast<DevExpress.Xpf.Core.DXTabItem>()
                .Where(p => (p.Tag as PageInfo)?.Type == PageInfo.PageType.StartPage)
                .ToList();

            foreach (DevExpress.Xpf.Core.DXTabItem page in pages)
            {
                // The handler is detached before the tab is removed so the discarded page no
                // longer calls back into the window.
                page.IsVisibleChanged -= page_IsVisibleChanged;
                Tabs.Items.Remove(page);
            }

            OpenStartPage();
        }

        private void CloseDocuments(bool synchronously)
        {
            // All "need to build XML" flags start as true. The change check clears a flag only
            // when it has built that XML and kept it, so the save step does not build it twice.
            isNeedBuildXmlGTD = true;
            isNeedBuildXmlKDT = true;
            isNeedBuildXmlKTS = true;
            isNeedBuildXmlDTS = true;
            isNeedBuildXmlPGC = true;

            progress_win = new ProgressWindow(true, @"Проверка наличия изменений в декларации");
            progress_win.Show();

            noarg checkNeedSave = () =>
                {
                    // largeDoc is also true when no declaration is open. In that case any XML
                    // built for the change check is discarded again and rebuilt before saving.
                    bool largeDoc = fData == null || fData.IsLargeDoc;

                    // A Guid.Empty ID means the document was never stored, so a save is needed
                    // without comparing contents.
                    _isNeedSave = fData != null && fData.ID.Equals(Guid.Empty);
                    if (fDTS != null)
                    {
                        if (fDTS.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKDT != null)
                    {
                        if (fKDT.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKdtkts != null)
                    {
                        if (fKdtkts.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fPGC != null)
                    {
                        if (fPGC.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }
                    if (fKTS != null)
                    {
                        if (fKTS.ID.Equals(Guid.Empty))
                        {
                            _isNeedSave = true;
                        }
                    }

                    // Once any document needs saving, the remaining comparisons are skipped. This
                    // keeps the check short for large documents.
                    if (!_isNeedSave && fData != null)
                    {
                        fData.BuildXmlProperties();
                        isNeedBuildXmlGTD = false;
                        _isNeedSave = fData.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlGTD = true;
                            SaveObject.GCCollect();
                        }
                    }

                    if (!_isNeedSave && fKTS != null)
                    {
                        fKTS.BuilXmlProperties();
                        isNeedBuildXmlKTS = false;
                        _isNeedSave = fKTS.isNeedSave();

                        if (largeDoc)
                        {
                            fKTS.xmlProperties = null;
                            isNeedBuildXmlKTS = true;
                            SaveObject.GCCollect();
                        }
                    }

                    if (!_isNeedSave && fKDT != null)
                    {
                        fKDT.BuildXmlProperties();
                        isNeedBuildXmlKDT = false;
                        _isNeedSave = fKDT.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlKDT = true;
                            SaveObject.GCCollect();
                        }
                    }
                    if (!_isNeedSave && fKdtkts != null)
                    {
                        fKdtkts.BuildXmlProperties();
                        // KDT and KDTKTS share the isNeedBuildXmlKDT flag.
                        isNeedBuildXmlKDT = false;
                        _isNeedSave = fKdtkts.IsNeedSave();

                        if (largeDoc)
                        {
                            isNeedBuildXmlKDT = true;
                            SaveObject.GCCollect();
                        }
                    }
                    if (!_isNeedSave && fPGC != null)
                    {
                        fPGC.BuildXmlProperties();
                        isNeedBuildXmlPGC = false;
                        _isNeedSave = fPGC.IsNeedSave();
                        if (largeDoc)
                        {
                            isNeedBuildXmlPGC = true;
                            SaveObject.GCCollect();
                        }
                    }
                };

            if (synchronously)
            {
                checkNeedSave();
                BeforeClosingDoc_CallBack();
            }
            else
            {
                // The change check runs off the UI thread while the progress window is shown. The
                // prompt and the cleanup are marshalled back to the dispatcher.
                new noarg(() =>
                {
                    checkNeedSave();
                    Dispatcher.Invoke((Action) BeforeClosingDoc_CallBack);
                }).BeginInvoke(null, null);
            }
        }

        private void BeforeClosingDoc_CallBack()
        {
            if (progress_win != null)
            {
                try
                {
                    progress_win.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    progress_win = null;
                }
            }

            // Declarations with Status 1 or 3 go through SaveGTDAsync, which asks the question.
            // For any other status only the linked documents are offered for saving.
            if (fData != null && (fData.Status == 1 || fData.Status == 3))
            {
                if (_isNeedSave && isNeedBuildXmlGTD) fData.BuildXmlProperties();
                var rslt = SaveGTDAsync(true, false);
                // Cancel returns before the autosavers stop and the fields are cleared, so every
                // document stays open.
                if (rslt == MessageBoxResult.Cancel)
                    return;
                // A backup copy is made only when there were changes the user chose not to save,
                // backups are enabled, the declaration has a NumID and it is not a large document.
                if (_isNeedSave && rslt == MessageBoxResult.No && AppData.Properties.SaveProperty.IsMakeReservCopy &&
                    fData.NumID != "" && !fData.IsLargeDoc)
                {
                    MakeReservCopy();
                }
                if (rslt == MessageBoxResult.Yes)
                {
                    if (fDTS != null || fDTS2 != null)
                    {
                        if (isNeedBuildXmlDTS && fDTS != null) fDTS.BuilXmlProperties();
                        SaveDTS(false);
                    }

                    if (fKDT != null || fKdtkts != null)
                    {
                        if (isNeedBuildXmlKDT && fKDT != null) fKDT.BuildXmlProperties();
                        if (isNeedBuildXmlKDT && fKdtkts != null) fKdtkts.BuildXmlProperties();
                        SaveKDT(false);
                    }
                    if (fPGC != null)
                    {
                        if (isNeedBuildXmlPGC) fPGC.BuildXmlProperties();
                        SavePGC(false);
                    }

                    if (fKTS != null)
                    {
                        if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                        // A KTS is owned by the open declaration, or by fDataID when no
                        // declaration object is loaded.
                        fKTS.OwnerID = fData == null ? fDataID : fData.ID;
                        fKTS.Save();
                        fKTSAutoSaver.ClearAutoSaveData();
                    }

                    SaveGTDToCloud();
                }
            }
            else
            {
                if (_isNeedSave)
                {
                    if (fKDT != null || fKdtkts != null || fKTS != null || fPGC != null)
                    {
                        var rslt = MessageBox.Show(this, @"Сохранить документ?", @"Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (rslt == MessageBoxResult.Cancel)
                            return;
                        if (rslt == MessageBoxResult.Yes)
                        {
                            if (isNeedBuildXmlKDT && fKDT != null) fKDT.BuildXmlProperties();
                            if (isNeedBuildXmlKDT && fKdtkts != null) fKdtkts.BuildXmlProperties();
                            if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                            if (isNeedBuildXmlPGC && fPGC != null) fPGC.BuildXmlProperties();


                            if (fKDT != null || fKdtkts != null) SaveKDT(false);

                            if (fPGC != null)
                            {
                                SavePGC(false);
                            }

                            if (fKTS != null)
                            {
                                if (isNeedBuildXmlKTS && fKTS != null) fKTS.BuilXmlProperties();
                                fKTS.OwnerID = fData == null ? fDataID : fData.ID;
                                fKTS.Save();
                                fKTSAutoSaver.Stop();
                            }

                            SaveGTDToCloud();
                        }
                    }
                }
            }

            // Autosavers are stopped and their data cleared on every path that gets this far,
            // whether the user saved or declined.
            fKDTAutoSaver.Stop();
            fKDTKTSAutoSaver.Stop();
            fKTSAutoSaver.Stop();
            fDTSAutoSaver.Stop();
            fGTDAutoSaver.Stop();
            fPGCAutoSaver.Stop();
            fKDTAutoSaver.ClearAutoSaveData();
            fKDTKTSAutoSaver.ClearAutoSaveData();
            fKTSAutoSaver.ClearAutoSaveData();
            fDTSAutoSaver.ClearAutoSaveData();
            fGTDAutoSaver.ClearAutoSaveData();
            fPGCAutoSaver.ClearAutoSaveData();

            if (fData != null)
            {
                // The document lock is released and back references from goods to the declaration
                // are cut before dropping it, so the whole graph can be collected.
                DocLocker.Close(fData.ID);
                DoUnlinkSavingHandlers(fData);
                fData.UnregisterEventHandlers(false);
                fData.Goodys.ForEach(s => s.MainObject = null);
                fData.ListGoodys.ForEach(s => s.MainObject = null);
                fData.Goodys.Clear();
                fData.ListGoodys.Clear();
                fData = null;
                GC.Collect();
            }

            if (fKDT != null)
            {
                fKDT.UnregisterEventHandlersKDT();
            }

            fKDT = null;

            if (fKdtkts != null)
            {
                fKdtkts.UnregisterEventHandlersKDT();
            }

            fKdtkts = null;
            fKTS = null;
            fDTS = null;
            fDTS2 = null;
            fPGC = null;

            _isNeedSave = false;

            if (fCloudFLKWindow != null)
            {
                fCloudFLKWindow.Close();
                fCloudFLKWindow = null;
            }
            SyncInfo.IsVisible = false;
            SyncInfo.LastCompletedSync = DateTime.MinValue;

            Tabs.Items.Clear();
            OpenStartPage();

            RefreshStateButtons();
            SaveObject.GCCollect();

            // With a stopped license the window closes after cleanup. Because the document fields
            // are now null, the Closing handler lets it close.
            if (AppData.ActiveKey.IsLicenseStop)
            {
                Close();
            }
        }

        private void MakeReservCopy()
        {
            var wnd = new ProgressWindow(false, "");
            wnd.Show();
            try
            {
                var dto = new DocDTO { fData = fData, fDTS = fDTS, fDTS2 = fDTS2, fKTS = fKTS, fKDT = fKDT };
                FileService.MakeReservCopy(wnd, dto);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось выполнить резервное сохранение.\n" +
                                "Возможно указанный в настройках путь не существует, измените его.\n" +
                                "ошибка: " + ex.Message);
            }
            finally
            {
                wnd.Close();
            }
        }

        private void bSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveActivePageDoc();

            var wnd = new SaveFileDialog
            {
                Filter = "*.xd3|*.xd3",
                FileName = fData.NumID + string.Format("_{0}", AppData.ShortVERSION())
            };

            if (wnd.ShowDialog() == true)
            {
                CommonLib.Services.Metrics.Inc("dt_tools_save_to_file");
                string fname = wnd.FileName;
                // The .xd3 extension is added when the chosen name lacks it, compared without
                // case. For example, "decl" becomes "decl.xd3" and "decl.XD3" is left as is.
                if (fname.Substring(fname.Length - 4).ToLower() != ".xd3")
                {
                    fname += ".xd3";
                }
                FileService.SaveToFile(fData.ID, fname);

                RefreshStateButtons();
            }
        }
    }
}
