/*
 * Wraps one 2D coordinate as two linked edit view models, one geographic and one projected, so it
 * can be entered in either form. The implicit conversions fill both halves from a single value,
 * computing the missing half with ToProjected2D or ToGeographic2D; the explicit conversions unwrap
 * one half whatever mode is active. IsGeo picks the half being edited, and switching it first
 * copies that half's pending edits into the other. SaveChanges converts the active half's edits
 * into the other half and then saves both; if a step inside the try throws, it is caught and the
 * remaining saves are skipped.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.ViewModels
{
    public class Coordinate2DViewModel : BindableObject
    {
        /// <summary>
        /// Both halves are filled when the object is built, so they start out describing the same
        /// point; a throw from ToProjected2D is not caught here.
        /// </summary>
        public static implicit operator Coordinate2DViewModel(Geographic2D value)
        {
            return new Coordinate2DViewModel
            {
                Geographic2D = value,
                Projected2D = value.ToProjected2D()
            };
        }

        public static implicit operator Coordinate2DViewModel(Projected2D value)
        {
            return new Coordinate2DViewModel
            {
                Projected2D = value,
                Geographic2D = value.ToGeographic2D()
            };
        }

        /// <summary>
        /// Reads the geographic half even when the projected half is being edited.
        /// </summary>
        public static explicit operator Geographic2D(Coordinate2DViewModel n)
        {
            return n.Geographic2D.Geographic2D;
        }

        public static explicit operator Projected2D(Coordinate2DViewModel n)
        {
            return n.Projected2D.Projected2D;
        }

        private Geographic2DViewModel geographic2D;
        private Projected2DViewModel projected2D;
        /// <summary>
        /// Backing field for IsGeo; ToggleGeo and GetCurrentValue read it directly.
        /// </summary>
        private bool isGeo;

        /// <summary>
        /// Private, so instances come only from the implicit conversions. The starting mode comes
        /// from CoordinatePreferences, and IsGrid is set to its complement without a notification.
        /// </summary>
        private Coordinate2DViewModel()
        {
            isGeo = CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Geographic;
            IsGrid = !isGeo;
        }

        #region Bound Properties

        public Geographic2DViewModel Geographic2D
        {
            get => geographic2D;
            private set
            {
                geographic2D = value;
            }
        }

        public Projected2DViewModel Projected2D
        {
            get => projected2D;
            private set
            {
                projected2D = value;
            }
        }

        /// <summary>
        /// Pairs of (IsGeo value, label) for a two-way selector; each enumeration yields a new
        /// sequence.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> GeoOptions
        {
            get
            {
                yield return Tuple.Create(true, "Geo");
                yield return Tuple.Create(false, "Grid");
            }
        }

        /// <summary>
        /// ToggleGeo runs before the notifications, so a bound view that switches halves already
        /// sees the converted value. Assigning the current value again still converts and notifies.
        /// </summary>
        public bool IsGeo
        {
            get => isGeo;
            set
            {
                isGeo = value;
                ToggleGeo(isGeo);

                RaisePropertyChanged(nameof(IsGeo));
                IsGrid = !value;
                RaisePropertyChanged(nameof(IsGrid));
            }
        }

        /// <summary>
        /// Always the inverse of IsGeo; only the constructor and the IsGeo setter assign it.
        /// </summary>
        public bool IsGrid { get; private set; }

        #endregion Bound Properties

        #region Private Methods

        /// <summary>
        /// The half being switched to receives the other half's value only when that other half has
        /// unsaved changes; otherwise both stay as they are. A throw during conversion is caught,
        /// so the toggle still completes without copying.
        /// </summary>
        void ToggleGeo(bool isGeo)
        {
            if (isGeo == true)
            {
                // Validate before projecting
                if (projected2D.HasChanges())
                {
                    try
                    {
                        Geographic2D.UpdateCurrentValue(projected2D.GetCurrentValue().ToGeographic2D());
                    }
                    catch
                    {
                        // NOTE: No geodesy model available, DefaultEllipsoid will be used
                    }
                }
            }
            else
            {
                // Validate before projecting
                if (geographic2D.HasChanges())
                {
                    try
                    {
                        Projected2D.UpdateCurrentValue(geographic2D.GetCurrentValue().ToProjected2D());
                    }
                    catch
                    {
                        // NOTE: No geodesy model available, DefaultEllipsoid will be used
                    }
                }
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Returns the value of whichever half IsGeo marks as active.
        /// </summary>
        public Coordinate GetCurrentValue()
        {
            if (isGeo)
            {
                return Geographic2D.GetCurrentValue();
            }
            return Projected2D.GetCurrentValue();
        }

        /// <summary>
        /// Conversion runs outside any try, so if ToProjected2D throws, the geographic half has
        /// already been updated and the projected half has not.
        /// </summary>
        public void UpdateCurrentValue(Geographic2D geographic2D)
        {
            Geographic2D.UpdateCurrentValue(geographic2D);
            Projected2D.UpdateCurrentValue(geographic2D.ToProjected2D());
        }

        public void UpdateCurrentValue(Projected2D projected2D)
        {
            Projected2D.UpdateCurrentValue(projected2D);
            Geographic2D.UpdateCurrentValue(projected2D.ToGeographic2D());
        }

        /// <summary>
        /// True when either half has unsaved edits.
        /// </summary>
        public bool HasChanges()
        {
            return geographic2D.HasChanges() || projected2D.HasChanges();
        }

        /// <summary>
        /// Only the active half's changes trigger a save. With IsGeo true and changes only in the
        /// projected half, nothing is saved.
        /// </summary>
        public void SaveChanges()
        {
            try
            {
                if (IsGeo)
                {
                    if (geographic2D.HasChanges())
                    {
                        try
                        {
                            // The other half is updated before both SaveChanges calls, so both
                            // save the same converted point.
                            Projected2D.UpdateCurrentValue(geographic2D.GetCurrentValue().ToProjected2D());
                            geographic2D.SaveChanges();
                            projected2D.SaveChanges();
                        }
                        catch
                        {
                            // NOTE: No geodesy model available, DefaultEllipsoid will be used
                        }
                    }
                }
                else
                {
                    if (projected2D.HasChanges())
                    {
                        try
                        {
                            Geographic2D.UpdateCurrentValue(projected2D.GetCurrentValue().ToGeographic2D());
                            geographic2D.SaveChanges();
                            projected2D.SaveChanges();
                        }
                        catch
                        {
                            // NOTE: No geodesy model available, DefaultEllipsoid will be used
                        }
                    }
                }
            }
            catch
            {
                // NOTE: No geodesy model available, DefaultEllipsoid will be used
            }
        }

        /// <summary>
        /// Discards pending edits in both halves; it does not change IsGeo.
        /// </summary>
        public void RevertChanges()
        {
            geographic2D.RevertChanges();
            projected2D.RevertChanges();
        }

        #endregion Public Methods
    }
}
