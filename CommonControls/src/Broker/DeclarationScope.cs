using System.Windows;

namespace Broker
{
    /// <summary>
    /// The kind (GTD.Resolution) of the declaration a form belongs to, passed down the element
    /// tree: a form binds it once, and the editors inside read it (e.g. decimals of quantities).
    /// IN is the resolution of the Keden forms (2).
    /// </summary>
    public static class DeclarationScope
    {
        public const int IN = 2;

        public static readonly DependencyProperty ResolutionProperty = DependencyProperty.RegisterAttached("Resolution", typeof(int), typeof(DeclarationScope),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

        public static int GetResolution(DependencyObject element)
        {
            return (int)element.GetValue(ResolutionProperty);
        }

        public static void SetResolution(DependencyObject element, int value)
        {
            element.SetValue(ResolutionProperty, value);
        }
    }
}
