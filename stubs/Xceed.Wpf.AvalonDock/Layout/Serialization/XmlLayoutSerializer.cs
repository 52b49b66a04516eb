// Stand-in for Xceed.Wpf.AvalonDock: writes a docking manager's layout model as XML and reads it back, asking the caller for each content's object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    /// <summary>
    /// Saves the layout of a <see cref="DockingManager"/> as XML: the root panel with its panels and
    /// panes, the hidden anchorables, and for each content its ContentId, Title, IsSelected and
    /// IsActive (the content objects themselves are not saved). Loading builds the layout from the
    /// XML, raises <see cref="LayoutSerializationCallback"/> for each content so that the caller
    /// supplies its object (or cancels it), and makes the result the manager's layout.
    /// </summary>
    public class XmlLayoutSerializer
    {
        private const string RootName = "LayoutRoot";
        private const string RootPanelName = "RootPanel";
        private const string HiddenName = "Hidden";
        private const string PanelName = "LayoutPanel";
        private const string PaneName = "LayoutAnchorablePane";
        private const string AnchorableName = "LayoutAnchorable";

        private readonly DockingManager manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            this.manager = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        /// <summary>Writes the layout at the stream's position; the stream stays open.</summary>
        public void Serialize(Stream stream)
        {
            var layout = manager.Layout ?? new LayoutRoot();
            var root = new XElement(RootName);
            if (layout.RootPanel != null)
            {
                var rootPanel = WritePanel(layout.RootPanel);
                rootPanel.Name = RootPanelName;
                root.Add(rootPanel);
            }

            if (layout.Hidden.Count > 0)
            {
                root.Add(new XElement(HiddenName, layout.Hidden.Select(WriteContent)));
            }

            var settings = new XmlWriterSettings { Indent = true, CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                new XDocument(root).Save(writer);
            }
        }

        /// <summary>
        /// Reads a layout from the stream's position to its end and makes it the manager's layout.
        /// Contents cancelled in the callback are left out; the others show the callback's Content.
        /// </summary>
        public void Deserialize(Stream stream)
        {
            XDocument document;
            var settings = new XmlReaderSettings { CloseInput = false };
            using (var reader = XmlReader.Create(stream, settings))
            {
                document = XDocument.Load(reader);
            }

            var rootElement = document.Root;
            if (rootElement == null || rootElement.Name.LocalName != RootName)
            {
                throw new XmlException("The stream holds no layout.");
            }

            // The objects of the current layout, by ContentId, are offered to the callback.
            var previous = new Dictionary<string, object>();
            if (manager.Layout != null)
            {
                foreach (var content in manager.Layout.Descendents().OfType<LayoutContent>())
                {
                    if (content.ContentId != null && content.Content != null && !previous.ContainsKey(content.ContentId))
                    {
                        previous.Add(content.ContentId, content.Content);
                    }
                }
            }

            var layout = new LayoutRoot();
            var rootPanelElement = rootElement.Element(RootPanelName);
            layout.RootPanel = rootPanelElement != null ? ReadPanel(rootPanelElement) : new LayoutPanel();
            var hiddenElement = rootElement.Element(HiddenName);
            if (hiddenElement != null)
            {
                foreach (var element in hiddenElement.Elements(AnchorableName))
                {
                    layout.Hidden.Add(ReadContent(element));
                }
            }

            bool suspended = manager.SuspendAnchorablesSourceBinding;
            manager.SuspendAnchorablesSourceBinding = true;
            try
            {
                foreach (var content in layout.Descendents().OfType<LayoutContent>().ToArray())
                {
                    previous.TryGetValue(content.ContentId ?? string.Empty, out var previousContent);
                    var args = new LayoutSerializationCallbackEventArgs(content, previousContent);
                    LayoutSerializationCallback?.Invoke(this, args);

                    if (args.Cancel)
                    {
                        content.Parent?.RemoveChild(content);
                    }
                    else
                    {
                        content.Content = args.Content;
                    }
                }

                manager.Layout = layout;
            }
            finally
            {
                manager.SuspendAnchorablesSourceBinding = suspended;
            }

            if (!suspended)
            {
                manager.AttachAnchorablesSource();
            }
        }

        private static XElement WritePanel(LayoutPanel panel)
        {
            var element = new XElement(PanelName, new XAttribute("Orientation", panel.Orientation));
            foreach (var child in panel.Children)
            {
                switch (child)
                {
                    case LayoutPanel childPanel:
                        element.Add(WritePanel(childPanel));
                        break;
                    case LayoutAnchorablePane pane:
                        element.Add(new XElement(PaneName, pane.Children.Select(WriteContent)));
                        break;
                }
            }

            return element;
        }

        private static XElement WriteContent(LayoutContent content)
        {
            var element = new XElement(AnchorableName);
            if (content.Title != null)
            {
                element.Add(new XAttribute("Title", content.Title));
            }

            if (content.ContentId != null)
            {
                element.Add(new XAttribute("ContentId", content.ContentId));
            }

            if (content.IsSelected)
            {
                element.Add(new XAttribute("IsSelected", true));
            }

            if (content.IsActive)
            {
                element.Add(new XAttribute("IsActive", true));
            }

            return element;
        }

        private static LayoutPanel ReadPanel(XElement element)
        {
            var panel = new LayoutPanel();
            var orientation = (string)element.Attribute("Orientation");
            if (orientation != null && Enum.TryParse(orientation, out Orientation value))
            {
                panel.Orientation = value;
            }

            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case PanelName:
                        panel.Children.Add(ReadPanel(child));
                        break;
                    case PaneName:
                        var pane = new LayoutAnchorablePane();
                        foreach (var contentElement in child.Elements(AnchorableName))
                        {
                            pane.Children.Add(ReadContent(contentElement));
                        }

                        panel.Children.Add(pane);
                        break;
                }
            }

            return panel;
        }

        private static LayoutAnchorable ReadContent(XElement element)
        {
            // An active content becomes the manager's active content when the layout is put in place.
            var anchorable = new LayoutAnchorable
            {
                Title = (string)element.Attribute("Title"),
                ContentId = (string)element.Attribute("ContentId"),
                IsSelected = ReadBool(element, "IsSelected"),
            };
            if (ReadBool(element, "IsActive"))
            {
                anchorable.IsActive = true;
            }

            return anchorable;
        }

        private static bool ReadBool(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            return text != null && bool.Parse(text.ToLower(CultureInfo.InvariantCulture));
        }
    }
}
