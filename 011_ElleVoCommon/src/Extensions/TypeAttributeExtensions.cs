using System;
using System.Linq;

namespace ElleVo.Common.Extensions;

public static class TypeAttributeExtensions
{
    /// <summary>
    /// Whether the type (or a base type) carries an attribute of the given attribute type.
    /// </summary>
    public static bool HasAttribute(this Type type, Type attributeType)
    {
        return type != null && attributeType != null && type.GetCustomAttributes(attributeType, true).Any();
    }

    /// <summary>
    /// A value taken from the type's attribute of type TAttribute, or default when the type does
    /// not carry one, e.g. type.GetAttributeValue&lt;DisplayNameAttribute, string&gt;(a =&gt; a.DisplayName).
    /// </summary>
    public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector)
        where TAttribute : Attribute
    {
        var attribute = type?.GetCustomAttributes(typeof(TAttribute), true).OfType<TAttribute>().FirstOrDefault();
        return attribute == null ? default : valueSelector(attribute);
    }
}
