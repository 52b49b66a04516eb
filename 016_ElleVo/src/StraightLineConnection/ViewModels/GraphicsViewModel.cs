using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using System;

namespace ElleVo.StraightLineConnection.ViewModels
{
    /// <summary>
    ///     GraphicsViewModel for the straight line graphics.
    /// </summary>
    internal class GraphicsViewModel : BindableObject
    {
        private StraightLineGraphicsConfig straightLineGraphicsConfig;
        private LineEntityConfigViewModel lineViewModel;

        /// <summary>
        ///     Constructor
        /// </summary>
        public GraphicsViewModel(StraightLineGraphicsConfig straightLineGraphicsConfig)
        {
            // A null config would otherwise fail later when the line view model is built from its
            // LineConfig.
            if (straightLineGraphicsConfig == null)
                throw new ArgumentNullException();

            StraightLineGraphicsConfig = straightLineGraphicsConfig;
        }

        /// <summary>
        ///     Gets the graphics configuration containing the
        ///     graphic parameters.
        /// </summary>
        public StraightLineGraphicsConfig StraightLineGraphicsConfig
        {
            get => straightLineGraphicsConfig;
            protected set
            {
                // A new line view model is created only when the config object itself changes, so
                // reassigning the same config keeps any unsaved edits.
                if (straightLineGraphicsConfig != value)
                {
                    straightLineGraphicsConfig = value;
                    LineViewModel = new LineEntityConfigViewModel(straightLineGraphicsConfig.LineConfig);
                }
            }
        }

        /// <summary>
        ///     Gets the line view model containing graphics information for lines
        /// </summary>
        public LineEntityConfigViewModel LineViewModel
        {
            get => lineViewModel;
            private set
            {
                if (Equals(value, lineViewModel))
                {
                    return;
                }

                lineViewModel = value;
                NotifyOfPropertyChange(nameof(LineViewModel));
            }
        }

        /// <summary>
        ///     Check whether something was changed in this screen.
        /// </summary>
        public bool HasChanges()
        {
            // Only the line settings are tracked; the graphics config has nothing else editable
            // here.
            return LineViewModel.HasChanges();
        }

        /// <summary>
        ///     Save changes made to this screen.
        /// </summary>
        public void SaveChanges()
        {
            // LineViewModel is never null after construction because the constructor always sets a
            // non-null config.
            if (HasChanges())
                LineViewModel.SaveChanges();
        }

        /// <summary>
        ///     Throw away changes made to this screen.  Reset all the fields to 
        ///     the values in the model.
        /// </summary>
        public void RevertChanges()
        {
            LineViewModel.RevertChanges();
        }

    }
}
