/*
 * Edits an Overage through a private copy of its editable fields: SaveChanges pushes the differing
 * fields into the overage and RevertChanges reloads them from it. Calculated results are read live
 * from the overage, and several are formatted as paired true (T) and grid (G) lengths using its
 * line scale factor. The view model reloads its copy whenever the overage raises
 * OverageCalculated, and drops that subscription when the screen closes. Validation through
 * IDataErrorInfo checks only Loss.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.MathEx;
using ElleVo.NavViewCore.LocalizedResources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class OverageViewModel : SaveableScreen, IDataErrorInfo
    {
        /// <summary>
        /// Holds one bit for each field that currently fails validation. The indexer sets or clears
        /// the Loss bit, and error records whether any bit is set.
        /// </summary>
        [Flags]
        private enum PropertyFields { Loss = 0b00000001, StartStation = 0b000000010} ;

        private Overage overage;
        private string name;
        private string description;
        private Length startStation;
        private bool manualRadius;
        private Length loss;
        private OverageStyle overageStyle;
        
        private OverageSide overageSide;
        private Length minimumBendRadius;
        private Length radius;

        private PropertyFields propertyError;
        private bool error;

        /// <summary>
        /// Overage must be assigned before RevertChanges, because that call copies every editable
        /// field from it; a null overage makes the call throw.
        /// </summary>
        public OverageViewModel(Overage overage) : base(DialogButtons.OkApplyCancel)
        {
            Overage = overage; 
            RevertChanges();
        }

        #region Properties
        public Overage Overage 
        { 
            get => overage; 
            // Moving the OverageCalculated handler from the old overage to the new one keeps a
            // single subscription. Assigning the same instance again is skipped, so the handler is
            // never added twice.
            private set 
            {
                if (overage != value) 
                {
                    if (overage != null) { overage.OverageCalculated -= OnOverageCalculated; }
                    overage = value; 
                    if (overage != null) { overage.OverageCalculated += OnOverageCalculated; }
                }
            } 
        }

        public string Name 
        { 
            get => name; 
            // Like the other editable setters, this one notifies on every assignment, even when
            // the value is unchanged, and touches only the local copy.
            set 
            { 
                name = value;  
                NotifyOfPropertyChange("Name"); 
            } 
        }

        public string Description 
        { 
            get => description; 
            set 
            { 
                description = value;  
                NotifyOfPropertyChange("Description"); 
            } 
        }

        public Length StartStation 
        { 
            get => startStation; 
            set 
            { 
                startStation = value; 
                NotifyOfPropertyChange("StartStation"); 
            } 
        }

        public bool ManualRadius 
        { 
            get => manualRadius; 
            set 
            { 
                manualRadius = value;  
                NotifyOfPropertyChange("ManualRadius"); 
            } 
        }

        public Length Loss 
        { 
            get => loss; 
            set 
            { 
                loss = value;  
                NotifyOfPropertyChange("Loss");
            } 
        }

        public OverageStyle OverageStyle
        {
            get => overageStyle;
            set
            {
                overageStyle = value;
                NotifyOfPropertyChange("OverageStyle");
            }
        }

        public IEnumerable<Tuple<OverageStyle, string>> OverageStyleOptions
        {
            get
            {
                yield return Tuple.Create(OverageStyle.Full, "Full");
                yield return Tuple.Create(OverageStyle.Half, "Half");
            }
        }

        public OverageSide OverageSide
        {
            get => overageSide;

            set
            {
                overageSide = value;
                NotifyOfPropertyChange("OverageSide");
            }
        }
        
        public IEnumerable<Tuple<OverageSide, string>> OverageSideOptions
        {
            get
            {
                yield return Tuple.Create(OverageSide.Right, "Right");
                yield return Tuple.Create(OverageSide.Left, "Left");
            }
        }

        public Length MinimumBendRadius 
        { 
            get => minimumBendRadius; 
            set 
            { 
                minimumBendRadius = value; 
                NotifyOfPropertyChange("MinimumBendRadius");
            } 
        }

        public Length Radius 
        { 
            get => radius; 
            set 
            { 
                radius = value; 
                NotifyOfPropertyChange("Radius");
            } 
        }

        /// <summary>
        /// The read-only values from here down come straight from the overage and raise no
        /// notifications of their own. They are refreshed by the general notification at the end of
        /// RevertChanges.
        /// </summary>
        public Length ResidualValue => overage.ResidualValue;

        public Angle DeflectionAngle => overage.DeflectionAngle;

        public Length MaxDeflectionRadius => overage.MaxDeflectionRadius;

        public Length MinDeflectionRadius => overage.MinDeflectionRadius;

        /// <summary>
        /// This string lists the maximum deflection radius first and the minimum second, while
        /// DeflectionLossString below lists the minimum first and the maximum second.
        /// </summary>
        public string RadiusBoundsString => string.Format("For this loss: {0} - {1}", MaxDeflectionRadius.ToDistanceString(), MinDeflectionRadius.ToDistanceString());

        public Length MaxDeflectionLoss => overage.MaxDeflectionLoss;

        public Length MinDeflectionLoss => overage.MinDeflectionLoss;

        public string DeflectionLossString => string.Format("For this radius: {0} to {1}", MinDeflectionLoss.ToDistanceString(), MaxDeflectionLoss.ToDistanceString());

        public double LineScaleFactor => overage.LineScaleFactor;

        public Length MaximumStraightLength => overage.MaximumStraightLength;

        /// <summary>
        /// MaximumStraightLength is treated as a grid length: the (T) value is converted with
        /// ToTrue and the (G) value is shown as stored.
        /// </summary>
        public string MaximumStraightLengthString => string.Format("{0}(T)   {1}(G)", MaximumStraightLength.ToTrue(LineScaleFactor).ToDistanceString(), MaximumStraightLength.ToDistanceString());
        
        public Length MaxLoss => overage.MaxLoss;
        
        /// <summary>
        /// MaxLoss is handled the opposite way round: it is shown as stored for (T) and converted
        /// with ToGrid for (G).
        /// </summary>
        public string MaxLossString => string.Format("{0}(T)   {1}(G)", MaxLoss.ToDistanceString(), MaxLoss.ToGrid(LineScaleFactor).ToDistanceString());
        
        /// <summary>
        /// Uses this view model's edited Radius rather than the overage's, so the text follows the
        /// value being entered.
        /// </summary>
        public string RadiusString => string.Format("{0}(T)   {1}(G)", Radius.ToTrue(LineScaleFactor).ToDistanceString(), Radius.ToDistanceString());
        
        public Length StraightLength => overage.StraightLength;

        public string StraightLengthString => string.Format("{0}(T)   {1}(G)", StraightLength.ToTrue(LineScaleFactor).ToDistanceString(), StraightLength.ToDistanceString());
      
        public Length CurveLength => overage.CurveLength;

        public string CurveLengthString => string.Format("{0}(T)   {1}(G)", CurveLength.ToTrue(LineScaleFactor).ToDistanceString(), CurveLength.ToDistanceString());

        public string FailureMessage => overage.FailureMessage;

        public bool IsCalcValid => overage.IsValid; 
        #endregion

        #region IPersistChanges
        /// <summary>
        /// Compares each of the nine editable fields with the overage and returns true at the first
        /// difference.
        /// </summary>
        public override bool HasChanges()
        {
            if (name != overage.Name) return true;
            if (description != overage.Description) return true;
            if (startStation != overage.StartStation) return true;
            if (loss != overage.Loss) return true;
            if (MinimumBendRadius != overage.MinimumBendRadius) return true;
            if (Radius != overage.Radius) return true;
            if (OverageStyle != overage.OverageStyle) return true;
            if (overageSide != overage.OverageSide) return true;
            if (manualRadius != overage.ManualRadius) return true;
            return false;
        }

        /// <summary>
        /// Writes back only the fields that differ, so the overage's setters are not called for
        /// values that did not change.
        /// </summary>
        public override void SaveChanges()
        {
            if (name != overage.Name) { overage.Name = name;}
            if (description != overage.Description) { overage.Description = description;}
            if (startStation != overage.StartStation) { overage.StartStation = StartStation;}
            if (loss != overage.Loss) { overage.Loss = Loss;}
            if (MinimumBendRadius != overage.MinimumBendRadius) { overage.MinimumBendRadius = MinimumBendRadius;}
            if (Radius != overage.Radius) { overage.Radius = Radius;}
            if (OverageStyle != overage.OverageStyle) { overage.OverageStyle = OverageStyle;}
            if (overageSide != overage.OverageSide) { overage.OverageSide = overageSide;}
            if (manualRadius != overage.ManualRadius) { overage.ManualRadius = ManualRadius;}
        }

        /// <summary>
        /// Assigns through the properties, so each field that differs raises its own notification.
        /// </summary>
        public override void RevertChanges()
        {
            if (name != overage.Name) { Name = overage.Name;}
            if (description != overage.Description) { Description = overage.Description;}
            if (startStation != overage.StartStation) { StartStation = overage.StartStation;}
            if (loss != overage.Loss) { Loss = overage.Loss;}
            if (MinimumBendRadius != overage.MinimumBendRadius) { MinimumBendRadius = overage.MinimumBendRadius;}
            if (Radius != overage.Radius) { Radius = overage.Radius;}
            if (OverageStyle != overage.OverageStyle) { OverageStyle = overage.OverageStyle;}
            if (overageSide != overage.OverageSide) { OverageSide = overage.OverageSide;}
            if (manualRadius != overage.ManualRadius) { ManualRadius = overage.ManualRadius;}

            // An empty property name tells WPF bindings that every property changed, which makes
            // them re-read the computed values that come from the overage.
            NotifyOfPropertyChange(string.Empty);
        } 
        #endregion

        /// <summary>
        /// Each recalculation of the overage reloads the editable copy from it, so any unsaved
        /// edits in this view model are replaced by the overage's values.
        /// </summary>
        private void OnOverageCalculated(object sender, EventArgs e)
        {
            RevertChanges();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Clearing Overage unsubscribes from OverageCalculated. After this, members that
                // read the overage, such as HasChanges or the computed values, throw.
                Overage = null;
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// There is no object-level error message; errors are reported per property through the
        /// indexer.
        /// </summary>
        public string Error => null;


        #region IDataErrorInfo
        /// <summary>
        /// Reflects the state left by the most recent indexer call, so it is current only after the
        /// bound properties have been validated.
        /// </summary>
        public bool IsError() => error;

        /// <summary>
        /// IDataErrorInfo indexer: only "Loss" is checked, and every other property name returns
        /// null and leaves the bits as they are.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string message = null;
                switch (property)
                {
                    // Loss is compared with MaxLoss first, and only when it is within that limit
                    // is the edited Radius compared with MinimumBendRadius. For example, with a
                    // MaxLoss of 4 m a Loss of 5 m gives the exceed message and sets the bit; a
                    // later Loss of 3 m with a Radius at or above the minimum clears it.
                    case "Loss":
                    // Validate aginst max loss
                    if (Loss > MaxLoss)
                    {
                        message = string.Format("Loss cannot exceed {0} on this segment", MaxLoss.ToDistanceString());
                        propertyError |= PropertyFields.Loss;
                    }
                    else if (Radius < MinimumBendRadius)
                    {
                        message = string.Format("This loss causes a radius smaller than the minimum bend radius of {0}", MinimumBendRadius.ToDistanceString());
                        propertyError |= PropertyFields.Loss;
                    }
                    else
                    {
                        propertyError &= ~PropertyFields.Loss;
                    }
                    break;
                }
                // True when any bit is set, so a failure still recorded for another field keeps it
                // true after Loss passes.
                error = (int)propertyError > 0;
                return message;
            }
        } 
        #endregion
    }
}
