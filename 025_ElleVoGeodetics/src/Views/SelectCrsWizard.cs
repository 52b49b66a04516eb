namespace ElleVo.Geodetics.Views
{
    /// <summary>
    /// Lets the user pick a reference system from the search view model in its data context.
    /// </summary>
    public class SelectCrsWizard : GeodesyDialogWindow
    {
        public SelectCrsWizard()
            : base("Select Coordinate Reference System", true)
        {
        }
    }
}
