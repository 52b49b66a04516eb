/*
 * Exposes the dimensions of an OutlineFromDimensions model for editing and validates them for the
 * view. Each property reads and writes the model directly, so there is no working copy to save or
 * revert, and Length and Width are bounded on set. Per-property validation runs through the
 * IDataErrorInfo indexer, which records each failing property as a flag, and IsError reports
 * whether any flag remains set. IsValid checks every constraint together from the current values,
 * without using the flags.
 */
using System;
using System.ComponentModel;

using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

// ReSharper disable CheckNamespace

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    /// <summary>
    /// OutlineFromDimensions ViewModel.
    /// </summary>
    /// <seealso cref="Screen" />
    /// <seealso cref="IDataErrorInfo" />
    public class OutlineFromDimensionsViewModel : Screen, IDataErrorInfo
    {

        #region Property error fields
        /// <summary>
        /// Each flag marks one property whose last validation failed. Values start at 1 &lt;&lt; 1,
        /// so the lowest bit is unused, and None (zero) means no errors.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            None = 0,
            Length = 1 << 1,
            Width = 1 << 2,
            PortToCrp = 1 << 3,
            SternToCrp = 1 << 4,
            SternToBowCurve = 1 << 5
        }

        /// <summary>
        /// Accumulated failure flags, updated only when the indexer is queried for a property. For
        /// example, Length failing sets 2 and Width failing sets 4, giving 6.
        /// </summary>
        private PropertyFields propertyError;

        /// <summary>
        /// Result of the last indexer query: true while any flag is set. IsError returns it as
        /// stored.
        /// </summary>
        private bool error;
        #endregion

        private readonly OutlineFromDimensions model;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlineFromDimensionsViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public OutlineFromDimensionsViewModel(OutlineFromDimensions model)
        {
            this.model = model;
        }

        #region Binding properties

        /// <summary>
        /// Length of the vessel.
        /// </summary>
        public Length Length
        {
            get => model.Length;

            set
            {
                // MathHelpers.Clamp bounds the stored value between Length.Empty and 1000 metres.
                // The lower bound itself is then rejected by validation as not greater than
                // Length.Empty.
                model.Length = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(1000));
                NotifyOfPropertyChange(() => Length);
            }
        }

        /// <summary>
        /// Width of the vessel.
        /// </summary>
        public Length Width
        {
            get => model.Width;

            set
            {
                model.Width = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(1000));
                NotifyOfPropertyChange(() => Width);
            }
        }

        /// <summary>
        /// Distance in metres from CRP on the x axis, a CRP to PORT distance.
        /// </summary>
        public Length PortToCrp
        {
            get => model.PortToCrp;

            set
            {
                // Stored as given, with no bound; how it compares with Width is checked only by
                // validation.
                model.PortToCrp = value;
                NotifyOfPropertyChange(() => PortToCrp);
            }
        }

        /// <summary>
        /// Distance in metres from CRP on the y axis.
        /// </summary>
        public Length SternToCrp
        {
            get => model.SternToCrp;

            set
            {
                model.SternToCrp = value;
                NotifyOfPropertyChange(() => SternToCrp);
            }
        }

        /// <summary>
        /// Distance in metres of the curve of the bow from the stern.
        /// </summary>
        public Length SternToBowCurve
        {
            get => model.SternToBowCurve;

            set
            {
                model.SternToBowCurve = value;
                NotifyOfPropertyChange(() => SternToBowCurve);
            }
        }

        /// <summary>
        /// Determines whether all inputs are valid.
        /// </summary>
        /// <returns><c>true</c> if all inputs are valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // Beyond the indexer's checks, this also requires PortToCrp and SternToCrp to be at
            // least Length.Empty. SternToBowCurve has only the upper bound here, as in the
            // indexer.
            return Length > Length.Empty &&
                   Width > Length.Empty &&
                   (PortToCrp >= Length.Empty && PortToCrp <= Width) &&
                   (SternToCrp >= Length.Empty && SternToCrp <= Length) &&
                   SternToBowCurve <= Length;
        }

        #endregion

        #region IDataErrorInfo Implementation

        /// <summary>
        /// The object-level error is always empty; messages come only per property from the
        /// indexer.
        /// </summary>
        public string Error => string.Empty;

        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string result = null;

                // An unknown property name matches no case, so the result stays null and the flags
                // are unchanged.
                switch (property)
                {
                    case nameof(Length):
                        if (Length <= Length.Empty)
                        {
                            result = "Length must be greater than 0";
                            propertyError |= PropertyFields.Length;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Length;
                        }
                        break;
                    case nameof(Width):
                        if (Width <= Length.Empty)
                        {
                            result = "Width must be greater than 0";
                            propertyError |= PropertyFields.Width;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Width;
                        }
                        break;
                    case nameof(PortToCrp):
                        // Compared against Width at the moment of the query, so the flag reflects
                        // the Width current when the binding last asked about PortToCrp.
                        if (PortToCrp > Width)
                        {
                            result = "Port to CRP must be less than or equal to the width of the vessel";
                            propertyError |= PropertyFields.PortToCrp;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.PortToCrp;
                        }
                        break;
                    case nameof(SternToCrp):
                        if (SternToCrp > Length)
                        {
                            result = "Stern to CRP must be less than or equal to the length of the vessel";
                            propertyError |= PropertyFields.SternToCrp;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.SternToCrp;
                        }
                        break;
                    case nameof(SternToBowCurve):
                        if (SternToBowCurve > Length)
                        {
                            result = "Stern to bow curve must be less than or equal to the length of the vessel";
                            propertyError |= PropertyFields.SternToBowCurve;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.SternToBowCurve;
                        }
                        break;
                }

                // Any set bit makes the flag value greater than None. For example, clearing Length
                // from 6 leaves 4, so error stays true until Width is also valid.
                error = propertyError > PropertyFields.None;
                return result;
            }
        }
        #endregion
    }
}
