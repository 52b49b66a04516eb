using System;
using System.Linq.Expressions;
using System.Reflection;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Turns reflected methods into compiled delegates, so that a property read many times does not
/// go through MethodInfo.Invoke each time.
/// </summary>
public static class MethodInfoToFunc
{
    /// <summary>
    /// A compiled delegate that calls the getter <paramref name="method"/> on an instance of
    /// <typeparamref name="T"/> and returns its value as <typeparamref name="TResult"/>. The getter
    /// may be declared on a base type of T and may return a type convertible to TResult.
    /// </summary>
    public static Func<T, TResult> BuildGetAccessor<T, TResult>(MethodInfo method)
    {
        if (method == null)
        {
            throw new ArgumentNullException(nameof(method));
        }

        var instance = Expression.Parameter(typeof(T), "instance");
        Expression target = instance;
        if (!method.IsStatic && method.DeclaringType != null && method.DeclaringType != typeof(T))
        {
            target = Expression.Convert(instance, method.DeclaringType);
        }

        Expression call = method.IsStatic
            ? Expression.Call(method)
            : Expression.Call(target, method);
        if (call.Type != typeof(TResult))
        {
            call = Expression.Convert(call, typeof(TResult));
        }

        return Expression.Lambda<Func<T, TResult>>(call, instance).Compile();
    }
}
