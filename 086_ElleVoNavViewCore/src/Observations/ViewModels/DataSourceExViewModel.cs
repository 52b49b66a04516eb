using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// Status page of a data source that, beside the latest observation of the selected item, shows
/// the latest data sentence that the selected item published, decoded by its own view model.
/// </summary>
public class DataSourceExViewModel : DataSourceViewModel
{
    private readonly object sentenceLock = new object();
    private DataSource sentenceSource;
    private DataSentence pendingSentence;
    private DataSentenceViewModel dataSentenceViewModel;

    public DataSourceExViewModel(DataSource dataSource)
        : base(dataSource)
    {
    }

    /// <summary>
    /// View model of the latest data sentence of the selected source; null until one arrives or
    /// when the sentence type has no view model.
    /// </summary>
    public DataSentenceViewModel DataSentenceViewModel
    {
        get => dataSentenceViewModel;
        private set
        {
            if (!ReferenceEquals(dataSentenceViewModel, value))
            {
                dataSentenceViewModel = value;
                RaisePropertyChanged();
            }
        }
    }

    protected override void UpdateData()
    {
        base.UpdateData();

        DataSentence sentence;
        lock (sentenceLock)
        {
            sentence = pendingSentence;
            pendingSentence = null;
        }

        if (sentence == null)
        {
            return;
        }

        // A sentence of another type than the one shown gets its own view model.
        if (DataSentenceViewModel == null || DataSentenceViewModel.DataSentence?.GetType() != sentence.GetType())
        {
            DataSentenceViewModel = sentence.ViewModel;
        }
        else
        {
            DataSentenceViewModel.Update(sentence);
        }
    }

    protected override void AttachSelectedItem()
    {
        base.AttachSelectedItem();
        DataSentenceViewModel = null;
        lock (sentenceLock)
        {
            pendingSentence = null;
        }

        sentenceSource = SelectedItem;
        if (sentenceSource != null)
        {
            sentenceSource.NewDataSentence += OnNewDataSentence;
        }
    }

    protected override void DetachSelectedItem()
    {
        if (sentenceSource != null)
        {
            sentenceSource.NewDataSentence -= OnNewDataSentence;
            sentenceSource = null;
        }

        base.DetachSelectedItem();
    }

    /// <summary>
    /// Runs on the publishing thread; only the latest sentence is kept for the next tick.
    /// </summary>
    private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
    {
        lock (sentenceLock)
        {
            pendingSentence = e.DataSentence;
        }
    }
}
