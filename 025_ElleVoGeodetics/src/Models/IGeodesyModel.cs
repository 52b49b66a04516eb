/*
 * Contract for a model that serializes to XML, carries a row version, and raises Changed.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Geodetics.Models
{
    public interface IGeodesyModel
    {
        string RowVersion { get; set; }

        XElement ToXElement(XName name);
        event EventHandler Changed;
    }
}
