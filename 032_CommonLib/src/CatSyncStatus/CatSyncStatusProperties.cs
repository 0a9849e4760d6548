/*
 * Defines HoverForeground, an attached Brush property that can be set on any DependencyObject. The
 * sync status hosts read it from their placeholder element and copy it onto the CatSyncStatus
 * control they create. No change callback is registered, so setting it only stores the value.
 */
using System.Windows;
using System.Windows.Media;

namespace CommonLib.CatSyncStatus
{
    public static class CatSyncStatusProperties
    {
        /// <summary>
        /// No default value is given, so an unset element returns null, and both hosts check for
        /// null before copying.
        /// </summary>
        public static readonly DependencyProperty HoverForegroundProperty = DependencyProperty.RegisterAttached(
                                                                                                                 name: "HoverForeground",
                                                                                                                 propertyType: typeof(Brush),
                                                                                                                 ownerType: typeof(CatSyncStatusProperties),
                                                                                                                 defaultMetadata: new PropertyMetadata(propertyChangedCallback: null)
                                                                                                                );

        /// <summary>
        /// The matching Get and Set pair lets XAML write the value as an attribute on an element.
        /// </summary>
        public static void SetHoverForeground(DependencyObject element, Brush value)
        {
            element.SetValue(dp: HoverForegroundProperty, value: value);
        }

        public static Brush GetHoverForeground(DependencyObject element)
        {
            return (Brush)element.GetValue(HoverForegroundProperty);
        }
    }
}
