/*
 * Backs an OK/Cancel dialog that edits a ReportConfiguration by holding a private copy of each of
 * its settings. Assigning the ReportConfiguration property, as the constructor does, calls
 * RevertChanges, which loads every copy from the configuration. Bindable properties change only
 * the copies. HasChanges compares the 19 copied values with the configuration, and SaveChanges
 * writes back those that differ, so until SaveChanges runs the configuration itself is never
 * touched. The logo flag controls both LogoVisibility and whether BrowseForLogoCommand can run,
 * and that command fills LogoPath from a file dialog.
 */
using System;
using System.Collections.Generic;
using LocalizedResources = ElleVo.UsblCal.LocalizedResources;
using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;

using ElleVo.Common;
using ElleVo.Framework;

using ElleVo.Common.Commands;
using ElleVo.Common.Reports;
using static ElleVo.Common.Reports.ReportPrinterExtensions;

namespace ElleVo.UsblCal.Reports.ViewModels
{
    /// <summary>
    /// Overrides HasChanges, SaveChanges and RevertChanges from SaveableScreen; all three walk the
    /// same set of settings, so a new report option needs a field, a property and a matching step
    /// in each of them or it will be ignored on compare, save or revert.
    /// </summary>
    public class ReportConfigurationViewModel : SaveableScreen
    {
        /// <summary>
        /// The configuration being edited; it is read on revert and compare but written only inside
        /// SaveChanges.
        /// </summary>
        private ReportConfiguration reportConfiguration;
        /// <summary>
        /// Set directly by RevertChanges as well as through IsIncludeLogoChecked, so not every
        /// change to it raises a notification.
        /// </summary>
        private bool isIncludeLogoChecked;
        private string logoPath;

        private ReportPaperSizeTypes paperSize;
        private ReportPageOrientationTypes pageOrientation;

        private bool includeBeforeMap;
        private bool includeAfterMap;
        /// <summary>
        /// Explicitly false, which is also the default; RevertChanges replaces it with the
        /// configuration's value on load.
        /// </summary>
        private bool includeVesselPositionMap = false;

        /// <summary>
        /// Each before/after pair below mirrors one pair of flags on ReportConfiguration and is
        /// copied back and forth by RevertChanges and SaveChanges.
        /// </summary>
        private bool includeBeforeSlantRangeResidualTimeSeries;
        private bool includeAfterSlantRangeResidualTimeSeries;

        private bool includeBeforeSlantRangeResidualHistogram;
        private bool includeAfterSlantRangeResidualHistorgram;

        private bool includeBeforeBeaconTimeSeries;
        private bool includeAfterBeaconTimeSeries;

        private bool includeBeforeBeaconHistogram;
        private bool includeAfterBeaconHistorgram;

        private bool includeBeforeUsblResidualTimeSeries;
        private bool includeAfterUsblResidualTimeSeries;

        private bool includeBeforeUsblResidualHistogram;
        private bool includeAfterUsblResidualHistorgram;

        /// <summary>
        /// Created on first read of BrowseForLogoCommand and reused afterwards, so bindings always
        /// see the same command instance.
        /// </summary>
        private RelayCommand browseForLogoCommand;

        public ReportConfigurationViewModel(ReportConfiguration reportConfiguration)
            : base(DialogButtons.OKCancel)
        {
            // Sets the dialog caption from the localized string table.
            DisplayName = LocalizedResources.Strings.ReportConfigurationCaption;

            // Goes through the property setter rather than the field so that RevertChanges runs
            // and fills every copy; a null argument equals the still-null field, so the setter
            // does nothing and all copies keep their defaults.
            ReportConfiguration = reportConfiguration;
        }

        public ReportConfiguration ReportConfiguration
        {
            get { return reportConfiguration; }
            set
            {
                // Reassigning the same instance is skipped, so pending edits are not thrown away
                // by a redundant set.
                if (value != reportConfiguration)
                {
                    reportConfiguration = value;
                    // Loading from the new configuration discards any edits made against the
                    // previous one.
                    RevertChanges();
                }
            }
        }

        /// <summary>
        /// Derived from IsIncludeLogoChecked and has no field of its own; it is refreshed by the
        /// blanket notification that flag's setter raises.
        /// </summary>
        public Visibility LogoVisibility
        {
            get
            {
                // Collapsed rather than Hidden, so logo controls take no layout space while the
                // logo is off.
                return IsIncludeLogoChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsIncludeLogoChecked
        {
            get { return isIncludeLogoChecked; }
            set
            {
                if (value != isIncludeLogoChecked)
                {
                    isIncludeLogoChecked = value;
                    // Passes an empty name instead of one property, which in WPF binding means
                    // every property is treated as changed; this is how LogoVisibility, computed
                    // from this flag, gets re-read.
                    NotifyOfPropertyChange(string.Empty);
                }
            }
        }

        public string LogoPath
        {
            get { return logoPath; }
            set
            {
                // Null, empty or whitespace values are ignored and the previous path kept; for
                // example, reverting to a configuration whose LogoFilePath is blank leaves
                // logoPath at whatever it held before.
                if (!string.IsNullOrWhiteSpace(value) && value != logoPath)
                {
                    logoPath = value;
                    // Same blanket notification as the logo flag, so anything bound to the path is
                    // re-read.
                    NotifyOfPropertyChange(string.Empty);
                }
            }
        }

        /// <summary>
        /// Yields a new sequence on each read, pairing each paper size value with the text to show
        /// for it.
        /// </summary>
        public IEnumerable<Tuple<ReportPaperSizeTypes, string>> PaperSizeTypes
        {
            get
            {
                yield return Tuple.Create(ReportPaperSizeTypes.A4, "A4");
                yield return Tuple.Create(ReportPaperSizeTypes.Letter, "Letter");
            }
        }

        public ReportPaperSizeTypes PaperSize
        {
            get { return paperSize; }
            set
            {
                // Guarded, so RevertChanges can assign it unconditionally without raising a
                // notification when nothing changed.
                if (value != paperSize)
                {
                    paperSize = value;
                    NotifyOfPropertyChange(() => PaperSize);
                }
            }
        }

        /// <summary>
        /// Same pattern as PaperSizeTypes: each orientation value paired with its display text.
        /// </summary>
        public IEnumerable<Tuple<ReportPageOrientationTypes, string>> PaperOrientationTypes
        {
            get
            {
                yield return Tuple.Create(ReportPageOrientationTypes.Portrait, "Portrait");
                yield return Tuple.Create(ReportPageOrientationTypes.Landscape, "Landcsape");
            }
        }

        public ReportPageOrientationTypes PageOrientation
        {
            get { return pageOrientation; }
            set
            {
                // Guarded like PaperSize, so RevertChanges assigns it without a comparison of its
                // own.
                if (value != pageOrientation)
                {
                    pageOrientation = value;
                    NotifyOfPropertyChange(() => PageOrientation);
                }
            }
        }

        public bool IncludeBeforeMap
        {
            get { return includeBeforeMap; }
            set
            {
                // Unlike the paper settings, these bool setters have no equality check and notify
                // on every assignment, which is why RevertChanges compares before it assigns them.
                includeBeforeMap = value;
                NotifyOfPropertyChange(() => IncludeBeforeMap);
            }
        }

        public bool IncludeAfterMap
        {
            get { return includeAfterMap; }
            set
            {
                includeAfterMap = value;
                NotifyOfPropertyChange(() => IncludeAfterMap);
            }
        }

        public bool IncludeVesselPositionMap
        {
            get { return includeVesselPositionMap; }
            set
            {
                includeVesselPositionMap = value;
                NotifyOfPropertyChange(() => IncludeVesselPositionMap);
            }
        }

        public bool IncludeBeforeSlantRangeResidualTimeSeries
        {
            get { return includeBeforeSlantRangeResidualTimeSeries; }
            set
            {
                includeBeforeSlantRangeResidualTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeBeforeSlantRangeResidualTimeSeries);
            }
        }

        public bool IncludeAfterSlantRangeResidualTimeSeries
        {
            get { return includeAfterSlantRangeResidualTimeSeries; }
            set
            {
                includeAfterSlantRangeResidualTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeAfterSlantRangeResidualTimeSeries);
            }
        }

        public bool IncludeBeforeSlantRangeResidualHistogram
        {
            get { return includeBeforeSlantRangeResidualHistogram; }
            set
            {
                includeBeforeSlantRangeResidualHistogram = value;
                NotifyOfPropertyChange(() => IncludeBeforeSlantRangeResidualHistogram);
            }
        }

        public bool IncludeAfterSlantRangeResidualHistogram
        {
            get { return includeAfterSlantRangeResidualHistorgram; }
            set
            {
                includeAfterSlantRangeResidualHistorgram = value;
                NotifyOfPropertyChange(() => IncludeAfterSlantRangeResidualHistogram);
            }
        }

        public bool IncludeBeforeBeaconTimeSeries
        {
            get { return includeBeforeBeaconTimeSeries; }
            set
            {
                includeBeforeBeaconTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeBeforeBeaconTimeSeries);
            }
        }

        public bool IncludeAfterBeaconTimeSeries
        {
            get { return includeAfterBeaconTimeSeries; }
            set
            {
                includeAfterBeaconTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeAfterBeaconTimeSeries);
            }
        }

        public bool IncludeBeforeBeaconHistogram
        {
            get { return includeBeforeBeaconHistogram; }
            set
            {
                includeBeforeBeaconHistogram = value;
                NotifyOfPropertyChange(() => IncludeBeforeBeaconHistogram);
            }
        }

        public bool IncludeAfterBeaconHistogram
        {
            get { return includeAfterBeaconHistorgram; }
            set
            {
                includeAfterBeaconHistorgram = value;
                NotifyOfPropertyChange(() => IncludeAfterBeaconHistogram);
            }
        }

        public bool IncludeBeforeUsblResidualTimeSeries
        {
            get { return includeBeforeUsblResidualTimeSeries; }
            set
            {
                includeBeforeUsblResidualTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeBeforeUsblResidualTimeSeries);
            }
        }

        public bool IncludeAfterUsblResidualTimeSeries
        {
            get { return includeAfterUsblResidualTimeSeries; }
            set
            {
                includeAfterUsblResidualTimeSeries = value;
                NotifyOfPropertyChange(() => IncludeAfterUsblResidualTimeSeries);
            }
        }

        public bool IncludeBeforeUsblResidualHistogram
        {
            get { return includeBeforeUsblResidualHistogram; }
            set
            {
                includeBeforeUsblResidualHistogram = value;
                NotifyOfPropertyChange(() => IncludeBeforeUsblResidualHistogram);
            }
        }

        public bool IncludeAfterUsblResidualHistogram
        {
            get { return includeAfterUsblResidualHistorgram; }
            set
            {
                includeAfterUsblResidualHistorgram = value;
                NotifyOfPropertyChange(() => IncludeAfterUsblResidualHistogram);
            }
        }

        public ICommand BrowseForLogoCommand
        {
            // The command parameter is ignored in both lambdas; CanBrowseForLogo is the only thing
            // that enables or disables browsing.
            get { return browseForLogoCommand ?? (browseForLogoCommand = new RelayCommand((param) => BrowseForLogo(), (param) => CanBrowseForLogo())); }
        }

        private void BrowseForLogo()
        {
            try
            {
                // Seeds the dialog with the current logo path so it opens on that file, restricts
                // the picker to four image extensions, and restores the working directory when the
                // dialog closes.
                var openFileDlg = new OpenFileDialog
                {
                    FileName = logoPath,
                    DefaultExt = ".png",
                    Filter = "(*.PNG;*.BMP;*.JPG;*.GIF)|*.PNG;*.BMP;*.JPG;*.GIF",
                    RestoreDirectory = true,
                };

                // ShowDialog returns a nullable bool; only an explicit true counts as a chosen
                // file, and false or null leaves the path unchanged.
                bool? result = openFileDlg.ShowDialog();
                if (result == true && !string.IsNullOrWhiteSpace(openFileDlg.FileName))
                {
                    // Goes through the LogoPath setter, so an unchanged path raises no
                    // notification and a blank one is dropped.
                    LogoPath = openFileDlg.FileName;
                }
            }
            catch { }
        }

        private bool CanBrowseForLogo()
        {
            // Browsing needs both the logo flag on and Security.IsUser true; if either is false
            // the command reports it cannot execute.
            return IsIncludeLogoChecked && Security.IsUser;
        }

        /// <summary>
        /// Returns true at the first setting whose copy differs from the configuration and false
        /// only if all 19 match; for example, turning IncludeAfterMap on while the configuration
        /// holds false gives true, and turning it back off gives false again.
        /// </summary>
        public override bool HasChanges()
        {
            // Reads the field rather than the property; both hold the same value, since the
            // property's getter returns the field unchanged.
            if (isIncludeLogoChecked != reportConfiguration.IncludeLogo) return true;
            // A plain string comparison, so a null path in the configuration differs from any
            // non-null copy.
            if (LogoPath != reportConfiguration.LogoFilePath) return true;
            if (PaperSize != reportConfiguration.PaperSize) return true;
            if (PageOrientation != reportConfiguration.PaperOrientation) return true;

            if (IncludeBeforeMap != reportConfiguration.IncludeBeforeMap) return true;
            if (IncludeAfterMap != reportConfiguration.IncludeAfterMap) return true;
            if (IncludeBeforeSlantRangeResidualTimeSeries != reportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries) return true;
            if (IncludeAfterSlantRangeResidualTimeSeries != reportConfiguration.IncludeAfterSlantRangeResidualTimeSeries) return true;
            if (IncludeBeforeSlantRangeResidualHistogram != reportConfiguration.IncludeBeforeSlantRangeResidualHistogram) return true;
            if (IncludeAfterSlantRangeResidualHistogram != reportConfiguration.IncludeAfterSlantRangeResidualHistogram) return true;

            if (IncludeBeforeBeaconTimeSeries != reportConfiguration.IncludeBeforeBeaconTimeSeries) return true;
            if (IncludeAfterBeaconTimeSeries != reportConfiguration.IncludeAfterBeaconTimeSeries) return true;
            if (IncludeBeforeBeaconHistogram != reportConfiguration.IncludeBeforeBeaconHistogram) return true;
            if (IncludeAfterBeaconHistogram != reportConfiguration.IncludeAfterBeaconHistogram) return true;

            if (IncludeBeforeUsblResidualTimeSeries != reportConfiguration.IncludeBeforeUsblResidualTimeSeries) return true;
            if (IncludeAfterUsblResidualTimeSeries != reportConfiguration.IncludeAfterUsblResidualTimeSeries) return true;
            if (IncludeBeforeUsblResidualHistogram != reportConfiguration.IncludeBeforeUsblResidualHistogram) return true;
            if (IncludeAfterUsblResidualHistogram != reportConfiguration.IncludeAfterUsblResidualHistogram) return true;

            // Checked last even though it sits with the map settings elsewhere; the order here
            // only decides which difference is found first, not the result.
            if (IncludeVesselPositionMap != reportConfiguration.IncludeVesselPositionMap) return true;
            

            return false;
        }

        /// <summary>
        /// Copies each differing setting onto the shared configuration, one property at a time;
        /// settings that already match are not assigned, so their setters are not called.
        /// </summary>
        public override void SaveChanges()
        {
            if (IncludeBeforeMap != reportConfiguration.IncludeBeforeMap)
            {
                reportConfiguration.IncludeBeforeMap = IncludeBeforeMap;
            }
            if (IncludeAfterMap != reportConfiguration.IncludeAfterMap)
            {
                reportConfiguration.IncludeAfterMap = IncludeAfterMap;
            }
            if (IncludeBeforeSlantRangeResidualTimeSeries != reportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries)
            {
                reportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries = IncludeBeforeSlantRangeResidualTimeSeries;
            }
            if (IncludeAfterSlantRangeResidualTimeSeries != reportConfiguration.IncludeAfterSlantRangeResidualTimeSeries)
            {
                reportConfiguration.IncludeAfterSlantRangeResidualTimeSeries = IncludeAfterSlantRangeResidualTimeSeries;
            }
            if (IncludeBeforeSlantRangeResidualHistogram != reportConfiguration.IncludeBeforeSlantRangeResidualHistogram)
            {
                reportConfiguration.IncludeBeforeSlantRangeResidualHistogram = IncludeBeforeSlantRangeResidualHistogram;
            }
            if (IncludeAfterSlantRangeResidualHistogram != reportConfiguration.IncludeAfterSlantRangeResidualHistogram)
            {
                reportConfiguration.IncludeAfterSlantRangeResidualHistogram = IncludeAfterSlantRangeResidualHistogram;
            }
            // The vessel map is saved in a different position here than in HasChanges and
            // RevertChanges; each setting is handled independently, so the order does not affect
            // the result.
            if (IncludeVesselPositionMap != reportConfiguration.IncludeVesselPositionMap)
            {
                reportConfiguration.IncludeVesselPositionMap = IncludeVesselPositionMap;
            }

            if (IncludeBeforeBeaconTimeSeries != reportConfiguration.IncludeBeforeBeaconTimeSeries)
            {
                reportConfiguration.IncludeBeforeBeaconTimeSeries = IncludeBeforeBeaconTimeSeries;
            }
            if (IncludeAfterBeaconTimeSeries != reportConfiguration.IncludeAfterBeaconTimeSeries)
            {
                reportConfiguration.IncludeAfterBeaconTimeSeries = IncludeAfterBeaconTimeSeries;
            }
            if (IncludeBeforeBeaconHistogram != reportConfiguration.IncludeBeforeBeaconHistogram)
            {
                reportConfiguration.IncludeBeforeBeaconHistogram = IncludeBeforeBeaconHistogram;
            }
            if (IncludeAfterBeaconHistogram != reportConfiguration.IncludeAfterBeaconHistogram)
            {
                reportConfiguration.IncludeAfterBeaconHistogram = IncludeAfterBeaconHistogram;
            }

            if (IncludeBeforeUsblResidualTimeSeries != reportConfiguration.IncludeBeforeUsblResidualTimeSeries)
            {
                reportConfiguration.IncludeBeforeUsblResidualTimeSeries = IncludeBeforeUsblResidualTimeSeries;
            }
            if (IncludeAfterUsblResidualTimeSeries != reportConfiguration.IncludeAfterUsblResidualTimeSeries)
            {
                reportConfiguration.IncludeAfterUsblResidualTimeSeries = IncludeAfterUsblResidualTimeSeries;
            }
            if (IncludeBeforeUsblResidualHistogram != reportConfiguration.IncludeBeforeUsblResidualHistogram)
            {
                reportConfiguration.IncludeBeforeUsblResidualHistogram = IncludeBeforeUsblResidualHistogram;
            }
            if (IncludeAfterUsblResidualHistogram != reportConfiguration.IncludeAfterUsblResidualHistogram)
            {
                reportConfiguration.IncludeAfterUsblResidualHistogram = IncludeAfterUsblResidualHistogram;
            }
            // The logo and paper settings are saved last and are read from their fields, which
            // hold the same values as their properties.
            if (IsIncludeLogoChecked != reportConfiguration.IncludeLogo)
            {
                reportConfiguration.IncludeLogo = IsIncludeLogoChecked;
            }
            // A non-blank logoPath overwrites the configuration's path; a blank one cannot be in
            // the field unless it was never set, because the LogoPath setter rejects blanks.
            if (logoPath != reportConfiguration.LogoFilePath)
            {
                reportConfiguration.LogoFilePath = logoPath;
            }
            if (paperSize != reportConfiguration.PaperSize)
            {
                reportConfiguration.PaperSize = paperSize;
            }
            if (pageOrientation != reportConfiguration.PaperOrientation)
            {
                reportConfiguration.PaperOrientation = pageOrientation;
            }
        }

        /// <summary>
        /// Reloads every copy from the configuration, discarding edits; also called by the
        /// ReportConfiguration setter each time a new instance is assigned.
        /// </summary>
        public override void RevertChanges()
        {
            // Writes the field, not the property, so this line raises no notification; the
            // LogoPath assignment below notifies everything only if the path actually changes.
            isIncludeLogoChecked = reportConfiguration.IncludeLogo;
            // Goes through the setter, so a blank LogoFilePath in the configuration is ignored and
            // the previous path is kept.
            LogoPath = reportConfiguration.LogoFilePath;
            // Assigned without a comparison because the PaperSize and PageOrientation setters do
            // their own equality check.
            PaperSize = reportConfiguration.PaperSize;
            PageOrientation = reportConfiguration.PaperOrientation;

            // Each bool is compared before it is assigned because its setter always notifies; this
            // way only settings that really change raise a notification.
            if (IncludeBeforeMap != reportConfiguration.IncludeBeforeMap)
            {
                IncludeBeforeMap = reportConfiguration.IncludeBeforeMap;
            }
            if (IncludeAfterMap != reportConfiguration.IncludeAfterMap)
            {
                IncludeAfterMap = reportConfiguration.IncludeAfterMap;
            }
            if (IncludeVesselPositionMap != reportConfiguration.IncludeVesselPositionMap)
            {
                IncludeVesselPositionMap = reportConfiguration.IncludeVesselPositionMap;
            }
            if (IncludeBeforeSlantRangeResidualTimeSeries != reportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries)
            {
                IncludeBeforeSlantRangeResidualTimeSeries = reportConfiguration.IncludeBeforeSlantRangeResidualTimeSeries;
            }
            if (IncludeAfterSlantRangeResidualTimeSeries != reportConfiguration.IncludeAfterSlantRangeResidualTimeSeries)
            {
                IncludeAfterSlantRangeResidualTimeSeries = reportConfiguration.IncludeAfterSlantRangeResidualTimeSeries;
            }
            if (IncludeBeforeSlantRangeResidualHistogram != reportConfiguration.IncludeBeforeSlantRangeResidualHistogram)
            {
                IncludeBeforeSlantRangeResidualHistogram = reportConfiguration.IncludeBeforeSlantRangeResidualHistogram;
            }
            if (IncludeAfterSlantRangeResidualHistogram != reportConfiguration.IncludeAfterSlantRangeResidualHistogram)
            {
                IncludeAfterSlantRangeResidualHistogram = reportConfiguration.IncludeAfterSlantRangeResidualHistogram;
            }

            if (IncludeBeforeBeaconTimeSeries != reportConfiguration.IncludeBeforeBeaconTimeSeries)
            {
                IncludeBeforeBeaconTimeSeries = reportConfiguration.IncludeBeforeBeaconTimeSeries;
            }
            if (IncludeAfterBeaconTimeSeries != reportConfiguration.IncludeAfterBeaconTimeSeries)
            {
                IncludeAfterBeaconTimeSeries = reportConfiguration.IncludeAfterBeaconTimeSeries;
            }
            if (IncludeBeforeBeaconHistogram != reportConfiguration.IncludeBeforeBeaconHistogram)
            {
                IncludeBeforeBeaconHistogram = reportConfiguration.IncludeBeforeBeaconHistogram;
            }
            if (IncludeAfterBeaconHistogram != reportConfiguration.IncludeAfterBeaconHistogram)
            {
                IncludeAfterBeaconHistogram = reportConfiguration.IncludeAfterBeaconHistogram;
            }
            // The USBL residual settings are reloaded last; as in SaveChanges, each setting is
            // independent, so the order does not change the result.
            if (IncludeBeforeUsblResidualTimeSeries != reportConfiguration.IncludeBeforeUsblResidualTimeSeries)
            {
                IncludeBeforeUsblResidualTimeSeries = reportConfiguration.IncludeBeforeUsblResidualTimeSeries;
            }
            if (IncludeAfterUsblResidualTimeSeries != reportConfiguration.IncludeAfterUsblResidualTimeSeries)
            {
                IncludeAfterUsblResidualTimeSeries = reportConfiguration.IncludeAfterUsblResidualTimeSeries;
            }
            if (IncludeBeforeUsblResidualHistogram != reportConfiguration.IncludeBeforeUsblResidualHistogram)
            {
                IncludeBeforeUsblResidualHistogram = reportConfiguration.IncludeBeforeUsblResidualHistogram;
            }
            if (IncludeAfterUsblResidualHistogram != reportConfiguration.IncludeAfterUsblResidualHistogram)
            {
                IncludeAfterUsblResidualHistogram = reportConfiguration.IncludeAfterUsblResidualHistogram;
            }
        }
    }
}
