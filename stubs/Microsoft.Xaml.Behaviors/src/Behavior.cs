// Stand-in for Microsoft.Xaml.Behaviors.Behavior (Microsoft.Xaml.Behaviors.Wpf): a behaviour attached to one element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Unlike the library, which throws on a second attach or a wrong element type, this stub
        /// checks nothing.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttachedCore();
        }

        public void Detach()
        {
            OnDetachingCore();
            AssociatedObject = null;
        }

        internal abstract void OnAttachedCore();

        internal abstract void OnDetachingCore();
    }
}
