// Stand-in for Caliburn.Micro 3.x: ExtensionMethods, helpers for reflection and expressions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>Generic extension methods used by the framework.</summary>
    public static class ExtensionMethods
    {
        /// <summary>Gets the simple name of the assembly.</summary>
        public static string GetAssemblyName(this Assembly assembly)
        {
            return assembly.GetName().Name;
        }

        /// <summary>Applies the action to each element in the list.</summary>
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }

        /// <summary>Converts an expression into a <see cref="MemberInfo"/>.</summary>
        public static MemberInfo GetMemberInfo(this Expression expression)
        {
            var lambda = (LambdaExpression)expression;

            MemberExpression memberExpression;
            if (lambda.Body is UnaryExpression unaryExpression)
            {
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            return memberExpression.Member;
        }
    }
}
