/*
 * Edits a USBL calibration plan as a working copy of a UsblCalControlConfig: centre point, radius,
 * primary heading, auto-stop, and the cardinal-point and over-the-top collection choices. The
 * constructor fills the copy from the config through RevertChanges, and bound properties change
 * only the copy. SaveChanges writes back just the values that differ, and HasChanges compares the
 * same nine values. Closing the screen discards unsaved edits.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.UsblCal.ViewModels
{
    public class PlanUsblCalViewModel : SaveableScreen
    {
        /// <summary>
        /// The config is both the source that RevertChanges reads from and the target that
        /// SaveChanges writes to; the fields below are the working copy.
        /// </summary>
        private readonly UsblCalControlConfig usblCalibrationControl;
        private Geographic2D centerPoint;
        private Length radius;
        private Angle primaryHeading;
        private bool autoStop;
        private int autoStopCount;
        private bool collectAtCardinalPoints;
        private UsblCalDataCollectionOption cardinalPointsOption;
        private bool collectOverTop;
        private UsblCalDataCollectionOption overTopOption;

        /// <summary>
        /// Calling RevertChanges here acts as the initial load. Every field still holds its
        /// default, so each value that differs from the config is copied in through its setter and
        /// raises its notification.
        /// </summary>
        public PlanUsblCalViewModel(UsblCalControlConfig usblCalibration, DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            DisplayName = "Plan USBL Calibration";
            usblCalibrationControl = usblCalibration;
            RevertChanges();
        }

        /// <summary>
        /// On close, unsaved edits are discarded by reloading from the config; a deactivation
        /// without close keeps them.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                RevertChanges();
            }

            base.OnDeactivate(close);
        }

        public Geographic2D CenterPoint
        {
            get { return centerPoint; }
            set
            {
                centerPoint = value;
                NotifyOfPropertyChange(() => CenterPoint);
            }
        }

        public Length Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                NotifyOfPropertyChange(() => Radius);
            }
        }

        public Angle PrimaryHeading
        {
            get { return primaryHeading; }
            set
            {
                primaryHeading = value;
                NotifyOfPropertyChange(() => PrimaryHeading);
            }
        }

        public bool AutoStop
        {
            get { return autoStop; }
            set
            {
                autoStop = value;
                // String-named notifications must match the property name exactly. A mismatch
                // still compiles, but bindings to the property will not refresh.
                NotifyOfPropertyChange("AutoStop");
            }
        }

        public int AutoStopCount
        {
            get { return autoStopCount; }
            set
            {
                autoStopCount = value;
                NotifyOfPropertyChange("AutoStopCount");
            }
        }

        /// <summary>
        /// Pairs each collection option with its display text for selection lists. The iterator
        /// yields new tuples on every enumeration, always the same three.
        /// </summary>
        public IEnumerable<Tuple<UsblCalDataCollectionOption, string>> CollectionOptions
        {
            get
            {
                yield return Tuple.Create(UsblCalDataCollectionOption.PrimaryOnly, "Primary Heading Only");
                yield return Tuple.Create(UsblCalDataCollectionOption.PrimaryAndReciprocal, "Primary and Reciprocal Heading");
                yield return Tuple.Create(UsblCalDataCollectionOption.FourHeadings, "Four Quadrant Headings");
            }
        }

        /// <summary>
        /// Backed by collectAtCardinalPoints and stored in the config's CollectAtCardinals.
        /// </summary>
        public bool CollectAtCardinals
        {
            get { return collectAtCardinalPoints; }
            set
            {
                collectAtCardinalPoints = value;
                NotifyOfPropertyChange("CollectAtCardinals");
            }
        }

        /// <summary>
        /// Stored in the config under the name CardinalOption.
        /// </summary>
        public UsblCalDataCollectionOption CardinalPointsOption
        {
            get
            {
                return cardinalPointsOption;
            }
            set
            {
                cardinalPointsOption = value;
                NotifyOfPropertyChange("CardinalPointsOption");
            }
        }

        public bool CollectOverTop
        {
            get
            {
                return collectOverTop;
            }
            set
            {
                collectOverTop = value;
                NotifyOfPropertyChange("CollectOverTop");
            }
        }

        public UsblCalDataCollectionOption OverTopOption
        {
            get { return overTopOption; }
            set
            {
                overTopOption = value;
                NotifyOfPropertyChange("OverTopOption");
            }
        }

        /// <summary>
        /// Returns true at the first of the nine values that differs from the config, and false
        /// only when all nine match. For example, if only Radius was edited, the first seven checks
        /// pass and the method returns true at the Radius check.
        /// </summary>
        public override bool HasChanges()
        {
            if (collectOverTop != usblCalibrationControl.CollectOverTop)
            {
                return true;
            }

            if (collectAtCardinalPoints != usblCalibrationControl.CollectAtCardinals)
            {
                return true;
            }

            if (OverTopOption != usblCalibrationControl.OverTopOption)
            {
                return true;
            }

            if (CardinalPointsOption != usblCalibrationControl.CardinalOption)
            {
                return true;
            }

            if (autoStop != usblCalibrationControl.AutoStop)
            {
                return true;
            }

            if (autoStopCount != usblCalibrationControl.AutoStopCount)
            {
                return true;
            }

            if (CenterPoint != usblCalibrationControl.CenterPoint)
            {
                return true;
            }

            if (Radius != usblCalibrationControl.Radius)
            {
                return true;
            }

            if (PrimaryHeading != usblCalibrationControl.PrimaryHeading)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each value is assigned only when it differs, so config properties that match are never
        /// set.
        /// </summary>
        public override void SaveChanges()
        {
            if (collectOverTop != usblCalibrationControl.CollectOverTop)
            {
                usblCalibrationControl.CollectOverTop = CollectOverTop;
            }

            if (collectAtCardinalPoints != usblCalibrationControl.CollectAtCardinals)
            {
                usblCalibrationControl.CollectAtCardinals = CollectAtCardinals;
            }

            if (OverTopOption != usblCalibrationControl.OverTopOption)
            {
                usblCalibrationControl.OverTopOption = OverTopOption;
            }

            if (CardinalPointsOption != usblCalibrationControl.CardinalOption)
            {
                usblCalibrationControl.CardinalOption = CardinalPointsOption;
            }

            if (autoStop != usblCalibrationControl.AutoStop)
            {
                usblCalibrationControl.AutoStop = AutoStop;
            }

            if (autoStopCount != usblCalibrationControl.AutoStopCount)
            {
                usblCalibrationControl.AutoStopCount = AutoStopCount;
            }

            if (CenterPoint != usblCalibrationControl.CenterPoint)
            {
                // A new Geographic2D is built from the local point, so the config and this view
                // model do not hold the same instance.
                usblCalibrationControl.CenterPoint = new Geographic2D(CenterPoint);
            }

            if (Radius != usblCalibrationControl.Radius)
            {
                usblCalibrationControl.Radius = Radius;
            }

            if (PrimaryHeading != usblCalibrationControl.PrimaryHeading)
            {
                usblCalibrationControl.PrimaryHeading = PrimaryHeading;
            }
        }

        /// <summary>
        /// Assigns through the public setters, so notifications are raised only for values that
        /// actually differ. For example, if AutoStopCount is 0 locally and 5 in the config, only
        /// AutoStopCount is set and notified out of those checks.
        /// </summary>
        public override void RevertChanges()
        {
            if (collectOverTop != usblCalibrationControl.CollectOverTop)
            {
                CollectOverTop = usblCalibrationControl.CollectOverTop;
            }

            if (collectAtCardinalPoints != usblCalibrationControl.CollectAtCardinals)
            {
                CollectAtCardinals = usblCalibrationControl.CollectAtCardinals;
            }

            if (OverTopOption != usblCalibrationControl.OverTopOption)
            {
                OverTopOption = usblCalibrationControl.OverTopOption;
            }

            if (CardinalPointsOption != usblCalibrationControl.CardinalOption)
            {
                CardinalPointsOption = usblCalibrationControl.CardinalOption;
            }

            if (autoStop != usblCalibrationControl.AutoStop)
            {
                AutoStop = usblCalibrationControl.AutoStop;
            }

            if (autoStopCount != usblCalibrationControl.AutoStopCount)
            {
                AutoStopCount = usblCalibrationControl.AutoStopCount;
            }

            if (CenterPoint != usblCalibrationControl.CenterPoint)
            {
                // Builds a new instance for the same reason as in SaveChanges.
                CenterPoint = new Geographic2D(usblCalibrationControl.CenterPoint);
            }

            if (Radius != usblCalibrationControl.Radius)
            {
                Radius = usblCalibrationControl.Radius;
            }

            if (PrimaryHeading != usblCalibrationControl.PrimaryHeading)
            {
                PrimaryHeading = usblCalibrationControl.PrimaryHeading;
            }
        }
    }
}
