/*
 * Keeps a list of named text layouts and saves or loads it as one XML config file in the local
 * workspace folder. Each PersistentTextLayout writes its Id, Name, Description and IsTabular as
 * attributes, and carries an optional nested layout element unchanged. Loading replaces the whole
 * list, and both load and save trace failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;

namespace ElleVo.BigTextView.Models
{
    /// <summary>
    /// Exported through MEF under ITextLayoutService.
    /// </summary>
    [Export(typeof(ITextLayoutService))]
    public class TextLayoutService : ITextLayoutService, ITextLayoutProvider, IXSerializable
    {
        private const string ConfigFileName = "TextLayouts.xml";

        public TextLayoutService()
        {
            Layouts = new List<PersistentTextLayout>();
        }

        public bool IsLoaded { get; private set; }

        public List<PersistentTextLayout> Layouts { get; set; }

        public void Add(PersistentTextLayout layout)
        {
            Layouts.Add(layout);
        }

        public void Remove(PersistentTextLayout layout)
        {
            Layouts.Remove(layout);
        }

        #region Config

        /// <summary>
        /// Default path used whenever LoadConfig or SaveConfig receives null.
        /// </summary>
        private string WorkingFilePath => Path.Combine(Config.LocalConfigWorkspacesProjectFolder, ConfigFileName);

        public void LoadConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = WorkingFilePath;
            }

            try
            {
                XDocumentHelper.LoadDocument(
                    filePath,
                    "Config",
                    FromXElement);
                // Set only after a load completes and never reset, so a later failed load leaves
                // it true.
                IsLoaded = true;
            }
            catch (Exception ex)
            {
                // Failures are traced, not rethrown. Layouts parsed before the failure stay in the
                // list, because FromXElement clears the list first.
                Trace.WriteLine($"Failed to load text template config file: {ex.Message}");
            }
        }

        public void SaveConfig(string filePath = null)
        {
            try
            {
                if (filePath == null)
                {
                    filePath = WorkingFilePath;
                }

                // Any error here is traced rather than rethrown, including a null Name or
                // Description in a layout.
                XDocumentHelper.SaveDocument(
                    filePath, 
                    new XComment("4D Nav Text Layouts"), 
                    ToXElement("Config"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save text layout config file: {ex.Message}");
            }
        }
        #endregion

        public XElement ToXElement(XName name)
        {
            var results = new XElement(name);
            foreach (var layout in Layouts)
            {
                // Each layout becomes a Layout child, in list order.
                results.Add(layout.ToXElement("Layout"));
            }

            return results;
        }

        /// <summary>
        /// Layouts replace the existing list, so loading twice does not duplicate them.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Layouts.Clear();
            foreach (var item in element.Elements("Layout"))
            {
                Add(new PersistentTextLayout(item));
            }
        }

    }
    
    public class PersistentTextLayout : BindableObject, IUniqueName, IXSerializable
    {
        /// <summary>
        /// A new layout gets a fresh Guid plus a fixed default name and description.
        /// </summary>
        public PersistentTextLayout()
        {
            Id = Guid.NewGuid();
            Name = "Text Layout";
            Description = "Text Layout";
        }

        /// <summary>
        /// Unlike the default constructor, no Guid is generated; every value comes from the
        /// element.
        /// </summary>
        public PersistentTextLayout(XElement element)
        {
            FromXElement(element);
        }

        public Guid Id { get; set; }
        public bool IsTabular { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public XElement LayoutElement { get; set; }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(
                name,
                new XAttribute("Id", this.Id),
                new XAttribute("Name", this.Name), 
                new XAttribute("Description", this.Description),
                new XAttribute("IsTabular", this.IsTabular));

            // The nested element is stored as given. FromXElement reads back only a child named
            // "LayoutElement", so a child with any other name does not survive a reload.
            if (this.LayoutElement != null)
            {
                element.Add(this.LayoutElement);
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            // The Guid and bool casts throw when Id or IsTabular is missing, while the string
            // casts return null.
            Id = (Guid)element.Attribute("Id");
            Name = (string)element.Attribute("Name");
            Description = (string)element.Attribute("Description");
            IsTabular = (bool)element.Attribute("IsTabular");
            LayoutElement = element.Element("LayoutElement");
        }
    }
}
