/*
 * Base class for formatters that turn a data provider's value into text, optionally padded to a
 * fixed width. An instance is built either around a provider or from an XML element, and
 * ToXElement writes the same Format, Alignment, MaxAge and DataProvider children back so the two
 * forms round-trip. Subclasses supply ToFormattedString, and ToAlignedString pads its result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    ///     Base class for data formatting
    /// </summary>
    public abstract class DataFormatter : IDataFormatter, IDisposable
    {
        protected DataFormatter(IDataProvider dataProvider)
        {
            DataProvider = dataProvider;
        }

        protected DataFormatter(XElement xElement)
        {
            // A null element leaves every property at its default.
            if (xElement == null) return;

            // Format is read without a null check, while Alignment and MaxAge are optional.
            Format = xElement.Element("Format").Value;
            var alignment = xElement.Element("Alignment");
            if (alignment != null)
            {
                Alignment = (int) alignment;
            }

            var maxAge = xElement.Element("MaxAge");
            if (maxAge != null)
            {
                // The explicit conversion parses the XML duration form, such as PT5M, which is
                // also what ToXElement writes for a TimeSpan.
                MaxAge = (TimeSpan?) maxAge;
            }
            DataProvider = DataProviderFactory.Create(xElement.Element("DataProvider"));
        }

        public virtual XElement ToXElement(XName name)
        {
            var xElement = new XElement(name, new XAttribute("Type", GetType().Name));
            xElement.Add(new XElement("Format", Format));
            if (Alignment.HasValue)
                xElement.Add(new XElement("Alignment", Alignment.Value));
            if (MaxAge.HasValue)
                xElement.Add(new XElement("MaxAge", MaxAge.Value));
            xElement.Add(DataProvider.ToXElement("DataProvider"));
            return xElement;
        }

        public IDataProvider DataProvider { get; set; }

        public string Name => DataProvider.Name;

        public string FullName => DataProvider.FullName;

        public abstract string ToFormattedString(string delimiter);

        public string Format { get; set; }

        public int? Alignment { get; set; }

        public TimeSpan? MaxAge { get; set; }

        public virtual string ToAlignedString(string delimiter)
        {
            return WithAlignment(ToFormattedString(delimiter), Alignment);
        }

        public static string WithAlignment(string value, int? alignment)
        {
            return alignment == null
                ? value
                : string.Format(string.Format("{{0,{0}}}", alignment.Value), value);
        }

        public static bool operator ==(DataFormatter s1, DataFormatter s2)
        {
            if ((object) s1 == null && (object) s2 == null) return true;
            if ((object) s1 == null || (object) s2 == null) return false;
            // MaxAge is not part of equality.
            return s1.Name == s2.Name && s1.FullName == s2.FullName && s1.Format == s2.Format && s1.Alignment == s2.Alignment;
        }

        public static bool operator !=(DataFormatter s1, DataFormatter s2)
        {
            return !(s1 == s2);
        }

        public virtual void Dispose()
        {
        }
    }
}
