namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Defines a user horizontal transformation through its data context.
    /// </summary>
    public class EditHorizontalTransformView : GeodesyDialogWindow
    {
        public EditHorizontalTransformView()
            : base("Horizontal Transformation", false)
        {
        }
    }
}
