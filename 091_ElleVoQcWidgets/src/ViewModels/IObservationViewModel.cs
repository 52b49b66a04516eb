namespace ElleVo.QcWidgets.ViewModels
{
    /// <summary>
    /// The two values a bar series reads from each source view model: the bar's height and its
    /// label. The bar chart names its value and label paths after these members.
    /// </summary>
    interface IObservationViewModel
    {
        double NumericValue { get; }

        string DisplayName { get; }
    }
}
