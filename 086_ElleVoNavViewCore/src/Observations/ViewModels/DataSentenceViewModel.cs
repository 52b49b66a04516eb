using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// Base view model of a data sentence, shown in a property grid: the derived classes add the decoded
/// fields, this one the receive times and the raw bytes.
/// </summary>
public abstract class DataSentenceViewModel : BindableObject
{
    /// <summary>
    /// Bytes shown in <see cref="RawData"/>; longer sentences are cut and end with "...".
    /// </summary>
    private const int maxRawDataBytes = 1024;

    private readonly DataToStringConverterStrategy dataToStringConverterStrategy;
    private DataSentence dataSentence;

    /// <summary>
    /// A null strategy shows the raw bytes as hex.
    /// </summary>
    protected DataSentenceViewModel(DataSentence dataSentence, DataToStringConverterStrategy dataToStringConverterStrategy = null)
    {
        this.dataToStringConverterStrategy = dataToStringConverterStrategy ?? new HexDataToStringConverterStrategy();
        this.dataSentence = dataSentence;
    }

    protected DataSentenceViewModel(DataToStringConverterStrategy dataToStringConverterStrategy)
        : this(null, dataToStringConverterStrategy)
    {
    }

    /// <summary>
    /// Setting another sentence tells the view that every property changed.
    /// </summary>
    [Browsable(false)]
    public DataSentence DataSentence
    {
        get { return dataSentence; }
        set
        {
            if (!ReferenceEquals(value, dataSentence))
            {
                dataSentence = value;
                OnPropertyChanged(string.Empty);
            }
        }
    }

    [Browsable(false)]
    public virtual string Name => DataSentence?.Name ?? GetType().Name;

    [Category("Sentence")]
    [DisplayName("UTC Time")]
    [Description("Time of the sentence (receive time less latency)")]
    public string UtcTime => DataSentence == null ? string.Empty : DataSentence.UtcTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

    [Category("Sentence")]
    [DisplayName("Latency")]
    [Description("Latency subtracted from the receive time")]
    public string Latency => DataSentence == null ? string.Empty : DataSentence.Latency.TotalSeconds.ToString("0.000") + " s";

    [Category("Sentence")]
    [DisplayName("Raw Data")]
    [Description("The bytes of the sentence as received")]
    public string RawData => DataSentence?.Data == null
        ? string.Empty
        : dataToStringConverterStrategy.Convert(DataSentence.Data, DataSentence.Offset, DataSentence.Count, maxRawDataBytes);

    /// <summary>
    /// Shows the new sentence; a null sentence is ignored, so the view keeps the last one.
    /// </summary>
    public virtual void Update(DataSentence dataSentence)
    {
        if (dataSentence != null)
        {
            DataSentence = dataSentence;
        }
    }
}
