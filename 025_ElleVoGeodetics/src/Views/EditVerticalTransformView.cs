namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Defines a user vertical transformation through its data context.
    /// </summary>
    public class EditVerticalTransformView : GeodesyDialogWindow
    {
        public EditVerticalTransformView()
            : base("Vertical Transformation", false)
        {
        }
    }
}
