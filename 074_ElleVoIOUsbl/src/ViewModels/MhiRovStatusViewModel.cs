/*
 * Keeps a rolling list of recent MhiRovDataSentence rows for a status view. The constructor
 * subscribes to the strategy's data source. Each NewDataSentence event wraps a matching sentence
 * in a row view model and trims the list. OnDispose detaches the same handler.
 */
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Usbl.ViewModels
{
  internal class MhiRovStatusViewModel : RealTimeUIViewModelBase
  {
    protected Dispatcher currentDispatcher;
    private readonly MhiRovDecodeStrategy strategy;

    public MhiRovStatusViewModel(MhiRovDecodeStrategy strategy)
    {
      this.strategy = strategy;
      if (System.Windows.Application.Current != null)
        if (System.Windows.Application.Current.Dispatcher != null)
          currentDispatcher = System.Windows.Application.Current.Dispatcher;

      ShortName = DisplayName = "MHI-ROV";

      Sentences = new BindableCollection<MhiRovSentenceStatusViewModel>();
      // The data source keeps a reference to this handler, and so to this view model, until
      // OnDispose removes it.
      strategy.DataSource.NewDataSentence += OnNewDataSentence;
    }

    private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
    {
      // Sentences of other types give null here and add no row.
      var ds = e.DataSentence as MhiRovDataSentence;
      if (ds != null)
        Sentences.Add(new MhiRovSentenceStatusViewModel(ds));

      // New rows are appended at the end, so removing index 0 drops the oldest; with 101 rows, one
      // removal leaves the newest 100.
      while (Sentences.Count > 100)
        Sentences.RemoveAt(0);
    }

    public BindableCollection<MhiRovSentenceStatusViewModel> Sentences { get; }

    protected override void UpdateData()
    {
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      // The null check avoids a NullReferenceException when the strategy's data source has been
      // cleared before disposal.
      if (strategy.DataSource != null)
        strategy.DataSource.NewDataSentence -= OnNewDataSentence;
    }
  }
}
