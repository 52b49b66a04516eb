/*
 * Edits the USBL head offsets, the pitch, roll, heading and scalar calibration corrections, their
 * sigma counterparts and, optionally, a transceiver number for a USBL decode strategy. Assigning
 * the strategy loads every value into page state. The string properties parse user text into
 * lengths and angles and format them back for display, and the sigma setters clamp their input to
 * fixed ranges. SaveChanges writes everything back, parsing the angle strings again, and
 * RevertChanges reloads by clearing and reassigning the same strategy. The transceiver choice is
 * shown only when the constructor asks for it, with 0 standing for no selection.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureUsblOffsetsViewModel : ConfigurationPageViewModelBase
    {
        #region Fields

        private UsblDecodeStrategy strategy;
        /// <summary>
        /// Edited in place by the X, Y and Z string properties; replaced only when a strategy is
        /// loaded.
        /// </summary>
        private Engineering3D offsets;
        /// <summary>
        /// These hold the parsed correction angles and scalar that the capitalised string and
        /// double properties below expose.
        /// </summary>
        public Angle usblCalPitchCorrection { get; set; }
        public Angle usblCalRollCorrection { get; set; }
        public Angle usblCalHeadingCorrection { get; set; }
        public double usblCalScalarCorrection { get; set; }
        private Engineering3D sigmaOffsets;
        /// <summary>
        /// Same arrangement for the sigma values, which their setters clamp before storing.
        /// </summary>
        public Angle sigmaUsblCalPitchCorrection { get; set; }
        public Angle sigmaUsblCalRollCorrection { get; set; }
        public Angle sigmaUsblCalHeadingCorrection { get; set; }
        public double sigmaUsblCalScalarCorrection { get; set; }
        /// <summary>
        /// Whether a specific transceiver is chosen; false goes with SelectedTransceiver 0.
        /// </summary>
        private bool useTransceiverSelectionOption;
        private int selectedTransceiver;
        #endregion Fields

        #region Constructor & Destructor
        public ConfigureUsblOffsetsViewModel(UsblDecodeStrategy strategy, string displayName, bool showTransceiverOption = false)
        {
            // Loads every offset and correction from the strategy, including SelectedTransceiver,
            // before the transceiver option is considered.
            Strategy = strategy;
            DisplayName = displayName;
            ShowSelectedTransceiverOption = showTransceiverOption;
            if (ShowSelectedTransceiverOption)
            {
                // A stored transceiver of 0 leaves the option unticked; any other number ticks it.
                SelectedTransceiver = strategy.SelectedTransceiver;
                useTransceiverSelectionOption = strategy.SelectedTransceiver != 0;
            }
        }
        #endregion Constructor & Destructor

        #region Private Properties
        private UsblDecodeStrategy Strategy
        {
            get
            {
                return strategy;
            }
            set
            {
                if (value != strategy)
                {
                    strategy = value;
                    // Offsets and SigmaOffsets are set through their properties so the X, Y and Z
                    // strings are notified.
                    Offsets = new Engineering3D(strategy.UsblHeadSystemOffset);
                    // Angles are turned into display strings and parsed back by the string
                    // setters, so the page holds each angle as its display text represents it.
                    UsblCalPitchCorrection = new Angle(strategy.UsblCalPitchCorrection).ToDisplayAngleString();
                    UsblCalRollCorrection = new Angle(strategy.UsblCalRollCorrection).ToDisplayAngleString();
                    UsblCalHeadingCorrection = new Angle(strategy.UsblCalHeadingCorrection).ToDisplayAngleString();
                    UsblCalScalarCorrection = strategy.UsblCalScalarCorrection;
                    SigmaOffsets = new Engineering3D(strategy.SigmaUsblHeadSystemOffset);
                    SigmaUsblCalPitchCorrection = new Angle(strategy.SigmaUsblCalPitchCorrection).ToDisplayAngleString();
                    SigmaUsblCalRollCorrection = new Angle(strategy.SigmaUsblCalRollCorrection).ToDisplayAngleString();
                    SigmaUsblCalHeadingCorrection = new Angle(strategy.SigmaUsblCalHeadingCorrection).ToDisplayAngleString();
                    SigmaUsblCalScalarCorrection = strategy.SigmaUsblCalScalarCorrection;
                    // Loaded here for every strategy, whether or not the transceiver option is
                    // shown.
                    SelectedTransceiver = strategy.SelectedTransceiver;
                }
            }
        }

        private Engineering3D Offsets
        {
            get
            {
                return offsets;
            }
            set
            {
                // Only replacing the whole object passes through here; edits to X, Y or Z change
                // it in place and notify for themselves.
                if (value != offsets)
                {
                    offsets = value;
                    NotifyOfPropertyChange(nameof(XOffset));
                    NotifyOfPropertyChange(nameof(YOffset));
                    NotifyOfPropertyChange(nameof(ZOffset));
                }
            }
        }
        #endregion Private Properties
        #region Public Properties

        /// <summary>
        /// XOffset and YOffset are shown with the distance format, ZOffset with the elevation
        /// format.
        /// </summary>
        public string XOffset
        {
            get
            {
                return Offsets.X.ToString(Length.DisplayDistanceFormat);
            }

            set
            {
                // Text is parsed as a length in the distance unit; the component is replaced and
                // notified only when the parsed length differs.
                Length localLength = new Length(value, Length.DistanceUnitOfMeasureCode);
                if (localLength != this.Offsets.X)
                {
                    this.Offsets.X = localLength;
                    NotifyOfPropertyChange(nameof(XOffset));
                }
            }
        }

        public string YOffset
        {
            get
            {
                return this.Offsets.Y.ToString(Length.DisplayDistanceFormat);
            }

            set
            {
                Length localLength = new Length(value, Length.DistanceUnitOfMeasureCode);
                if (localLength != this.Offsets.Y)
                {
                    this.Offsets.Y = localLength;
                    NotifyOfPropertyChange(nameof(YOffset));
                }
            }
        }

        public string ZOffset
        {
            get
            {
                return this.Offsets.Z.ToString(Length.DisplayElevationFormat);
            }

            set
            {
                // Z is parsed in the display elevation unit, where X and Y use the distance unit.
                Length localLength = new Length(value, Length.DisplayElevationUnitOfMeasureCode);
                if (localLength != this.Offsets.Z)
                {
                    this.Offsets.Z = localLength;
                    NotifyOfPropertyChange(nameof(ZOffset));
                }
            }
        }

        public string UsblCalPitchCorrection
        {
            // Reads through the display formatter, so the bound text is the formatted angle rather
            // than the stored value.
            get => usblCalPitchCorrection.ToDisplayAngleString();

            set
            {
                // The text is parsed into an Angle; an equal angle leaves the field and
                // notifications untouched.
                var localAngle = new Angle(value);

                if (localAngle != usblCalPitchCorrection)
                {
                    usblCalPitchCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(UsblCalPitchCorrection));
                }
            }
        }

        public string UsblCalRollCorrection
        {
            get => usblCalRollCorrection.ToDisplayAngleString();

            set
            {
                var localAngle = new Angle(value);

                if (localAngle != usblCalRollCorrection)
                {
                    usblCalRollCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(UsblCalRollCorrection));
                }
            }
        }

        public string UsblCalHeadingCorrection
        {
            get => usblCalHeadingCorrection.ToDisplayAngleString();

            set
            {
                var localAngle = new Angle(value);

                if (localAngle != usblCalHeadingCorrection)
                {
                    usblCalHeadingCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(UsblCalHeadingCorrection));
                }
            }
        }

        public double UsblCalScalarCorrection
        {
            get => usblCalScalarCorrection;

            set
            {
                // The scalar is stored as given, with no range limit, unlike its sigma
                // counterpart.
                if (value != usblCalScalarCorrection)
                {
                    usblCalScalarCorrection = value;
                    NotifyOfPropertyChange(nameof(UsblCalScalarCorrection));
                }
            }
        }

        public string SigmaUsblCalPitchCorrection
        {
            get => sigmaUsblCalPitchCorrection.ToDisplayAngleString();

            set
            {
                // Sigma angles are clamped between Angle.Empty and 10 degrees before comparison,
                // so an input of 15 degrees is stored as 10 degrees.
                var localAngle = new Angle(value).Clamp(Angle.Empty, Angle.FromDegrees(10.0));

                if (localAngle != sigmaUsblCalPitchCorrection)
                {
                    sigmaUsblCalPitchCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(SigmaUsblCalPitchCorrection));
                }
            }
        }

        public string SigmaUsblCalRollCorrection
        {
            get => sigmaUsblCalRollCorrection.ToDisplayAngleString();

            set
            {
                var localAngle = new Angle(value).Clamp(Angle.Empty, Angle.FromDegrees(10.0));

                if (localAngle != sigmaUsblCalRollCorrection)
                {
                    sigmaUsblCalRollCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(SigmaUsblCalRollCorrection));
                }
            }
        }

        public string SigmaUsblCalHeadingCorrection
        {
            get => sigmaUsblCalHeadingCorrection.ToDisplayAngleString();

            set
            {
                var localAngle = new Angle(value).Clamp(Angle.Empty, Angle.FromDegrees(10.0));

                if (localAngle != sigmaUsblCalHeadingCorrection)
                {
                    sigmaUsblCalHeadingCorrection = localAngle;
                    NotifyOfPropertyChange(nameof(SigmaUsblCalHeadingCorrection));
                }
            }
        }

        public double SigmaUsblCalScalarCorrection
        {
            get => sigmaUsblCalScalarCorrection;

            set
            {
                // Compares the unclamped input: with a current value of 1.0, entering 1.5 differs,
                // is clamped to 1.0 and stored, and still raises a notification.
                if (value != sigmaUsblCalScalarCorrection)
                {
                    sigmaUsblCalScalarCorrection = MathHelpers.Clamp(value, 0.0, 1.0);
                    NotifyOfPropertyChange(nameof(SigmaUsblCalScalarCorrection));
                }
            }
        }

        private Engineering3D SigmaOffsets
        {
            get
            {
                return sigmaOffsets;
            }
            set
            {
                // Like Offsets, only replacing the whole object notifies the three sigma strings.
                if (value != sigmaOffsets)
                {
                    sigmaOffsets = value;
                    NotifyOfPropertyChange(nameof(SigmaXOffset));
                    NotifyOfPropertyChange(nameof(SigmaYOffset));
                    NotifyOfPropertyChange(nameof(SigmaZOffset));
                }
            }
        }

        public string SigmaXOffset
        {
            get
            {
                return SigmaOffsets.X.ToString(Length.DisplayDistanceFormat);
            }

            set
            {
                // Sigma X is parsed in the distance unit and clamped between zero distance and 1.5
                // metres, so an input above 1.5 metres is stored as 1.5 metres.
                var localLength = new Length(value, Length.DistanceUnitOfMeasureCode).Clamp(Length.FromDistance(0.0), Length.FromMetres(1.5));
                if (localLength != SigmaOffsets.X)
                {
                    SigmaOffsets.X = localLength;
                    NotifyOfPropertyChange(nameof(SigmaXOffset));
                }
            }
        }

        public string SigmaYOffset
        {
            get
            {
                return SigmaOffsets.Y.ToString(Length.DisplayDistanceFormat);
            }

            set
            {
                // Same clamp as X, so Y never exceeds 1.5 metres.
                var localLength = new Length(value, Length.DistanceUnitOfMeasureCode).Clamp(Length.FromDistance(0.0), Length.FromMetres(1.5));
                if (localLength != SigmaOffsets.Y)
                {
                    SigmaOffsets.Y = localLength;
                    NotifyOfPropertyChange(nameof(SigmaYOffset));
                }
            }
        }

        public string SigmaZOffset
        {
            get
            {
                return SigmaOffsets.Z.ToString(Length.DisplayElevationFormat);
            }

            set
            {
                // Z is parsed in the display elevation unit, matching the elevation format of its
                // getter.
                var localLength = new Length(value, Length.DisplayElevationUnitOfMeasureCode).Clamp(Length.FromDistance(0.0), Length.FromMetres(1.5));
                if (localLength != SigmaOffsets.Z)
                {
                    SigmaOffsets.Z = localLength;
                    NotifyOfPropertyChange(nameof(SigmaZOffset));
                }
            }
        }

        public IEnumerable<int> AvailableTransceivers
        {
            get
            {
                // Choices run 1 to 9; 0 is set only by unticking UseTransceiverSelectionOption and
                // is not offered here.
                return new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            }
        }

        /// <summary>
        /// Set by the constructor from its optional argument; when false, the option flag is never
        /// loaded from the strategy.
        /// </summary>
        public bool ShowSelectedTransceiverOption { get; set; }

        public bool UseTransceiverSelectionOption
        {
            get
            {
                return useTransceiverSelectionOption;
            }
            set
            {
                if (useTransceiverSelectionOption != value)
                {
                    useTransceiverSelectionOption = value;
                    // Unticking resets the transceiver to 0, the value the constructor and revert
                    // read as no selection.
                    if (!value)
                        SelectedTransceiver = 0;
                }
                // Notifies even when the value did not change.
                NotifyOfPropertyChange(nameof(UseTransceiverSelectionOption));
            }
        }
        public int SelectedTransceiver
        {
            get
            {
                return selectedTransceiver;
            }
            set
            {
                // No range or equality check; any number is stored and notified.
                selectedTransceiver = value;
                NotifyOfPropertyChange(nameof(SelectedTransceiver));
            }
        }
        #endregion Public Properties

        #region Public methods
        public override bool IsValid()
        {
            return true;
        }

        public override void SaveChanges()
        {
            // Written even when the option is hidden, in which case it is the value loaded from
            // the strategy.
            Strategy.SelectedTransceiver = selectedTransceiver;
            Strategy.UsblHeadSystemOffset = new Engineering3D(this.Offsets);
            // Each angle is rebuilt by parsing its display string, so the saved value is the
            // displayed one.
            Strategy.UsblCalPitchCorrection = new Angle(this.UsblCalPitchCorrection);
            Strategy.UsblCalRollCorrection = new Angle(this.UsblCalRollCorrection);
            Strategy.UsblCalHeadingCorrection = new Angle(this.UsblCalHeadingCorrection);
            Strategy.UsblCalScalarCorrection = UsblCalScalarCorrection;

            // The sigma values saved here were already clamped by their setters.
            Strategy.SigmaUsblHeadSystemOffset = new Engineering3D(this.SigmaOffsets);
            Strategy.SigmaUsblCalPitchCorrection = new Angle(this.SigmaUsblCalPitchCorrection);
            Strategy.SigmaUsblCalRollCorrection = new Angle(this.SigmaUsblCalRollCorrection);
            Strategy.SigmaUsblCalHeadingCorrection = new Angle(this.SigmaUsblCalHeadingCorrection);
            Strategy.SigmaUsblCalScalarCorrection = SigmaUsblCalScalarCorrection;
        }

        public override void RevertChanges()
        {
            // Clearing the field first lets the setter reload every value from the same strategy.
            var current = strategy;
            strategy = null;
            Strategy = current;
            // When the reloaded transceiver is 0 the flag turns false, and its setter resets
            // SelectedTransceiver to 0, matching the reloaded value.
            if (ShowSelectedTransceiverOption)
                UseTransceiverSelectionOption = strategy.SelectedTransceiver != 0;
        }
        #endregion Public methods
    }
}
