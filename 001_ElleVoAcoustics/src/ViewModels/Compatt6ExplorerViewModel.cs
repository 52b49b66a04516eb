namespace ElleVo.Acoustics.ViewModels
{
    using System.Diagnostics.CodeAnalysis;

    using Framework;

    using Caliburn.Micro;

    using Common;
    using Common.Helpers;

    using Geodetics;

    using Models;


    /// <summary>
    /// Represents a COMPATT 6 Explorer dialog.
    /// </summary>
    public class Compatt6ExplorerViewModel : SaveableScreen
    {
        #region C'tor's

        /// <summary>
        /// Initializes a new instance of <see cref="Compatt6ExplorerViewModel"/> class.
        /// </summary>
        /// <param name="beacon">
        /// The COMPATT 6 to display and edit.
        /// </param>
        public Compatt6ExplorerViewModel(Compatt6 beacon)
            : base(DialogButtons.Save | DialogButtons.Close)
        {
            // The inner view model gets no buttons of its own, because this dialog supplies Save
            // and Close and forwards the work to it.
            this.Compatt6ViewModel = new Compatt6ViewModel(beacon, DialogButtons.None);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Compatt6 view model.
        /// </summary>
        public Compatt6ViewModel Compatt6ViewModel
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines if changes were made to this item.
        /// </summary>
        /// <returns>
        /// Value indicating if changes were made to this item.
        /// </returns>
        public override bool HasChanges()
        {
            // Change detection, validation, saving and reverting are all handed to the inner view
            // model, so this dialog keeps no state of its own.
            return this.Compatt6ViewModel.HasChanges();
        }

        /// <summary>
        /// Determines if the changes made are valid.
        /// </summary>
        /// <returns>
        /// Value indicating if the changes made are valid.
        /// </returns>
        public override bool IsValid()
        {
            return this.Compatt6ViewModel.IsValid();
        }

        /// <summary>
        /// Saves the changes made to this item.
        /// </summary>
        public override void SaveChanges()
        {
            this.Compatt6ViewModel.SaveChanges();
        }

        /// <summary>
        /// Reverting affects only the inner view model's edits.
        /// </summary>
        public override void RevertChanges()
        {
            this.Compatt6ViewModel.RevertChanges();
        }
        #endregion
    }
}
