/*
 * Holds one typed property mapping and saves it to and loads it from XML. The copy constructor and
 * FromXElement fill the shared settings; ToXElement writes them together with the constant. The
 * constant's XML form is chosen by reflection: a public ToXElement(XName) on T comes first, then
 * the DateTime and TimeSpan formats, then invariant IFormattable text. ValueFromXElement reverses
 * this, first trying a public explicit conversion from XElement located by
 * FindExplicitFromXElement, then parsing by type. Equals compares all five settings including the
 * constant, while the hash leaves the constant out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Common;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    /// <summary>
    /// Maps one property of an observation of value type T to a source field, or to a constant.
    /// </summary>
    public class ObsPropertyMapConfig<T> : ObsPropertyMapConfigBase, IEquatable<ObsPropertyMapConfig<T>>
    {
        public ObsPropertyMapConfig()
        {
        }

        /// <summary>
        /// Copies the common settings; the constant is copied when other holds the same T.
        /// </summary>
        public ObsPropertyMapConfig(ObsPropertyMapConfigBase other)
        {
            Source = other.Source;
            PropertyName = other.PropertyName;
            FieldType = other.FieldType;
            SourceType = other.SourceType;
            // When other carries a different T, ConstantValue stays default(T).
            if (other is ObsPropertyMapConfig<T> typed)
            {
                ConstantValue = typed.ConstantValue;
            }
        }

        public T ConstantValue { get; set; }

        public override object DefaultItem => ConstantValue;

        public override Type Type => typeof(T);

        /// <summary>
        /// Type holds the name that Create(XElement) resolves with Type.GetType.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            // A null PropertyName is written as empty text, so it reads back as an empty string
            // rather than null.
            var element = new XElement(name,
                new XElement("Type", typeof(T).AssemblyQualifiedName),
                new XElement(nameof(Source), Source),
                new XElement(nameof(PropertyName), PropertyName ?? string.Empty),
                new XElement(nameof(FieldType), FieldType),
                new XElement(nameof(SourceType), SourceType));
            // A null constant writes no element, so a later FromXElement keeps whatever
            // ConstantValue that instance already holds.
            var constant = ValueToXElement(nameof(ConstantValue), ConstantValue);
            if (constant != null)
            {
                element.Add(constant);
            }

            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The Guid? cast gives null for an absent element instead of throwing, so a missing
            // Source reads as Guid.Empty and a missing PropertyName as an empty string.
            Source = (Guid?)element.Element(nameof(Source)) ?? Guid.Empty;
            PropertyName = (string)element.Element(nameof(PropertyName)) ?? string.Empty;
            // FieldType and SourceType keep their current values when the element is absent or its
            // text names no member; Enum.TryParse also accepts numeric text.
            if (Enum.TryParse((string)element.Element(nameof(FieldType)), out FieldType fieldType))
            {
                FieldType = fieldType;
            }

            if (Enum.TryParse((string)element.Element(nameof(SourceType)), out ObsPropertyMapSourceType sourceType))
            {
                SourceType = sourceType;
            }

            var constant = element.Element(nameof(ConstantValue));
            if (constant != null)
            {
                ConstantValue = ValueFromXElement(constant);
            }
        }

        /// <summary>
        /// Unit types write themselves (ToXElement) and read back through their explicit
        /// conversion from XElement; plain values are written as invariant text.
        /// </summary>
        private static XElement ValueToXElement(XName name, T value)
        {
            if (value == null)
            {
                return null;
            }

            // A public instance ToXElement(XName) that returns XElement takes precedence over
            // every text branch below.
            var toXElement = typeof(T).GetMethod("ToXElement", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(XName) }, null);
            if (toXElement != null && toXElement.ReturnType == typeof(XElement))
            {
                return (XElement)toXElement.Invoke(value, new object[] { name });
            }

            // DateTime and TimeSpan are checked before IFormattable, which both also implement, so
            // they get the round-trip "o" and constant "c" formats; a span of 1 day 2 h 3 min 4 s
            // writes "1.02:03:04".
            if (value is DateTime dateTime)
            {
                return new XElement(name, dateTime.ToString("o", CultureInfo.InvariantCulture));
            }

            if (value is TimeSpan timeSpan)
            {
                return new XElement(name, timeSpan.ToString("c", CultureInfo.InvariantCulture));
            }

            // Invariant culture keeps the text independent of the machine's culture, so 1.5 writes
            // "1.5" and never "1,5". Enums and Guids also reach this branch and are read back by
            // Enum.Parse and Guid.Parse.
            if (value is IFormattable formattable)
            {
                return new XElement(name, formattable.ToString(null, CultureInfo.InvariantCulture));
            }

            return new XElement(name, value.ToString());
        }

        private static T ValueFromXElement(XElement element)
        {
            // A conversion operator found on T is used before any text parsing, which matches
            // types written through their own ToXElement.
            var fromXElement = FindExplicitFromXElement();
            if (fromXElement != null)
            {
                var result = fromXElement.Invoke(null, new object[] { element });
                return result == null ? default : (T)result;
            }

            var text = element.Value;
            // A nullable T is parsed as its underlying type, so for int? the text "7" reads as 7.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
            {
                return (T)(object)text;
            }

            if (type == typeof(DateTime))
            {
                // RoundtripKind keeps the Kind written by the "o" format. This branch must come
                // before the IConvertible check, which DateTime also satisfies.
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(TimeSpan))
            {
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            // Guid and enums need their own branches because Guid does not implement IConvertible
            // and Convert.ChangeType does not turn text into an enum.
            if (type == typeof(Guid))
            {
                return (T)(object)Guid.Parse(text);
            }

            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, text);
            }

            // Remaining primitives such as double, int or bool are parsed with invariant culture;
            // a type that matches no branch yields default(T).
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }

            return default;
        }

        private static MethodInfo FindExplicitFromXElement()
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            IEnumerable<MethodInfo> candidates = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == "op_Explicit"
                    && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(XElement));
            // An operator returning exactly T is preferred. Failing that, one returning T's
            // nullable form is used, and ValueFromXElement turns its null result into default(T).
            return candidates.FirstOrDefault(m => m.ReturnType == typeof(T))
                ?? candidates.FirstOrDefault(m => Nullable.GetUnderlyingType(m.ReturnType) == typeof(T));
        }

        public bool Equals(ObsPropertyMapConfig<T> other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Source == other.Source
                && PropertyName == other.PropertyName
                && FieldType == other.FieldType
                && SourceType == other.SourceType
                && EqualityComparer<T>.Default.Equals(ConstantValue, other.ConstantValue);
        }

        public override bool Equals(object obj) => Equals(obj as ObsPropertyMapConfig<T>);

        public override int GetHashCode()
        {
            // ConstantValue is left out of the hash, so maps that differ only in their constant
            // share a hash while Equals still tells them apart; unchecked lets the multiplications
            // by 397 wrap instead of throwing.
            unchecked
            {
                var hash = Source.GetHashCode();
                hash = (hash * 397) ^ (PropertyName?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (int)FieldType;
                hash = (hash * 397) ^ (int)SourceType;
                return hash;
            }
        }
    }
}
