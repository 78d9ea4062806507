using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Evnonex.Base.MVVM
{
    /// <summary>
    /// Base of the view models: stores each property's value under the property's name and raises
    /// PropertyChanged when a set changes it.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the value stored for the property, or default(T) while none is.
        /// </summary>
        protected T GetValue<T>(Expression<Func<T>> property)
        {
            object value;
            return _values.TryGetValue(GetPropertyName(property), out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Stores the value; an equal value raises nothing.
        /// </summary>
        protected void SetValue<T>(Expression<Func<T>> property, T value)
        {
            if (EqualityComparer<T>.Default.Equals(GetValue(property), value))
                return;
            string name = GetPropertyName(property);
            _values[name] = value;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
