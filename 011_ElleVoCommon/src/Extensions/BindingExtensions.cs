using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Extensions
{
    public static class BindingExtensions
    {
        /// <summary>
        /// Binds the target's property to the member of the source that the expression names, e.g.
        /// button.SetBinding(ContentProperty, data, o => o.Label) binds to data.Label, and
        /// o => o.Address.City binds the path "Address.City".
        /// </summary>
        public static BindingExpressionBase SetBinding<TSource, TValue>(this DependencyObject target,
            DependencyProperty property, TSource source, Expression<Func<TSource, TValue>> path,
            BindingMode mode = BindingMode.Default)
        {
            var binding = new Binding(GetPath(path))
            {
                Source = source,
                Mode = mode
            };
            return BindingOperations.SetBinding(target, property, binding);
        }

        /// <summary>
        /// The member chain of the expression's body, joined by dots; conversions (boxing to
        /// object) are looked through.
        /// </summary>
        private static string GetPath(LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            while (body is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                body = member.Expression;
            }

            if (!(body is ParameterExpression))
            {
                throw new ArgumentException("The expression must name a member of the source, e.g. o => o.Name.", nameof(expression));
            }

            return string.Join(".", names);
        }
    }
}
