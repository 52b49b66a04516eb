/*
 * Edits several offset locations at once through one view model, reading shared values from the
 * entries and writing edits back to each of them. The sigma offsets are read live from every
 * entry: if the entries disagree the getter shows Length.Invalid, and a valid value set here is
 * clamped and written to each entry. Symbol, error ellipse and history settings start from the
 * first entry's DTO. Save copies them onto the first entry and then onto every entry, giving each
 * DTO freshly built config objects, and calls each entry's Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps.ViewModels;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    public class MultiOffsetLocationConfigurationViewModel : BindableObject, IOffsetLocationConfigurationViewModel
    {
        /// <summary>
        /// Held here and written to the entries only on Save; the per-entry setters clamp it to
        /// 1..10000.
        /// </summary>
        private int historyLength;
        private TimeSpan historyInterval;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiOffsetLocationConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="dtos"></param>
        /// <exception cref="System.ArgumentException"/>
        public MultiOffsetLocationConfigurationViewModel(IEnumerable<OffsetLocationConfigurationViewModel> dtos) 
        {
            if (dtos == null)
            {
                // Only a null sequence is rejected; an empty sequence is accepted and leaves the
                // child view models and history fields unset.
                throw new ArgumentException();
            }

            Dtos = dtos;
            // The first entry supplies the starting values shown for the shared symbol, ellipse
            // and history settings.
            var firstDto = Dtos.FirstOrDefault();
            if (firstDto != null)
            {
                SymbolViewModel = new SymbolTextEntityConfigViewModel(firstDto.DTO.SymbolConfig);
                ErrorEllipseViewModel = new AnnotatedEllipseEntityConfigViewModel(firstDto.DTO.ErrorEllipseConfig);
                HistoryConfigViewModel = new SymbolEntityConfigViewModel(firstDto.DTO.HistoryConfig);
                historyLength = firstDto.HistoryLength;
                historyInterval = firstDto.HistoryInterval;
            }
        }

        #region Offset

        /// <summary>
        /// True when the entries hold more than one distinct X sigma; for example 0.2 m and 0.5 m
        /// give two distinct values, so the getter shows Length.Invalid.
        /// </summary>
        private bool SigmaOffsetXVaries => Dtos.Select(s => s.SigmaOffsetX).Distinct().Count() > 1;
        private bool SigmaOffsetYVaries => Dtos.Select(s => s.SigmaOffsetY).Distinct().Count() > 1;
        private bool SigmaOffsetZVaries => Dtos.Select(s => s.SigmaOffsetZ).Distinct().Count() > 1;

        public Length SigmaOffsetX
        {
            // Length.Invalid stands for mixed values; when all entries agree, the common value is
            // read from the first entry.
            get => SigmaOffsetXVaries ? Length.Invalid : Dtos.First().SigmaOffsetX;
            set
            {
                // An invalid value writes nothing, but the notification below still fires, so the
                // view reads the getter again and shows the current value. A valid value is
                // clamped to 0..1.5 m, so 2 m is stored as 1.5 m on every entry.
                foreach (var dto in Dtos)
                {
                    if (value.IsValid)
                    {
                        dto.SigmaOffsetX = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
                    }
                }

                NotifyOfPropertyChange(nameof(SigmaOffsetX));
            }
        }

        public Length SigmaOffsetY
        {
            // Same rule as X: Length.Invalid when the entries differ, otherwise the first entry's
            // value.
            get => SigmaOffsetYVaries ? Length.Invalid : Dtos.First().SigmaOffsetY;
            set
            {
                foreach (var dto in Dtos)
                {
                    if (value.IsValid)
                    {
                        dto.SigmaOffsetY = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
                    }
                }

                NotifyOfPropertyChange(nameof(SigmaOffsetY));
            }
        }

        public Length SigmaOffsetZ
        {
            // Same rule as X: Length.Invalid when the entries differ, otherwise the first entry's
            // value.
            get => SigmaOffsetZVaries ? Length.Invalid : Dtos.First().SigmaOffsetZ;
            set
            {
                // Same rule as X: a valid value is clamped to 0..1.5 m on each entry, and an
                // invalid one is ignored.
                foreach (var dto in Dtos)
                {
                    if (value.IsValid)
                    {
                        dto.SigmaOffsetZ = MathHelpers.Clamp(value, Length.FromMetres(0), Length.FromMetres(1.5));
                    }
                }

                NotifyOfPropertyChange(nameof(SigmaOffsetZ));
            }
        }
        #endregion Offset

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }
        public AnnotatedEllipseEntityConfigViewModel ErrorEllipseViewModel { get; private set; }

        public SymbolEntityConfigViewModel HistoryConfigViewModel { get; set; }

        public int HistoryLength
        {
            get => historyLength;
            set
            {
                historyLength = value;
                // No clamp here; the range is applied when the value reaches each entry's
                // HistoryLength setter during Save.
                NotifyOfPropertyChange(nameof(HistoryLength));
            }
        }

        /// <summary>
        /// Bounds for the view, matching the clamp the entries apply.
        /// </summary>
        public int MinHistoryLength => 1;

        public int MaxHistoryLength => 10000;


        public TimeSpan HistoryInterval
        {
            get => historyInterval;
            set
            {
                historyInterval = value;
                NotifyOfPropertyChange(nameof(HistoryInterval));
                // The string form is derived from the interval, so it is notified together with
                // it.
                RaisePropertyChanged(nameof(HistoryIntervalString));
            }
        }

        public string HistoryIntervalString
        {
            get => historyInterval.ToAgeSecondsString(0);
            set
            {
                // Text that does not parse to a TimeSpan is ignored and the current interval is
                // kept.
                var intervalTimeSpan = value.ParseStringToTimeSpan();
                if (intervalTimeSpan.HasValue)
                {
                    HistoryInterval = intervalTimeSpan.Value;
                }
            }
        }

        public IEnumerable<OffsetLocationConfigurationViewModel> Dtos { get; private set; }

        /// <summary>
        /// The first entry, which Save also uses as the main target.
        /// </summary>
        public OffsetLocationConfigurationViewModel DTO => Dtos.FirstOrDefault();

        public bool CanSave => true;

        public void Save()
        {
            // The child view models commit their edits first, so the values copied onto the
            // entries below are the committed ones.
            SymbolViewModel.SaveChanges();
            ErrorEllipseViewModel.SaveChanges();

            DTO.SymbolViewModel.AssignFrom(SymbolViewModel);
            DTO.ErrorEllipseViewModel.AssignFrom(ErrorEllipseViewModel);
            DTO.HistoryConfigViewModel.AssignFrom(HistoryConfigViewModel);
            DTO.HistoryInterval = historyInterval;
            DTO.HistoryLength = historyLength;
            DTO.Save();
            // The loop includes the first entry as well. Each DTO gets new config objects built
            // from the shared view models, and history values go to both the entry view model and
            // its DTO before the entry saves.
            foreach (var offsetLocation in Dtos)
            {
                offsetLocation.SymbolViewModel.AssignFrom(SymbolViewModel);
                offsetLocation.DTO.SymbolConfig = new SymbolTextEntityConfig().AssignFrom(SymbolViewModel.SymbolTextEntityConfig);
                offsetLocation.DTO.ErrorEllipseConfig = new AnnotatedEllipseEntityConfig().AssignFrom(ErrorEllipseViewModel.AnnotatedEllipseEntityConfig);
                offsetLocation.HistoryConfigViewModel.AssignFrom(HistoryConfigViewModel);
                offsetLocation.DTO.HistoryConfig = new SymbolEntityConfig().AssignFrom((SymbolEntityConfig) HistoryConfigViewModel.EntityConfig);
                offsetLocation.HistoryInterval = historyInterval;
                offsetLocation.HistoryLength = historyLength;
                offsetLocation.DTO.HistoryInterval = historyInterval;
                offsetLocation.DTO.HistoryLength = historyLength;
                // The entry's Save writes its own state into its DTO; a config it copies only when
                // its child view model reports changes.
                offsetLocation.Save();
            }
        }
    }
}
