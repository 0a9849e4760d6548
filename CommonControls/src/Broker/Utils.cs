using System.Windows;
using System.Windows.Data;

namespace Broker
{
    /// <summary>
    /// Helpers of the form editors.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Rounding of amounts, as Sector.Core.Utils.Round (forms in namespace Broker reach it as Utils.Round).
        /// </summary>
        public static decimal Round(decimal value, int decimals, bool awayFromZero = true)
        {
            return Sector.Core.Utils.Round(value, decimals, awayFromZero);
        }

        /// <summary>
        /// Writes the value an editor holds to the sources of its two-way bindings now, so a value
        /// typed before Enter is not lost when focus moves on (editors commit on focus loss).
        /// </summary>
        public static void RefreshBinding(object sender)
        {
            DependencyObject element = sender as DependencyObject;
            if (element == null)
            {
                return;
            }
            LocalValueEnumerator values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(element, values.Current.Property);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }
        }
    }
}
