/*
 * Edits a vehicle's name, 2D and 3D label templates and label text styling on a working copy of
 * its attributes. Two results of GetAttributes are kept: localConfig takes the edits and
 * modelConfig is the baseline. HasChanges compares the two, SaveChanges writes the working copy
 * with SetLabelAttributes and then reads a new baseline, and RevertChanges reads a new working
 * copy. The text graphic view model is bound to the working copy's TextGraphicConfig, so it is
 * rebuilt whenever that copy is replaced.
 */
using System;
using System.Linq;
using System.Text;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps;
using ElleVo.Common.Annotations;
using ElleVo.Framework;

namespace ElleVo.Vehicles.ViewModels
{
    public class LabelConfigViewModel : SaveableScreen
    {
        private readonly Vehicle vehicle;
        /// <summary>
        /// Working copy that every setter writes into; it is replaced on revert.
        /// </summary>
        private VehicleAttributes localConfig;
        /// <summary>
        /// Baseline read from the vehicle, refreshed after each save so HasChanges is false again.
        /// </summary>
        private VehicleAttributes modelConfig;
        private TextGraphicConfigViewModel textGraphicsConfigViewModel;

        public LabelConfigViewModel(Vehicle vehicle, DialogButtons dialogButtons = DialogButtons.OKCancel)
            : base(dialogButtons)
        {
            DisplayName = "Label";
            this.vehicle = vehicle;
            localConfig = vehicle.GetAttributes();
            modelConfig = vehicle.GetAttributes();
            // Bound to localConfig's text config, so edits made there count as changes to the
            // working copy.
            TextGraphicsConfigViewModel = new TextGraphicConfigViewModel(localConfig.TextGraphicConfig);
        }     

        public bool CanEdit => Security.IsSupervisor;

        public bool IsReadOnly => !Security.IsSupervisor;

        public Guid Id => vehicle.Id;

        /// <summary>
        /// Shows the vehicle's runtime type name passed through SplitCamelCase.
        /// </summary>
        public string TypeDisplayName => vehicle.GetType().Name.SplitCamelCase();

        public string Name
        {
            get => localConfig.Name;
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string LabelTemplate3D
        {
            get => localConfig.LabelTemplate3D;
            set
            {
                localConfig.LabelTemplate3D = value;
                NotifyOfPropertyChange(nameof(LabelTemplate3D));
            }
        }

        public string LabelTemplate2D
        {
            get => localConfig.LabelTemplate2D;
            set
            {
                localConfig.LabelTemplate2D = value;
                NotifyOfPropertyChange(nameof(LabelTemplate2D));
            }
        }

        public TextGraphicConfigViewModel TextGraphicsConfigViewModel
        {
            get => textGraphicsConfigViewModel;
            set
            {
                // Setting the same instance again raises no notification.
                if (Equals(value, textGraphicsConfigViewModel))
                {
                    return;
                }
                textGraphicsConfigViewModel = value;
                NotifyOfPropertyChange(nameof(TextGraphicsConfigViewModel));
            }
        }

        public string TemplateToolTip
        {
            get
            {
                // Rebuilt on each read, so keys added to the vehicle's additional data appear the
                // next time the tooltip is shown.
                var tooltip = new StringBuilder();
                tooltip.AppendLine("Label Template for display on map view. Use parameters in curly brackets {} " +
                                   "which will be replaced with values from the vehicle, in the map label. " +
                                   "To use items in the Additional Data section of the vehicle config, " +
                                   "use {Data:Key}, replacing Key with the display name of that data item.");
                tooltip.AppendLine("The following replacements are available:");
                foreach (var key in Vehicle.LabelTemplateOptions)
                {
                    tooltip.AppendLine(key);
                }

                // Each additional-data key is listed in its template form; for example a key Speed
                // is shown as {Data:Speed}. The keys are copied to an array before the loop runs.
                foreach (var key in vehicle.AdditionalData.Keys.ToArray())
                {
                    tooltip.AppendLine("{Data:" + key + "}");
                }
                return tooltip.ToString();
            }
        }

        public override bool IsValid()
        {            
            // A name that is empty or only spaces, such as "  ", makes the page invalid.
            return !String.IsNullOrWhiteSpace(Name);
        }

        public override void SaveChanges()
        {
            vehicle.SetLabelAttributes(localConfig);
            // The baseline is read again after writing, so it matches what the vehicle now holds.
            modelConfig = vehicle.GetAttributes();
        }

        public override void RevertChanges()
        {
            localConfig = vehicle.GetAttributes();
            // The old text graphic view model points at the discarded working copy, so a new one
            // is built on the new copy.
            TextGraphicsConfigViewModel = new TextGraphicConfigViewModel(localConfig.TextGraphicConfig);
        }

        public override bool HasChanges()
        {
            // Uses the Equals of VehicleAttributes on the working copy and the baseline, so any
            // field that Equals compares marks the page as changed.
            return !Equals(localConfig, modelConfig);
        }
    }
}
