using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// Data sentence view model of one sentence type: <see cref="DataSentence"/> is typed, and
/// <see cref="Update"/> takes only sentences of that type, then calls <see cref="HandleUpdate"/>.
/// </summary>
public abstract class DataSentenceViewModel<T> : DataSentenceViewModel
    where T : DataSentence
{
    protected DataSentenceViewModel(T dataSentence, DataToStringConverterStrategy dataToStringConverterStrategy = null)
        : base(dataSentence, dataToStringConverterStrategy)
    {
    }

    /// <summary>
    /// Null while the base holds no sentence of type T.
    /// </summary>
    public new T DataSentence
    {
        get { return base.DataSentence as T; }
        set { base.DataSentence = value; }
    }

    /// <summary>
    /// Sentences of another type are ignored, so the view keeps showing the last matching one.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is T typed)
        {
            DataSentence = typed;
            HandleUpdate();
        }
    }

    /// <summary>
    /// Called after a new sentence has been taken, for view models that keep derived state.
    /// </summary>
    protected virtual void HandleUpdate()
    {
    }
}
