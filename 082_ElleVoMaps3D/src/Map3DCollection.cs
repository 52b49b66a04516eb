/*
 * Keeps one shared observable list of Map3D items, looked up by Id, and builds an XML element
 * holding only a version attribute.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Documents;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D;

public class Map3DCollection : ObservableCollection<Map3D>
{
    private static Map3DCollection instance = new Map3DCollection();

    public static Map3DCollection Instance => instance;

    /// <summary>
    /// Returns the first item with a matching Id, or null when none matches.
    /// </summary>
    public Map3D this[Guid id] => this.FirstOrDefault(i => i.Id == id);

    public XElement ToXElement(XName name)
    {
        var eGuiState = new XElement(name, new XAttribute("Version", "1.0"));

        return eGuiState;
    }
}
