/*
 * Fills an object's attributed public fields from command line arguments and builds the matching
 * usage text. ParseArguments splits each argument into a field and a value text, converts the
 * value with TryConvert, and keeps it in a per-field list. Only after every argument is read does
 * it check required fields and write the values to the object. Find and ShortName resolve names,
 * and ArgumentsUsage uses the same short forms so the help matches what the parser accepts. An
 * error on one argument does not stop the rest: valid values are still written, and the result is
 * false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ElleVo.Common.CommandLine
{
    /// <summary>
    /// Fills the public fields of an object that carry an <see cref="ArgumentAttribute"/> from
    /// command line arguments. An argument is given as /name:value or -name:value (also with '='),
    /// a bool as /name, /name+ or /name-; a name may be shortened to its first letter when no other
    /// argument starts with that letter. Arguments that are not switches go to the field marked
    /// with <see cref="DefaultArgumentAttribute"/>. Names are matched without regard to case.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Parses the arguments into the destination; on an error it writes the errors and the
        /// usage to the console and returns false.
        /// </summary>
        public static bool ParseArgumentsWithUsage(string[] arguments, object destination)
        {
            var errors = new List<string>();
            // errors.Add serves as the reporter, so messages are collected in order and printed
            // only if parsing fails.
            if (ParseArguments(arguments, destination, errors.Add))
                return true;

            foreach (var error in errors)
                Console.Error.WriteLine(error);
            // The usage is built from the destination's runtime type, which is the type whose
            // fields ParseArguments filled.
            Console.Error.WriteLine(ArgumentsUsage(destination.GetType()));
            return false;
        }

        /// <summary>
        /// Parses the arguments into the destination, reporting each error; returns whether there
        /// was none.
        /// </summary>
        public static bool ParseArguments(string[] arguments, object destination, ErrorReporter reporter)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            var fields = Fields(destination.GetType());
            // Keeps each field's converted values in the order given; fields that never occur have
            // no entry, which the second loop uses to find missing arguments.
            var given = new Dictionary<FieldInfo, List<object>>();
            var ok = true;

            // Every error goes through here so that a single failure makes the method return
            // false, even when reporter is null.
            void Report(string message)
            {
                ok = false;
                reporter?.Invoke(message);
            }

            foreach (var argument in arguments ?? new string[0])
            {
                if (string.IsNullOrEmpty(argument))
                    continue;

                FieldInfo field;
                string valueText;
                if (argument[0] == '/' || argument[0] == '-')
                {
                    var body = argument.Substring(1);
                    // Splits at the first ':' or '=', so "/out:a=b" gives name "out" and value
                    // "a=b".
                    var separator = body.IndexOfAny(new[] { ':', '=' });
                    var name = separator < 0 ? body : body.Substring(0, separator);
                    valueText = separator < 0 ? null : body.Substring(separator + 1);

                    // A bool switch may end in + or -.
                    if (valueText == null && (name.EndsWith("+") || name.EndsWith("-")))
                    {
                        valueText = name.EndsWith("+") ? "true" : "false";
                        name = name.Substring(0, name.Length - 1);
                    }

                    field = Find(fields, name);
                    if (field == null)
                    {
                        Report($"Unrecognized command line argument '{argument}'");
                        continue;
                    }

                    // A bare switch such as "/verbose" means true, but only for bool (or bool[])
                    // fields; any other type needs a value.
                    if (valueText == null)
                    {
                        if (ElementType(field) != typeof(bool))
                        {
                            Report($"Missing value for command line argument '{field.Name}'");
                            continue;
                        }

                        valueText = "true";
                    }
                }
                else
                {
                    // Any argument not starting with '/' or '-' goes to the default field, as do
                    // later plain arguments.
                    field = fields.FirstOrDefault(f => f.GetCustomAttribute<DefaultArgumentAttribute>() != null);
                    valueText = argument;
                    if (field == null)
                    {
                        Report($"Unrecognized command line argument '{argument}'");
                        continue;
                    }
                }

                if (!TryConvert(valueText, ElementType(field), out var value))
                {
                    Report($"'{valueText}' is not a valid value for the '{field.Name}' command line option");
                    continue;
                }

                var type = field.GetCustomAttribute<ArgumentAttribute>().Type;
                if (!given.TryGetValue(field, out var values))
                    given[field] = values = new List<object>();

                // ArgumentType is tested as flags: without Multiple, a second occurrence is an
                // error even if its value differs.
                if (values.Count > 0 && !type.HasFlag(ArgumentType.Multiple))
                {
                    Report($"Duplicate '{field.Name}' argument");
                    continue;
                }

                // Unique compares converted values with Equals, so "/n:1" and "/n:01" on an int
                // field count as duplicates.
                if (type.HasFlag(ArgumentType.Unique) && values.Contains(value))
                {
                    Report($"Duplicate '{field.Name}' argument '{valueText}'");
                    continue;
                }

                values.Add(value);
            }

            foreach (var field in fields)
            {
                var type = field.GetCustomAttribute<ArgumentAttribute>().Type;
                if (!given.TryGetValue(field, out var values))
                {
                    // A missing optional field is left untouched, so it keeps whatever value the
                    // destination already held.
                    if (type.HasFlag(ArgumentType.Required))
                        Report($"Missing required argument '{field.Name}'");
                    continue;
                }

                if (field.FieldType.IsArray)
                {
                    // Builds an array of the exact element type because the object values cannot
                    // be assigned to the field as an object list.
                    var array = Array.CreateInstance(ElementType(field), values.Count);
                    for (var i = 0; i < values.Count; i++)
                        array.SetValue(values[i], i);
                    field.SetValue(destination, array);
                }
                else
                {
                    // With Multiple on a single field, the last occurrence wins.
                    field.SetValue(destination, values[values.Count - 1]);
                }
            }

            return ok;
        }

        /// <summary>
        /// One line for each argument: its switch, its short form and its help text.
        /// </summary>
        public static string ArgumentsUsage(Type argumentType)
        {
            var fields = Fields(argumentType);
            var usage = new StringBuilder();
            foreach (var field in fields)
            {
                var attribute = field.GetCustomAttribute<ArgumentAttribute>();
                var isDefault = attribute is DefaultArgumentAttribute;
                // For example an int field "count" gives "/count:<int32>", a bool field "verbose"
                // gives "/verbose[+|-]", and the default field "files" gives "<files>".
                var name = isDefault ? "<" + field.Name + ">" : "/" + field.Name + (ElementType(field) == typeof(bool) ? "[+|-]" : ":<" + ElementType(field).Name.ToLowerInvariant() + ">");
                var shortName = ShortName(fields, field);
                usage.Append(name);
                if (!isDefault && shortName != null)
                    usage.Append(" (short form /" + shortName + ")");
                if (!string.IsNullOrEmpty(attribute.HelpText))
                    usage.Append("  " + attribute.HelpText);
                usage.AppendLine();
            }

            return usage.ToString();
        }

        private static List<FieldInfo> Fields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.GetCustomAttribute<ArgumentAttribute>() != null)
                .ToList();
        }

        private static FieldInfo Find(List<FieldInfo> fields, string name)
        {
            // An exact name always wins over a short form, so a field named "v" is found before
            // any field whose short form is "v".
            var named = fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (named != null)
                return named;

            // Short forms are tried only for one-letter names; a longer prefix such as "/verb" is
            // not matched.
            return name.Length == 1
                ? fields.FirstOrDefault(f => string.Equals(ShortName(fields, f), name, StringComparison.OrdinalIgnoreCase))
                : null;
        }

        /// <summary>
        /// The field name's first letter, unless another argument starts with the same letter.
        /// </summary>
        private static string ShortName(List<FieldInfo> fields, FieldInfo field)
        {
            // The count includes every argument field, the default one too, so "verbose" and
            // "value" share 'v' and neither has a short form.
            var first = char.ToLowerInvariant(field.Name[0]);
            return fields.Count(f => char.ToLowerInvariant(f.Name[0]) == first) == 1 ? first.ToString() : null;
        }

        private static Type ElementType(FieldInfo field)
        {
            return field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                    value = text;
                else if (type.IsEnum)
                    value = Enum.Parse(type, text, true);
                else
                    value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
