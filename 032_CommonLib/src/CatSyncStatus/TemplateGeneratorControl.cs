/*
 * Stores the factory in a dependency property whose change callback invokes it and puts the result
 * into Content. A null factory sets null content, and the factory is not called again unless the
 * property changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonLib.CatSyncStatus
{
    /// <summary>
    /// Элемент шаблона TemplateGenerator: содержимое берётся из фабрики.
    /// </summary>
    public sealed class TemplateGeneratorControl : ContentControl
    {
        internal static readonly DependencyProperty FactoryProperty =
            DependencyProperty.Register("Factory", typeof(Func<object>), typeof(TemplateGeneratorControl),
                new PropertyMetadata(null, (d, e) => ((TemplateGeneratorControl)d).Content = ((Func<object>)e.NewValue)?.Invoke()));
    }
}
