/*
 * Holds one pipe tally section's editable values as an edit buffer. Name, description, sequence
 * number, weld id, lengths and anchored location are copied from the section into fields. They are
 * changed through bindings and written back only by SaveChanges, and RevertChanges copies them in
 * again. TotalLength and the tolerance flag are computed from the buffered lengths. Station,
 * calculated point and distances to target are read straight from the section, so they reflect the
 * saved model rather than pending edits.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Pipelines.Models;
using System.Windows.Input;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTallySectionViewModel : BindableObject
    {
        private PipeTallySection section;
        /// <summary>
        /// The expected length and tolerance are fixed at construction. Together they define the
        /// accepted band used by DifferentFromExpectedLength.
        /// </summary>
        private Length expectedLength;
        private Length expectedLengthTolerance;

        private string name;
        private string description;
        private int sequenceNumber;
        private string stalkWeldId;
        private Length originalLengthOfSection;
        private Length cutLength;
        private Geographic2D anchoredLocation;
        private Length depth;
        private RelayCommand unsetCommand;

        public PipeTallySectionViewModel(PipeTallySection section, Length expectedLength, Length expectedLengthTolerance)
        {
            this.section = section;
            this.expectedLength = expectedLength;
            this.expectedLengthTolerance = expectedLengthTolerance;

            // Loading through RevertChanges means a new instance starts with no pending changes.
            RevertChanges();
        }

        public PipeTallySection Section
        {
            get
            {
                return section;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public int SequenceNumber
        {
            get
            {
                return sequenceNumber;
            }
            set
            {
                sequenceNumber = value;
                NotifyOfPropertyChange("SequenceNumber");
            }
        }

        public string StalkWeldId
        {
            get
            {
                return stalkWeldId;
            }
            set
            {
                stalkWeldId = value;
                NotifyOfPropertyChange("StalkWeldId");
            }
        }
        
        public Length OriginalLengthOfSection
        {
            get
            {
                return originalLengthOfSection;
            }
            set
            {
                originalLengthOfSection = value;
                NotifyOfPropertyChange("OriginalLengthOfSection");
                // Both lengths feed TotalLength and the tolerance flag, so each length setter also
                // raises those derived names.
                NotifyOfPropertyChange("TotalLength");
                NotifyOfPropertyChange("DifferentFromExpectedLength");
            }
        }

        public Length CutLength
        {
            get
            {
                return cutLength;
            }
            set
            {
                cutLength = value;
                NotifyOfPropertyChange("CutLength");
                NotifyOfPropertyChange("TotalLength");
                NotifyOfPropertyChange("DifferentFromExpectedLength");
            }
        }
        
        public Length TotalLength
        {
            get
            {
                // For example, a 12.2 m original length with a 0.3 m cut gives a total of 11.9 m.
                return OriginalLengthOfSection - CutLength;
            }
        }

        public bool DifferentFromExpectedLength
        {
            get
            {
                // The bounds themselves count as acceptable. For example, with 12 m expected and
                // 0.5 m tolerance, 11.9 m is fine and 11.4 m is flagged.
                if (TotalLength < expectedLength - expectedLengthTolerance)
                {
                    return true;
                }
                if (TotalLength > expectedLength + expectedLengthTolerance)
                {
                    return true;
                }
                return false;
            }
        }

        public Geographic2D AnchoredLocation
        {
            get
            {
                return anchoredLocation;
            }
            set
            {
                anchoredLocation = value;
                // IsAnchored is derived from this field, so its change is raised here as well.
                NotifyOfPropertyChange("IsAnchored");
                NotifyOfPropertyChange("AnchoredLocation");
            }
        }

        public bool IsAnchored
        {
            get
            {
                return anchoredLocation != null;
            }
        }

        public Length Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
                NotifyOfPropertyChange("Depth");
            }
        }
        
        public Geographic2D CalculatedPointOnLine
        {
            get
            {
                return section.CalculatedPointOnLine;
            }
        }

        public Length StationOnLine
        {
            get
            {
                return section.StationOnLine;
            }
        }

        public Length ObservedStation
        {
            get
            {
                // The station is computed from the pending anchored location, not from the saved
                // one. Without an anchor it is Length.Invalid.
                if (AnchoredLocation != null)
                {
                    return section.StationOf(AnchoredLocation);
                }

                return Length.Invalid;
            }
            set
            {
                // An Invalid value is ignored, so the anchor cannot be cleared this way;
                // UnsetCommand does that. Any other value anchors at the location the section
                // gives for that station.
                if (value != Length.Invalid)
                {
                    AnchoredLocation = section.GetLocation(value);
                    NotifyOfPropertyChange("ObservedStation");
                }
            }
        }

        public string StationFeet
        {
            get
            {
                // Both formatted stations come from the saved section, so they do not change with
                // pending edits.
                return section.StationOnLine.ToUnitType(LengthUnit.Foot).ToString(Length.DisplayDistanceFormat);
            }
        }

        public string StationMetres
        {
            get
            {
                return section.StationOnLine.ToUnitType(LengthUnit.Metres).ToString(Length.DisplayDistanceFormat);
            }
        }

        public Length GridDistanceToTarget
        {
            get
            {
                return section.GridDistanceToTarget;
            }
        }

        public Length TrueDistanceToTarget
        {
            get
            {
                return section.TrueDistanceToTarget;
            }
        }

        public ICommand UnsetCommand
        {
            get
            {
                if (unsetCommand == null)
                {
                    // The command is created on first read and is only enabled while an anchored
                    // location is set.
                    unsetCommand = new RelayCommand(param => Unset(), param => CanUnset());
                }
                return unsetCommand;
            }
        }

        private void Unset()
        {
            AnchoredLocation = null;
        }

        public bool CanUnset()
        {
            return AnchoredLocation != null;
        }

        public bool HasChanges()
        {
            // Each buffered field is compared with the model, and the first difference returns
            // true.
            if (name != section.Name)
            {
                return true;
            }
            if (description != section.Description)
            {
                return true;
            }
            if (sequenceNumber != section.SequenceNumber)
            {
                return true;
            }
            if (stalkWeldId != section.StalkWeldId)
            {
                return true;
            }
            if (OriginalLengthOfSection != section.OriginalLengthOfSection)
            {
                return true;
            }
            if (CutLength != section.CutLength)
            {
                return true;
            }
            if (AnchoredLocation != section.EndWeldAnchoredLocation)
            {
                return true;
            }

            return false;
        }

        public void SaveChanges()
        {
            // Only fields that differ are assigned, so properties of the section that did not
            // change are never set.
            if (name != section.Name)
            {
                section.Name = name;
            }
            if (description != section.Description)
            {
                section.Description = description;
            }
            if (sequenceNumber != section.SequenceNumber)
            {
                section.SequenceNumber = sequenceNumber;
            }
            if (stalkWeldId != section.StalkWeldId)
            {
                section.StalkWeldId = stalkWeldId;
            }
            if (OriginalLengthOfSection != section.OriginalLengthOfSection)
            {
                section.OriginalLengthOfSection = OriginalLengthOfSection;
            }
            if (CutLength != section.CutLength)
            {
                section.CutLength = CutLength;
            }
            if (AnchoredLocation != section.EndWeldAnchoredLocation)
            {
                section.EndWeldAnchoredLocation = AnchoredLocation;
            }
        }

        public void RevertChanges()
        {
            // The plain fields are assigned without their own notifications. The empty-name
            // notification at the end tells bindings that every property changed, which covers
            // them.
            name = section.Name;
            description = section.Description;
            sequenceNumber = section.SequenceNumber;
            stalkWeldId = section.StalkWeldId;
            OriginalLengthOfSection = section.OriginalLengthOfSection;
            CutLength = section.CutLength;
            AnchoredLocation = section.EndWeldAnchoredLocation;

            NotifyOfPropertyChange(string.Empty);
        }
    }
}
