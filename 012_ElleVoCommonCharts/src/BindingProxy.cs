namespace ElleVo.Common.Charts
{
    using System.Windows;

    /// <summary>
    /// This little class is used to allow a 2D mapping chart to behave like a 3D one w.r.t. selecting the y axis
    /// as either depth or elevation above sealevel. 
    ///
    /// See:
    /// https://social.msdn.microsoft.com/Forums/vstudio/en-US/ea2db9c9-2b47-48e8-8d66-614e922e844b/using-databinding-in-triggers?forum=wpf
    /// </summary>
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        /// <summary>
        /// <para>Creates a fully copied, modifiable clone of a <see cref="T:System.Windows.Freezable" /> using its current values. </para>
        /// </summary>
        /// <returns>
        /// <para>A modifiable clone of the current object.</para>
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this override to clone the object. Clone copies the values of
            // Data onto the new empty instance.
            return new BindingProxy();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// A Freezable picks up the DataContext even when placed in resources outside the visual
        /// tree. Binding to Data there exposes that context to elements that cannot reach it
        /// themselves.
        /// </summary>
        public object Data
        {
            get { return this.GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc..
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        #endregion
    }
}
