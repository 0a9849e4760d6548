// Stand-in for Microsoft.Xaml.Behaviors.Behavior<T> (Microsoft.Xaml.Behaviors.Wpf): a behaviour typed by its element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// A wrong element type fails here when read, not when attached as in the library.
        /// </summary>
        public new T AssociatedObject => (T)base.AssociatedObject;

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal override void OnAttachedCore()
        {
            OnAttached();
        }

        internal override void OnDetachingCore()
        {
            OnDetaching();
        }
    }
}
