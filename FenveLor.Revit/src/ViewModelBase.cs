using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace FenveLor
{
    /// <summary>
    /// Supports multithreaded ViewModels
    /// </summary>
    [Serializable]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase()
        {
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Expects a lambda whose body is a member access, such as () =&gt; Name, which gives
        /// "Name". Any other body makes the cast throw InvalidCastException.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> e)
        {
            var member = (MemberExpression) e.Body;
            return member.Member.Name;
        }

        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so a subscriber removed on another thread
            // cannot cause a null call between the check and the invoke.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
