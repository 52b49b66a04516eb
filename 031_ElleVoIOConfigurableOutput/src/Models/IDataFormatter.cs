using System;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Turns the value of a data provider into the text of one output field.
    /// </summary>
    public interface IDataFormatter
    {
        IDataProvider DataProvider { get; set; }

        string Name { get; }

        string FullName { get; }

        string Format { get; set; }

        int? Alignment { get; set; }

        TimeSpan? MaxAge { get; set; }

        string ToFormattedString(string delimiter);

        string ToAlignedString(string delimiter);

        XElement ToXElement(XName name);
    }
}
