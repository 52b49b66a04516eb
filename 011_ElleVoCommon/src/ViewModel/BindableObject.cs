using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// Base class for objects that tell bindings about changes of their properties.
    /// Holds no presentation types, so models can derive from it.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; an empty name tells listeners that all properties changed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With no argument, the compiler supplies the calling member's name.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// With no argument, the compiler supplies the calling member's name.
        /// </summary>
        public void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged for the property named by the lambda, e.g. () => Name.
        /// </summary>
        /// <summary>
        /// Tells the bindings that every property may have changed.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(string.Empty);
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            OnPropertyChanged(GetMemberName(property));
        }

        /// <summary>
        /// Stores value in field and raises PropertyChanged; returns false, and raises nothing,
        /// when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private static string GetMemberName(LambdaExpression expression)
        {
            var body = expression.Body;
            // Value-type properties come wrapped in a conversion to object.
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression must name a property, e.g. () => Name.", nameof(expression));
        }
    }
}
