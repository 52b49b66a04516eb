/*
 * Floating tool pane that shows a string-to-string metadata dictionary. The selection context menu
 * opens it with the metadata of a clicked object.
 */
using System;
using System.Collections.Generic;

using ElleVo.Framework.Services;
using ElleVo.Framework;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    public class GenericMetadataViewModel : ElleVo.Framework.Tool
    {
        private Dictionary<String, String> metadata = null;

        public GenericMetadataViewModel(Dictionary<String, String> metadata)
        {
            // Goes through the property setter rather than the field, so the change notification
            // is raised at construction.
            Metadata = metadata;
        }

        public Dictionary<String, String> Metadata
        {
            get
            {
                return metadata;
            }

            set
            {
                // Only replacing the whole dictionary notifies the view; adding or removing
                // entries in the same dictionary raises nothing here.
                metadata = value;
                NotifyOfPropertyChange("Metadata");
            }
        }

        /// <summary>
        /// This panel is floating by default.
        /// </summary>
        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.Floating;
            }
        }

    }
}
