/*
 * Raises PropertyChanged with the name taken from a lambda such as () => Login; a lambda body that
 * is not a member access throws InvalidCastException.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace UsersMGR
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = (MemberExpression)property.Body;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
