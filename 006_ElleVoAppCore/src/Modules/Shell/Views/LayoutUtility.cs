/*
 * Saves and restores an AvalonDock docking layout as XML through XmlLayoutSerializer. SaveLayout
 * first empties the layout's hidden collection, so hidden panes are not written. LoadLayout
 * rebinds each serialized pane to an ILayoutItem from the caller's dictionary by ContentId and
 * keeps only tool anchorables. It reports each kept tool to the callback, restores its active and
 * selected state, and afterwards strips panes left without content.
 */
namespace ElleVo.AppCore.Modules.Shell.Views
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Caliburn.Micro;
    using ElleVo.Framework;
    using Xceed.Wpf.AvalonDock;
    using Xceed.Wpf.AvalonDock.Layout;
    using Xceed.Wpf.AvalonDock.Layout.Serialization;

    internal static class LayoutUtility
    {
        public static void SaveLayout(DockingManager manager, Stream stream)
        {
            // Hidden items are dropped before serializing. A failure there is only traced, and
            // saving still goes ahead.
            EnsureValid(manager);
            XmlLayoutSerializer ser = new XmlLayoutSerializer(manager);
            ser.Serialize(stream);
        }

        private static void EnsureValid(DockingManager manager)
        {
            try
            {
                // Ensure the hidden is completely clear.
                foreach (var item in manager.Layout.Hidden.ToArray())
                {
                    // The loop walks a ToArray copy, so it stays valid if closing an item changes
                    // the Hidden collection.
                    item.Close();
                }
                // Clear removes anything that closing left behind.
                manager.Layout.Hidden.Clear();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error clearing out" + ex.Message);
            }
        }

        public static void LoadLayout(DockingManager manager, Stream stream, Action<ITool> addToolCallback, Dictionary<string, ILayoutItem> items)
        {
            XmlLayoutSerializer ser = new XmlLayoutSerializer(manager);
            // The callback runs once for each serialized content and decides whether it is
            // restored. Cancel is set for a missing ContentId, for an id not found in items, and
            // for a match that is not a tool on an anchorable.
            ser.LayoutSerializationCallback += (s, e) =>
                {
                    if (e.Model.ContentId == null)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        ILayoutItem newitem;
                        if (items.TryGetValue(e.Model.ContentId, out newitem))
                        {
                            e.Content = newitem;

                            ITool tool = newitem as ITool;
                            LayoutAnchorable anchorable = e.Model as LayoutAnchorable;
                            // A document pane, or an item that is not an ITool, is cancelled here
                            // even though its Content was already set above.
                            if (tool != null && anchorable != null)
                            {
                                addToolCallback(tool);
                                // Activation and selection are copied from the saved model, so the
                                // restored tool matches the layout as saved.
                                if (anchorable.IsActive)
                                {
                                    tool.Activate();
                                }
                                tool.IsSelected = e.Model.IsSelected;
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                };

            try
            {
                // Any exception from deserializing or from the cleanup ends in the empty catch
                // below, so the method always returns normally.
                ser.Deserialize(stream);
                // Remove any nulls that we might have
                foreach (var content in manager.Layout.Descendents().OfType<LayoutContent>().Where(lc => lc.Content == null).ToArray())
                {
                    // Contents whose callback never set Content are removed from their parent. The
                    // ToArray copy is needed because removal changes the descendants being
                    // enumerated.
                    var parent = ((LayoutElement)content).Parent;
                    if (parent != null)
                    {
                        parent.RemoveChild(content);
                    }
                }
            }
            catch
            {
                // invalid loading...
            }
        }
    }
}
