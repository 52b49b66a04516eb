namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Lets the user pick a transformation from the search view model in its data context.
    /// </summary>
    public class SelectTransformationWizard : GeodesyDialogWindow
    {
        public SelectTransformationWizard()
            : base("Select Transformation", true)
        {
        }
    }
}
