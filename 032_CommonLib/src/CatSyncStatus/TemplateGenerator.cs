/*
 * Builds a WPF DataTemplate in code whose visual tree is a single TemplateGeneratorControl holding
 * the factory. Each time the template is applied, that control calls the factory to produce its
 * content.
 */
using System;
using System.Windows;

namespace CommonLib.CatSyncStatus
{
    /// <summary>
    /// Шаблон данных, каждый экземпляр которого показывает объект, возвращённый фабрикой.
    /// </summary>
    public static class TemplateGenerator
    {
        public static DataTemplate CreateDataTemplate(Func<object> factory)
        {
            FrameworkElementFactory element = new FrameworkElementFactory(typeof(TemplateGeneratorControl));
            element.SetValue(TemplateGeneratorControl.FactoryProperty, factory);
            return new DataTemplate(typeof(DependencyObject)) { VisualTree = element };
        }
    }
}
