/*
 * Picks the dialog view model for a formatter by testing its runtime type. Named formatter types
 * are matched first with is checks. Anything else that derives from the open generic
 * BasicUnitFormatter<,> or MultiFormatter<,> gets the matching generic view model, built by
 * reflection with the same type arguments. The two private helpers walk the base-class chain to
 * find that generic ancestor and its arguments.
 */
using System;
using System.Collections.Generic;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels
{
    internal static class FormatterViewModelFactory
    {
        public static FormatterViewModel Create(Formatter formatter)
        {
            // Order matters: the named checks run before the generic fallbacks. A Geographic2D,
            // elevation or event formatter that derives from MultiFormatter or BasicUnitFormatter
            // would otherwise get a generic view model without its CRS or depth setting.
            if (formatter is Geographic2DFormatter)
            {
                return new Geographic2DFormatterViewModel(formatter as Geographic2DFormatter);
            }
            if (formatter is HeadingFormatter || formatter is YawFormatter || formatter is AngleFormatter)
            {
                return new AngleFormatterViewModel(formatter);
            }
            if (formatter is ElevationFormatter)
            {
                return new ElevationFormatterViewModel(formatter as ElevationFormatter);
            }
            if (formatter is DoubleFormatter)
            {
                return new DoubleFormatterViewModel(formatter as DoubleFormatter);
            }
            if (formatter is IntegerFormatter)
            {
                return new IntegerFormatterViewModel(formatter as IntegerFormatter);
            }
            if (formatter is TimeSpanObservationFormatter)
            {
                return new TimeSpanObservationFormatterViewModel(formatter as TimeSpanObservationFormatter);
            }
            if (formatter is BooleanFormatter)
            {
                return new BooleanFormatterViewModel(formatter as BooleanFormatter);
            }
            if (formatter is EventObservationFormatter)
            {
                return new EventFormatterViewModel(formatter as EventObservationFormatter);
            }
            
            // BasicUnitFormatter
            if (IsSubclassOfRawGeneric(typeof(BasicUnitFormatter<,>), formatter.GetType()))
            {
                // Example: for class X : BasicUnitFormatter<A, B>, this returns [A, B].
                // MakeGenericType then yields BasicUnitFormatterViewModel<A, B>, and Activator
                // passes the formatter to its constructor.
                var genArgs = TypeArgumentsOfRawGeneric(typeof(BasicUnitFormatter<,>), formatter.GetType());
                return Activator.CreateInstance(typeof(BasicUnitFormatterViewModel<,>).MakeGenericType(genArgs), formatter)
                 as FormatterViewModel;
            }

            // MultiFormatter
            if (IsSubclassOfRawGeneric(typeof(MultiFormatter<,>), formatter.GetType()))
            {
                var genArgs = TypeArgumentsOfRawGeneric(typeof(MultiFormatter<,>), formatter.GetType());
                return Activator.CreateInstance(typeof(MultiFormatterViewModel<,>).MakeGenericType(genArgs), formatter)
                       as FormatterViewModel;
            }

            // Reached by a non-null formatter that matches none of the checks; a null formatter
            // fails earlier, at GetType().
            throw new NotImplementedException();
        }

        /// <summary>
        /// Follows BaseType from toCheck upward and stops at object; interfaces are not examined. A
        /// constructed generic is compared by its definition, so BasicUnitFormatter&lt;A, B&gt;
        /// matches BasicUnitFormatter&lt;,&gt;.
        /// </summary>
        static bool IsSubclassOfRawGeneric(System.Type generic, System.Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Same walk as IsSubclassOfRawGeneric, but returns the type arguments of the first
        /// matching ancestor instead of true.
        /// </summary>
        static System.Type[] TypeArgumentsOfRawGeneric(System.Type generic, System.Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return toCheck.GetGenericArguments();
                }
                toCheck = toCheck.BaseType;
            }
            // Empty array when no ancestor matches; Create calls this only after
            // IsSubclassOfRawGeneric has succeeded.
            return new List<Type>().ToArray();
        }
    }
}
