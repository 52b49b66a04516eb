using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Saves a settings element as the root of an XML file (with an optional comment before it) and
/// hands the root of such a file back to a loader. Loading a file that does not exist does
/// nothing, so the loader's defaults stay; a root with another name is not handed on.
/// </summary>
public static class XDocumentHelper
{
    /// <summary>
    /// Writes element as the root of fileName, creating the folder when needed, and returns the
    /// document written. A null comment is left out.
    /// </summary>
    public static XDocument SaveDocument(string fileName, XComment comment, XElement element)
    {
        var document = CreateDocument(comment, element);

        var folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        document.Save(fileName);
        return document;
    }

    /// <summary>
    /// Reads fileName and passes its root element to setFromElement when the root is named
    /// rootNames. A missing file is skipped; malformed XML throws.
    /// </summary>
    public static void LoadDocument(string fileName, string rootNames, Action<XElement> setFromElement)
    {
        if (!File.Exists(fileName))
        {
            return;
        }

        var document = XDocument.Load(fileName);
        ApplyRoot(document, fileName, rootNames, setFromElement);
    }

    /// <summary>
    /// Reads fileName as a whole document; null when the file does not exist. Malformed XML throws.
    /// </summary>
    public static XDocument LoadDocument(string fileName)
    {
        return File.Exists(fileName) ? XDocument.Load(fileName) : null;
    }

    /// <summary>
    /// Reads fileName and returns its root element when the root is named rootNames; null when
    /// the file does not exist or its root has another name. Malformed XML throws.
    /// </summary>
    public static XElement LoadDocument(string fileName, string rootNames)
    {
        XElement root = null;
        LoadDocument(fileName, rootNames, element => root = element);
        return root;
    }

    /// <summary>
    /// As SaveDocument, into a file of the given isolated store.
    /// </summary>
    public static XDocument SaveDocumentIsolated(IsolatedStorageFile store, string filePath, XComment comment, XElement element)
    {
        var document = CreateDocument(comment, element);

        var folder = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(folder) && !store.DirectoryExists(folder))
        {
            store.CreateDirectory(folder);
        }

        using (var stream = new IsolatedStorageFileStream(filePath, FileMode.Create, FileAccess.Write, store))
        {
            document.Save(stream);
        }

        return document;
    }

    /// <summary>
    /// As LoadDocument, from a file of the given isolated store.
    /// </summary>
    public static void LoadDocumentIsolated(IsolatedStorageFile store, string filePath, string rootNames, Action<XElement> setFromElement)
    {
        if (!store.FileExists(filePath))
        {
            return;
        }

        XDocument document;
        using (var stream = new IsolatedStorageFileStream(filePath, FileMode.Open, FileAccess.Read, store))
        {
            document = XDocument.Load(stream);
        }

        ApplyRoot(document, filePath, rootNames, setFromElement);
    }

    private static XDocument CreateDocument(XComment comment, XElement element)
    {
        var document = new XDocument(new XDeclaration("1.0", "utf-8", null));
        if (comment != null)
        {
            document.Add(comment);
        }

        document.Add(element);
        return document;
    }

    private static void ApplyRoot(XDocument document, string fileName, string rootName, Action<XElement> setFromElement)
    {
        var root = document.Root;
        if (root == null || root.Name.LocalName != rootName)
        {
            Trace.WriteLine($"{fileName}: root element is not {rootName}; file not loaded.");
            return;
        }

        setFromElement(root);
    }
}
