using System;
using System.Collections;
using System.Linq;

namespace ElleVo.Common.DragDrop.Utilities;

/// <summary>
/// Type helpers for drag and drop: a drop target checks the dragged items against the element type
/// of its list.
/// </summary>
public static class TypeUtilities
{
    /// <summary>
    /// The most derived class that all non-null items share (object when there are none). For
    /// items of types B : A and C : A the result is A.
    /// </summary>
    public static Type GetCommonBaseClass(IEnumerable e)
    {
        if (e == null)
        {
            return typeof(object);
        }

        var types = e.Cast<object>().Where(o => o != null).Select(o => o.GetType()).Distinct().ToList();
        if (types.Count == 0)
        {
            return typeof(object);
        }

        var result = types[0];
        foreach (var type in types.Skip(1))
        {
            while (result != null && !result.IsAssignableFrom(type))
            {
                result = result.BaseType;
            }
        }

        return result ?? typeof(object);
    }
}
