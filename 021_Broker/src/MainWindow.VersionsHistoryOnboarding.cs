/*
 * Draws a repeating ripple over the versions-history ribbon button until the user has passed that
 * onboarding. UpdateVersionsHistoryOnboardingAnimation decides whether to start or stop it, using
 * the user's authorization, the open document and a per-user flag. Once started, a render-priority
 * DispatcherTimer checks every 120 ms whether the ripple should still run and whether the ripple
 * interval has elapsed; if both hold, it adds a new expanding ellipse on
 * versionsHistoryOnboardingCanvas. The flag is read once from DbProperties and cached in
 * _versionsHistoryOnboardingPassed. MarkVersionsHistoryOnboardingPassed sets the flag, stops the
 * ripple and stores it, and the button's image is found by walking the ribbon's visual tree.
 */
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
    /// <summary>
    /// The onboarding ripple over the versions-history button (the ribbon's state refresh,
    /// MainWindowHandlerRibbon, calls it).
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Safe to call on every state refresh, because Start returns when the ripple is already
        /// active and Stop returns when it is not.
        /// </summary>
        private void UpdateVersionsHistoryOnboardingAnimation()
        {
            if (!ShouldAnimateVersionsHistoryOnboarding())
            {
                StopVersionsHistoryOnboardingAnimation();
                return;
            }

            StartVersionsHistoryOnboardingAnimation();
        }

        /// <summary>
        /// There is no ripple without an authorized user, or for a document that is missing, new or
        /// has Status 2; otherwise the answer depends only on the stored per-user flag.
        /// </summary>
        private bool ShouldAnimateVersionsHistoryOnboarding()
        {
            if (!AppData.IsAuthorized ||
                fData == null ||
                fData.IsNew ||
                fData.Status == 2)
            {
                return false;
            }

            return !GetVersionsHistoryOnboardingPassed();
        }

        /// <summary>
        /// Unlike ShouldAnimateVersionsHistoryOnboarding, this ignores the user's authorization and
        /// the open document and looks only at the flag.
        /// </summary>
        private bool ShouldShowVersionsHistoryOnboarding()
        {
            return !GetVersionsHistoryOnboardingPassed();
        }

        private bool GetVersionsHistoryOnboardingPassed()
        {
            // The flag is read at most once; later calls, including those after
            // MarkVersionsHistoryOnboardingPassed, use the cached value.
            if (_versionsHistoryOnboardingPassed.HasValue)
            {
                return _versionsHistoryOnboardingPassed.Value;
            }

            try
            {
                string value = DbProperties.GetValue("VersionsHistoryOnboardingPassed_" + AppData.UserID.ToString());
                // The key is per user: a missing value or "0" counts as not passed, and any other
                // stored text counts as passed.
                _versionsHistoryOnboardingPassed = value != null && value != "0";
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger().LogException(ex);
                // A failed read counts as passed, so a storage error keeps the ripple off instead
                // of showing it.
                _versionsHistoryOnboardingPassed = true;
            }

            return _versionsHistoryOnboardingPassed.Value;
        }

        private void MarkVersionsHistoryOnboardingPassed()
        {
            // The cache is set before the value is stored, so the ripple stays off for this window
            // even when the write below fails.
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
            // This guard prevents a second timer start and a doubled ripple when a refresh comes
            // while the ripple is already running.
            if (_isVersionsHistoryRippleAnimationActive)
            {
                return;
            }

            _isVersionsHistoryRippleAnimationActive = true;
            // Resetting the timestamp lets the first tick add a ripple when the immediate
            // AddVersionsHistoryRipple call below finds no button yet, because that call only
            // updates the timestamp when it draws.
            _lastVersionsHistoryRippleAt = DateTime.MinValue;

            // The timer is created once and reused across stops and starts, so the Tick handler is
            // attached only once.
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
            // Clearing the canvas also removes ripples that are still animating, not only finished
            // ones.
            versionsHistoryOnboardingCanvas.Children.Clear();
        }

        private void VersionsHistoryRippleTimer_Tick(object sender, EventArgs e)
        {
            // The conditions are checked again on each tick, so the ripple stops on the first tick
            // after they no longer hold.
            if (!ShouldAnimateVersionsHistoryOnboarding())
            {
                StopVersionsHistoryOnboardingAnimation();
                return;
            }

            // The 120 ms tick only polls; a new ripple starts only once
            // _versionsHistoryRippleInterval has passed since the last ripple was drawn.
            if (DateTime.UtcNow - _lastVersionsHistoryRippleAt >= _versionsHistoryRippleInterval)
            {
                AddVersionsHistoryRipple();
            }
        }

        private void AddVersionsHistoryRipple()
        {
            // With no sized button image there is no ripple and no timestamp update, so the next
            // tick tries again.
            Point? center = GetVersionsHistoryRippleCenter();
            if (!center.HasValue)
            {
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

            // The 18-pixel circle is offset by half its size, 9, so that it is centered on the
            // glyph.
            Canvas.SetLeft(ellipse, center.Value.X - 9);
            Canvas.SetTop(ellipse, center.Value.Y - 9);
            versionsHistoryOnboardingCanvas.Children.Add(ellipse);

            var storyboard = new Storyboard();
            AddRippleAnimation(storyboard, ellipse, WidthProperty, 18, 52, duration);
            AddRippleAnimation(storyboard, ellipse, HeightProperty, 18, 52, duration);
            // Left and top move from center - 9 to center - 26, half of the start and end
            // diameters (18 and 52), so the circle grows around a fixed center; for example, a
            // center at X = 100 moves Left from 91 to 74.
            AddRippleAnimation(storyboard, ellipse, Canvas.LeftProperty, center.Value.X - 9, center.Value.X - 26, duration);
            AddRippleAnimation(storyboard, ellipse, Canvas.TopProperty, center.Value.Y - 9, center.Value.Y - 26, duration);
            AddRippleAnimation(storyboard, ellipse, OpacityProperty, 0.82, 0, duration);

            // Each ellipse removes itself when its 1.5-second storyboard ends, so the canvas holds
            // only running ripples.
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
            // The cached glyph is used first, and the visual-tree search runs only until an image
            // with a nonzero size has been found.
            Image glyph = _versionsHistoryGlyph ?? FindVersionsHistoryGlyphImage(ribbonControl1);
            if (glyph == null || glyph.ActualWidth <= 0 || glyph.ActualHeight <= 0)
            {
                return null;
            }

            _versionsHistoryGlyph = glyph;
            try
            {
                // TransformToVisual throws InvalidOperationException when the glyph and the canvas
                // share no visual ancestor, and that case is treated like a missing glyph.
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

            // The search is depth-first in child order: a child's whole subtree is searched before
            // its next sibling, and the first visible matching image is returned.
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

            // A reference match against the button's own small or large glyph is tried first.
            if (source == bVersionsHistory.Glyph ||
                source == bVersionsHistory.LargeGlyph)
            {
                return true;
            }

            // Otherwise the URI or text form is matched by a case-insensitive substring, which
            // also matches an image loaded from the same resource as a separate ImageSource
            // object.
            if (source is System.Windows.Media.Imaging.BitmapImage bitmapImage)
            {
                string uri = bitmapImage.UriSource?.ToString() ?? source.ToString();
                return uri.IndexOf("declaration-versions-history", StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return source.ToString().IndexOf("declaration-versions-history", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
