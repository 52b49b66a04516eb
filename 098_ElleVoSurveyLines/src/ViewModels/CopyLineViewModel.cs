/*
 * Dialog screen that edits a CopyLineOptions instance in place: each bindable property reads and
 * writes straight through to Options, and Ok or Cancel closes the screen with a true or false
 * result so the caller can tell which button was used.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using ElleVo.SurveyLines.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.SurveyLines.ViewModels
{
    class CopyLineViewModel : Screen
    {
        #region Constructors

        public CopyLineViewModel(CopyLineOptions options) 
        {
            DisplayName = "Copy Line";
            Options = options;
            // The choices are copied into a bindable collection of (LinePath, label) pairs so a
            // view can list them.
            LinePathOptions = new BindableCollection<Tuple<LinePath, string>>(CopyLineOptions.LinePathOptions);
        }

        #endregion

        #region Properties

        public CopyLineOptions Options { get; }

        public bool InsertNodes
        {
            get => Options.InsertNodes;
            set
            {
                Options.InsertNodes = value;
                NotifyOfPropertyChange(nameof(InsertNodes));
            }
        }

        public BindableCollection<Tuple<LinePath, string>> LinePathOptions { get; }

        /// <summary>
        /// Unlike InsertNodes, this and MaxNodeSpacing raise no change notification when set.
        /// </summary>
        public LinePath LinePath
        {
            get => Options.LinePath;
            set => Options.LinePath = value;
        }

        public Length MaxNodeSpacing
        {
            get => Options.MaxNodeSpacing;
            set => Options.MaxNodeSpacing = value;
        }
  
        #endregion

        #region Methods


        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        #endregion

    }
}
