namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Xml.Linq;

    public static class LaybackValueModelFactory
    {
        /// <summary>
        /// Gets the available models.
        /// </summary>
        /// <value>The available models.</value>
        public static IEnumerable<Tuple<LaybackValueModelType, string>> AvailableModels
        {
            get
            {
                // The display names match the Type attribute strings accepted by Create(XElement).
                yield return new Tuple<LaybackValueModelType, string>(LaybackValueModelType.Fixed, "Fixed");
                yield return new Tuple<LaybackValueModelType, string>(LaybackValueModelType.Table, "Table");
            }
        }

        /// <summary>
        /// Creates a layback value model from xml element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>ILaybackValueModel.</returns>
        /// <exception cref="ArgumentException"></exception>
        public static ILaybackValueModel Create(XElement element)
        {
            // A missing or unknown Type attribute throws ArgumentException. Callers loading saved
            // data must handle that.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case "Fixed":
                    return new FixedLaybackValue(element);
                case "Table":
                    return new LaybackTable(element);
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Creates a layback value model from type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>ILaybackValueModel.</returns>
        /// <exception cref="ArgumentOutOfRangeException">type</exception>
        public static ILaybackValueModel Create(LaybackValueModelType type)
        {
            switch (type)
            {
                case LaybackValueModelType.Fixed:
                    return new FixedLaybackValue();
                case LaybackValueModelType.Table:
                    return new LaybackTable();
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Copies the specified model.
        /// </summary>
        /// <param name="other">The model.</param>
        /// <returns>ILaybackValueModel.</returns>
        /// <exception cref="ArgumentOutOfRangeException">model</exception>
        public static ILaybackValueModel Create(ILaybackValueModel other)
        {
            // Makes a deep copy of the same concrete type. Unknown implementations throw.
            if (other is FixedLaybackValue)
            {
                return new FixedLaybackValue((FixedLaybackValue)other);
            }

            if (other is LaybackTable)
            {
                return new LaybackTable((LaybackTable)other);
            }

            throw new ArgumentOutOfRangeException("other", other, null);
        }
    }
}
