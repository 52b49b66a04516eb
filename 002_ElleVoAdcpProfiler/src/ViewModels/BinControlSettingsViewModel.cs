/*
 * Edits a copy of bin-control settings and commits or discards it as a unit. The constructor
 * copies the given settings into local, and every property reads and writes that copy. HasChanges
 * compares the copy with the original, and SaveChanges copies the copy into the original.
 * RevertChanges copies the original back into the copy and refreshes the bindings.
 */
using System;
using System.Collections.Generic;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using Screen = Caliburn.Micro.Screen;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class BinControlSettingsViewModel : SaveableScreen
    {
        private readonly BinControlSettings model;
        private readonly BinControlSettings local;

        public BinControlSettingsViewModel(BinControlSettings settings, DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            model = settings;
            local = new BinControlSettings(settings);
        }

        /// <summary>
        /// IsNumberOfBins and IsBinSize are derived from the mode, so they are re-notified here to
        /// update their bindings.
        /// </summary>
        public BinControlMode Mode
        {
            get { return local.Mode; }
            set
            {
                local.Mode = value;
                NotifyOfPropertyChange(() => Mode);
                NotifyOfPropertyChange(() => IsNumberOfBins);
                NotifyOfPropertyChange(() => IsBinSize);
            }
        }

        public IEnumerable<Tuple<BinControlMode, string>> Modes
        {
            get
            {
                yield return Tuple.Create(BinControlMode.SizeBased, "Layer Size");
                yield return Tuple.Create(BinControlMode.SetNumber, "Set Number");
            }
        }

        public bool IsNumberOfBins => Mode == BinControlMode.SetNumber;
        public bool IsBinSize => Mode == BinControlMode.SizeBased;

        /// <summary>
        /// Unlike bin size and working depth, the bin count is stored without clamping.
        /// </summary>
        public int NumberOfBins
        {
            get { return local.NumberOfBins; }
            set
            {
                local.NumberOfBins = value;
                NotifyOfPropertyChange(() => NumberOfBins);
            }
        }

        public Length BinSize
        {
            get { return local.BinSize; }
            set
            {
                // Clamped to 1–1000 m, so 0.5 m is stored as 1 m and 2500 m as 1000 m.
                local.BinSize = MathHelpers.Clamp(value, Length.FromMetres(1), Length.FromMetres(1000));
                NotifyOfPropertyChange(() => BinSize);
            }
        }

        public Length WorkingDepth
        {
            get { return local.WorkingDepth; }
            set
            {
                // Clamped to 1–10000 m, so 12000 m is stored as 10000 m.
                local.WorkingDepth = MathHelpers.Clamp(value, Length.FromMetres(1), Length.FromMetres(10000));
                NotifyOfPropertyChange(() => WorkingDepth);
            }
        }

        public override bool HasChanges()
        {
            return !local.Equals(model);
        }

        public override void SaveChanges()
        {
            model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(model);
            Refresh();
        }
    }
}
