/*
 * Base view model for editing one DTM's settings in a dialog that can save or revert. Constructing
 * it with a DTM copies the DTM's name, description, coordinate systems, usage flags, priority and
 * accuracy into editable fields through UpdateFromSource, while extents, point count and revision
 * date are read straight from the DTM. HasChanges compares those fields and the optional contour
 * settings view model against the DTM, and RevertChanges reloads them from it. The contour view
 * model exists only when a contour provider is available and is disposed when the screen closes,
 * so every use checks it for null.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Surface.SqlSurface.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    abstract class DtmViewModel : SaveableScreen
    {
        private DtmBase dtm;
        private string name;
        private string description;
        private double gridSpacing;
        private bool isUsed;
        private int priority;
        /// <summary>
        /// Stored as a fraction, so 0.05 means 5%. AccuracyPercentage converts it for display and
        /// entry, and derived classes can read it directly.
        /// </summary>
        protected double accuracy;
        private bool display;

        /// <summary>
        /// A null DTM throws ArgumentNullException. Assigning Dtm fills the editable fields before
        /// the contour configuration is looked up.
        /// </summary>
        protected DtmViewModel(DtmBase dtm, DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            if (dtm == null)
            {
                throw new ArgumentNullException();
            }

            this.Dtm = dtm;

            IContourProvider provider = Caliburn.Micro.IoC.Get<IContourProvider>();
            // Without a registered contour provider ContourConfigVM stays null; HasChanges,
            // SaveChanges, RevertChanges and OnDeactivate all allow for that.
            if (provider == null) return;

            // The configuration is fetched by the DTM's Id, so it belongs to this DTM alone.
            ContourConfiguration config = provider.GetContourConfiguration(dtm.Id);
            this.ContourConfigVM = new ContourConfigurationViewModel(config);

        }

        public DtmBase Dtm
        {
            get
            {
                return this.dtm;
            }

            // Set only from the constructor; a different value reloads every editable field from
            // the new DTM.
            private set
            {
                if (this.dtm != value)
                {
                    this.dtm = value;
                    UpdateFromSource();
                }
            }
        }

        public IEnumerable<IHorizontalCrs> AvailableHorizontalCrs
        {
            get
            {
                return Geodesy.Instance.AllAvailableHorizontalCrs;
            }
        }

        public IHorizontalCrs SelectedHorizontalCrs { get; set; }

        public IEnumerable<IVerticalCrs> AvailableVerticalCrs
        {
            get
            {
                return Geodesy.Instance.AvailableVerticalCrs;
            }
        }

        public IVerticalCrs SelectedVerticalCrs { get; set; }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (value != this.name)
                {
                    this.name = value;
                    NotifyOfPropertyChange("Name");
                }
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (value != this.description)
                {
                    this.description = value;
                    NotifyOfPropertyChange("Description");
                }
            }
        }

        /// <summary>
        /// Read-only pass-through, like the extent, point-count and revision properties below; none
        /// of these raise change notifications.
        /// </summary>
        public double GridSpacing
        {
            get { return this.dtm.GridSpacing; }
        }

        public bool IsUsed
        {
            get
            {
                return this.isUsed;
            }

            set
            {
                if (value != this.isUsed)
                {
                    this.isUsed = value;
                    // Clearing IsUsed also clears Display, so an unused DTM is not left marked for
                    // display; setting IsUsed to true leaves Display as it was.
                    if (!this.isUsed)
                    {
                        this.Display = this.isUsed;
                    }
                    NotifyOfPropertyChange("IsUsed");
                }
            }
        }

        public bool Display
        {
            get
            {
                return display;
            }
            // Unlike the other setters, this one notifies even when the value is unchanged.
            set
            {
                display = value;
                NotifyOfPropertyChange("Display");
            }
        }

        public int Priority
        {
            get
            {
                return this.priority;
            }

            set
            {
                if (value != this.priority)
                {
                    this.priority = value;
                    NotifyOfPropertyChange("Priority");
                }
            }
        }

        /// <summary>
        /// Formats and parses the fraction as a percentage: 0.125 reads as "12.5%", and entering
        /// "12.5%" stores 0.125. The trailing % is optional; text that is not a number in the
        /// current culture makes double.Parse throw. The setter raises no notification.
        /// </summary>
        public string AccuracyPercentage
        {
            get
            {
                return $"{accuracy * 100}%";
            }
            set
            {
                accuracy = double.Parse(value.TrimEnd('%')) / 100;
            }
        }

        public int NumPoints
        {
            get { return this.dtm.NumPoints; }
        }

        public double MinX
        {
            get { return this.dtm.MinX; }
        }

        public double MaxX
        {
            get { return this.dtm.MaxX; }
        }

        public double MinY
        {
            get { return this.dtm.MinY; }
        }

        public double MaxY
        {
            get { return this.dtm.MaxY; }
        }

        public double MinZ
        {
            get { return this.dtm.MinZ; }
        }

        public double MaxZ
        {
            get { return this.dtm.MaxZ; }
        }

        public DateTime RevisionDate
        {
            get { return this.dtm.RevisionDate; }
        }

        public bool IsContoursTabVisible
        {
            get {
                // The contours tab is offered only when the DTM's horizontal CRS kind is
                // "projected".
                return dtm.HorizontalCrs.CrsKind == "projected";
            }
        }

        public ContourConfigurationViewModel ContourConfigVM { get; private set; }

        public bool IsEnabled
        {
            get { return Security.IsSupervisor; }
        }

        /// <summary>
        /// Goes through the property setters so the view is notified. Display is assigned after
        /// IsUsed because clearing IsUsed also clears Display; this order restores the source's
        /// Display value. accuracy is written directly and raises no notification.
        /// </summary>
        private void UpdateFromSource()
        {
            Name = dtm.Name;
            Description = dtm.Description;
            SelectedHorizontalCrs = dtm.HorizontalCrs;
            SelectedVerticalCrs = dtm.VerticalCrs;
            IsUsed = dtm.IsUsed;
            Priority = dtm.Priority;
            accuracy = dtm.Accuracy;
            Display = dtm.Display;
        }

        override public bool HasChanges()
        {
            // Until both coordinate systems are selected, nothing counts as changed, even if other
            // fields differ.
            if (SelectedHorizontalCrs == null || SelectedVerticalCrs == null)
            {
                return false;
            }

            // The selected coordinate systems are compared by code against the SRIDs stored on the
            // DTM.
            if (dtm.HorzSRID != SelectedHorizontalCrs.CrsCode)
            {
                return true;
            }

            if (dtm.VertSRID != SelectedVerticalCrs.CrsCode)
            {
                return true;
            }

            if(ContourConfigVM !=null && ContourConfigVM.HasChanges())
            {
                return true;
            }
            return dtm.Name != this.name ||
                dtm.Description != this.description ||
                dtm.Display != this.Display ||
                dtm.IsUsed != this.isUsed ||
                dtm.Priority != this.priority ||
                dtm.Accuracy != this.accuracy;
        }

        public override void SaveChanges()
        {
            if (this.HasChanges() && this.ContourConfigVM !=null &&  this.ContourConfigVM.HasChanges())
            {
                this.ContourConfigVM.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            // Reloads the fields from the DTM; the contour settings are reverted only if they
            // differ from their source.
            UpdateFromSource();
            if(this.ContourConfigVM != null && this.ContourConfigVM.HasChanges())
            {
                this.ContourConfigVM.RevertChanges();
            }
            // An empty property name tells bindings that every property changed, which also
            // refreshes AccuracyPercentage, whose setter does not notify.
            NotifyOfPropertyChange(string.Empty);
        }

        protected override void OnDeactivate(bool close)
        {
            // Closing disposes the contour view model and leaves ContourConfigVM null.
            if (close)
            {
                this.ContourConfigVM?.Dispose();
                this.ContourConfigVM = null;
            }
            base.OnDeactivate(close);
        }
    }
}
