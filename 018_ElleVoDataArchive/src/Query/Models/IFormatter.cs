/*
 * A named output column with a path, header, format and optional alignment, renderable as aligned
 * text or XML.
 */
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.DataArchive.Query.Models
{
  public interface IFormatter : IUniqueName
  {
    string Path { get; }
    string HeaderName { get; set; }
    string Format { get; set; }
    int? Alignment { get; set; }
    string ToAlignedString(string delimiter);
    XElement ToXElement(XName name);
  }
}
