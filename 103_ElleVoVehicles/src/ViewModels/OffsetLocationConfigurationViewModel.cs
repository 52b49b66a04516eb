/*
 * Edits one offset location DTO through local copies of its fields and child view models for
 * symbol, error ellipse and history styling. Assigning DTO loads every field through the clamping
 * setters and builds the child view models from the DTO's configs. Edits stay local until Save,
 * which writes the fields back, adjusts the ellipse when the fixed-radius option is chosen, and
 * replaces each config whose child view model reports changes. CanSave compares the local state
 * with the DTO.
 */
using System;
using System.Collections.Generic;
using ElleVo.Maps.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Maps;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    public class OffsetLocationConfigurationViewModel : ViewModelBase, IOffsetLocationConfigurationViewModel
    {
        /// <summary>
        /// The DTO this view model edits; it is written only in Save.
        /// </summary>
        private OffsetLocationDTO dto;
        private string name;
        private string description;
        private TimeSpan historyInterval;
        private int historyLength;
        private ToleranceOption selectedToleranceOption;
        private Length fixedRadius;

        /// <summary>
        /// Initializes a new instance of the <see cref="OffsetLocationConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="dto"></param>
        public OffsetLocationConfigurationViewModel(OffsetLocationDTO dto)
        {
            DTO = dto;
        }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }
        public AnnotatedEllipseEntityConfigViewModel ErrorEllipseViewModel { get; private set; }
        public SymbolEntityConfigViewModel HistoryConfigViewModel { get; private set; }

        public OffsetLocationDTO DTO
        {
            get => dto;
            private set
            {
                // Loading goes through the public setters, so the clamps and length limits apply
                // to stored values and change notifications fire during construction.
                dto = value;
                Name = dto.Name;
                Description = dto.Description;
                // Offset and sigma are held in new Engineering3D instances, so edits to them do
                // not reach the DTO before Save.
                Offset = new Engineering3D(dto.Offset);
                SigmaOffset = new Engineering3D(dto.SigmaOffset);
                HistoryInterval = dto.HistoryInterval;
                HistoryLength = dto.HistoryLength;
                SelectedToleranceOption = dto.ToleranceOption;
                FixedRadius = dto.FixedRadius;
                SymbolViewModel = new SymbolTextEntityConfigViewModel(dto.SymbolConfig);
                ErrorEllipseViewModel = new AnnotatedEllipseEntityConfigViewModel(dto.ErrorEllipseConfig);
                HistoryConfigViewModel = new SymbolEntityConfigViewModel(dto.HistoryConfig);
            }
        }

        public string Name
        {
            get => name;
            set
            {
                // The check compares the raw value, and only after that is the text passed through
                // EnforceMaxLength(50).
                if (name != value)
                {
                    name = value.EnforceMaxLength(50);
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (description != value)
                {
                    // Same pattern as Name, with 256 as the limit.
                    description = value.EnforceMaxLength(256);
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// Only administrators may change the offset itself, while the sigma values have no such
        /// check here.
        /// </summary>
        public bool CanEditOffset => Security.IsAdministrator;

        public Engineering3D Offset { get; private set; }
        public Engineering3D SigmaOffset { get; private set; }
        public Length SigmaOffsetX
        {
            get => SigmaOffset.X;
            // Writes into the local SigmaOffset clamped to 0..1.5 m, so 2 m is stored as 1.5 m.
            // These setters raise no change notification.
            set => SigmaOffset.X = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
        }

        public Length SigmaOffsetY
        {
            get => SigmaOffset.Y;
            set => SigmaOffset.Y = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
        }

        public Length SigmaOffsetZ
        {
            get => SigmaOffset.Z;
            set => SigmaOffset.Z = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
        }

        public TimeSpan HistoryInterval
        {
            get => historyInterval;
            set
            {
                // Clamped to the range OffsetLocation defines, so any parsed or bound value is
                // brought inside it.
                historyInterval = MathHelpers.Clamp(value, OffsetLocation.MinHistoryInterval, OffsetLocation.MaxHistoryInterval);
                RaisePropertyChanged(nameof(HistoryInterval));
                RaisePropertyChanged(nameof(HistoryIntervalString));
            }
        }

        public string HistoryIntervalString
        {
            // The interval is formatted with ToAgeSecondsString(1).
            get => historyInterval.ToAgeSecondsString(1);
            set
            {
                // Text that does not parse is ignored and the current interval is kept.
                var intervalTimeSpan = value.ParseStringToTimeSpan();
                if (intervalTimeSpan.HasValue)
                {
                    HistoryInterval = intervalTimeSpan.Value;
                }
            }
        }

        public int HistoryLength
        {
            get => historyLength;
            set
            {
                // Clamped to 1..10000: for example 0 becomes 1 and 20000 becomes 10000.
                historyLength = MathHelpers.Clamp(value, 1, 10000);
                RaisePropertyChanged(nameof(HistoryLength));
            }
        }

        /// <summary>
        /// Bounds for the view, matching the clamp above.
        /// </summary>
        public int MinHistoryLength => 1;

        public int MaxHistoryLength => 10000;

        public ToleranceOption SelectedToleranceOption
        {
            get => selectedToleranceOption;
            set
            {
                selectedToleranceOption = value;
                RaisePropertyChanged(nameof(SelectedToleranceOption));
                // IsFixedTolerance depends on the selected option, so it is notified with it.
                RaisePropertyChanged(nameof(IsFixedTolerance));
            }
        }

        /// <summary>
        /// Each option is paired with its localized label for the view's option list.
        /// </summary>
        public IEnumerable<Tuple<ToleranceOption, string>> ToleranceOptions
        {
            get
            {
                yield return Tuple.Create(ToleranceOption.ErrorEllipse, LocalizedResources.Strings.ErrorEllipse);
                yield return Tuple.Create(ToleranceOption.FixedRadius, LocalizedResources.Strings.FixedRadius);
            }
        }

        public bool IsFixedTolerance => SelectedToleranceOption == ToleranceOption.FixedRadius;

        public Length FixedRadius
        {
            get => fixedRadius;
            set
            {
                fixedRadius = value;
                RaisePropertyChanged(nameof(FixedRadius));
            }
        }

        public void Save()
        {
            dto.Name = Name;
            dto.Description = Description;
            // New Engineering3D instances are written, so the DTO does not share its vectors with
            // this view model after saving.
            dto.Offset = new Engineering3D(Offset);
            dto.SigmaOffset = new Engineering3D(SigmaOffset);
            dto.HistoryInterval = HistoryInterval;
            dto.HistoryLength = HistoryLength;
            dto.ToleranceOption = SelectedToleranceOption;
            dto.FixedRadius = FixedRadius;

            // With a fixed radius, the ellipse's confidence level is reset and its text hidden.
            // This runs before the HasChanges check below, so these edits are compared and saved
            // with the rest.
            if (dto.ToleranceOption == ToleranceOption.FixedRadius)
            {
                ErrorEllipseViewModel.EllipseConfigViewModel.EllipseConfig.ConfidenceLevel = new ConfidenceLevel();
                ErrorEllipseViewModel.TextConfigViewModel.IsVisible = false;
            }

            // Each config is replaced only when its child view model reports changes. The view
            // model commits first, and then a new config object is built from it for the DTO.
            if (SymbolViewModel.HasChanges())
            {
                SymbolViewModel.SaveChanges();
                dto.SymbolConfig = new SymbolTextEntityConfig().AssignFrom(SymbolViewModel.SymbolTextEntityConfig);
            }

            if (ErrorEllipseViewModel.HasChanges())
            {
                ErrorEllipseViewModel.SaveChanges();
                dto.ErrorEllipseConfig = new AnnotatedEllipseEntityConfig().AssignFrom(ErrorEllipseViewModel.AnnotatedEllipseEntityConfig);
            }

            if (HistoryConfigViewModel.HasChanges())
            {
                HistoryConfigViewModel.SaveChanges();
                dto.HistoryConfig = new SymbolEntityConfig().AssignFrom((SymbolEntityConfig) HistoryConfigViewModel.EntityConfig);
            }
        }

        public bool CanSave
        {
            get
            {
                // Any local field that differs from the DTO, or any child view model reporting
                // changes, makes saving possible.
                if (Name != dto.Name  ||
                    Description != dto.Description  ||
                    Offset != dto.Offset  ||
                    SigmaOffset != dto.SigmaOffset  ||
                    HistoryInterval != dto.HistoryInterval ||
                    HistoryLength != dto.HistoryLength ||
                    HistoryConfigViewModel.HasChanges() ||
                    SymbolViewModel.HasChanges() ||
                    ErrorEllipseViewModel.HasChanges())
                {
                    return true;
                }

                if (SelectedToleranceOption != dto.ToleranceOption)
                {
                    return true;
                }

                if (FixedRadius != dto.FixedRadius)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
