/*
 * Dialog state for recording a quick fix at FixTime. One editable attribute row is built per
 * FixAttributeConfig, and one image view model per FixImage. WithAttributes can then prefill
 * values by header. OK is enabled only once Name holds non-whitespace text, and it closes the
 * dialog with a true result. Cancel closes it with false. After OK, callers read Name and
 * Description and call FormatAttributesAsString to get the attribute values in database form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Attributes.Models;
using ElleVo.NavViewCore.Attributes.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class QuickFixDetailsViewModel : Screen
    {
        private DelegateCommand okCommand;

        public QuickFixDetailsViewModel(DateTime fixTime, List<FixAttributeConfig> attributesConfig, List<FixImage> fixImages)
        {
            FixTime = fixTime;
            this.DisplayName = "Quick Fix Details";

            // Rows keep the order of attributesConfig, and WithAttributes relies on them for its
            // header lookup.
            Attributes = new ObservableCollection<FixAttributeSelectionViewModel>(
                          attributesConfig.Select(FixAttributeSelectionViewModel.Create).ToList());
            Images = new ObservableCollection<FixImageViewModel>(fixImages.Select(i => new FixImageViewModel(i)));
        }

        /// <summary>
        /// For each incoming attribute, only the first row with an equal Header receives its Value.
        /// Attributes whose header matches no row are skipped. Returning this lets a caller chain
        /// the call onto the constructor.
        /// </summary>
        public QuickFixDetailsViewModel WithAttributes(IEnumerable<FixAttribute> attributes)
        {
            foreach (FixAttribute attribute in attributes)
            {
                var attr = Attributes.FirstOrDefault(i => i.Header == attribute.Header);
                if (attr != null)
                {
                    attr.Value = attribute.Value;
                }
            }

            return this;
        }

        #region Properties

        public DateTime FixTime { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ObservableCollection<FixAttributeSelectionViewModel> Attributes { get; set; }

        /// <summary>
        /// Collapsed when there are no attribute rows, for example when attributesConfig was empty.
        /// </summary>
        public Visibility AttributesVisibility
        {
            get
            {
                if (!Attributes.Any())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public ObservableCollection<FixImageViewModel> Images { get; }

        public Visibility ImagesVisibility
        {
            get
            {
                if (!Images.Any())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The command is created on first access and reused afterwards. OkEnabled serves as its
        /// can-execute check.
        /// </summary>
        public ICommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(Ok, OkEnabled));
        #endregion

        #region Methods

        public String FormatAttributesAsString()
        {
            // Converts every row, in collection order, back to a FixAttribute and passes the
            // sequence to FixAttributeHelpers.ToDbString.
            return FixAttributeHelpers.ToDbString(this.Attributes.Select(s => s.GetFixAttribute()));
        }

        private bool OkEnabled()
        {
            // A null, empty or whitespace-only Name keeps OK disabled. For example, "  " fails,
            // while "A" passes.
            return !String.IsNullOrWhiteSpace(Name);
        }

        private void Ok()
        {
            // Caliburn.Micro's TryClose(true) closes the screen and reports a positive dialog
            // result to whoever showed it.
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
        #endregion

    }
}
